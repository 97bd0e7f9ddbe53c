using System.Collections.Generic;
using UnityEngine;

public class SuckAirportVisualizer : MonoBehaviour, IGameTimeListener
{
	// settings
	public GameObject[] randomEntities;
	private float animationGameTime = 20.0f;
	private float helixes = 4.0f;
	private float minHelixRadius = 1.0f;
	private float maxHelixRadius = 10.0f;
	private float maxHelixHeight = 15.0f;
	private float rotationCicles = 8.0f;
	private float buildingPrefabScale = 0.025f;
	private float vehiclePrefabScale = 0.045f;
	private float randomEntitiesScale = 0.04f;

	// data
	private List<SuckBuildingData> visualizedObjects = new List<SuckBuildingData>();
	private bool isVisible = true;

	// audio
	private SimpleAudioClipData audioClip;
	private float fxAudio_MinRange = 10.0f;
	private float fxAudio_MaxRange = 250.0f;
	private float fxAudio_Volume = 1.25f;

	// vortex
	public Vector3 currentVortexPosition;

	private void Start()
	{
		// add to global gametime
		GameTime.AddListener(GameTimePriority.worldEventHavok, this);
	}

	public void VisualizeRemovedAirportEntities(AirportWO currentAirport, AirportEntityWO[] buildings, float timeDifference, int visualizeChance, bool disposeAirportEntity)
	{
		if(AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
		{
			// start spawn building coroutine
			StartCoroutine(SpawnBuildingsOverTime(currentAirport, buildings, timeDifference, visualizeChance, disposeAirportEntity));
		}
		else
		{
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Hurricanes should not be able to destroy buildings while @Airport level!");
		}

		// start audio
		InitAudio();
	}

	public void StopVisualizing()
	{
		TerminateAudio();
	}

	private System.Collections.IEnumerator SpawnBuildingsOverTime(AirportWO currentAirport, AirportEntityWO[] buildings, float timeDifference, int visualizeChance, bool disposeAirportEntity)
	{
		if(buildings != null && buildings.Length > 0)
		{
			// 6 particles over whole pull-timer
			float minTimeDiff = timeDifference / 6.0f;

			// vars
			int currentIdx = 0;

			// iterrate buildings
			for(; currentIdx < buildings.Length; currentIdx++)
			{
				if(buildings[currentIdx].isDisposed) continue;

				// calculate lerp and timeDiff
				float timeLerp			= (float)currentIdx / (float)buildings.Length;
				float localTimeDiff		= Mathf.Lerp(timeDifference, minTimeDiff, timeLerp);

				// calculate change based on visualization chance
				bool chance				= (Random.Range(0, 101) <= visualizeChance);

				// airportEntity type
				string entityName		= buildings[currentIdx].myData.airportEntityType.ToString();

				// dispose airport object
				if(disposeAirportEntity) AMCore.Instance.controllers.airportEntities.RemoveAirportEntityWO(buildings[currentIdx]);

				// add building prefab to visual display
				if(chance)
				{
					// spawn building entity GO and add to visualization
					GameObject buildingGO = AMCore.Instance.libraries.prefabs.airportEntitiePool.Fetch("l2_building_" + entityName, true);
					if(buildingGO != null)
					{
						AddEntityGO(currentAirport.ID, buildingGO, currentAirport.WorldPosition, buildingPrefabScale);
					}

					// wait
					yield return new WaitForSeconds(localTimeDiff / 3.0f);

					// spawn building vehicle and add to visualization
					GameObject vehicleGO = AMCore.Instance.libraries.prefabs.airportVehiclePool.Fetch("l2_Car" + Random.Range(1, 11), true);
					if(vehicleGO != null)
					{
						AddEntityGO(currentAirport.ID, vehicleGO, currentAirport.WorldPosition, vehiclePrefabScale);
					}

					// wait
					yield return new WaitForSeconds(localTimeDiff / 3.0f);

					// spawn random-entities - wood fence, rubble, firework etc.
					if(randomEntities.Length > 0)
					{
						GameObject randomGO = (GameObject) Instantiate(randomEntities[Random.Range(0, randomEntities.Length)], currentAirport.WorldPosition, Quaternion.identity);

						// add to visualized list
						if(randomGO != null) AddEntityGO(currentAirport.ID, randomGO, currentAirport.WorldPosition, randomEntitiesScale);
					}

					// play crash sound
					PlayRandowExplosion();

					// wait
					yield return new WaitForSeconds(localTimeDiff / 3.0f);
				}
			}
		}
	}

	private void PlayRandowExplosion()
	{
		// build random explosion clip key
		string signalAudioClipKey = "HousesGetsHitExplosion" + Random.Range(0, 5);

		// play explosion sound
		GRPCore.Instance.simpleAudioManager.Play((int)GameLayerType.airport, signalAudioClipKey, Random.Range(0.5f, 0.75f), false, 0.0f, Random.Range(0.85f, 1.15f), false);
	}

	private void AddEntityGO(int woID, GameObject go, Vector3 pos, float targetScale)
	{
		Quaternion originRot	= Quaternion.LookRotation(pos.normalized, Vector3.up);
		go.transform.position	= pos;
		go.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);

		// create vortex-controller
		visualizedObjects.Add(new SuckBuildingData(woID, pos, originRot, go.transform, targetScale));
	}

	public void SetVisualizedObjectsVisibility(bool isVisible)
	{
		this.isVisible = isVisible;

		// iterrate visualized objects
		foreach(SuckBuildingData data in visualizedObjects)
		{
			if(data.transform != null) data.transform.gameObject.SetActive(isVisible);
		}
	}

