using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One node of a language dictionary XML (see DictionaryDeserializer): a named container of child nodes,
/// or a text node with a Key, its default Text and, optionally, a text per platform (a field named after each RuntimePlatform the game ships on).
/// </summary>
[Serializable]
public class DictionaryNode
{
	[XmlAttribute]
	public String Name;
	[XmlAttribute]
	public String Key;

	public String Text;

	// platform dependent texts, picked by DictionaryDeserializer by the RuntimePlatform's name
	public String Android;
	public String IPhonePlayer;

	public List<DictionaryNode> Children;
}
