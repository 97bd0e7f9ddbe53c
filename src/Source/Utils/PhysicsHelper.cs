using UnityEngine;

/// <summary>
/// Layer and layer mask helpers.
/// </summary>
public static class PhysicsHelper
{
	/// <summary>
	/// Layer number of a named layer.
	/// </summary>
	public static int NameToLayer(string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		if (layer == -1 && DebugMaster.LOGS_LEVEL >= 2)
			Debug.LogWarning("PhysicsHelper.NameToLayer: unknown layer " + layerName);
		return layer;
	}

	/// <summary>
	/// Mask holding all the named layers.
	/// </summary>
	public static LayerMask NameToLayerMask(params string[] layerNames)
	{
		int mask = 0;
		if (layerNames == null)
			return mask;

		foreach (string layerName in layerNames)
		{
			int layer = NameToLayer(layerName);
			if (layer != -1)
				mask |= 1 << layer;
		}
		return mask;
	}

	/// <summary>
	/// Mask of one named layer.
	/// </summary>
	public static LayerMask LayerNameToMask(string layerName)
	{
		return NameToLayerMask(layerName);
	}

	/// <summary>
	/// Puts go and all its children on layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		if (go == null || layer < 0 || layer > 31)
			return;

		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursively(child.gameObject, layer);
	}

	/// <summary>
	/// Puts go and all its children on the lowest layer of mask (an empty mask is the Default layer).
	/// </summary>
	public static void SetLayerRecursively(GameObject go, LayerMask mask)
	{
		int layer = 0;
		while (layer < 31 && (mask.value & (1 << layer)) == 0)
			layer++;
		SetLayerRecursively(go, (mask.value == 0) ? 0 : layer);
	}
}
