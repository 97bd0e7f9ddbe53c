// Unity engine stand-in: Renderer (materials instanced per renderer, bounds from the transform), MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer, TextMesh, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class RenderUtil
	{
		// world axis-aligned bounds of a box (center, size) given in the transform's local space
		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 s = t.lossyScale;
			Vector3 r = t.right * (s.x * size.x * 0.5f), u = t.up * (s.y * size.y * 0.5f), f = t.forward * (s.z * size.z * 0.5f);
			Vector3 ext = new Vector3(
				Math.Abs(r.x) + Math.Abs(u.x) + Math.Abs(f.x),
				Math.Abs(r.y) + Math.Abs(u.y) + Math.Abs(f.y),
				Math.Abs(r.z) + Math.Abs(u.z) + Math.Abs(f.z));
			return new Bounds(t.TransformPoint(center), ext * 2f);
		}

		static Material defaultMaterial;
		// what GameObject.CreatePrimitive gives beside the components: the mesh and the default material
		internal static void SetUpPrimitive(GameObject go, PrimitiveType type)
		{
			Mesh mesh = Mesh.Primitive(type);
			MeshFilter filter = go.GetComponent<MeshFilter>();
			if (filter != null) filter.sharedMesh = mesh;
			MeshCollider collider = go.GetComponent<MeshCollider>();
			if (collider != null) collider.sharedMesh = mesh;
			if (!defaultMaterial) { defaultMaterial = new Material(Shader.Find("Diffuse")); defaultMaterial.name = "Default-Diffuse"; }
			MeshRenderer renderer = go.GetComponent<MeshRenderer>();
			if (renderer != null) renderer.sharedMaterial = defaultMaterial;
		}

		internal static Bounds PointsBounds(IList<Vector3> points)
		{
			if (points.Count == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Bounds b = new Bounds(points[0], Vector3.zero);
			for (int i = 1; i < points.Count; i++) b.Encapsulate(points[i]);
			return b;
		}
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		// the materials this renderer made its own (set through material(s) or instanced on read); tagged with
		// the instance id, so that a copy made by Instantiate shares them as plain shared materials, like Unity
		bool[] instanced = new bool[0];
		int instancedBy;

		public bool enabled { get; set; } = true;
		public bool isPartOfStaticBatch { get; internal set; }

		bool Owned(int i) { return instancedBy == GetInstanceID() && i < instanced.Length && instanced[i]; }
		void SetOwned(int i, bool value)
		{
			if (instancedBy != GetInstanceID()) { instanced = new bool[mats.Length]; instancedBy = GetInstanceID(); }
			if (instanced.Length != mats.Length) Array.Resize(ref instanced, mats.Length);
			instanced[i] = value;
		}
		Material Instance(int i)
		{
			if (i >= mats.Length) return null;
			if (mats[i] != null && !Owned(i))
			{
				Material copy = new Material(mats[i]);
				copy.name = mats[i].name + " (Instance)";
				mats[i] = copy;
				SetOwned(i, true);
			}
			return mats[i];
		}
		void SetFirst(Material m, bool own)
		{
			if (mats.Length == 0) mats = new Material[1];
			mats[0] = m;
			SetOwned(0, own);
		}
		void SetAll(Material[] value, bool own)
		{
			mats = value == null ? new Material[0] : (Material[])value.Clone();
			instanced = new bool[mats.Length];
			instancedBy = GetInstanceID();
			for (int i = 0; i < instanced.Length; i++) instanced[i] = own;
		}

		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { SetFirst(value, false); } }
		// reading makes a copy of the shared material that only this renderer uses
		public Material material { get { return Instance(0); } set { SetFirst(value, true); } }
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { SetAll(value, false); } }
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++) Instance(i);
				return (Material[])mats.Clone();
			}
			set { SetAll(value, true); }
		}

		// the box the renderer covers, in local space; none: a point at the transform
		internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.zero;
			return false;
		}
		public virtual Bounds bounds
		{
			get
			{
				Vector3 c, s;
				if (!LocalBox(out c, out s)) return new Bounds(transform.position, Vector3.zero);
				return RenderUtil.WorldBounds(transform, c, s);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override bool LocalBox(out Vector3 center, out Vector3 size)
		{
			TextMesh text = GetComponent<TextMesh>();
			if (text != null) return text.LocalBox(out center, out size);
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if (mesh != null)
			{
				Bounds b = mesh.bounds;
				center = b.center;
				size = b.size;
				return true;
			}
			return base.LocalBox(out center, out size);
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		internal override bool LocalBox(out Vector3 center, out Vector3 size)
		{
			if (sharedMesh == null) return base.LocalBox(out center, out size);
			center = sharedMesh.bounds.center;
			size = sharedMesh.bounds.size;
			return true;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		internal override bool LocalBox(out Vector3 center, out Vector3 size)
		{
			if (sprite == null) return base.LocalBox(out center, out size);
			center = sprite.bounds.center;
			size = sprite.bounds.size;
			return true;
		}
	}

	public class LineRenderer : Renderer
	{
		// a List (not an array) so that a copy made by Instantiate gets its own points
		List<Vector3> positions = new List<Vector3>();

		public bool useWorldSpace { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;

		public void SetVertexCount(int count)
		{
			if (count < 0) count = 0;
			while (positions.Count > count) positions.RemoveAt(positions.Count - 1);
			while (positions.Count < count) positions.Add(Vector3.zero);
		}
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

		public override Bounds bounds
		{
			get
			{
				if (positions.Count == 0) return new Bounds(transform.position, Vector3.zero);
				// The box spans only the points and ignores the line's width, unlike Unity, whose
				// bounds cover the drawn line.
				if (useWorldSpace) return RenderUtil.PointsBounds(positions);
				Bounds local = RenderUtil.PointsBounds(positions);
				return RenderUtil.WorldBounds(transform, local.center, local.size);
			}
		}
	}

	// the text's size is measured with average glyph widths of the font size (no font files are read)
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;

		// width of a glyph in ems
		static float Advance(char c)
		{
			if (c == ' ') return 0.28f;
			if (c == '\t') return 0.28f * 4f;
			if (c >= 0x2E80) return 1f;      // CJK and other wide scripts
			if ("il.,:;'!|".IndexOf(c) >= 0) return 0.28f;
			if (char.IsUpper(c) || c == 'm' || c == 'w' || c == 'M' || c == 'W') return 0.7f;
			return 0.55f;
		}

		// local box of the text: 10 pixels of font size per unit at character size 1, placed by the anchor
		internal bool LocalBox(out Vector3 center, out Vector3 size)
		{
			string s = text ?? "";
			float em = (fontSize > 0 ? fontSize : 16) * characterSize * 0.1f;
			string[] lines = s.Split('\n');
			float widest = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char c in line) if (c != '\r') w += Advance(c) * em;
				widest = Math.Max(widest, w);
			}
			float height = s.Length == 0 ? 0f : lines.Length * em * lineSpacing;
			string a = anchor.ToString();
			float cx = a.EndsWith("Left") ? widest * 0.5f : a.EndsWith("Right") ? -widest * 0.5f : 0f;
			float cy = a.StartsWith("Upper") ? -height * 0.5f : a.StartsWith("Lower") ? height * 0.5f : 0f;
			center = new Vector3(cx, cy, 0f);
			size = new Vector3(widest, height, 0f);
			return true;
		}
	}
}
