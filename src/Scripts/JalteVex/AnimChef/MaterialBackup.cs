using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The original (shared) materials of every renderer under target, to put back after an effect.
/// </summary>
public class MaterialBackup
{
	public Transform target;
	public Dictionary<Renderer, Material[]> rendererMaterials;

	public MaterialBackup(Transform target, Dictionary<Renderer, Material[]> rendererMaterials)
	{
		this.target = target;
		this.rendererMaterials = rendererMaterials ?? new Dictionary<Renderer, Material[]>();
	}
}
