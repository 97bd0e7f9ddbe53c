/*
 * Describes a circular event area on the globe by a saved centre point and radius, and derives
 * what lies inside it: airports by straight-line distance, passenger connections through
 * WorldEventHelper, and random surface points near the centre. Both lists are built on first
 * request and then reused while their up-to-date flag is set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JalteVex.Garvavik;


[Serializable]
[Savable]
public class WorldEventZone {
	[Savable, HideInInspector] public Vector3 zoneOrigin;
	[Savable, HideInInspector] public float zoneRadius;
	
	public GeoTile[,] geoTiles;
	
	private List<AirportWO> affectedAirports;
	private List<PassengerBridge> affectedConnections;
	
	private bool airportsUpToDate = false;
	private bool connectionsUpToDate = false;



	public WorldEventZone(Vector3 position, float radius) {
		zoneOrigin = position;
		zoneRadius = radius;
	}
	
	public List<AirportWO> GetAffectedAirports() {
		if(affectedAirports == null || !airportsUpToDate) {
			List<AirportWO> allAirports = AMCore.Instance.worldData.airports;
			
			affectedAirports = new List<AirportWO>();			
			
			int i = allAirports.Count;
			while(--i > -1) {
				AirportWO wo = allAirports[i];
				// Squared distances avoid a square root; the test is inclusive, so with radius 10
				// an airport offset by (6, 8, 0) from the origin is counted.
				float distance = zoneRadius * zoneRadius;
				float currentDistance = (wo.WorldPosition - zoneOrigin).sqrMagnitude;
				
				if(currentDistance <= distance) {
					affectedAirports.Add(wo);
				}
			}
			
			airportsUpToDate = true;
		}
		
		return affectedAirports;
	}
	
	public List<PassengerBridge> GetAffectedConnections(float overscan = 1.25f) {
		if(affectedConnections == null || !connectionsUpToDate) {
			// The search radius is widened by overscan, e.g. 10 × 1.25 = 12.5; once cached, a call
			// with a different overscan gets the same list.
			affectedConnections = WorldEventHelper.GetConnectionsInZone(zoneOrigin, zoneRadius * overscan);
			connectionsUpToDate = true;
		}
		
		return affectedConnections;
	}

	public Vector3 RandomPointInZone(ZoneQuadrant partOfZone = ZoneQuadrant.all) {
		
		float thetaRandMin = -zoneRadius;
		float thetaRandMax = zoneRadius;
		
		float phiRandMax = zoneRadius;
		float phiRandMin = -zoneRadius;
		
		if(partOfZone == ZoneQuadrant.bottom || partOfZone == ZoneQuadrant.bottomLeft || partOfZone == ZoneQuadrant.bottomRight) {
			phiRandMax = 0;
		}
		
		if(partOfZone == ZoneQuadrant.bottomLeft || partOfZone == ZoneQuadrant.left || partOfZone == ZoneQuadrant.topLeft) {
			thetaRandMax = 0;
		}
		
		if(partOfZone == ZoneQuadrant.bottomRight || partOfZone == ZoneQuadrant.right || partOfZone == ZoneQuadrant.topRight) {
			thetaRandMin = 0;
		}
		
		if(partOfZone == ZoneQuadrant.top || partOfZone == ZoneQuadrant.topLeft || partOfZone == ZoneQuadrant.topRight) {
			phiRandMin = 0;
		}
		
		Vector3 center = zoneOrigin;
		Vector3 centerNormal = center.normalized;
		float centerRadius = center.magnitude;
		
		// LookRotation with the outward direction as forward maps local x and y onto the plane
		// touching the globe at the centre; RotationOfMarker returns this same frame.
		Quaternion rotation = Quaternion.LookRotation(centerNormal, Vector3.up);
		
		// The offset comes from a square of side 2 × radius in that plane, cut to a half or a
		// quarter by the quadrant; e.g. topRight keeps x and y in [0, radius].
		Vector3 rndVector = new Vector3(UnityEngine.Random.RandomRange(thetaRandMin, thetaRandMax), UnityEngine.Random.RandomRange(phiRandMin, phiRandMax), 0); 
		Vector3 newVector = rotation * rndVector;

		// Normalising and rescaling puts the point back on the sphere through the centre.
		return (center + newVector).normalized * centerRadius;
	}
	
	public Quaternion RotationOfMarker() {
		Vector3 center = zoneOrigin;
		Vector3 centerNormal = center.normalized;
		
		Quaternion rotation = Quaternion.LookRotation(centerNormal, Vector3.up);
		return rotation;
	} 
}
