using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the airport layer for one airport (the airport-layer twin of WorldPopulator): its scenery, its slots,
/// the buildings of its AirportEntityWOs, the ground traffic (AStarManager) and its sounds; and takes it all down again.
/// </summary>
public class AirportPopulator : MonoBehaviour {
	[HideInInspector]
	public bool populateAirportOnInit = true;

	[HideInInspector]
	public AStarManager aStarManager;

	[SerializeField] private bool spawnAirplanes = true;

	private AirportWO currentAirport;
	private ModularAirportManager modularAirportManager;

	/// <summary>
	/// Builds the airport layer of airportWO. With populateAirportOnInit off (an airport that is about to be rebuilt
	/// from a template) its buildings are left out.
	/// </summary>
	public void InitAirport(AirportWO airportWO) {
		if(airportWO == null) {
			if(DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("InitAirport: airport null!");
			return;
		}

		Airport airport = AMCore.Instance.airportManager;
		if(airport == null) {
			if(DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("InitAirport: no Airport in the scene!");
			return;
		}

		if(currentAirport != null)
			DisposeAirport();

		currentAirport = airportWO;

		modularAirportManager = GameObjectHelper.FindHiddenObjectOfType<ModularAirportManager>();
		if(modularAirportManager != null)
			modularAirportManager.SpawnEnvironmentGameObjects(airportWO);

		airport.CreateAirportSlots(false);
		if(FingerGestureManager.Instance != null)
			AirportHelper.Init();

		if(populateAirportOnInit) {
			// main buildings first: upgrades and gates stand in their areas
			List<AirportEntityWO> airportEntities = airportWO.GetAllAirportEntities(true);
			foreach(AirportEntityWO entityWO in airportEntities) {
				if(entityWO.mySharedInfo != null && entityWO.mySharedInfo.isMainBuilding)
					airport.PlaceEntity(entityWO, false, true);
			}
			foreach(AirportEntityWO entityWO in airportEntities) {
				if(entityWO.mySharedInfo == null || !entityWO.mySharedInfo.isMainBuilding)
					airport.PlaceEntity(entityWO, false, true);
			}
		}

		aStarManager = airport.GetComponent<AStarManager>();
		if(aStarManager != null)
			aStarManager.Initialize(spawnAirplanes);

		AirportAudioController airportAudio = AMCore.Instance.controllers.airportAudio;
		if(airportAudio != null)
			airportAudio.StartListening(airport, airportWO, aStarManager);

		if(AMCore.Instance.hudManager != null && AMCore.Instance.hudManager.genericHudLabel != null)
			AMCore.Instance.hudManager.genericHudLabel.SetLabelText(DictionaryDeserializer.GetText("AirportFullName_" + airportWO.Key, true));

		if(DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("InitAirport: " + airportWO.Key + ", " + airport.entities.Count + " buildings");
	}

	/// <summary>
	/// Takes the airport layer down: sounds, ground traffic, building views (their world objects stay), slots and scenery.
	/// </summary>
	public void DisposeAirport() {
		AirportAudioController airportAudio = AMCore.Instance.controllers.airportAudio;
		if(airportAudio != null)
			airportAudio.StopListening();

		if(aStarManager != null)
			aStarManager.Dispose(true);

		if(FingerGestureManager.Instance != null)
			AirportHelper.Dispose();

		Airport airport = AMCore.Instance.airportManager;
		if(airport != null) {
			AirportHelper.UnselectEntity();
			List<AirportEntity> placed = new List<AirportEntity>(airport.entities);
			foreach(AirportEntity entity in placed) {
				if(entity != null)
					airport.DeleteEntity(entity.gameObject, false, 0f, false);
			}
			airport.entities.Clear();
			airport.ResetSlots();
		}

		if(modularAirportManager != null)
			modularAirportManager.DestroyAllInstances();

		if(DebugMaster.LOGS_LEVEL >= 3 && currentAirport != null)
			Debug.Log("DisposeAirport: " + currentAirport.Key);

		currentAirport = null;
	}
}
