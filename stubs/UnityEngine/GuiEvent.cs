// Unity engine stand-in: IMGUI Event (current, type, mousePosition, keyCode, button, Use()), written from the game's callers.
namespace UnityEngine
{
	public sealed class Event
	{
		private static Event s_Current;

		private EventType m_Type;
		// Where the mouse is, in GUI coordinates of the whole screen (top left origin, before groups and GUI.matrix).
		internal Vector2 screenMousePosition;

		public Vector2 delta;
		public int button;
		public int clickCount;
		public KeyCode keyCode;
		public char character;
		public EventModifiers modifiers;

		public Event()
		{
			m_Type = EventType.Ignore;
		}

		internal Event(EventType type)
		{
			m_Type = type;
		}

		// The event being processed by OnGUI. Setting it (the frame loop does, once per event) starts a new GUI pass.
		public static Event current
		{
			get
			{
				// Outside a GUI pass this stub makes a Layout event, unlike Unity, where
				// Event.current is null outside OnGUI.
				if (s_Current == null)
				{
					s_Current = new Event(EventType.Layout);
				}
				return s_Current;
			}
			set
			{
				s_Current = value;
				GUI.BeginEventPass();
			}
		}

		public EventType type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		// In the coordinates of the current GUI group (and GUI.matrix), as OnGUI code sees it.
		public Vector2 mousePosition
		{
			get { return this == s_Current ? GUI.ScreenToLocal(screenMousePosition) : screenMousePosition; }
			set { screenMousePosition = this == s_Current ? GUI.LocalToScreen(value) : value; }
		}

		public bool isMouse
		{
			get { return m_Type == EventType.MouseDown || m_Type == EventType.MouseUp || m_Type == EventType.MouseMove || m_Type == EventType.MouseDrag || m_Type == EventType.ContextClick; }
		}

		public bool isKey
		{
			get { return m_Type == EventType.KeyDown || m_Type == EventType.KeyUp; }
		}

		// Marks the event as handled: later controls and scripts see EventType.Used.
		public void Use()
		{
			if (m_Type == EventType.Repaint || m_Type == EventType.Layout)
			{
				Debug.LogWarning("Event.Use() should not be called for events of type " + m_Type);
			}
			m_Type = EventType.Used;
		}

		public override string ToString()
		{
			if (isKey)
			{
				return "Event:" + m_Type + "   Character:" + (int)character + "   Modifiers:" + modifiers + "   KeyCode:" + keyCode;
			}
			if (isMouse)
			{
				return "Event: " + m_Type + "   Position: " + screenMousePosition + " Modifiers: " + modifiers;
			}
			return "Event: " + m_Type;
		}
	}
}
