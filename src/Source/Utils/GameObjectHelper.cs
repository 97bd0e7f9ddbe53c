using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helpers to find (also inactive) objects and children, and to measure GameObject hierarchies.
/// </summary>
public static class GameObjectHelper
{
	#region Find objects
	/// <summary>
	/// Finds the first object of type T in the scene, also when it or its GameObject is inactive.
	/// When gameObjectName is given, only an object on a GameObject with that name is returned.
	/// </summary>
	public static T FindHiddenObjectOfType<T>(string gameObjectName = null) where T : class
	{
		// Returns the first match in the order FindHiddenObjectsOfType gives, so with several
		// candidates which one comes back is not fixed here.
		T[] found = FindHiddenObjectsOfType<T>();
		foreach (T item in found)
		{
			Component component = item as Component;
			// With a name, only Components can match; a T found as a GameObject itself is then
			// skipped.
			if (gameObjectName == null || (component != null && component.gameObject.name == gameObjectName))
				return item;
		}

		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("FindHiddenObjectOfType: no " + typeof(T).Name + (gameObjectName != null ? " on " + gameObjectName : string.Empty) + " found");

		return null;
	}

	/// <summary>
	/// Finds all objects of type T in the scene, active and inactive (prefab assets are left out).
	/// Only engine objects (components) can be in the scene: for other types nothing is found.
	/// </summary>
	public static T[] FindHiddenObjectsOfType<T>() where T : class
	{
		// FindObjectsOfTypeAll also returns assets and hidden engine objects, which the checks
		// below filter out.
		Object[] all = Resources.FindObjectsOfTypeAll(typeof(T));
		List<T> result = new List<T>(all.Length);
		foreach (Object obj in all)
		{
			T item = obj as T;
			if (item == null)
				continue;

			Component component = obj as Component;
			// T may be GameObject itself, which is not a Component.
			GameObject go = component != null ? component.gameObject : obj as GameObject;
			if (go != null && IsSceneObject(go))
				result.Add(item);
		}
		return result.ToArray();
	}

	/// <summary>
	/// A GameObject of the scene is either active in the hierarchy, or made inactive by itself or a parent;
	/// an asset (prefab) is never active in the hierarchy and belongs to no valid scene.
	/// </summary>
	private static bool IsSceneObject(GameObject go)
	{
		if (go == null)
			return false;
		if (go.activeInHierarchy)
			return true;
		// Prefab assets are never in a valid scene; this is what keeps them out.
		if (!go.scene.IsValid())
			return false;

		// Not active in the hierarchy, so the object itself or an ancestor is switched off.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			if (!t.gameObject.activeSelf)
				return true;
		}
		return false;
	}
	#endregion

	#region Find children
	/// <summary>
	/// First child (at any depth) named name.
	/// </summary>
	public static Transform FindChild(Transform parent, string name, bool includeInactive = true)
	{
		if (parent == null)
			return null;

		// Depth first, so a deep child of an earlier sibling wins over a later sibling of the same
		// name.
		foreach (Transform child in GetAllChildren(parent, includeInactive))
		{
			if (child.name == name)
				return child;
		}
		return null;
	}

	/// <summary>
	/// All children (at any depth) whose name contains name, e.g. "building" finds "building" and "building_big".
	/// </summary>
	public static Transform[] FindChildren(Transform parent, string name, bool includeInactive = true)
	{
		List<Transform> result = new List<Transform>();
		if (parent == null)
			return result.ToArray();

		foreach (Transform child in GetAllChildren(parent, includeInactive))
		{
			// Ordinal and case sensitive: "Building" does not match "building".
			if (child.name.Contains(name))
				result.Add(child);
		}
		return result.ToArray();
	}

	/// <summary>
	/// All children (at any depth) tagged tag.
	/// </summary>
	public static Transform[] FindChildrenByTag(Transform parent, string tag, bool includeInactive = true)
	{
		List<Transform> result = new List<Transform>();
		if (parent == null)
			return result.ToArray();

		foreach (Transform child in GetAllChildren(parent, includeInactive))
		{
			if (child.gameObject.tag == tag)
				result.Add(child);
		}
		return result.ToArray();
	}

	/// <summary>
	/// All children of parent at any depth, depth first, parent itself not included.
	/// </summary>
	public static Transform[] GetAllChildren(Transform parent, bool includeInactive = true)
	{
		List<Transform> result = new List<Transform>();
		if (parent != null)
			CollectChildren(parent, includeInactive, result);
		return result.ToArray();
	}

	private static void CollectChildren(Transform parent, bool includeInactive, List<Transform> result)
	{
		foreach (Transform child in parent)
		{
			// With includeInactive false, an inactive child's whole subtree is left out, including
			// active children under it.
			if (!includeInactive && !child.gameObject.activeSelf)
				continue;

			result.Add(child);
			CollectChildren(child, includeInactive, result);
		}
	}
	#endregion

	#region Measure
	/// <summary>
	/// World space axis aligned bounding box of all renderers of go and its children;
	/// the colliders when there are no renderers; an empty box at go's position when there is neither.
	/// </summary>
	public static Bounds GetAABoundingBox(this GameObject go)
	{
		// This box is replaced by the first bounds found, so go's own position is only in the
		// result when nothing is found.
		Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
		bool hasBounds = false;

		// Inactive renderers count too, so hidden parts widen the box.
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
		{
			if (!hasBounds)
				bounds = r.bounds;
			else
				bounds.Encapsulate(r.bounds);
			hasBounds = true;
		}

		if (!hasBounds)
		{
			foreach (Collider c in go.GetComponentsInChildren<Collider>(true))
			{
				if (!hasBounds)
					bounds = c.bounds;
				else
					bounds.Encapsulate(c.bounds);
				hasBounds = true;
			}
		}

		return bounds;
	}

	/// <summary>
	/// The vertices of all meshes of go and its children in world space; meshes under ignore are left out.
	/// </summary>
	public static Vector3[] GetAllVerticesWorldSpace(GameObject go, Transform ignore = null, bool includeInactive = true)
	{
		List<Vector3> result = new List<Vector3>();
		if (go == null)
			return result.ToArray();

		foreach (MeshFilter filter in go.GetComponentsInChildren<MeshFilter>(includeInactive))
		{
			// ignore itself is left out as well as everything under it.
			if (ignore != null && IsChildOf(filter.transform, ignore))
				continue;

			Mesh mesh = filter.sharedMesh;
			if (mesh == null)
				continue;

			Transform t = filter.transform;
			foreach (Vector3 vertex in mesh.vertices)
				result.Add(t.TransformPoint(vertex));
		}

		// These are the shared mesh's unskinned vertices placed by the renderer's transform, not
		// the current animated pose.
		foreach (SkinnedMeshRenderer skinned in go.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive))
		{
			if (skinned.sharedMesh == null || (ignore != null && IsChildOf(skinned.transform, ignore)))
				continue;

			Transform t = skinned.transform;
			foreach (Vector3 vertex in skinned.sharedMesh.vertices)
				result.Add(t.TransformPoint(vertex));
		}

		return result.ToArray();
	}

	private static bool IsChildOf(Transform t, Transform parent)
	{
		for (; t != null; t = t.parent)
		{
			if (t == parent)
				return true;
		}
		return false;
	}
	#endregion

	/// <summary>
	/// Enables or disables all colliders of go and its children.
	/// </summary>
	public static void SetCollidersEnabled(GameObject go, bool enabled)
	{
		if (go == null)
			return;

		// Inactive children are included, so they take the new state too.
		foreach (Collider c in go.GetComponentsInChildren<Collider>(true))
			c.enabled = enabled;
	}
}
