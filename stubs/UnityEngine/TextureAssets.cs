// Unity engine stand-in: the text and font assets (Font with its material, TextAsset), written from the game's callers.

namespace UnityEngine
{
	public sealed class Font : Object
	{
		private Material m_Material;

		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		// The material text in this font is drawn with (the font's glyph texture and the text shader).
		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material(Shader.Find("GUI/Text Shader"));
					m_Material.name = "Font Material";
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	// A text file of the project's Resources: its text.
	public class TextAsset : Object
	{
		private readonly string m_Text;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			m_Text = text ?? string.Empty;
		}

		public string text
		{
			get { return m_Text; }
		}

		public override string ToString()
		{
			return m_Text;
		}
	}
}