	public void UpdateVortexPosition(Vector3 currentVortexPosition, int[] woIDs)
	{
		// cache current vortex pos
		this.currentVortexPosition = currentVortexPosition;


		// iterrate visualized airport-entities and update position
		int idx = woIDs.Length; while(--idx > -1)
		{
			int woID = woIDs[idx];
			int i = visualizedObjects.Count; while(--i > -1)
			{
				if(visualizedObjects[i].woID == woID)
				{
					// set vortex position
					visualizedObjects[i].currentVortexPosition = currentVortexPosition;
				}
			}
		}
	}

	public void UpdateGameTime(float globalGameTime, float deltaGameTime)
	{
		int idx = visualizedObjects.Count; while(--idx > -1)
		{
			// cache data
			SuckBuildingData data = visualizedObjects[idx];

			// update state
			data.state += deltaGameTime / animationGameTime;

			// full lerp - remove elements
			if(data.state > 1.0f)
			{
				// return visual to pool
				data.Dispose();

				// remove from list
				visualizedObjects.RemoveAt(idx);
			}
			else
			{
				// state vars
				float rotationLerp	= data.state * data.state;
				float rotationLerp2	= data.state * data.state * data.state;

				// calculate looped lerp-value
				float loopLerp		= -data.state * helixes * Mathf.PI * 2.0f - data.randomHelixOffset;

				// calculate current helix radius
				float currentRadius	= Mathf.Lerp(minHelixRadius, maxHelixRadius, rotationLerp) * data.randomRadiusScale;

				// calculate current 2D-circle pos
				Vector3 helixPos	= new Vector3(Mathf.Cos(loopLerp) * currentRadius, Mathf.Sin(loopLerp) * currentRadius, maxHelixHeight * rotationLerp);

				// apply local startRotation
				helixPos			= data.startRotation * helixPos;

				// update position
				data.currentPos		= Vector3.Lerp(data.airportPos , data.currentVortexPosition, Mathf.Clamp01((data.state * 2.0f))) + helixPos;

				// calculate current rotation
				data.currentRotation= Quaternion.AngleAxis(rotationLerp2 * rotationCicles * 360.0f * data.randomHelixSpeed, data.randomRotationAxis);

				// calculate current scale
				data.currentScale	= Mathf.Sin(data.state * Mathf.PI) * data.targetScale;

				// set transform values
				data.transform.position		= data.currentPos;
				data.transform.rotation		= data.currentRotation;
				data.transform.localScale	= new Vector3(data.currentScale, data.currentScale, data.currentScale);
			}
		}

		// audio
		UpdateAudio();
	}

	private void InitAudio()
	{
		if(audioClip == null)
		{
			audioClip = GRPCore.Instance.simpleAudioManager.Play((int)GameLayerType.airport, "HousesCrumblesCrashesLoop", 0.0f, true, 1.0f, 1.0f, false);
		}
	}

	private void TerminateAudio()
	{
		if(audioClip != null)
		{
			GRPCore.Instance.simpleAudioManager.Stop(audioClip);
		}
	}

	private void UpdateAudio()
	{
		// no sound fx to update
		if(audioClip == null) return;

		// get current camera position
		Vector3 currentCamPos = Camera.main.transform.position;

		// camera not inside GameLayer
		if(isVisible == false)
		{
			audioClip.currentVolume = 0.0f;
		}
		// no object instances spawned
		else if(visualizedObjects == null || visualizedObjects.Count == 0)
		{
			// fade out
			audioClip.targetVolume = 0.0f; // Loop Stops.
		}
		else
		{
			// calculate distance from vortex to current camera position
			float distToCamSQR		= (currentVortexPosition - currentCamPos).sqrMagnitude;

			if(distToCamSQR < (fxAudio_MaxRange * fxAudio_MaxRange))
			{
				float distToCamera		= Mathf.Sqrt(distToCamSQR);

				// lerp volume
				float distValue			= 1.0f - Mathf.Clamp01((distToCamera - fxAudio_MinRange) / (fxAudio_MaxRange - fxAudio_MinRange));
				audioClip.targetVolume	= MathHelper.EaseInQ(distValue, 0.0f, 1.0f, 1.0f) * fxAudio_Volume;
			}
			else
			{
				// set to 0
				audioClip.targetVolume = 0.0f;
			}
		}
	}

	private class SuckBuildingData
	{
		public int woID;
		public float state;
		public Transform transform;
		public Vector3 airportPos;
		public Quaternion startRotation;
		public Vector3 currentPos;
		public Quaternion currentRotation;
		public float currentScale;
		public float targetScale;
		public Vector3 randomRotationAxis;
		public float randomHelixOffset;
		public float randomRadiusScale;
		public float randomHelixSpeed;
		public Vector3 currentVortexPosition;

		public SuckBuildingData(int woID, Vector3 airportPos, Quaternion startRotation, Transform transform, float targetScale, float randomAxisRange=0.15f)
		{
			this.woID				= woID;
			this.startRotation		= startRotation;
			this.airportPos			= airportPos;
			this.currentVortexPosition	= airportPos;
			this.targetScale		= targetScale;

			// assets
			this.transform			= transform;

			// init random values
			randomHelixOffset		= Random.Range(0.0f, Mathf.PI * 2.0f);
			randomRadiusScale		= Random.Range(0.75f, 1.25f);
			randomHelixSpeed		= Random.Range(0.25f, 1.50f);

			// calculate random axis with given range to original origin
			Vector3 randomVector	= new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
			randomRotationAxis		= Vector3.Slerp(airportPos.normalized, randomVector, randomAxisRange).normalized;
		}

		public void Dispose()
		{
			if(transform != null)
			{
				// return to pool
				PrefabPool.ReturnToPool(transform.gameObject, true);
			}
		}
	}
}
