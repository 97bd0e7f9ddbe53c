// Unity engine stand-in: the text and font assets (Font with its material, TextAsset), written from the game's callers.
using System.Text;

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

	// A text file of the project's Resources: its text, or its raw bytes.
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;
		private readonly string m_Text;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			m_Text = text ?? string.Empty;
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		// A file's bytes as they are (binary data keeps every byte; text is read as UTF-8).
		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes ?? new byte[0];
			int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
			m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
		}

		public string text
		{
			get { return m_Text; }
		}

		public byte[] bytes
		{
			get { return (byte[])m_Bytes.Clone(); }
		}

		public override string ToString()
		{
			return m_Text;
		}
	}
}
