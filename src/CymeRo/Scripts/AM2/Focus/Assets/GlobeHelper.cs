using System;
using UnityEngine;

/// <summary>
/// Positions and distances on the game globe (radius GameGlobeRadius, centred on the origin) and on the real earth.
/// </summary>
public static class GlobeHelper
{
	private const float GameGlobeRadius = 100f;
	private const float RealEarthRadiusKm = 6371f;

	// Route length classes, by real great circle distance.
	private const float MediumHaulMinKm = 1500f;
	private const float LongHaulMinKm = 4000f;

	/// <summary>
	/// Point on the game globe of a latitude (north positive, degrees) and longitude (east positive, degrees).
	/// Unity's space is left-handed: seen from outside with north up, east lies to the right when x falls as the longitude grows.
	/// </summary>
	public static Vector3 GetLongLatPosition(float latitude, float longitude)
	{
		float lat = latitude * Mathf.Deg2Rad;
		float lon = longitude * Mathf.Deg2Rad;
		return new Vector3(-Mathf.Cos(lat) * Mathf.Sin(lon), Mathf.Sin(lat), Mathf.Cos(lat) * Mathf.Cos(lon)) * GameGlobeRadius;
	}

	/// <summary>
	/// World position of an airport, from its game latitude and longitude.
	/// </summary>
	public static Vector3 GetAirportWorldposByLongLat(AirportWO airport)
	{
		if (airport == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("GetAirportWorldposByLongLat: airport null");
			return Vector3.zero;
		}
		return GetLongLatPosition(airport.GameLatitude, airport.GameLongitude);
	}

	/// <summary>
	/// Great circle distance in km between the real locations of two airports.
	/// </summary>
	public static float CalcRealGlobeDistance(AirportWO from, AirportWO to)
	{
		if (from == null || to == null)
			return 0f;

		double lat1 = from.RealLatitude * Math.PI / 180.0;
		double lat2 = to.RealLatitude * Math.PI / 180.0;
		double dLat = lat2 - lat1;
		double dLon = (to.RealLongitude - from.RealLongitude) * Math.PI / 180.0;

		double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
		double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		return (float)(RealEarthRadiusKm * c);
	}

	/// <summary>
	/// Length of the arc over the game globe between the world positions of two airports.
	/// </summary>
	public static float CalcGameGlobeDistance(AirportWO from, AirportWO to)
	{
		if (from == null || to == null)
			return 0f;
		return CalcGameGlobeDistance(from.WorldPosition, to.WorldPosition);
	}

	/// <summary>
	/// Length of the arc over the globe between two points, at their mean distance from the globe's centre.
	/// </summary>
	public static float CalcGameGlobeDistance(Vector3 from, Vector3 to)
	{
		float radius = (from.magnitude + to.magnitude) / 2f;
		return Vector3.Angle(from, to) * Mathf.Deg2Rad * radius;
	}

	/// <summary>
	/// Short, medium or long haul, by the real distance between two airports.
	/// </summary>
	public static DistanceClassification CalcDistanceClassification(AirportWO from, AirportWO to)
	{
		float distance = CalcRealGlobeDistance(from, to);
		if (distance >= LongHaulMinKm)
			return DistanceClassification.longHaul;
		if (distance >= MediumHaulMinKm)
			return DistanceClassification.mediumHaul;
		return DistanceClassification.shortHaul;
	}
}
