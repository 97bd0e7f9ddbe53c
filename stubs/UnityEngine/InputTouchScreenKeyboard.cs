// Unity engine stand-in: TouchScreenKeyboard (+TouchScreenKeyboardType): the on-screen keyboard, typed into by the host's key presses, written from the game's callers.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}

	public class TouchScreenKeyboard
	{
		// the keyboard on screen, if any
		private static TouchScreenKeyboard s_Shown;

		private string m_Text;
		private bool m_Active;
		private readonly bool m_Multiline;

		private TouchScreenKeyboard(string text, bool multiline)
		{
			m_Text = text ?? string.Empty;
			m_Multiline = multiline;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return Open(text, TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			if (s_Shown != null)
			{
				s_Shown.m_Active = false;
			}
			TouchScreenKeyboard keyboard = new TouchScreenKeyboard(text, multiline);
			keyboard.m_Active = true;
			s_Shown = keyboard;
			return keyboard;
		}

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		// Setting it false hides the keyboard.
		public bool active
		{
			get { return m_Active; }
			set
			{
				m_Active = value;
				if (value)
				{
					s_Shown = this;
				}
				else if (s_Shown == this)
				{
					s_Shown = null;
				}
			}
		}

		public static bool visible
		{
			get { return s_Shown != null && s_Shown.m_Active; }
		}

		// A key pressed while the keyboard is up types into it: Return (single line) and Escape close it.
		internal static void TypeKey(KeyCode key)
		{
			TouchScreenKeyboard k = s_Shown;
			if (k == null || !k.m_Active)
			{
				return;
			}
			if (key == KeyCode.Backspace)
			{
				if (k.m_Text.Length > 0)
				{
					k.m_Text = k.m_Text.Substring(0, k.m_Text.Length - 1);
				}
			}
			else if (((key == KeyCode.Return || key == KeyCode.KeypadEnter) && !k.m_Multiline) || key == KeyCode.Escape)
			{
				k.active = false;
			}
			else
			{
				char c = KeyNames.CharacterOf(key);
				if (c != '\0')
				{
					k.m_Text += c;
				}
			}
		}

		internal static void Reset()
		{
			s_Shown = null;
		}
	}
}
