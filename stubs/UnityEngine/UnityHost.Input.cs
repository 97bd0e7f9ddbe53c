// Unity engine stand-in: the host's input and draw-list half of UnityHost (queued clicks, drags, pinches, keys, tilt, location; the GUI events of each frame; what the last frame drew), used by the player and the tests; nothing in src/ calls it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		// One thing the GUI drew in a frame: its kind (Label, Button, Box, Texture, Toggle, Slider, TextField),
		// text, texture name, and rect in screen GUI coordinates (top left origin, groups and GUI.matrix applied).
		public class DrawItem
		{
			public string Kind;
			public string Text;
			public string Texture;
			public Rect Rect;

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(Kind);
				if (!string.IsNullOrEmpty(Text))
				{
					sb.Append(" \"").Append(Text.Replace("\n", "\\n")).Append('"');
				}
				if (Texture != null)
				{
					sb.Append(" [").Append(Texture).Append(']');
				}
				sb.Append(" (").Append(Number(Rect.x)).Append(", ").Append(Number(Rect.y)).Append(", ")
					.Append(Number(Rect.width)).Append(" x ").Append(Number(Rect.height)).Append(')');
				return sb.ToString();
			}
		}

		// Frames the finger takes for a drag or a pinch, between touching down and lifting.
		public static int GestureMoveSteps = 5;

		private static readonly Queue<Action> s_InputSteps = new Queue<Action>();
		private static readonly List<Event> s_FrameEvents = new List<Event>();
		private static List<DrawItem> s_FrameDrawList;
		private static List<DrawItem> s_LastDrawList = new List<DrawItem>();

		// ---------------------------------------------------------------- frame loop

		internal static void InputBeginFrame()
		{
			Input.BeginFrame();
			s_FrameEvents.Clear();
			if (s_InputSteps.Count > 0)
			{
				s_InputSteps.Dequeue()();
			}
		}

		// The events OnGUI gets this frame: Layout, the frame's mouse and key events, Repaint.
		// The frame's draw list is what the GUI calls of the Repaint event draw.
		internal static List<Event> GuiEventsForFrame()
		{
			List<Event> events = new List<Event>();
			events.Add(MakeEvent(EventType.Layout));
			events.AddRange(s_FrameEvents);
			events.Add(MakeEvent(EventType.Repaint));
			s_FrameEvents.Clear();
			s_FrameDrawList = new List<DrawItem>();
			return events;
		}

		internal static void InputEndFrame()
		{
			Input.EndFrame();
			if (s_FrameDrawList != null)
			{
				s_LastDrawList = s_FrameDrawList;
				s_FrameDrawList = null;
			}
		}

		internal static void RecordDraw(string kind, Rect screenRect, string text, Texture texture)
		{
			if (s_FrameDrawList == null)
			{
				return;
			}
			DrawItem item = new DrawItem();
			item.Kind = kind;
			item.Text = text ?? string.Empty;
			item.Texture = texture != null ? texture.name : null;
			item.Rect = screenRect;
			s_FrameDrawList.Add(item);
		}

		internal static void ResetInput()
		{
			s_InputSteps.Clear();
			s_FrameEvents.Clear();
			s_FrameDrawList = null;
			s_LastDrawList = new List<DrawItem>();
			Input.ResetState();
			Screen.Reset();
			TouchScreenKeyboard.Reset();
			GUI.ResetState();
			Event.current = null;
		}

		// ---------------------------------------------------------------- what the player does

		// Queued input not played yet (one step per frame).
		public static bool InputPending
		{
			get { return s_InputSteps.Count > 0; }
		}

		// Tap at a GUI point (top left origin): press on one frame, release on the next.
		public static void Click(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			s_InputSteps.Enqueue(delegate { Press(p); });
			s_InputSteps.Enqueue(delegate { Release(p); });
		}

		// Press at (x1, y1), move to (x2, y2) over GestureMoveSteps frames, release there.
		public static void Drag(float x1, float y1, float x2, float y2)
		{
			Drag(new Vector2(x1, y1), new Vector2(x2, y2));
		}

		// Press at the first point, move through the others in turn (GestureMoveSteps frames each leg), release at the last.
		public static void Drag(params Vector2[] path)
		{
			int steps = Math.Max(1, GestureMoveSteps);
			Vector2 start = path[0], end = path[path.Length - 1];
			s_InputSteps.Enqueue(delegate { Press(start); });
			for (int leg = 1; leg < path.Length; leg++)
			{
				Vector2 from = path[leg - 1], to = path[leg];
				for (int i = 1; i <= steps; i++)
				{
					Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
					s_InputSteps.Enqueue(delegate { MoveTo(p); });
				}
			}
			s_InputSteps.Enqueue(delegate { Release(end); });
		}

		// Two fingers around the middle of the screen move apart (d > 0) or together (d < 0) by d pixels.
		public static void Pinch(float d)
		{
			int steps = Math.Max(1, GestureMoveSteps);
			s_InputSteps.Enqueue(delegate { PinchStep(d, 0, steps, TouchPhase.Began); });
			for (int i = 1; i <= steps; i++)
			{
				int step = i;
				s_InputSteps.Enqueue(delegate { PinchStep(d, step, steps, TouchPhase.Moved); });
			}
			s_InputSteps.Enqueue(delegate { PinchStep(d, steps, steps, TouchPhase.Ended); });
		}

		// Press a key on one frame, release it on the next.
		public static void Key(KeyCode key)
		{
			s_InputSteps.Enqueue(delegate { KeyPress(key); });
			s_InputSteps.Enqueue(delegate { KeyRelease(key); });
		}

		// Input.acceleration from now on, in g.
		public static void Tilt(float x, float y, float z)
		{
			Vector3 a = new Vector3(x, y, z);
			s_InputSteps.Enqueue(delegate { Input.accelerationValue = a; });
		}

		// The device's GPS position from now on; a started LocationService then runs.
		public static void Location(float latitude, float longitude)
		{
			s_InputSteps.Enqueue(delegate { Input.location.SetLocation(latitude, longitude); });
		}

		// The display's size (the game renders at it until it calls Screen.SetResolution); default 1280x720.
		public static void SetScreenSize(int width, int height)
		{
			Screen.SetDisplay(width, height, Screen.dpi);
		}

		// ---------------------------------------------------------------- what the last frame drew

		public static IReadOnlyList<DrawItem> LastDrawList
		{
			get { return s_LastDrawList; }
		}

		public static string DescribeScreen()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("screen ").Append(Screen.width).Append('x').Append(Screen.height).Append(", ")
				.Append(s_LastDrawList.Count).Append(s_LastDrawList.Count == 1 ? " item" : " items").Append('\n');
			foreach (DrawItem item in s_LastDrawList)
			{
				sb.Append("  ").Append(item.ToString().Replace('\n', ' ')).Append('\n');
			}
			return sb.ToString();
		}

		private static string Number(float v)
		{
			return Math.Round(v, 1).ToString("0.#", CultureInfo.InvariantCulture);
		}

		// ---------------------------------------------------------------- the steps

		private static Event MakeEvent(EventType type)
		{
			Event e = new Event(type);
			e.screenMousePosition = Input.guiMousePosition;
			e.modifiers = Modifiers();
			return e;
		}

		private static EventModifiers Modifiers()
		{
			EventModifiers m = EventModifiers.None;
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				m |= EventModifiers.Shift;
			}
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				m |= EventModifiers.Control;
			}
			if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
			{
				m |= EventModifiers.Alt;
			}
			if (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))
			{
				m |= EventModifiers.Command;
			}
			return m;
		}

		// GUI point (top left) -> screen pixel (bottom left), as touches report positions.
		private static Vector2 ToScreenPixels(Vector2 gui)
		{
			return new Vector2(gui.x, Screen.height - gui.y);
		}

		private static void Press(Vector2 p)
		{
			Input.guiMousePosition = p;
			Input.lastMouseDownPosition = p;
			Input.mouseHeld = true;
			Input.mouseWentDown = true;
			Event e = MakeEvent(EventType.MouseDown);
			e.button = 0;
			e.clickCount = 1;
			s_FrameEvents.Add(e);
			SetTouch(0, ToScreenPixels(p), Vector2.zero, TouchPhase.Began);
		}

		private static void MoveTo(Vector2 p)
		{
			Vector2 delta = p - Input.guiMousePosition;
			Input.guiMousePosition = p;
			Event e = MakeEvent(EventType.MouseDrag);
			e.button = 0;
			e.delta = delta;
			s_FrameEvents.Add(e);
			SetTouch(0, ToScreenPixels(p), new Vector2(delta.x, -delta.y), TouchPhase.Moved);
		}

		private static void Release(Vector2 p)
		{
			Vector2 delta = p - Input.guiMousePosition;
			Input.guiMousePosition = p;
			Input.mouseHeld = false;
			Input.mouseWentUp = true;
			Event e = MakeEvent(EventType.MouseUp);
			e.button = 0;
			e.clickCount = 1;
			s_FrameEvents.Add(e);
			SetTouch(0, ToScreenPixels(p), new Vector2(delta.x, -delta.y), TouchPhase.Ended);
		}

		// Fingers 0 (left) and 1 (right) on a horizontal line through the screen's middle; the gap
		// between them grows by d over the steps. No mouse events: two fingers are no click.
		private static void PinchStep(float d, int step, int steps, TouchPhase phase)
		{
			float startGap = d >= 0f ? 200f : Math.Max(200f, -d + 100f);
			float gap = startGap + d * step / steps;
			float previousGap = step > 0 ? startGap + d * (step - 1) / steps : gap;
			if (phase == TouchPhase.Ended)
			{
				previousGap = gap;
			}
			Vector2 center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			float moved = (gap - previousGap) * 0.5f;
			SetTouch(0, new Vector2(center.x - gap * 0.5f, center.y), new Vector2(-moved, 0f), phase);
			SetTouch(1, new Vector2(center.x + gap * 0.5f, center.y), new Vector2(moved, 0f), phase);
		}

		private static void SetTouch(int fingerId, Vector2 position, Vector2 delta, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = fingerId;
			t.position = position;
			t.rawPosition = position;
			t.deltaPosition = delta;
			t.deltaTime = Time.deltaTime;
			t.tapCount = 1;
			t.phase = phase;
			for (int i = 0; i < Input.touchList.Count; i++)
			{
				if (Input.touchList[i].fingerId == fingerId)
				{
					Input.touchList[i] = t;
					return;
				}
			}
			Input.touchList.Add(t);
		}

		private static void KeyPress(KeyCode key)
		{
			Input.keysHeld.Add(key);
			Input.keysWentDown.Add(key);
			Event e = MakeEvent(EventType.KeyDown);
			e.keyCode = key;
			e.character = KeyNames.CharacterOf(key);
			s_FrameEvents.Add(e);
			TouchScreenKeyboard.TypeKey(key);
		}

		private static void KeyRelease(KeyCode key)
		{
			Input.keysHeld.Remove(key);
			Input.keysWentUp.Add(key);
			Event e = MakeEvent(EventType.KeyUp);
			e.keyCode = key;
			s_FrameEvents.Add(e);
		}
	}
}
