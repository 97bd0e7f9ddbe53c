using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects, swaps and restores the materials of GameObject hierarchies.
/// </summary>
public static class MaterialHelper
{
	/// <summary>
	/// All materials of the renderers of go and its children.
	/// ignore: a child whose renderers are left out. sharedMaterials: the shared materials instead of the renderers' own instances.
	/// includeInactive: also renderers on inactive children. distinct: each material only once.
	/// </summary>
	public static Material[] GetAllMaterials(GameObject go, Transform ignore = null, bool sharedMaterials = false, bool includeInactive = true, bool distinct = true)
	{
		List<Material> result = new List<Material>();
		if (go == null)
			return result.ToArray();

		foreach (Renderer rendererRef in go.GetComponentsInChildren<Renderer>(includeInactive))
		{
			if (IsIgnored(rendererRef.transform, ignore))
				continue;

			Material[] materials = sharedMaterials ? rendererRef.sharedMaterials : rendererRef.materials;
			foreach (Material material in materials)
			{
				if (material == null || (distinct && result.Contains(material)))
					continue;
				result.Add(material);
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// Remembers the shared materials of every renderer under target.
	/// </summary>
	public static Dictionary<Renderer, Material[]> MakeMaterialBackups(Transform target)
	{
		Dictionary<Renderer, Material[]> backups = new Dictionary<Renderer, Material[]>();
		if (target == null)
			return backups;

		foreach (Renderer rendererRef in target.GetComponentsInChildren<Renderer>(true))
			backups[rendererRef] = rendererRef.sharedMaterials;

		return backups;
	}

	/// <summary>
	/// Puts the remembered materials back on the renderers that still exist.
	/// </summary>
	public static void RestoreMaterials(MaterialBackup backup)
	{
		if (backup == null || backup.rendererMaterials == null)
			return;

		foreach (KeyValuePair<Renderer, Material[]> pair in backup.rendererMaterials)
		{
			if (pair.Key != null)
				pair.Key.sharedMaterials = pair.Value;
		}
	}

	/// <summary>
	/// Replaces every material under target by newMaterial.
	/// textureShaders holds pairs of (shader name, texture property): an old material with that shader hands that texture
	/// to the new material's targetTextureProperty. instancePerMaterial gives every slot its own copy of newMaterial
	/// (needed when textures are handed over). Renderers under ignore keep their materials.
	/// </summary>
	public static void ChangeMaterials(Transform target, Material newMaterial, string[] textureShaders, string targetTextureProperty, bool instancePerMaterial, Transform ignore)
	{
		if (target == null || newMaterial == null)
			return;

		foreach (Renderer rendererRef in target.GetComponentsInChildren<Renderer>(true))
		{
			if (IsIgnored(rendererRef.transform, ignore))
				continue;

			Material[] oldMaterials = rendererRef.sharedMaterials;
			Material[] newMaterials = new Material[oldMaterials.Length];
			for (int i = 0; i < oldMaterials.Length; i++)
			{
				Material replacement = instancePerMaterial ? new Material(newMaterial) : newMaterial;
				Material oldMaterial = oldMaterials[i];
				if (oldMaterial != null && oldMaterial.shader != null && textureShaders != null && targetTextureProperty != null)
				{
					for (int j = 0; j + 1 < textureShaders.Length; j += 2)
					{
						if (oldMaterial.shader.name == textureShaders[j])
						{
							replacement.SetTexture(targetTextureProperty, oldMaterial.GetTexture(textureShaders[j + 1]));
							break;
						}
					}
				}
				newMaterials[i] = replacement;
			}
			rendererRef.materials = newMaterials;
		}
	}

	private static bool IsIgnored(Transform t, Transform ignore)
	{
		if (ignore == null)
			return false;

		for (; t != null; t = t.parent)
		{
			if (t == ignore)
				return true;
		}
		return false;
	}
}
