// Unity engine stand-in: IMGUI styles and content (GUIStyle, GUIStyleState, GUIContent, GUISkin, GUILayoutOption), written from the game's callers.
using System;

namespace UnityEngine
{
	public class GUIContent
	{
		public static readonly GUIContent none = new GUIContent(string.Empty);

		private string m_Text = string.Empty;

		public Texture image;

		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(Texture image)
		{
			this.image = image;
		}

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		internal static GUIContent Temp(string text)
		{
			return new GUIContent(text);
		}

		internal static GUIContent Temp(Texture image)
		{
			return new GUIContent(image);
		}
	}

	public class GUIStyleState
	{
		public Color textColor = new Color(0f, 0f, 0f, 1f);

		public GUIStyleState()
		{
		}
	}

	// A style: how a control's content is placed. Sizes are measured with a fixed character width
	// (0.6 x font size, 12 px when fontSize is 0) and a line height of 1.25 x font size.
	public class GUIStyle
	{
		internal const int DefaultFontSize = 12;

		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize;
		public bool wordWrap;
		public float fixedWidth;
		public float fixedHeight;
		// Space between the edge of the control and its content (left+right, top+bottom).
		internal float paddingX;
		internal float paddingY;

		public GUIStyle()
		{
		}

		internal GUIStyle(string name, TextAnchor alignment, bool wordWrap, float paddingX, float paddingY)
		{
			this.name = name;
			this.alignment = alignment;
			this.wordWrap = wordWrap;
			this.paddingX = paddingX;
			this.paddingY = paddingY;
		}

		public float lineHeight
		{
			get { return (float)Math.Round(EffectiveFontSize * 1.25f); }
		}

		internal float charWidth
		{
			get { return EffectiveFontSize * 0.6f; }
		}

		private int EffectiveFontSize
		{
			get { return fontSize > 0 ? fontSize : DefaultFontSize; }
		}

		/// <summary>
		/// Unity measures text with the font's own glyph widths and line spacing. Here every
		/// character counts the same width, so proportional text is sized only roughly, and
		/// wrapping in CalcHeight is estimated the same way.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			float w = 0f;
			float h = 0f;
			if (content != null)
			{
				string[] lines = SplitLines(content.text);
				int longest = 0;
				foreach (string line in lines)
				{
					longest = Math.Max(longest, line.Length);
				}
				if (content.text.Length > 0)
				{
					w = longest * charWidth;
					h = lines.Length * lineHeight;
				}
				if (content.image != null)
				{
					w += content.image.width;
					h = Math.Max(h, content.image.height);
				}
			}
			w += paddingX;
			h += paddingY;
			if (fixedWidth > 0f)
			{
				w = fixedWidth;
			}
			if (fixedHeight > 0f)
			{
				h = fixedHeight;
			}
			return new Vector2(w, h);
		}

		// Height of the content laid out in the given width (wrapped at word boundaries when wordWrap is set).
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0f)
			{
				return fixedHeight;
			}
			float h = 0f;
			if (content != null)
			{
				if (content.text.Length > 0)
				{
					h = CountLines(content.text, width - paddingX) * lineHeight;
				}
				if (content.image != null)
				{
					h = Math.Max(h, content.image.height);
				}
			}
			return h + paddingY;
		}

		internal int CountLines(string text, float width)
		{
			string[] lines = SplitLines(text);
			if (!wordWrap || width <= 0f)
			{
				return lines.Length;
			}
			int perLine = Math.Max(1, (int)(width / charWidth));
			int count = 0;
			foreach (string line in lines)
			{
				count += WrappedLineCount(line, perLine);
			}
			return count;
		}

		private static int WrappedLineCount(string line, int perLine)
		{
			if (line.Length <= perLine)
			{
				return 1;
			}
			int count = 0;
			int pos = 0;
			while (pos < line.Length)
			{
				count++;
				int remaining = line.Length - pos;
				if (remaining <= perLine)
				{
					break;
				}
				int cut = line.LastIndexOf(' ', pos + perLine, perLine + 1);
				if (cut <= pos)
				{
					cut = pos + perLine;
				}
				else
				{
					cut++;
				}
				pos = cut;
			}
			return count;
		}

		private static string[] SplitLines(string text)
		{
			return (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
		}

		public override string ToString()
		{
			return "GUIStyle '" + name + "'";
		}
	}

	// The look of the GUI controls; GUI.skin holds the one in use.
	public class GUISkin : ScriptableObject
	{
		/// <summary>
		/// This skin has only six styles, with set paddings and no background textures. Unity's
		/// GUISkin also has styles such as textField, textArea, window and the scrollbars.
		/// </summary>
		private GUIStyle m_box = new GUIStyle("box", TextAnchor.UpperCenter, false, 12f, 6f);
		private GUIStyle m_button = new GUIStyle("button", TextAnchor.MiddleCenter, false, 12f, 6f);
		private GUIStyle m_toggle = new GUIStyle("toggle", TextAnchor.UpperLeft, false, 18f, 3f);
		private GUIStyle m_label = new GUIStyle("label", TextAnchor.UpperLeft, true, 6f, 6f);
		private GUIStyle m_horizontalSlider = new GUIStyle("horizontalslider", TextAnchor.UpperLeft, false, 0f, 12f);
		private GUIStyle m_horizontalSliderThumb = new GUIStyle("horizontalsliderthumb", TextAnchor.UpperLeft, false, 10f, 12f);

		public GUISkin()
		{
			name = "GameSkin";
			m_label.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
			m_button.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
			m_box.normal.textColor = new Color(0.8f, 0.8f, 0.8f, 1f);
			m_toggle.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
		}

		public GUIStyle box { get { return m_box; } set { m_box = value; } }
		public GUIStyle button { get { return m_button; } set { m_button = value; } }
		public GUIStyle toggle { get { return m_toggle; } set { m_toggle = value; } }
		public GUIStyle label { get { return m_label; } set { m_label = value; } }
		public GUIStyle horizontalSlider { get { return m_horizontalSlider; } set { m_horizontalSlider = value; } }
		public GUIStyle horizontalSliderThumb { get { return m_horizontalSliderThumb; } set { m_horizontalSliderThumb = value; } }
	}

	// A size option for GUILayout controls (GUILayout.Width / Height).
	public sealed class GUILayoutOption
	{
		/// <summary>
		/// Only the two fixed sizes are here. Unity's option types also cover minimum and maximum
		/// sizes and stretching.
		/// </summary>
		internal enum Type
		{
			fixedWidth,
			fixedHeight
		}

		internal readonly Type type;
		internal readonly float value;

		internal GUILayoutOption(Type type, float value)
		{
			this.type = type;
			this.value = value;
		}
	}
}
