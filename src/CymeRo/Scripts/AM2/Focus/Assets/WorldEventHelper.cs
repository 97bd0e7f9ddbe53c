/*
 * Picks the targets and the location for a hurricane world event. The hurricane methods choose
 * random unoccupied airport buildings and drop the excluded types. The hotspot search shuffles a
 * fixed table of latitude/longitude pairs and picks the point whose surroundings hold the most
 * visible passenger connections. Both paths read shared world state through AMCore.Instance. The
 * hotspot table is static and is reordered in place on every hotspot search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class WorldEventHelper
{
	/// <summary>
	/// Each entry is latitude in x and longitude in y, matching the argument order passed to
	/// GlobeHelper.GetLongLatPosition.
	/// </summary>
	private static Vector2[] hotSpotLatitudes = new Vector2[]
	{
		new Vector2(38.539574f, -25.479012f),
		new Vector2(17.078773f, -61.830765f),
		new Vector2(13.18112f, -59.570724f),
		new Vector2(20.206226f, -87.47316f),
		new Vector2(15.02637f, -23.654358f),
		new Vector2(17.235252f, -62.617435f),
		new Vector2(14.944785f, -86.05179f),
		new Vector2(32.303093f, -64.769264f),
		new Vector2(11.523088f, -64.606476f),
		new Vector2(19.062119f, -66.42677f),
		new Vector2(29.209713f, -78.70949f),
		new Vector2(40.21244f, -83.546906f),
		new Vector2(20.055931f, 89.8225f),
		new Vector2(17.539297f, 79.704094f),
		new Vector2(48.80686f, 146.19919f),
		new Vector2(14.604847f, 122.95212f),
		new Vector2(32.977997f, 113.58384f),
		new Vector2(34.83184f, -121.66603f),
		new Vector2(19.746023f, -106.900406f),
		new Vector2(49.325123f, -32.709045f),
		new Vector2(-35.17381f, -20.593872f),
		new Vector2(-28.149504f, 75.910034f),
		new Vector2(-25.79989f, -147.71118f),
		new Vector2(51.069016f, 179.09363f),
		new Vector2(6.83917f, -33.07434f),
		new Vector2(77.157166f, -172.64465f),
		new Vector2(-39.639538f, -149.11743f),
		new Vector2(-3.162456f, 92.406006f)
	};

	public static AirportEntityWO[] Hurricane_SelectRandomEntities(int randomCount, AirportWO airport, bool sortByIsMainBuilding = true)
	{
		List<AirportEntityWO> list = new List<AirportEntityWO>();
		List<AirportEntityWO> allAirportEntities = airport.GetAllAirportEntities(false);
		// The loop runs at most once per entity, and draws are random with replacement. Repeated
		// or occupied draws therefore spend iterations, and the result can hold fewer than
		// randomCount entries.
		for (int num = allAirportEntities.Count; --num > -1; )
		{
			if (list.Count >= randomCount)
			{
				break;
			}
			AirportEntityWO airportEntityWO = allAirportEntities[UnityEngine.Random.Range(0, allAirportEntities.Count)];
			if (!list.Contains(airportEntityWO))
			{
				if (WorldEventHelper.CheckIfBuildingOccupied(airportEntityWO))
				{
					if (DebugMaster.LOGS_LEVEL >= 3)
					{
						Debug.Log("Do not remove building! Its occupied: " + airportEntityWO);
					}
				}
				else
				{
					// A main building brings its upgrade buildings along, so the list can grow
					// past randomCount.
					if (airportEntityWO.mySharedInfo.isMainBuilding)
					{
						list.AddRange(AirportHelper.GetUpgradeBuildings(airportEntityWO));
					}
					list.Add(airportEntityWO);
				}
			}
		}
		// Filtering runs after selection, so removed types still used up draws. Iterating
		// backwards keeps RemoveAt from skipping entries.
		for (int i = list.Count; --i > -1; )
		{
			AirportEntityType airportEntityType = list[i].myData.airportEntityType;
			if (airportEntityType == AirportEntityType.corporateOffice || airportEntityType == AirportEntityType.runwayReinforced || airportEntityType == AirportEntityType.runwayReinforcedLong || airportEntityType == AirportEntityType.runwaySand || airportEntityType == AirportEntityType.runwayTarmac || airportEntityType == AirportEntityType.securityCenter || airportEntityType == AirportEntityType.serviceCenter || airportEntityType == AirportEntityType.shoppingCenter || airportEntityType == AirportEntityType.themePark || airportEntityType == AirportEntityType.transitCenter || airportEntityType == AirportEntityType.hangarModern || airportEntityType == AirportEntityType.terminalModern || airportEntityType == AirportEntityType.terminalOld || airportEntityType == AirportEntityType.terminalGateModern || airportEntityType == AirportEntityType.terminalGateOld)
			{
				list.RemoveAt(i);
			}
		}
		if (sortByIsMainBuilding)
		{
			// List.Sort is not stable, so entries that compare equal may come out in any order.
			list.Sort(new Comparison<AirportEntityWO>(WorldEventHelper.SortByIsMainBuilding));
		}
		return list.ToArray();
	}

	/// <summary>
	/// Orders entities that are not main buildings before main buildings. Two entities of the same
	/// kind compare equal.
	/// </summary>
	private static int SortByIsMainBuilding(AirportEntityWO a, AirportEntityWO b)
	{
		bool isMainBuilding = a.mySharedInfo.isMainBuilding;
		bool isMainBuilding2 = b.mySharedInfo.isMainBuilding;
		if (!isMainBuilding && !isMainBuilding2)
		{
			return 0;
		}
		if (isMainBuilding && isMainBuilding2)
		{
			return 0;
		}
		if (!isMainBuilding && isMainBuilding2)
		{
			return -1;
		}
		return 1;
	}

	public static bool CheckIfBuildingOccupied(AirportEntityWO entity)
	{
		// A terminal counts as occupied if any of its gates has a destination key or an airplane
		// parked at it. The gate case below applies the same two tests to a single gate.
		if (entity is TerminalWO)
		{
			foreach (GateWO gateWO in ((TerminalWO)entity).Gates)
			{
				if (!string.IsNullOrEmpty(gateWO.DestinationKey))
				{
					return true;
				}
				if (AMCore.Instance.worldData.airplanes.FindIndex((AirplaneWO item) => item.CurrentGateID == gateWO.ID) != -1)
				{
					return true;
				}
			}
		}
		else if (entity is GateWO)
		{
			if (!string.IsNullOrEmpty(((GateWO)entity).DestinationKey))
			{
				return true;
			}
			if (AMCore.Instance.worldData.airplanes.FindIndex((AirplaneWO item) => item.CurrentGateID == entity.ID) != -1)
			{
				return true;
			}
		}
		else if (entity.mySharedInfo.EntityFunction == AirportEntityFunction.runway)
		{
			if (AMCore.Instance.worldData.airplanes.FindIndex((AirplaneWO item) => item.CurrentRunwayID == entity.ID) != -1)
			{
				return true;
			}
		}
		return false;
	}

	public static Vector3 RandomGlobePos(float minLatitude, float maxLatitude)
	{
		// Longitude spans the full -180 to 180 range, and only latitude is limited by the caller.
		float x = UnityEngine.Random.RandomRange(minLatitude, maxLatitude);
		float y = UnityEngine.Random.RandomRange(-180f, 180f);
		return GlobeHelper.GetLongLatPosition(x, y);
	}

	internal static Vector3 GetHurricaneHotspot(float randomPosMinLat, float randomPosMaxLat, Vector3 lastKnownEventOrigin, float lastKnownExcludeRadius, float filterByConnectionsRadius)
	{
		Vector3 result = Vector3.zero;
		// The shuffle randomises which hotspot wins a tie, because only a strictly larger count
		// replaces the current best.
		WorldEventHelper.hotSpotLatitudes.Shuffle<Vector2>();
		int hotSpotIndex = WorldEventHelper.hotSpotLatitudes.Length;
		// Starting at -1 lets the first hotspot outside the exclusion zone win even with zero
		// connections.
		int mostConnections = -1;
		while (--hotSpotIndex > -1)
		{
			Vector2 hotSpot = WorldEventHelper.hotSpotLatitudes[hotSpotIndex];
			Vector3 longLatPosition = GlobeHelper.GetLongLatPosition(hotSpot.x, hotSpot.y);
			// Squared distances avoid a square root. For example, an exclude radius of 10 rejects
			// hotspots closer than a squared distance of 100.
			if ((longLatPosition - lastKnownEventOrigin).sqrMagnitude > lastKnownExcludeRadius * lastKnownExcludeRadius)
			{
				int count = WorldEventHelper.GetConnectionsInZone(longLatPosition, filterByConnectionsRadius).Count;
				if (count > mostConnections)
				{
					mostConnections = count;
					result = longLatPosition;
				}
			}
		}
		// The result stays zero only when every hotspot falls inside the exclusion radius. The
		// fallback then picks any hotspot, ignoring the exclusion.
		if (result == Vector3.zero)
		{
			Vector2 randomHotSpot = WorldEventHelper.hotSpotLatitudes[UnityEngine.Random.Range(0, WorldEventHelper.hotSpotLatitudes.Length)];
			return GlobeHelper.GetLongLatPosition(randomHotSpot.x, randomHotSpot.y);
		}
		return result;
	}

	public static List<PassengerBridge> GetConnectionsInZone(Vector3 zoneOrigin, float zoneRadius)
	{
		float zoneRadiusSqr = zoneRadius * zoneRadius;
		List<PassengerBridge> visibleBridges = AMCore.Instance.visualizers.passengerConnections.GetVisibleBridges();
		List<PassengerBridge> bridgesInZone = new List<PassengerBridge>();
		for (int bridgeIndex = visibleBridges.Count; --bridgeIndex > -1; )
		{
			PassengerBridge passengerBridge = visibleBridges[bridgeIndex];
			// A non-negative dot product means at least one endpoint lies within 90 degrees of the
			// zone's direction as seen from the world origin. Only those bridges get the costlier
			// per-point test.
			if (Vector3.Dot(zoneOrigin, passengerBridge.airportPosA) >= 0f || Vector3.Dot(zoneOrigin, passengerBridge.airportPosB) >= 0f)
			{
				for (int pointIndex = passengerBridge.linePoints.Length; --pointIndex > -1; )
				{
					if ((passengerBridge.linePoints[pointIndex] - zoneOrigin).sqrMagnitude < zoneRadiusSqr)
					{
						bridgesInZone.Add(passengerBridge);
						// Breaking after the first point inside the radius adds each bridge at
						// most once.
						break;
					}
				}
			}
		}
		return bridgesInZone;
	}
}
