/*
 * Switches an entity's renderers between their original materials and a highlight material, and
 * sets a colour on their materials. The first call for a target stores that target's current
 * materials in a static list. Later normal calls restore that snapshot, and highlight calls
 * restore it before swapping in the highlight material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class MaterialManager
{
	private static List<MaterialBackup> materialBackups = new List<MaterialBackup>();
	
	static Material UnlitHighlightGradient = null;
	
	public static void EntitySetEffect(Transform target, AirportMaterialEffect effect) {
		if(UnlitHighlightGradient == null) {
			// Loaded and copied once, then shared by every highlighted target.
			UnlitHighlightGradient = (Material)UnityEngine.Object.Instantiate(Resources.Load("Materials/UnlitHighlightGradient"));
		}
			
		MaterialBackup materialBackup = materialBackups.Find(item => item.target == target);
	
		if (materialBackup == null) {
			materialBackup = new MaterialBackup(target, MaterialHelper.MakeMaterialBackups(target));
			materialBackups.Add(materialBackup);	
		}
	
		switch (effect) {
			case AirportMaterialEffect.normal:
				MaterialHelper.RestoreMaterials(materialBackup);
				break;
	
			case AirportMaterialEffect.highlight:
		
				MaterialHelper.RestoreMaterials(materialBackup);
				// Shader names alternate with texture property names in this array.
				String[] textureShaders = {"Unlit/Transparent", "_MainTex", "Unlit/Texture", "_MainTex", 
                                           "UnlitReflection", "_Texture"};

				MaterialHelper.ChangeMaterials(target, UnlitHighlightGradient, textureShaders, "_Texture", true, null);
		
				break;
		}
	}
	
	public static void EntitySetColor(Transform target, Color color, string colorPropertyName = "_GradientColor") {
		Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
		foreach (Renderer rendererRef in renderers) {
			// Reading Renderer.materials gives per-renderer instances, so shared material assets
			// are left unchanged.
			foreach (Material materialRef in rendererRef.materials) {
				materialRef.SetColor(colorPropertyName, color);
			}
		}
	}
}
