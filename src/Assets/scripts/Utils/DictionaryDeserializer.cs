/*
 * Loads a per-language XML string table from Resources, resolves each entry's text for the target
 * platform, and looks entries up by dotted keys. The first lookup through dictionary, GetText,
 * GetDynamicText or GetImageSuffix calls initDictionay. initDictionay picks the system language
 * and the platform name, then calls DeserializeFromXML, which walks the node tree once so that
 * each leaf's Text already holds its platform text. GetText descends container nodes by Name and
 * matches the final leaf by Key, and GetDynamicText builds on it to fill bracketed tags. Lookup
 * failures come back as visible marker strings rather than exceptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class DictionaryDeserializer
{
	/// <summary>
	/// Cached parsed table; it stays null until the first lookup or an UpdateDictionary call fills
	/// it.
	/// </summary>
	static StringDataDictionary _dictionary;	//holds string data template.
	/// <summary>
	/// Enum name of platform, used as a reflection field name on DictionaryNode; initDictionay
	/// assigns it before its own DeserializeFromXML call.
	/// </summary>
	static string platformName;
	public static char[] chineseCharsNotBegin = new char[] {'!', '%', ')', ',', '.', ':', ';', '>', '?', ']', '}', '¢', '¨', '°', '·', 'ˇ', 'ˉ', '―', '‖', '’', '”', '„', '‟', '†', '‡', '›', '℃', '∶', '、', '。', '〃', '〆', '〈', '《', '「', '『', '〕', '〗', '〞', '︵', '︹', '︽', '︿', '﹃', '﹘', '﹚', '﹜', '！', '＂', '％', '＇', '）', '，', '．', '：', '；', '？', '］', '｀', '｜', '｝', '～'};
	public static char[] chineseCharsNotEnd = new char[] { '$', '(', '*', ',', '£', '¥', '·', '‘', '“', '〈', '《', '「', '『', '【', '〔', '〖', '〝', '﹗', '﹙', '﹛', '＄', '（', '．', '［', '｛', '￡', '￥' };
    
    /// <summary>
    /// initDictionay overwrites this with the system language, and DeserializeFromXML resets it to
    /// English when no resource exists for it.
    /// </summary>
    public static SystemLanguage language = SystemLanguage.English;			                    // Which language to play in.
    public static RuntimePlatform platform = RuntimePlatform.Android;                           // Which platform to retrieve resources from.
    /// <summary>
    /// Lazy accessor that builds the table on first read; it stays null if neither the language
    /// resource nor the English one loads.
    /// </summary>
    public static StringDataDictionary dictionary { get { if (_dictionary==null) initDictionay(); return _dictionary; }}

    /// <summary>
    /// Reloads using the current language and platformName without re-reading the system language,
    /// so a caller can set language first and then call this.
    /// </summary>
    public static void UpdateDictionary()
    {
        _dictionary = DeserializeFromXML();
    }
	
	static void initDictionay()
	{
        // Unknown is mapped to English below so the resource path names a real language.
        language = Application.systemLanguage;
		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("============================\nDetected language is " + language + "\n============================");
        if (language == SystemLanguage.Unknown)
        {
            if (DebugMaster.LOGS_LEVEL >= 3) Debug.LogWarning("Application SystemLanguage is Unknown, set to default (English)");
            language = SystemLanguage.English;
        }
        // For example, RuntimePlatform.Android gives "Android", which is the field name read from
        // each leaf node.
        platformName = Enum.GetName(typeof(RuntimePlatform), platform);
        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("============================\nUsing language " + language + "\n============================");
        _dictionary = DeserializeFromXML();
	}

    public static StringDataDictionary DeserializeFromXML()
    {
		if (DebugMaster.LOGS_LEVEL >= 3) Debug.LogWarning("Loading Dictionary XML (Data/" + Enum.GetName(typeof(SystemLanguage), language) + ")");
		// The path is "Data/" plus the enum name, e.g. "Data/French" for SystemLanguage.French.
		TextAsset selectedXML = (TextAsset)Resources.Load("Data/" + Enum.GetName(typeof(SystemLanguage), language));
		if (selectedXML == null) {
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("There is no Dictionary XML (Data/" + Enum.GetName(typeof(SystemLanguage), language) + "). Trying English...");
			// The fallback changes the shared language field, so later loads and log lines also
			// use English.
			language = SystemLanguage.English;
			selectedXML = (TextAsset)Resources.Load("Data/" + Enum.GetName(typeof(SystemLanguage), language));
		}
		
		if (selectedXML == null) {
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("There is no Dictionary XML (Data/" + Enum.GetName(typeof(SystemLanguage), language) + ")");
			// Both lookups failed, so the caller receives a null table.
			return null;
		}

		StringDataDictionary dictionary = SerializeAndEncryptHelper.DeserializeXML<StringDataDictionary>(selectedXML.text);
		if (dictionary == null) {
			return null;
		}
		
		// determine platform dependent text based on the dictionaries node system
		IterateThroughNodesRecursively(dictionary.DictionaryNode);
		return dictionary;
	}
	
	/// <summary>
	/// Depth-first walk: a node counts as a container only if it has a Children list and a
	/// non-empty Name; any other node is treated as a leaf.
	/// </summary>
	static void IterateThroughNodesRecursively (DictionaryNode node)
	{
		//if its a nod with children, go through these children
		if (node.Children != null && !string.IsNullOrEmpty(node.Name)) {
			for (int i = 0; i < node.Children.Count; i++) {
				IterateThroughNodesRecursively(node.Children[i]);
			}
		} else {
			//this node has no children and is actually a dictionary string, resolve this nodes platform dependend text.
			string platformText = (string)typeof(DictionaryNode).GetField(platformName).GetValue(node);
			// The platform field, found by reflection under platformName, replaces Text when it is
			// set; otherwise the default Text from the XML is kept, and a warning is logged only
			// for a leaf that has neither.
			if (platformText != default(string)) {
				node.Text = platformText;
			} else if (node.Text == null) {
				if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Couldn't parse " + node.Key + ", it has no platform dependent or default text!");
			}
		}
	}
	
	/// <summary>
	/// Example: "menu.play" finds the root child whose Name is "menu", then that node's child whose
	/// Key is "play"; a key without dots searches the root's children by Key. Failures return
	/// "-name?-" for a missing child list, "*name?*" for a missing node and "*text_name*" for empty
	/// text.
	/// </summary>
	public static string GetText(string key, bool showWarnings = true)
	{
		if (_dictionary==null)
			initDictionay();

		// Every segment except the last is a container Name; the last segment is a leaf Key.
		String[] keys = key.Split('.');

		DictionaryNode foundParentNode = _dictionary.DictionaryNode;
		for (int i = 0; i < keys.Length - 1; i++) {
			if (foundParentNode.Children == null) {
				if (showWarnings && DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning(keys[i] + " is no Node container! Full key: " + key);
				return "-" + keys[i] + "?-";
			}

			foundParentNode = foundParentNode.Children.Find(x => x.Name != null && x.Name.Equals(keys[i]));
			if (foundParentNode == null) {
				if (showWarnings && DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Node container with Name '"+ keys[i] + "' doesn't exist in the Dictionary! Full key: " + key);
				return "*" + keys[i] + "?*";
			}
		}

		string lastKey = keys[keys.Length-1];

		DictionaryNode foundNode = foundParentNode.Children.Find(x => x.Key != null && x.Key.Equals(lastKey));
		if (foundNode == null) {
			if (showWarnings && DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Node with Name " + lastKey + "' doesn't exist in the Dictionary! Full key: " + key);
			return "*" + lastKey + "?*";
		}
		if(foundNode.Text.Equals(String.Empty))
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Node with key " + lastKey + " has empty text field.");
			return "*text_" + lastKey+ "*";
		}
		
        // Turns the two-character backslash-n sequence stored in the XML into a real newline.
        return foundNode.Text.Replace("\\n", '\n'.ToString());
	}

	/// <summary>
	/// Example: the text "You have [coins] coins" with new DictionaryTextVariable("coins", 5) gives
	/// "You have 5 coins"; tags are replaced in order, so a value that contains a later tag's
	/// brackets is replaced again.
	/// </summary>
	public static string GetDynamicText(string key, params DictionaryTextVariable[] tags)
	{
		if (_dictionary == null)
			initDictionay();
		
		// GetText already returns marker strings on failure, so a missing key arrives here as text
		// such as "*key?*".
		string outputText = GetText(key);

		// invalid key
		if (outputText == null) {
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Not text found with key " + key);
			return "*text_" + key+ "*";
		}

		string originalText = outputText;
		foreach (DictionaryTextVariable variable in tags) {
			// This check looks for the bare key, while the replacement below needs the key wrapped
			// in square brackets.
			if (!outputText.Contains(variable.key)) {
				if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Tag [" + variable.key + "] doesn't exist in Dictionary tag '" + key + "': " + originalText);
			}
            // The value goes through ToString, so any object can be passed in.
            outputText = outputText.Replace("[" + variable.key + "]", variable.name.ToString());
		}

		if(outputText.Equals(String.Empty))
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Node with key " + key + " has empty text field.");
			return "*text_" + key+ "*";
		}

		// Repeats the newline conversion for any backslash-n sequences brought in by the inserted
		// values.
		return outputText.Replace("\\n", '\n'.ToString());
	}
	
	/// <summary>
	/// Gets the image suffix based on the current language.
	/// For example, if the language is English, the suffix is an empty string.
	/// If the language is Spanish, the suffix is "_spanish"
	/// </summary>
	public static string GetImageSuffix()
	{
		if (_dictionary == null)
		{
			initDictionay();
		}
		
		// Uses the Language string read from the XML rather than the language enum, so the suffix
		// follows whichever resource actually loaded.
		if (_dictionary.Language.Equals("English"))
			return string.Empty;
		else
			return "_"+_dictionary.Language.ToLower();
	}
}


/// <summary>
/// Root of the XML string table: one node tree plus the Version and Language values from the file.
/// </summary>
[Serializable]
public class StringDataDictionary
{
    public DictionaryNode DictionaryNode;
	public String Version;
	public String Language;
}


[Serializable]
public class ButtonData
{
	public String Id;
	public String Label;
}

/// <summary>
/// One tag substitution for GetDynamicText: key is the tag name without brackets, and name is the
/// value inserted.
/// </summary>
public class DictionaryTextVariable
{
	public String key;
	public object name;

	public DictionaryTextVariable(String key, object name)
	{
		this.key = key;
		this.name = name;
	}
}
