// Unity engine stand-in: immediate-mode GUI (GUI, GUIUtility) that draws nothing but records what each frame drew and answers clicks in control rects, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// A 2D affine map p -> (a*x + b*y + tx, c*x + d*y + ty): the part of GUI.matrix that acts on GUI coordinates.
	internal struct GuiAffine
	{
		public float a, b, c, d, tx, ty;

		public static GuiAffine Identity
		{
			get
			{
				GuiAffine m = new GuiAffine();
				m.a = 1f;
				m.d = 1f;
				return m;
			}
		}

		public static GuiAffine FromMatrix(Matrix4x4 m)
		{
			GuiAffine r = new GuiAffine();
			r.a = m.m00;
			r.b = m.m01;
			r.tx = m.m03;
			r.c = m.m10;
			r.d = m.m11;
			r.ty = m.m13;
			return r;
		}

		public Matrix4x4 ToMatrix()
		{
			Matrix4x4 m = Matrix4x4.identity;
			m.m00 = a;
			m.m01 = b;
			m.m03 = tx;
			m.m10 = c;
			m.m11 = d;
			m.m13 = ty;
			return m;
		}

		public Vector2 Apply(Vector2 p)
		{
			return new Vector2(a * p.x + b * p.y + tx, c * p.x + d * p.y + ty);
		}

		public Vector2 ApplyInverse(Vector2 p)
		{
			float det = a * d - b * c;
			if (det == 0f)
			{
				return new Vector2(float.NaN, float.NaN);
			}
			float x = p.x - tx;
			float y = p.y - ty;
			return new Vector2((d * x - b * y) / det, (-c * x + a * y) / det);
		}

		// first 'inner', then 'outer'
		public static GuiAffine Compose(GuiAffine outer, GuiAffine inner)
		{
			GuiAffine r = new GuiAffine();
			r.a = outer.a * inner.a + outer.b * inner.c;
			r.b = outer.a * inner.b + outer.b * inner.d;
			r.c = outer.c * inner.a + outer.d * inner.c;
			r.d = outer.c * inner.b + outer.d * inner.d;
			r.tx = outer.a * inner.tx + outer.b * inner.ty + outer.tx;
			r.ty = outer.c * inner.tx + outer.d * inner.ty + outer.ty;
			return r;
		}

		// p -> pivot + L * (p - pivot), L = [la lb; lc ld]
		public static GuiAffine AroundPivot(float la, float lb, float lc, float ld, Vector2 pivot)
		{
			GuiAffine r = new GuiAffine();
			r.a = la;
			r.b = lb;
			r.c = lc;
			r.d = ld;
			r.tx = pivot.x - (la * pivot.x + lb * pivot.y);
			r.ty = pivot.y - (lc * pivot.x + ld * pivot.y);
			return r;
		}
	}

	public class GUI
	{
		// One level of BeginGroup / scroll view: where its local (0,0) is and what it clips, both in
		// absolute GUI coordinates (before GUI.matrix).
		private struct ClipLevel
		{
			public Vector2 origin;
			public Rect clip;
		}

		private static readonly Rect Unclipped = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);

		private static readonly List<ClipLevel> s_Clips = new List<ClipLevel>();
		private static Color s_Color = Color.white;
		private static bool s_Enabled = true;
		private static int s_Depth;
		private static Matrix4x4 s_Matrix = Matrix4x4.identity;
		private static GuiAffine s_Affine = GuiAffine.Identity;
		private static GUISkin s_Skin;
		private static GUISkin s_DefaultSkin;
		private static int s_ControlCounter;

		public static bool changed;

		public static Color color
		{
			get { return s_Color; }
			set { s_Color = value; }
		}

		// Controls react to input only while enabled.
		public static bool enabled
		{
			get { return s_Enabled; }
			set { s_Enabled = value; }
		}

		public static int depth
		{
			get { return s_Depth; }
			set { s_Depth = value; }
		}

		// Maps GUI coordinates to the screen; only its 2D part (rotation, scale, shear, translation) is used.
		public static Matrix4x4 matrix
		{
			get { return s_Matrix; }
			set
			{
				s_Matrix = value;
				s_Affine = GuiAffine.FromMatrix(value);
			}
		}

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					s_Skin = DefaultSkin;
				}
				return s_Skin;
			}
			set { s_Skin = value != null ? value : DefaultSkin; }
		}

		internal static GUISkin DefaultSkin
		{
			get
			{
				if (s_DefaultSkin == null)
				{
					s_DefaultSkin = new GUISkin();
				}
				return s_DefaultSkin;
			}
		}

		// ---------------------------------------------------------------- state

		// A new event is being handed to OnGUI: no groups, fresh control numbering and layout.
		internal static void BeginEventPass()
		{
			s_Clips.Clear();
			s_ControlCounter = 0;
			changed = false;
			GUILayout.BeginEventPass();
		}

		// One script's OnGUI is about to run: it starts, as in Unity, with no groups, its own GUILayout
		// flow from the top left, the default skin, white colors, GUI enabled and the identity matrix.
		internal static void BeginOnGUI()
		{
			s_Clips.Clear();
			GUILayout.BeginEventPass();
			s_Skin = null;
			s_Color = Color.white;
			s_Enabled = true;
			s_Depth = 0;
			matrix = Matrix4x4.identity;
		}

		internal static void ResetState()
		{
			s_Clips.Clear();
			s_Color = Color.white;
			s_Enabled = true;
			s_Depth = 0;
			matrix = Matrix4x4.identity;
			s_Skin = null;
			s_DefaultSkin = null;
			s_ControlCounter = 0;
			changed = false;
			GUIUtility.ResetState();
			GUILayout.BeginEventPass();
		}

		internal static int NextControlID()
		{
			return ++s_ControlCounter;
		}

		private static Vector2 Origin
		{
			get { return s_Clips.Count > 0 ? s_Clips[s_Clips.Count - 1].origin : Vector2.zero; }
		}

		private static Rect CurrentClip
		{
			get { return s_Clips.Count > 0 ? s_Clips[s_Clips.Count - 1].clip : Unclipped; }
		}

		// ---------------------------------------------------------------- coordinates

		// Screen GUI point (top left origin) -> coordinates of the current group.
		internal static Vector2 ScreenToLocal(Vector2 screen)
		{
			Vector2 abs = s_Affine.ApplyInverse(screen);
			Vector2 o = Origin;
			return new Vector2(abs.x - o.x, abs.y - o.y);
		}

		internal static Vector2 LocalToScreen(Vector2 local)
		{
			Vector2 o = Origin;
			return s_Affine.Apply(new Vector2(local.x + o.x, local.y + o.y));
		}

		// Group-local point -> absolute GUI coordinates (before the matrix).
		internal static Vector2 Unclip(Vector2 local)
		{
			Vector2 o = Origin;
			return new Vector2(local.x + o.x, local.y + o.y);
		}

		internal static GuiAffine Affine
		{
			get { return s_Affine; }
			set
			{
				s_Affine = value;
				s_Matrix = value.ToMatrix();
			}
		}

		private static Rect ToAbsolute(Rect local)
		{
			Vector2 o = Origin;
			return new Rect(local.x + o.x, local.y + o.y, local.width, local.height);
		}

		private static Rect Intersect(Rect a, Rect b)
		{
			float x1 = Math.Max(a.x, b.x);
			float y1 = Math.Max(a.y, b.y);
			float x2 = Math.Min(a.x + a.width, b.x + b.width);
			float y2 = Math.Min(a.y + a.height, b.y + b.height);
			return new Rect(x1, y1, Math.Max(0f, x2 - x1), Math.Max(0f, y2 - y1));
		}

		private static bool Inside(Rect r, Vector2 p)
		{
			return p.x >= r.x && p.y >= r.y && p.x < r.x + r.width && p.y < r.y + r.height;
		}

		private static Rect AbsoluteToScreen(Rect abs)
		{
			Vector2 p1 = s_Affine.Apply(new Vector2(abs.x, abs.y));
			Vector2 p2 = s_Affine.Apply(new Vector2(abs.x + abs.width, abs.y));
			Vector2 p3 = s_Affine.Apply(new Vector2(abs.x, abs.y + abs.height));
			Vector2 p4 = s_Affine.Apply(new Vector2(abs.x + abs.width, abs.y + abs.height));
			float minX = Math.Min(Math.Min(p1.x, p2.x), Math.Min(p3.x, p4.x));
			float maxX = Math.Max(Math.Max(p1.x, p2.x), Math.Max(p3.x, p4.x));
			float minY = Math.Min(Math.Min(p1.y, p2.y), Math.Min(p3.y, p4.y));
			float maxY = Math.Max(Math.Max(p1.y, p2.y), Math.Max(p3.y, p4.y));
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		// Is a screen GUI point inside this group-local rect, and not clipped away by the enclosing groups?
		internal static bool HitTest(Rect local, Vector2 screenPoint)
		{
			Vector2 abs = s_Affine.ApplyInverse(screenPoint);
			return Inside(ToAbsolute(local), abs) && Inside(CurrentClip, abs);
		}

		internal static bool MouseIn(Rect local)
		{
			return HitTest(local, Event.current.screenMousePosition);
		}

		// Adds what a control drew to the frame's draw list (only the Repaint event draws).
		internal static void Record(string kind, Rect local, string text, Texture texture)
		{
			if (Event.current.type != EventType.Repaint || s_Color.a <= 0f)
			{
				return;
			}
			Rect visible = Intersect(ToAbsolute(local), CurrentClip);
			if (visible.width <= 0f || visible.height <= 0f)
			{
				return;
			}
			Rect screen = AbsoluteToScreen(visible);
			if (screen.x >= Screen.width || screen.y >= Screen.height || screen.x + screen.width <= 0f || screen.y + screen.height <= 0f)
			{
				return;
			}
			UnityHost.RecordDraw(kind, screen, text, texture);
		}

		// ---------------------------------------------------------------- groups

		public static void BeginGroup(Rect position)
		{
			PushClip(position, Vector2.zero);
		}

		public static void EndGroup()
		{
			PopClip();
		}

		// A clipped region whose content is shifted by -scroll (groups and scroll views).
		internal static void PushClip(Rect local, Vector2 scroll)
		{
			Rect abs = ToAbsolute(local);
			ClipLevel level = new ClipLevel();
			level.origin = new Vector2(abs.x - scroll.x, abs.y - scroll.y);
			level.clip = Intersect(abs, CurrentClip);
			s_Clips.Add(level);
		}

		internal static void PopClip()
		{
			if (s_Clips.Count == 0)
			{
				Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced (EndGroup without BeginGroup).");
				return;
			}
			s_Clips.RemoveAt(s_Clips.Count - 1);
		}

		// ---------------------------------------------------------------- controls

		public static void Label(Rect position, string text)
		{
			Label(position, GUIContent.Temp(text), skin.label);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Label(position, GUIContent.Temp(text), style);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			if (content == null || (content.text.Length == 0 && content.image == null))
			{
				return;
			}
			Record("Label", position, content.text, content.image);
		}

		public static void Box(Rect position, string text)
		{
			Box(position, GUIContent.Temp(text), skin.box);
		}

		public static void Box(Rect position, GUIContent content, GUIStyle style)
		{
			Record("Box", position, content != null ? content.text : string.Empty, content != null ? content.image : null);
		}

		public static bool Button(Rect position, string text)
		{
			return Button(position, GUIContent.Temp(text), skin.button);
		}

		public static bool Button(Rect position, GUIContent content)
		{
			return Button(position, content, skin.button);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return Button(position, GUIContent.Temp(image), style);
		}

		// True on the MouseUp whose position, and the position of the press before it, are in the rect.
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			NextControlID();
			if (content == null)
			{
				content = GUIContent.none;
			}
			return DoClickable(position, "Button", content.text, content.image);
		}

		private static bool DoClickable(Rect position, string kind, string text, Texture image)
		{
			Event e = Event.current;
			switch (e.type)
			{
				case EventType.MouseDown:
					if (s_Enabled && e.button == 0 && MouseIn(position))
					{
						e.Use();
					}
					break;
				case EventType.MouseUp:
					if (s_Enabled && e.button == 0 && MouseIn(position) && HitTest(position, Input.lastMouseDownPosition))
					{
						e.Use();
						changed = true;
						return true;
					}
					break;
				case EventType.Repaint:
					Record(kind, position, text, image);
					break;
			}
			return false;
		}

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			NextControlID();
			if (content == null)
			{
				content = GUIContent.none;
			}
			if (DoClickable(position, "Toggle", (value ? "[x] " : "[ ] ") + content.text, content.image))
			{
				return !value;
			}
			return value;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
		}

		// Pressing in the rect, then dragging, sets the value from the mouse's x across the rect.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			int id = NextControlID();
			Event e = Event.current;
			switch (e.type)
			{
				case EventType.MouseDown:
					if (s_Enabled && e.button == 0 && MouseIn(position))
					{
						GUIUtility.hotControl = id;
						value = SliderValueAt(position, leftValue, rightValue);
						changed = true;
						e.Use();
					}
					break;
				case EventType.MouseDrag:
					if (GUIUtility.hotControl == id)
					{
						value = SliderValueAt(position, leftValue, rightValue);
						changed = true;
						e.Use();
					}
					break;
				case EventType.MouseUp:
					if (GUIUtility.hotControl == id)
					{
						GUIUtility.hotControl = 0;
						e.Use();
					}
					break;
				case EventType.Repaint:
					Record("Slider", position, value.ToString("0.###", CultureInfo.InvariantCulture), null);
					break;
			}
			return value;
		}

		private static float SliderValueAt(Rect position, float leftValue, float rightValue)
		{
			if (position.width <= 0f)
			{
				return leftValue;
			}
			float t = (ScreenToLocal(Event.current.screenMousePosition).x - position.x) / position.width;
			t = Math.Max(0f, Math.Min(1f, t));
			return leftValue + (rightValue - leftValue) * t;
		}

		// nothing here asks for a control by its name
		public static void SetNextControlName(string name)
		{
		}

		// ---------------------------------------------------------------- textures

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			DrawTexture(position, image, scaleMode, true, 0f);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			if (Event.current.type != EventType.Repaint)
			{
				return;
			}
			if (image == null)
			{
				Debug.LogWarning("null texture passed to GUI.DrawTexture");
				return;
			}
			if (scaleMode == ScaleMode.ScaleToFit)
			{
				float aspect = imageAspect != 0f ? imageAspect : (image.height != 0 ? (float)image.width / image.height : 1f);
				float rectAspect = position.height != 0f ? position.width / position.height : aspect;
				if (aspect > rectAspect)
				{
					float h = position.width / aspect;
					position = new Rect(position.x, position.y + (position.height - h) * 0.5f, position.width, h);
				}
				else if (aspect < rectAspect)
				{
					float w = position.height * aspect;
					position = new Rect(position.x + (position.width - w) * 0.5f, position.y, w, position.height);
				}
			}
			Record("Texture", position, null, image);
		}
	}

	public class GUIUtility
	{
		public static int hotControl;
		private static string s_CopyBuffer = string.Empty;

		// The clipboard (TextEditor.Copy writes it).
		public static string systemCopyBuffer
		{
			get { return s_CopyBuffer; }
			set { s_CopyBuffer = value ?? string.Empty; }
		}

		internal static void ResetState()
		{
			hotControl = 0;
			s_CopyBuffer = string.Empty;
		}

		// Rotates everything drawn after this by 'angle' degrees (clockwise on screen) around the pivot (in current group coordinates).
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			double rad = angle * Math.PI / 180.0;
			float cos = (float)Math.Cos(rad);
			float sin = (float)Math.Sin(rad);
			Vector2 pivot = GUI.Unclip(pivotPoint);
			GUI.Affine = GuiAffine.Compose(GuiAffine.AroundPivot(cos, -sin, sin, cos, pivot), GUI.Affine);
		}

		// Scales everything drawn after this around the pivot (in current group coordinates).
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			Vector2 pivot = GUI.Unclip(pivotPoint);
			GUI.Affine = GuiAffine.Compose(GuiAffine.AroundPivot(scale.x, 0f, 0f, scale.y, pivot), GUI.Affine);
		}
	}
}
