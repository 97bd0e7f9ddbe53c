/*
 * Builds an airport's scenery from prefabs and removes it again. SpawnEnvironmentGameObjects
 * always copies sceneryEnvironment. For the entry matching the current era, it then copies the
 * era's ground and each farm, hill, misc and vegetation child named in the airport's descriptor.
 * Every copy is parented to this object at the world origin, takes materials for the airport's
 * environment type from its ModularAirportMetaData components, and is tracked until
 * DestroyAllInstances. Parenting uses the transform cached in Awake, so spawning must come after
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalteVex.Garvavik;

[Serializable]
public class ModularAirportEraPairData{
	public Era era;
	public Transform airportGround;
	public Transform farms;
	public Transform hills;
	public Transform misc;
	public Transform vegetation;
}

/// <summary>
/// Names, by child name, which elements of each era category an airport shows.
/// </summary>
[Serializable]
public class ModularAirportDescriptor
{
	[Savable]
	public string[] farmElements = new string[0];
	[Savable]
	public string[] hillElements = new string[0];
	[Savable]
	public string[] miscElements = new string[0];
	[Savable]
	public string[] vegetationElements = new string[0];
	
	public void Dispose(){
		farmElements = null;
		hillElements = null;
		miscElements = null;
		vegetationElements = null;
	}
	
}

public class ModularAirportManager : MonoBehaviour
{
	public List<ModularAirportEraPairData> EraInformation = new List<ModularAirportEraPairData>();
	
	public Transform sceneryEnvironment;
	
	
	public string[] PossibleElementNames_Farms;
	public string[] PossibleElementNames_Hills;
	public string[] PossibleElementNames_Misc;
	public string[] PossibleElementNames_Vegetation;
	
	
	private List<Transform>  environmentInstances = new List<Transform>();
	private Transform myTransform;
	
	void Awake () {
		this.myTransform = this.transform;	
	}
	
	public void SpawnEnvironmentGameObjects(AirportWO airport) {
		
		if(airport == null) {
			return;
		}
		
		// Spawn ground
		
		this.SpawnEnvironmentGO(sceneryEnvironment, airport.EnvironmentType);
		
		Era currentEra = AMCore.Instance.gameLayerManager.currentEra;
		
		// Only the first entry for the era is used; with no entry, only the scenery is spawned.
		ModularAirportEraPairData pair = EraInformation.Find(item => item.era == currentEra);
		
		if(pair != null) {
			// Spawn the rest of the air port 
			this.SpawnEnvironmentGO(pair.airportGround, airport.EnvironmentType);
		
			
			
			
			foreach(string asset in airport.AirportEnvironment.farmElements) {
				if(pair.farms != null) {
					// Transform.Find returns null for a name with no matching child, and
					// SpawnEnvironmentGO ignores null.
					this.SpawnEnvironmentGO(pair.farms.Find(asset), airport.EnvironmentType);
				}
			}
			
			foreach(string asset in airport.AirportEnvironment.hillElements) {
				if(pair.hills != null) {
					this.SpawnEnvironmentGO(pair.hills.Find(asset), airport.EnvironmentType);
				}
			}
			
			foreach(string asset in airport.AirportEnvironment.miscElements) {
				if(pair.misc != null) {
					this.SpawnEnvironmentGO(pair.misc.Find(asset), airport.EnvironmentType);
				}
			}
			
			foreach(string asset in airport.AirportEnvironment.vegetationElements) {
				if(pair.vegetation != null) {
					this.SpawnEnvironmentGO(pair.vegetation.Find(asset), airport.EnvironmentType);
				}
			}
		}
	}
	
	private void SpawnEnvironmentGO(Transform origional, EnvironmentType environmentType) {
		
		if(origional == null) {
			return;
		}
		
		
		
		
		Transform instance = (Transform)Transform.Instantiate(origional);
		instance.parent = this.myTransform;
		// The position is set after parenting, so the copy sits at the world origin rather than at
		// an offset from this object.
		instance.position = Vector3.zero;
		instance.rotation = Quaternion.identity;
		
		GameObject go = instance.gameObject;
		
		ModularAirportMetaData[] allMetaData = go.GetComponentsInChildren<ModularAirportMetaData>();
		
		foreach(ModularAirportMetaData metaData in allMetaData) {
			// Environment types without a case here leave the copy's materials unchanged.
			switch (environmentType) {
				case EnvironmentType.grass:
					this.ChangeInstanceMaterial(metaData.gameObject, metaData.grassMaterial);
					break;
					
				case EnvironmentType.snow:
					this.ChangeInstanceMaterial(metaData.gameObject, metaData.snowMaterial);
					break;
					
				case EnvironmentType.sand:
					this.ChangeInstanceMaterial(metaData.gameObject, metaData.sandMaterial);
					break;
					
				case EnvironmentType.tropical:
					this.ChangeInstanceMaterial(metaData.gameObject, metaData.tropicalMaterial);
					break;
			}
		}
		
		environmentInstances.Add(instance);
	}
	
	private void ChangeInstanceMaterial(GameObject metaDataHolder, Material[] materials) {
		// Only renderers on the metadata's own GameObject are changed, not renderers on its
		// children.
		Renderer[] renderers = metaDataHolder.GetComponents<Renderer>();
		
		foreach(Renderer renderRef in renderers) {
			Material[] instanceMaterials = new Material[renderRef.materials.Length];
			int numMaterials = Mathf.Min(renderRef.materials.Length, materials.Length);
			
			// Each slot below the shorter of the two lengths gets a new copy of the given
			// material, or keeps its own material where the given entry is null. Slots past the
			// end of the given array keep their own. With three slots and [A, null], slot 0 gets a
			// copy of A and slots 1 and 2 stay as they were.
			while(--numMaterials > -1) {
				if(materials[numMaterials] != null) {
					instanceMaterials[numMaterials] = (Material)UnityEngine.Object.Instantiate(materials[numMaterials]);
				}
				else {
					instanceMaterials[numMaterials] = renderRef.materials[numMaterials];
				}
			}
			
			if(renderRef.materials.Length > materials.Length) {
				numMaterials = materials.Length;
				
				for(; numMaterials < renderRef.materials.Length; ++numMaterials) {
					instanceMaterials[numMaterials] = renderRef.materials[numMaterials];
				}
			}
			
			renderRef.materials = instanceMaterials;
		}
	}
	
	public void DestroyAllInstances() {
		
		foreach(Transform instanceRef in this.environmentInstances) {
			// Destroy takes effect at the end of the frame; clearing the list lets later spawns
			// start a new set.
			Destroy(instanceRef.gameObject);
		}
		
		this.environmentInstances.Clear();
	}
}
