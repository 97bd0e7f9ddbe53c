/*
 * Editor context-menu helpers that load the game with airplanes, one new airplane per existing
 * connection of every airport, and that remove every airplane again.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirplaneStressTester : MonoBehaviour
{	
	[ContextMenu("Add lots of airplanes to Existing connections")]
	public void AddLotsOfAirplanesToExistingConnections(){
		
		// Only models with art available are picked; at least one is needed, since the random
		// index below reads from this list.
		List<string> airplaneKeys = new List<string>();
		foreach (AirplaneSharedInfo airplaneSharedInfo in AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo) {
			
			if(airplaneSharedInfo.ArtAvailable){
				airplaneKeys.Add(airplaneSharedInfo.Key);
			}				
		}
		
		WorldData worldData = AMCore.Instance.worldData;
		
		foreach (AirportWO airportWO in worldData.airports) {
			
			foreach (var conn in airportWO.Connections) {
				
				// Random.Range with int arguments excludes the upper bound, so any index from 0 to
				// Count - 1 can be chosen.
				AirplaneWO newAirplaneWO = AMCore.Instance.controllers.airplanes.CreateNewAirplaneWO(airplaneKeys[Random.Range(0,airplaneKeys.Count)], -1);
				AMCore.Instance.controllers.airplanes.AttachAirplaneComponent(newAirplaneWO);
				
				newAirplaneWO.CurrentAirportKey = airportWO.Key;
				// The route is set as the origin airport first and then the connection's
				// destination.
				AirplanesStateHelper.AddAirplaneDestination(newAirplaneWO, airportWO.Key);
				AirplanesStateHelper.AddAirplaneDestination(newAirplaneWO, conn.DestinationKey);
			}
		}
	}
	
	
	[ContextMenu("Remove all Airplanes")]
	public void RemoveAllAirplanes(){
		
		WorldData worldData = AMCore.Instance.worldData;
		// The loop runs over a snapshot array, so removals that change worldData.airplanes don't
		// disturb it.
		AirplaneWO[] airplanes = worldData.airplanes.ToArray();
		
		foreach (AirplaneWO wo in airplanes) {
			AMCore.Instance.controllers.airplanes.DetachAirplaneComponent(wo);
			AMCore.Instance.controllers.airplanes.RemoveAirplaneWO(wo);
		}
	}
}
