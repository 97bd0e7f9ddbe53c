// Unity engine stand-in: GUILayout, a one-pass flow layout (areas, horizontal/vertical groups, scroll views) that gives each control a rect and hands it to GUI, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUILayout
	{
		// Gap between two consecutive controls of a group.
		internal const float Spacing = 4f;
		private const float SliderHeight = 12f;
		private const float MinSliderWidth = 50f;

		private enum GroupKind
		{
			Vertical,
			Horizontal,
			Area,
			ScrollView
		}

		// One open layout group. Positions are in the coordinates of the GUI group it was opened in.
		private class LayoutGroup
		{
			public GroupKind kind;
			public float x, y;
			// Width the group offers its controls (vertical groups stretch controls to it); 0 when unknown.
			public float width;
			// Fixed height (areas, scroll views, Height option); 0 when it grows with its content.
			public float height;
			public float fixedWidth;
			public float cursor;
			public float extent;
			public bool any;
			// scroll views
			public int scrollId;
			public Rect viewRect;

			public bool Horizontal
			{
				get { return kind == GroupKind.Horizontal; }
			}
		}

		private static readonly List<LayoutGroup> s_Groups = new List<LayoutGroup>();
		// content size of each scroll view at the end of its last pass, by control id
		private static readonly Dictionary<int, Vector2> s_ScrollContent = new Dictionary<int, Vector2>();

		internal static void BeginEventPass()
		{
			s_Groups.Clear();
		}

		private static LayoutGroup Current
		{
			get
			{
				if (s_Groups.Count == 0)
				{
					// controls outside any area flow down from the top left of the screen
					LayoutGroup root = new LayoutGroup();
					root.kind = GroupKind.Vertical;
					root.width = Screen.width;
					s_Groups.Add(root);
				}
				return s_Groups[s_Groups.Count - 1];
			}
		}

		// ---------------------------------------------------------------- options

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height);
		}

		private static float Option(GUILayoutOption[] options, GUILayoutOption.Type type)
		{
			float result = -1f;
			if (options != null)
			{
				foreach (GUILayoutOption o in options)
				{
					if (o != null && o.type == type)
					{
						result = o.value;
					}
				}
			}
			return result;
		}

		// ---------------------------------------------------------------- placing

		// Where the next control of the group goes.
		private static Vector2 NextPosition(LayoutGroup g)
		{
			float gap = g.any ? Spacing : 0f;
			if (g.Horizontal)
			{
				return new Vector2(g.x + g.cursor + gap, g.y);
			}
			return new Vector2(g.x, g.y + g.cursor + gap);
		}

		// Width the group leaves for its next control; 0 when unknown.
		private static float AvailableWidth(LayoutGroup g)
		{
			if (!g.Horizontal)
			{
				return g.width;
			}
			if (g.width <= 0f)
			{
				return 0f;
			}
			return Math.Max(0f, g.width - g.cursor - (g.any ? Spacing : 0f));
		}

		// Height left below the given y inside the nearest group of fixed height (an area, or a group with
		// a Height option), or the screen; 0 inside a scroll view, whose content may grow without bound.
		private static float AvailableHeight(float atY)
		{
			for (int i = s_Groups.Count - 1; i >= 0; i--)
			{
				LayoutGroup g = s_Groups[i];
				if (g.kind == GroupKind.ScrollView)
				{
					return 0f;
				}
				if (g.height > 0f)
				{
					return Math.Max(0f, g.y + g.height - atY);
				}
			}
			return Math.Max(0f, Screen.height - atY);
		}

		private static Rect Place(LayoutGroup g, float w, float h)
		{
			Vector2 p = NextPosition(g);
			if (g.any)
			{
				g.cursor += Spacing;
			}
			if (g.Horizontal)
			{
				g.cursor += w;
				g.extent = Math.Max(g.extent, h);
			}
			else
			{
				g.cursor += h;
				g.extent = Math.Max(g.extent, w);
			}
			g.any = true;
			return new Rect(p.x, p.y, w, h);
		}

		// The rect of a control with the given content and style: stretched across vertical groups,
		// its own size in horizontal ones, Width/Height options win.
		private static Rect ControlRect(GUIContent content, GUIStyle style, bool stretch, GUILayoutOption[] options)
		{
			LayoutGroup g = Current;
			Vector2 natural = style.CalcSize(content);
			float w = Option(options, GUILayoutOption.Type.fixedWidth);
			if (w < 0f)
			{
				float available = AvailableWidth(g);
				if (stretch && !g.Horizontal && available > 0f)
				{
					w = available;
				}
				else
				{
					w = available > 0f ? Math.Min(natural.x, available) : natural.x;
				}
			}
			float h = Option(options, GUILayoutOption.Type.fixedHeight);
			if (h < 0f)
			{
				h = style.wordWrap ? style.CalcHeight(content, w) : natural.y;
			}
			return Place(g, w, h);
		}

		// ---------------------------------------------------------------- groups

		public static void BeginArea(Rect screenRect)
		{
			GUI.BeginGroup(screenRect);
			LayoutGroup g = new LayoutGroup();
			g.kind = GroupKind.Area;
			g.width = screenRect.width;
			g.height = screenRect.height;
			s_Groups.Add(g);
		}

		public static void EndArea()
		{
			if (Pop(GroupKind.Area) != null)
			{
				GUI.EndGroup();
			}
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			BeginGroup(GroupKind.Horizontal, options);
		}

		public static void EndHorizontal()
		{
			EndGroup(GroupKind.Horizontal);
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
			BeginGroup(GroupKind.Vertical, options);
		}

		public static void EndVertical()
		{
			EndGroup(GroupKind.Vertical);
		}

		private static void BeginGroup(GroupKind kind, GUILayoutOption[] options)
		{
			LayoutGroup parent = Current;
			Vector2 p = NextPosition(parent);
			LayoutGroup g = new LayoutGroup();
			g.kind = kind;
			g.x = p.x;
			g.y = p.y;
			g.fixedWidth = Option(options, GUILayoutOption.Type.fixedWidth);
			g.width = g.fixedWidth >= 0f ? g.fixedWidth : AvailableWidth(parent);
			float h = Option(options, GUILayoutOption.Type.fixedHeight);
			g.height = h >= 0f ? h : 0f;
			s_Groups.Add(g);
		}

		private static void EndGroup(GroupKind kind)
		{
			LayoutGroup g = Pop(kind);
			if (g == null)
			{
				return;
			}
			float w;
			float h;
			if (g.Horizontal)
			{
				w = g.cursor;
				h = g.extent;
			}
			else
			{
				w = g.extent;
				h = g.cursor;
			}
			if (g.fixedWidth >= 0f)
			{
				w = g.fixedWidth;
			}
			if (g.height > 0f)
			{
				h = g.height;
			}
			Place(Current, w, h);
		}

		private static LayoutGroup Pop(GroupKind kind)
		{
			if (s_Groups.Count == 0 || s_Groups[s_Groups.Count - 1].kind != kind)
			{
				Debug.LogError("GUILayout: mismatched layout group, End" + kind + " does not close the group that is open.");
				if (s_Groups.Count == 0)
				{
					return null;
				}
			}
			LayoutGroup g = s_Groups[s_Groups.Count - 1];
			s_Groups.RemoveAt(s_Groups.Count - 1);
			return g;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			LayoutGroup parent = Current;
			Vector2 p = NextPosition(parent);
			float w = Option(options, GUILayoutOption.Type.fixedWidth);
			if (w < 0f)
			{
				w = AvailableWidth(parent);
				if (w <= 0f)
				{
					w = Math.Max(0f, Screen.width - p.x);
				}
			}
			float h = Option(options, GUILayoutOption.Type.fixedHeight);
			if (h < 0f)
			{
				h = AvailableHeight(p.y);
				if (h <= 0f)
				{
					h = 100f;
				}
			}
			Rect view = new Rect(p.x, p.y, w, h);
			int id = GUI.NextControlID();

			// content dragged under the finger scrolls it, the wheel too
			Vector2 content;
			s_ScrollContent.TryGetValue(id, out content);
			Event e = Event.current;
			if (e.type == EventType.MouseDrag && GUI.enabled && (GUIUtility.hotControl == id || (GUIUtility.hotControl == 0 && GUI.MouseIn(view))))
			{
				GUIUtility.hotControl = id;
				scrollPosition -= e.delta;
				e.Use();
			}
			else if (e.type == EventType.ScrollWheel && GUI.MouseIn(view))
			{
				scrollPosition += e.delta * 20f;
				e.Use();
			}
			else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
			{
				GUIUtility.hotControl = 0;
				e.Use();
			}
			scrollPosition.x = Math.Max(0f, Math.Min(scrollPosition.x, content.x - w));
			scrollPosition.y = Math.Max(0f, Math.Min(scrollPosition.y, content.y - h));

			GUI.PushClip(view, scrollPosition);
			LayoutGroup g = new LayoutGroup();
			g.kind = GroupKind.ScrollView;
			g.width = w;
			g.height = h;
			g.scrollId = id;
			g.viewRect = view;
			s_Groups.Add(g);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			LayoutGroup g = Pop(GroupKind.ScrollView);
			if (g == null)
			{
				return;
			}
			GUI.PopClip();
			s_ScrollContent[g.scrollId] = new Vector2(g.extent, g.cursor);
			Place(Current, g.viewRect.width, g.viewRect.height);
		}

		public static void Space(float pixels)
		{
			LayoutGroup g = Current;
			g.cursor += pixels;
		}

		// ---------------------------------------------------------------- controls

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Label(GUIContent.Temp(text), GUI.skin.label, options);
		}

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.Label(ControlRect(content, style, true, options), content, style);
		}

		public static void Box(string text, params GUILayoutOption[] options)
		{
			Box(GUIContent.Temp(text), GUI.skin.box, options);
		}

		public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.Box(ControlRect(content, style, true, options), content, style);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return Button(GUIContent.Temp(text), GUI.skin.button, options);
		}

		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Button(ControlRect(content, style, true, options), content, style);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			return Toggle(value, GUIContent.Temp(text), GUI.skin.toggle, options);
		}

		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Toggle(ControlRect(content, style, false, options), value, content, style);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			LayoutGroup g = Current;
			float w = Option(options, GUILayoutOption.Type.fixedWidth);
			if (w < 0f)
			{
				w = Math.Max(MinSliderWidth, AvailableWidth(g));
			}
			float h = Option(options, GUILayoutOption.Type.fixedHeight);
			if (h < 0f)
			{
				h = SliderHeight;
			}
			return GUI.HorizontalSlider(Place(g, w, h), value, leftValue, rightValue);
		}
	}
}
