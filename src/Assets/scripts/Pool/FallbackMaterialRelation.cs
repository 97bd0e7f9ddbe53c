using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells PrefabPool which material replaces the materials of a shader on devices that need fallback materials,
/// and which textures of the old material go to which slots of the fallback material.
/// </summary>
[Serializable]
public class FallbackMaterialRelation
{
	public string replaceShaderName;
	public Material fallbackMaterial;
	public List<TextureSlotSync> slotSync = new List<TextureSlotSync>();

	/// <summary>
	/// The texture of sourceShaderProperty on the old material is set as targetShaderProperty on the fallback material.
	/// </summary>
	[Serializable]
	public class TextureSlotSync
	{
		public string sourceShaderProperty = "_MainTex";
		public string targetShaderProperty = "_MainTex";
	}
}
