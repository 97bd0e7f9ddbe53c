// Unity engine stand-in: Mesh (vertex data and bounds), MeshFilter (mesh instanced per filter like Unity), Sprite, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		// arrays are copied in and out (as Unity does), so they are never changed in place and copies may share them
		Vector3[] vertexArray = new Vector3[0];
		Vector3[] normalArray = new Vector3[0];
		Vector4[] tangentArray = new Vector4[0];
		Vector2[] uvArray = new Vector2[0];
		int[] triangleArray = new int[0];

		public Mesh() { }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(vertexArray); } set { vertexArray = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return Copy(normalArray); } set { normalArray = Copy(value); } }
		public Vector4[] tangents { get { return Copy(tangentArray); } set { tangentArray = Copy(value); } }
		public Vector2[] uv { get { return Copy(uvArray); } set { uvArray = Copy(value); } }
		public int[] triangles
		{
			get { return Copy(triangleArray); }
			set
			{
				int[] t = Copy(value);
				foreach (int i in t)
					if (i < 0 || i >= vertexArray.Length) { Debug.LogError("Mesh.triangles is out of bounds."); return; }
				triangleArray = t;
			}
		}
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			bounds = RenderUtil.PointsBounds(vertexArray);
		}
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertexArray.Length];
			for (int i = 0; i + 2 < triangleArray.Length; i += 3)
			{
				int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
				Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normalArray = n;
		}

		// the meshes of GameObject.CreatePrimitive, around the origin
		internal static Mesh Primitive(PrimitiveType type)
		{
			Mesh m;
			switch (type)
			{
				case PrimitiveType.Sphere: m = Sphere(0.5f, 16, 8); break;
				// Capsule and Cylinder both get a 1 by 2 by 1 box here, while Unity builds rounded
				// capsule and round cylinder meshes. The box keeps the same height and width, so
				// it keeps their bounds.
				case PrimitiveType.Capsule:
				case PrimitiveType.Cylinder: m = Box(new Vector3(1f, 2f, 1f)); break;
				// Plane is one two-triangle quad of 10 by 10 units here, while Unity's plane
				// primitive is a subdivided 10 by 10 grid. The outline and bounds match.
				case PrimitiveType.Plane: m = Quad(Vector3.right * 10f, Vector3.forward * 10f); break;
				case PrimitiveType.Quad: m = Quad(Vector3.right, Vector3.up); break;
				default: m = Box(Vector3.one); break;
			}
			m.name = type.ToString();
			return m;
		}
		static Mesh Quad(Vector3 a, Vector3 b)
		{
			Mesh m = new Mesh();
			m.vertices = new[] { (a + b) * -0.5f, (a - b) * 0.5f, (a + b) * 0.5f, (b - a) * 0.5f };
			m.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
			m.triangles = new[] { 0, 2, 1, 0, 3, 2 };
			m.RecalculateNormals();
			return m;
		}
		/// <summary>
		/// Box and Sphere meshes get no uv coordinates in this stub, while Unity's cube and sphere
		/// primitives carry them. Here only Quad and Plane have uv.
		/// </summary>
		static Mesh Box(Vector3 size)
		{
			Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
			Vector3[] v = new Vector3[24];
			int[] t = new int[36];
			int k = 0, ti = 0;
			for (int face = 0; face < 6; face++)
			{
				Vector3 normal = axes[face % 3] * (face < 3 ? 1f : -1f);
				Vector3 a = axes[(face + 1) % 3], b = axes[(face + 2) % 3];
				if (face >= 3) { Vector3 swap = a; a = b; b = swap; }
				Vector3 c = normal * 0.5f;
				v[k] = c - a * 0.5f - b * 0.5f; v[k + 1] = c + a * 0.5f - b * 0.5f;
				v[k + 2] = c + a * 0.5f + b * 0.5f; v[k + 3] = c - a * 0.5f + b * 0.5f;
				for (int j = 0; j < 4; j++) v[k + j] = Vector3.Scale(v[k + j], size);
				t[ti++] = k; t[ti++] = k + 2; t[ti++] = k + 1;
				t[ti++] = k; t[ti++] = k + 3; t[ti++] = k + 2;
				k += 4;
			}
			Mesh m = new Mesh();
			m.vertices = v;
			m.triangles = t;
			m.RecalculateNormals();
			return m;
		}
		static Mesh Sphere(float radius, int segments, int rings)
		{
			List<Vector3> v = new List<Vector3>();
			List<int> t = new List<int>();
			for (int r = 0; r <= rings; r++)
			{
				double lat = Math.PI * r / rings;
				for (int s = 0; s <= segments; s++)
				{
					double lon = 2.0 * Math.PI * s / segments;
					v.Add(new Vector3((float)(Math.Sin(lat) * Math.Cos(lon)), (float)Math.Cos(lat), (float)(Math.Sin(lat) * Math.Sin(lon))) * radius);
				}
			}
			for (int r = 0; r < rings; r++)
				for (int s = 0; s < segments; s++)
				{
					int i = r * (segments + 1) + s, j = i + segments + 1;
					t.Add(i); t.Add(i + 1); t.Add(j);
					t.Add(i + 1); t.Add(j + 1); t.Add(j);
				}
			Mesh m = new Mesh();
			m.vertices = v.ToArray();
			m.triangles = t.ToArray();
			m.RecalculateNormals();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh meshValue;
		int instancedBy;   // instance id of the filter that made meshValue its own copy

		public Mesh sharedMesh { get { return meshValue; } set { meshValue = value; instancedBy = 0; } }
		// reading makes a copy of the shared mesh that only this filter uses
		public Mesh mesh
		{
			get
			{
				if (meshValue != null && instancedBy != GetInstanceID())
				{
					Mesh copy = Instantiate(meshValue);
					copy.name = meshValue.name + " Instance";
					meshValue = copy;
					instancedBy = GetInstanceID();
				}
				return meshValue;
			}
			set { meshValue = value; instancedBy = GetInstanceID(); }
		}
	}

	public class Sprite : Object
	{
		Sprite() { }

		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }            // in pixels from the rect's lower left corner
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds
		{
			get
			{
				float ppu = pixelsPerUnit;
				Vector3 size = new Vector3(rect.width / ppu, rect.height / ppu, 0.2f);
				return new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / ppu, (rect.height * 0.5f - pivot.y) / ppu, 0f), size);
			}
		}
	}
}
