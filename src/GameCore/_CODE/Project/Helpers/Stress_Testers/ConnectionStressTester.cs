/*
 * Editor context-menu helpers: one marks every airport owned and tries to give it a single new
 * connection to a random other airport, the other removes every connection from every airport.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectionStressTester : MonoBehaviour
{	

    [ContextMenu("Add lots of popular Connections")]
    public void AddLotsOfPopularConnections(){
		
		WorldData worldData = AMCore.Instance.worldData;
		
		// Shuffling a separate copy leaves worldData.airports, which the outer loop enumerates,
		// unchanged.
		List<AirportWO> airports = new List<AirportWO>(worldData.airports);
		
		foreach (AirportWO airportWO in worldData.airports) {
			
			airportWO.Owned = true;
			
			int l = worldData.airports.Count;
			// There are as many random tries as there are airports; the first airport that is
			// different, not already a destination and has a free gate gets a connection, then the
			// loop stops.
			while(--l > -1){
				
				airports.Shuffle();
				AirportWO cAirportWO = airports[0];
				if(cAirportWO != airportWO
				&& !airportWO.GetDestinationKeys().Contains(cAirportWO.Key)
				&& cAirportWO.CheckAvailableGate()){
					
					AMCore.Instance.controllers.airports.CreateConnections(airportWO.Key, cAirportWO.Key, 10);
					break;
				}
			}
		}		
	}
	
	
	[ContextMenu("Remove all Connections")]
	public void RemoveAllConnections(){
		
		WorldData worldData = AMCore.Instance.worldData;
		
		foreach (AirportWO airportWO in worldData.airports) {
			
			List<string> connections = airportWO.GetDestinationKeys();
			
			foreach (string conn in connections) {
				
				AMCore.Instance.controllers.airports.RemoveConnections(airportWO.Key, conn, true);
			}
		}
	}
}
