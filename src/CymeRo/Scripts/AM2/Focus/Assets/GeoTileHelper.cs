/*
 * Builds a square grid of sample points over a spherical zone, tags each point as outside,
 * airport, water or land, and then picks a path of points across the grid. SetZoneGeoTiles must
 * run first to fill zone.geoTiles. DeepScanGeolocations then tags the tiles using the world's
 * airport list and raycasts against the "Earth" layer. GetHurricanePath reads those tags: for each
 * point it rates the grid's tiles through a rater delegate in a shuffled scan, and it passes the
 * chosen tile's position and indices on to the next step. The DebugMode flag turns on ray and line
 * drawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GeoTileHelper
{
	private static bool DebugMode = false;

	/// <summary>
	/// Each tile is the vector (0,0,height) turned by a blend of four corner rotations around the
	/// direction to zone.zoneOrigin, so every tile lies on a sphere of radius height around the
	/// world origin. The half-angle d is in degrees. For example, zoneRadius 30 and height 105 give
	/// atan2(30,105) ≈ 15.9°, plus an overscan of 5 gives about 20.9°.
	/// </summary>
	public static void SetZoneGeoTiles(WorldEventZone zone, int resolution = 30, float height = 105f, float overscan = 5f)
	{
		GeoTile[,] array = new GeoTile[resolution, resolution];
		Vector3 vector = zone.zoneOrigin.normalized;
		Quaternion quaternion = Quaternion.LookRotation(vector, Vector3.up);
		float d = Mathf.Atan2(zone.zoneRadius, height) * 57.29578f + overscan;
		Vector3 d2 = new Vector3(0f, 0f, height);
		Quaternion quaternion2 = quaternion * Quaternion.Euler(d, d, 0f);
		Quaternion quaternion3 = quaternion * Quaternion.Euler(d, -d, 0f);
		Quaternion quaternion4 = quaternion * Quaternion.Euler(-d, d, 0f);
		Quaternion quaternion5 = quaternion * Quaternion.Euler(-d, -d, 0f);
		// Dividing by resolution-1 makes t run from 0 to 1 inclusive, so the edge tiles sit
		// exactly on the corner rotations. A resolution of 1 would divide by zero.
		float num = (float)resolution - 1f;
		for (int num2 = resolution; --num2 > -1; )
		{
			float t = (float)num2 / num;
			Quaternion quaternion6 = Quaternion.Lerp(quaternion2, quaternion3, t);
			Quaternion quaternion7 = Quaternion.Lerp(quaternion4, quaternion5, t);
			for (int num3 = resolution; --num3 > -1; )
			{
				float t2 = (float)num3 / num;
				GeoTile geoTile = default(GeoTile);
				geoTile.x = num2;
				geoTile.y = num3;
				geoTile.worldPos = Quaternion.Lerp(quaternion6, quaternion7, t2) * d2;
				// The square's corners reach past d along the diagonals, so the tiles there are
				// marked outside and the usable tiles form roughly a disc. Tiles inside keep their
				// default occupation until DeepScanGeolocations runs.
				if (Vector3.Angle(vector, geoTile.worldPos) >= d)
				{
					geoTile.occupation = GeoTile.Occupation.outside;
				}
				array[num2, num3] = geoTile;
			}
		}
		zone.geoTiles = array;
	}

	/// <summary>
	/// Tiles marked outside are left as they are. Other tiles become airport if any airport is
	/// close enough. If not, a ray cast toward the world origin decides between land and water.
	/// </summary>
	public static void DeepScanGeolocations(WorldEventZone zone, float overscanFactor = 1.5f)
	{
		if (zone == null || zone.geoTiles == null)
		{
			return;
		}
		WorldData worldData = AMCore.Instance.worldData;
		if (worldData == null)
		{
			return;
		}
		List<AirportWO> airports = worldData.airports;
		LayerMask layerMask = PhysicsHelper.NameToLayerMask(new string[]
		{
			"Earth"
		});
		int length = zone.geoTiles.GetLength(0);
		int length2 = zone.geoTiles.GetLength(1);
		if (length == 0 || length2 == 0)
		{
			return;
		}
		// The search radius is one diagonal grid step times overscanFactor. It is squared so the
		// loop below can compare it with sqrMagnitude without a square root. Both dimensions need
		// at least 2 tiles.
		float num = (zone.geoTiles[0, 0].worldPos - zone.geoTiles[1, 1].worldPos).magnitude * overscanFactor;
		float num2 = num * num;
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		for (int num3 = length; --num3 > -1; )
		{
			for (int num4 = length2; --num4 > -1; )
			{
				// GeoTile is a struct, so this is a copy, and the write-back after the checks is
				// what stores the result in the grid.
				GeoTile value = zone.geoTiles[num3, num4];
				if (value.occupation != GeoTile.Occupation.outside)
				{
					for (int num5 = airports.Count; --num5 > -1; )
					{
						AirportWO airportWO = airports[num5];
						if ((airportWO.WorldPosition - value.worldPos).sqrMagnitude < num2)
						{
							if (value.airportKeys == null)
							{
								value.airportKeys = new List<string>();
							}
							// A tile near several airports collects all of their keys.
							// GetHurricanePath uses only the first key.
							value.airportKeys.Add(airportWO.Key);
							value.occupation = GeoTile.Occupation.airport;
						}
					}
					if (value.occupation != GeoTile.Occupation.airport)
					{
						value.occupation = GeoTile.Occupation.water;
						RaycastHit raycastHit;
						// The ray points from the tile toward the world origin and reaches at most
						// 50 units. Only a MeshCollider hit counts as land, so a miss, or a hit on
						// any other collider type, leaves the tile as water.
						if (Physics.Raycast(value.worldPos, -value.worldPos, out raycastHit, 50f, layerMask) && raycastHit.collider is MeshCollider)
						{
							value.occupation = GeoTile.Occupation.land;
						}
					}
				}
				zone.geoTiles[num3, num4] = value;
				if (DebugMode)
				{
					switch (value.occupation)
					{
					case GeoTile.Occupation.airport:
						Debug.DrawRay(Vector3.zero, value.worldPos, Color.magenta, 100f);
						break;
					case GeoTile.Occupation.water:
						Debug.DrawRay(Vector3.zero, value.worldPos, Color.blue, 100f);
						break;
					case GeoTile.Occupation.land:
						Debug.DrawRay(Vector3.zero, value.worldPos, Color.green, 100f);
						break;
					case GeoTile.Occupation.outside:
						Debug.DrawRay(Vector3.zero, value.worldPos, Color.black, 100f);
						break;
					}
				}
			}
		}
		if (DebugMaster.LOGS_LEVEL >= 3)
		{
			Debug.Log("GeoLocations scanned in : " + (Time.realtimeSinceStartup - realtimeSinceStartup) * 1000f);
		}
	}

	/// <summary>
	/// Returns null when the zone has no grid or fewer than 2 points are asked for. The first point
	/// favours water near the grid edge. Later points aim for airports until more than
	/// maxTouchedAirports airport tiles have been picked, and after that they aim for land.
	/// </summary>
	public static Vector3[] GetHurricanePath(WorldEventZone zone, int pointsInPath, float minDistance, float maxDistance, int maxTouchedAirports)
	{
		if (zone == null || zone.geoTiles == null || pointsInPath < 2)
		{
			return null;
		}
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		Vector3[] array = new Vector3[pointsInPath];
		// Holds the points chosen so far, so the raters can penalise picking the same tile again.
		// Each point is added at the start of the next iteration.
		List<Vector3> list = new List<Vector3>();
		Vector3 zero = Vector3.zero;
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int length = zone.geoTiles.GetLength(0);
		int length2 = zone.geoTiles.GetLength(1);
		GeoTile geoTile = default(GeoTile);
		for (int i = 0; i < pointsInPath; i++)
		{
			GeoTileHelper.GeoTileTestData geoTileTestData = new GeoTileHelper.GeoTileTestData();
			geoTileTestData.resX = length;
			geoTileTestData.resY = length2;
			geoTileTestData.minDistance = minDistance;
			geoTileTestData.maxDistance = maxDistance;
			geoTileTestData.tiles = zone.geoTiles;
			geoTileTestData.currentAvoidType = GeoTile.Occupation.airport;
			geoTileTestData.currentPos = zero;
			geoTileTestData.currentX = num;
			geoTileTestData.currentY = num2;
			if (i > 0)
			{
				list.Add(zero);
				geoTileTestData.locations = list;
				if (i > 1)
				{
					Vector3 b = array[i - 2];
					// The heading runs from the point two steps back to the previous point. The
					// rater uses it to penalise sharp turns.
					geoTileTestData.currentDirection = (geoTileTestData.currentPos - b).normalized;
				}
				else
				{
					// For the second point there is no earlier heading, so it runs from the start
					// point toward the zone's origin, which pulls the path inward.
					geoTileTestData.currentDirection = (zone.zoneOrigin - zero).normalized;
				}
			}
			if (i == 0)
			{
				geoTileTestData.currentAvoidType = GeoTile.Occupation.outside;
				IterateRandomScanline(geoTileTestData, new GeoTileHelper.GeoTileRater(RateTile_ZoneEdge), GeoTile.Occupation.water, out geoTile);
			}
			else if (num3 > maxTouchedAirports)
			{
				geoTileTestData.currentAvoidType = GeoTile.Occupation.airport;
				IterateRandomScanline(geoTileTestData, new GeoTileHelper.GeoTileRater(RateTile_InRangeByAnglePos), GeoTile.Occupation.land, out geoTile);
			}
			else
			{
				geoTileTestData.currentAvoidType = GeoTile.Occupation.airport;
				IterateRandomScanline(geoTileTestData, new GeoTileHelper.GeoTileRater(RateTile_InRangeByAnglePos), GeoTile.Occupation.airport, out geoTile);
			}
			if (geoTile.occupation == GeoTile.Occupation.airport)
			{
				num3++;
			}
			// An airport tile always has a non-null key list, because DeepScanGeolocations creates
			// the list whenever it sets that occupation. Such a point snaps to the first airport's
			// own position when that airport is found.
			if (geoTile.occupation == GeoTile.Occupation.airport && geoTile.airportKeys.Count > 0)
			{
				AirportWO airportByKey = AMCore.Instance.worldData.GetAirportByKey(geoTile.airportKeys[0]);
				if (airportByKey != null)
				{
					array[i] = airportByKey.WorldPosition;
				}
				else
				{
					array[i] = geoTile.worldPos;
				}
			}
			else
			{
				array[i] = geoTile.worldPos;
			}
			zero = geoTile.worldPos;
			num = geoTile.x;
			num2 = geoTile.y;
		}
		if (DebugMaster.LOGS_LEVEL >= 3)
		{
			Debug.Log("Path build in : " + (Time.realtimeSinceStartup - realtimeSinceStartup) * 1000f);
		}
		return array;
	}

	/// <summary>
	/// Keeps the tile with the strictly highest rating. Because the scan starts at float.MinValue,
	/// the first finite rating always replaces it, and later ties keep whichever tile came first in
	/// the shuffled order. The column order is shuffled once, and the row order is shuffled again
	/// for each column. The return value is always false.
	/// </summary>
	private static bool IterateRandomScanline(GeoTileHelper.GeoTileTestData testData, GeoTileHelper.GeoTileRater rater, GeoTile.Occupation targetType, out GeoTile result)
	{
		float num2;
		float num = float.MinValue;
		int num3 = 0;
		int num4 = 0;
		int[] array = new int[testData.resX];
		int[] array2 = new int[testData.resY];
		for (int i = 0; i < testData.resX; i++)
		{
			array[i] = i;
		}
		for (int i = 0; i < testData.resY; i++)
		{
			array2[i] = i;
		}
		array.Shuffle<int>();
		for (int num5 = testData.resX; --num5 > -1; )
		{
			int num6 = array[num5];
			array2.Shuffle<int>();
			for (int num7 = testData.resX; --num7 > -1; )
			{
				int num8 = array2[num7];
				num2 = rater(testData, num6, num8, targetType);
				if (num2 > num)
				{
					num = num2;
					num3 = num6;
					num4 = num8;
				}
			}
		}
		result = testData.tiles[num3, num4];
		return false;
	}

	/// <summary>
	/// Samples grid cells along the straight line from the start cell to the destination cell. It
	/// returns true at the first sampled cell the checker accepts, and false otherwise.
	/// </summary>
	private static bool IterateDirectional(GeoTileHelper.GeoTileTestData testData, int startX, int startY, int destX, int destY, GeoTileHelper.GeoTileChecker checker, GeoTile.Occupation targetType)
	{
		int num = 5;
		// Only the y distance is weighted by 5. For example, from (2,3) to (6,4) there are 4 + 5 +
		// 1 = 10 samples, each advancing t by 0.1, and each sample is truncated to integer
		// indices.
		int num2 = Math.Abs(destX - startX) + Math.Abs(destY - startY) * num + 1;
		int num3 = startX;
		int num4 = startY;
		float num5 = 1f / (float)num2;
		float num6 = 0f;
		float num7 = (float)startX;
		float num8 = (float)startY;
		while (--num2 > -1)
		{
			num7 = Mathf.Lerp((float)startX, (float)destX, num6);
			num8 = Mathf.Lerp((float)startY, (float)destY, num6);
			num6 += num5;
			int num9 = (int)num7;
			int num10 = (int)num8;
			// The start cell, the destination cell and a repeat of the last tested cell are never
			// checked, so the endpoints can't count as obstacles.
			if ((num9 == startX && num10 == startY) || (num9 == destX && num10 == destY) || (num9 == num3 && num10 == num4))
			{
				continue;
			}
			if (checker(testData, num9, num10, targetType))
			{
				if (DebugMode)
				{
					Vector3 a = testData.tiles[startX, startY].worldPos;
					Vector3 a2 = testData.tiles[num9, num10].worldPos;
					a += a.normalized * 5f;
					a2 += a2.normalized * 5f;
					Debug.DrawLine(a, a2, new Color(1f, 1f, 1f, 0.1f), 100f, true);
				}
				return true;
			}
			num3 = num9;
			num4 = num10;
			if (num3 == destX && num4 == destY)
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Scores a tile by its squared index distance from the grid centre, scaled by a random factor
	/// between 0.75 and 1.25, so tiles of the target type farther out score higher. Take a 30×30
	/// grid and tile (2,15): the distance term is 13² = 169. If that tile is land while the target
	/// is water, it scores 169 × -2 × jitter.
	/// </summary>
	private static float RateTile_ZoneEdge(GeoTileHelper.GeoTileTestData testData, int x, int y, GeoTile.Occupation targetType)
	{
		int num = testData.resX / 2;
		int num2 = testData.resY / 2;
		int num3 = x - num;
		int num4 = y - num2;
		float num5 = (float)(num3 * num3 + num4 * num4);
		num5 *= UnityEngine.Random.Range(0.75f, 1.25f);
		GeoTile geoTile = testData.tiles[x, y];
		GeoTile.Occupation occupation = geoTile.occupation;
		if (occupation == GeoTile.Occupation.outside)
		{
			num5 = -2000f;
		}
		else if (testData.locations.Contains(geoTile.worldPos))
		{
			num5 = -1000f;
		}
		else if (occupation != targetType)
		{
			switch (occupation)
			{
			case GeoTile.Occupation.airport:
				num5 *= -16f;
				break;
			case GeoTile.Occupation.water:
				num5 *= -4f;
				break;
			case GeoTile.Occupation.land:
				num5 *= -2f;
				break;
			}
		}
		return num5;
	}

	/// <summary>
	/// Starts from a base score set by occupation, then subtracts penalties for distance out of
	/// range, a crossed avoided tile, and turning angle. Inside the distance range the base score
	/// shrinks linearly. For example, with min 10, max 30 and a distance of 20, the factor is 1 -
	/// 10/20 = 0.5.
	/// </summary>
	private static float RateTile_InRangeByAnglePos(GeoTileHelper.GeoTileTestData testData, int x, int y, GeoTile.Occupation targetType)
	{
		GeoTile geoTile = testData.tiles[x, y];
		GeoTile.Occupation occupation = geoTile.occupation;
		float num = 0f;
		Vector3 vector = geoTile.worldPos - testData.currentPos;
		if (occupation == GeoTile.Occupation.outside)
		{
			num = -2000f;
		}
		else if (testData.locations.Contains(geoTile.worldPos))
		{
			num -= 1000f;
		}
		else
		{
			if (occupation == targetType)
			{
				num = 100f;
			}
			else
			{
				switch (occupation)
				{
				case GeoTile.Occupation.airport:
					num = -100f;
					break;
				case GeoTile.Occupation.water:
					num = 25f;
					break;
				case GeoTile.Occupation.land:
					num = 100f;
					break;
				}
			}
			if (testData.currentPos != Vector3.zero)
			{
				float num2 = vector.sqrMagnitude;
				// The random factor scales the squared distance, so both the range checks and the
				// square root below use the jittered value.
				num2 *= UnityEngine.Random.Range(0.85f, 1.15f);
				if (num2 > testData.maxDistance * testData.maxDistance)
				{
					num -= 1000f;
				}
				else if (num2 < testData.minDistance * testData.minDistance)
				{
					num -= 750f;
				}
				else
				{
					float num3 = Mathf.Sqrt(num2);
					num *= 1f - (num3 - testData.minDistance) / (testData.maxDistance - testData.minDistance);
				}
				// Takes 500 off when the straight line from the previous point's cell to this tile
				// passes a tile of currentAvoidType.
				if (IterateDirectional(testData, testData.currentX, testData.currentY, x, y, new GeoTileHelper.GeoTileChecker(TestTile_Occupation), testData.currentAvoidType))
				{
					num -= 500f;
				}
			}
			if (testData.currentDirection != Vector3.zero)
			{
				// The angle is mapped to 0–1, so a full reversal of heading costs 100 and going
				// straight on costs nothing.
				float num4 = Vector3.Angle(testData.currentDirection, vector) / 180f;
				num -= num4 * 100f;
			}
		}
		return num;
	}

	private static bool TestTile_Occupation(GeoTileHelper.GeoTileTestData data, int x, int y, GeoTile.Occupation targetType)
	{
		return data.tiles[x, y].occupation == targetType;
	}

	/// <summary>
	/// A fresh instance is filled for every path point, and all raters and checkers for that point
	/// read from it. currentPos is left at zero for the first point, and that makes the rater skip
	/// the distance and crossing checks.
	/// </summary>
	private class GeoTileTestData
	{
		public int resX;

		public int resY;

		public float minDistance;

		public float maxDistance;

		public GeoTile[,] tiles;

		public int currentX;

		public int currentY;

		public GeoTile.Occupation currentAvoidType;

		public Vector3 currentPos = Vector3.zero;

		public Vector3 currentDirection = Vector3.zero;

		public List<Vector3> locations = new List<Vector3>();
	}

	private delegate bool GeoTileChecker(GeoTileHelper.GeoTileTestData data, int x, int y, GeoTile.Occupation targetType);

	private delegate float GeoTileRater(GeoTileHelper.GeoTileTestData data, int x, int y, GeoTile.Occupation targetType);
}
