// Unity engine stand-in: Collider (Box, Sphere, Mesh, Capsule), Physics.Raycast against the colliders' shapes, RaycastHit, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Physics.Raycast asks each enabled collider whose layer is in the mask for a hit through
	/// Collider.Raycast and returns the nearest. Each collider type describes its shape as a local
	/// box through LocalBox, and the base Intersect slab-tests that box. Spheres and meshes
	/// override Intersect with their own sphere and triangle tests.
	/// </summary>
	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// the shape in local space as an oriented box (center, size); false: no shape
		internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.zero;
			return false;
		}

		public Bounds bounds
		{
			get
			{
				Vector3 c, s;
				if (!LocalBox(out c, out s)) return new Bounds(transform.position, Vector3.zero);
				return RenderUtil.WorldBounds(transform, c, s);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!Intersect(ray.origin, ray.direction, out distance, out normal) || distance > maxDistance) return false;
			hitInfo.m_Collider = this;
			hitInfo.distance = distance;
			hitInfo.point = ray.origin + ray.direction * distance;
			hitInfo.normal = normal;
			return true;
		}

		// the ray (direction normalized) against the oriented box of the shape: slab test in local space
		internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 center, size;
			if (!LocalBox(out center, out size)) return false;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(origin) - center;
			Vector3 scale = t.lossyScale;
			Vector3 d = t.InverseTransformDirection(direction);
			d = new Vector3(Div(d.x, scale.x), Div(d.y, scale.y), Div(d.z, scale.z));
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float oi = o[i], di = d[i], half = size[i] * 0.5f;
				if (Math.Abs(di) < 1e-12f)
				{
					if (oi < -half || oi > half) return false;
					continue;
				}
				float t1 = (-half - oi) / di, t2 = (half - oi) / di;
				if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (tMax < 0f) return false;
			// Unity's raycasts do not report a collider that contains the ray origin, but this
			// stub reports a hit at distance 0 when the ray starts inside the box.
			if (tMin < 0f) { distance = 0f; normal = direction * -1f; return true; }   // starts inside
			distance = tMin;
			Vector3 n = Vector3.zero;
			if (axis >= 0) n[axis] = d[axis] > 0f ? -1f : 1f;
			normal = t.TransformDirection(n);
			return true;
		}
		static float Div(float a, float b) { return b != 0f ? a / b : a * 1e12f; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
		// local box of the sphere as the world sees it (radius times the largest scale)
		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			Vector3 ls = transform.lossyScale;
			float d = 2f * WorldRadius();
			c = center;
			s = new Vector3(ls.x != 0f ? d / Math.Abs(ls.x) : 0f, ls.y != 0f ? d / Math.Abs(ls.y) : 0f, ls.z != 0f ? d / Math.Abs(ls.z) : 0f);
			return true;
		}

		// a true sphere test
		internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius();
			Vector3 oc = origin - c;
			float b = Vector3.Dot(oc, direction);
			float q = Vector3.Dot(oc, oc) - r * r;
			if (q > 0f && b > 0f) return false;
			float disc = b * b - q;
			if (disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			// The sphere works the same way: the stub hits at distance 0 where Unity would skip a
			// collider that holds the origin.
			if (t < 0f) { distance = 0f; normal = direction * -1f; return true; }   // starts inside
			distance = t;
			normal = (origin + direction * t - c).normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;   // 0: x, 1: y, 2: z
		// taken as the box around the capsule
		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			float len = Math.Max(height, 2f * radius);
			s = new Vector3(direction == 0 ? len : 2f * radius, direction == 1 ? len : 2f * radius, direction == 2 ? len : 2f * radius);
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		// its own mesh, else the MeshFilter's
		Mesh Shape()
		{
			if (sharedMesh != null) return sharedMesh;
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null ? f.sharedMesh : null;
		}
		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			Mesh m = Shape();
			if (m == null) return base.LocalBox(out c, out s);
			c = m.bounds.center;
			s = m.bounds.size;
			return true;
		}

		// the ray against the mesh's triangles (both faces), in local space; the ray parameter is the same in both spaces
		internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Mesh m = Shape();
			if (m == null) return false;
			int[] tris = m.triangles;
			if (tris.Length < 3) return base.Intersect(origin, direction, out distance, out normal);
			Vector3[] v = m.vertices;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(origin);
			Vector3 d = t.InverseTransformPoint(origin + direction) - o;
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
				Vector3 p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				float inv = 1f / det;
				Vector3 s = o - a;
				float u = Vector3.Dot(s, p) * inv;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(d, q) * inv;
				if (w < 0f || u + w > 1f) continue;
				float tt = Vector3.Dot(e2, q) * inv;
				if (tt < 0f || tt >= best) continue;
				best = tt;
				bestNormal = Vector3.Cross(e1, e2);
			}
			if (float.IsPositiveInfinity(best)) return false;
			distance = best;
			normal = t.TransformDirection(bestNormal).normalized;
			// Triangles hit from behind count here too, with the normal flipped toward the ray.
			// Unity ignores back faces by default, because Physics.queriesHitBackfaces is false.
			if (Vector3.Dot(normal, direction) > 0f) normal = normal * -1f;
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// every hit of the enabled colliders on active objects whose layer is in the mask, nearest first
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude == 0f) return hits;
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>())
			{
				if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
	}
}
