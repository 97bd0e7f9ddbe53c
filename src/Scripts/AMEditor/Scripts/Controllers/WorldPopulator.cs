/*
 * Attaches components to every airplane, then every airport, in the world data, in batches of
 * PupulationSpeed per frame, while exposing progress and a status text. PopulateWorld either runs
 * this as a coroutine or drains it in one call. When done it can make the AirportComponents tree
 * static and batch it, then sets IsComplete and raises the instance event before the static one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldPopulator : MonoBehaviour {
	public static AMEvent OnWorldPopulatedBubble;
	[HideInInspector]
	public AMEvent OnWorldPopulated;
	
	[SerializeField] private int PupulationSpeed = 25;
	[SerializeField] private string PopulateAirplanesText = "Busy launching all your Airplanes...";
	[SerializeField] private string PopulateAirportsText = "Busy building all your Airports...";
	
	private float progress;
	private string description;
	private bool  isComplete;
	
	/// <summary>
	/// True only when the core holds a populator whose last run has finished.
	/// </summary>
	public static bool checkWorldPopulated {
		get {
			return AMCore.Instance.worldPopulator != null && AMCore.Instance.worldPopulator.IsComplete;
		}
	}
	
	[ContextMenu ("PopulateWorld")]
	public void PopulateWorld(bool instant = false, bool doCombine = true) {
		// Instant mode drives the enumerator to its end in this call, so the yields do not wait
		// for frames, and progress and isComplete are not reset.
		if(!instant) {
			progress 	= 0;
			isComplete 	= false;
			StartCoroutine(PolulateWorldOverTime(doCombine));
		} else {
			IEnumerator enumerator = PolulateWorldOverTime(doCombine);
			while(enumerator.MoveNext()) {
			}
		}
	}
	
	private IEnumerator PolulateWorldOverTime(bool doCombine) {
		List<AirplaneWO> airplanes		= AMCore.Instance.worldData.airplanes;
		List<AirportWO> airports		= AMCore.Instance.worldData.airports;
		
		AirplanesController airplaneC	= AMCore.Instance.controllers.airplanes;
		AirportsController airportC		= AMCore.Instance.controllers.airports;
		
		AMCore.Instance.worldData.InitAllWorldObjects();
		// Each object adds an equal share, so progress ends near 1; e.g. 30 airplanes and 20
		// airports give 0.02 each.
		float pInc = 1.0f / (airplanes.Count + airports.Count);
		
		description = PopulateAirplanesText;
		int i = 0;
		while(i < airplanes.Count) {
			// Handles up to PupulationSpeed objects per frame, breaking early at the list end; 60
			// airplanes at 25 take three frames of 25, 25 and 10.
			for(int j = PupulationSpeed; j > 0; j--) {
				airplaneC.AttachAirplaneComponent(airplanes[i]); // Slooow... don't use it ever ever in game
				progress += pInc;
				i++;
				if(i >= airplanes.Count)
					break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		description = PopulateAirportsText;
		i = 0;
		while(i < airports.Count) {
			for(int j = PupulationSpeed; j > 0; j--) {
				airportC.AttachAirportComponent(airports[i]); // Slooow... don't use it ever ever in game
				progress += pInc;
				i++;
				if(i >= airports.Count)
					break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		// Combining happens only if a GameObject named AirportComponents exists.
		GameObject airportComponents = GameObject.Find("AirportComponents");
		
		if(doCombine && airportComponents != null) {
			ApplyCombineChildrenScript(airportComponents.transform, true, GameLayerType.world);
		}
		yield return new WaitForEndOfFrame();
		
		isComplete = true;
		
		if(OnWorldPopulated != null) 
			OnWorldPopulated(this);
		
		if(OnWorldPopulatedBubble != null) 
			OnWorldPopulatedBubble(this);
	}
	
	/// <summary>
	/// A null parent returns without changing anything.
	/// </summary>
	public void ApplyCombineChildrenScript(Transform parent, bool deleteCombinedGameObjects, GameLayerType belongingGameLayer) {
		if(parent == null) {
			return;
		}
		SetStaticRecursive(parent, true);
		
		//Combine has to be called once, and it only combines the calling component/gameobject with its children (which MUST also be static int this case)
		StaticBatchingUtility.Combine(parent.gameObject);
	}
	
	/// <summary>
	/// Depth-first, so the parent and all its descendants get the same flag.
	/// </summary>
	private void SetStaticRecursive(Transform parent, bool isStatic) {
		parent.gameObject.isStatic = isStatic;
		foreach(Transform child in parent) {
			SetStaticRecursive(child, isStatic);
		}
	}
	
	public float Progress {
		get {
			return progress;
		}
	}
	
	public string Description {
		get {
			return description;
		}
	}
	
	public bool IsComplete {
		get {
			return isComplete;
		}
	}
}
