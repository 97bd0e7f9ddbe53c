/*
 * Builds cardinal spline points through a path. PlotLine samples PlotPoint from time 0 in
 * 1/subDivs steps for each index and adds the first and last path points at the ends. It can then
 * cut off a tail that turns back near the end.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CurveCardinal {
	
	#region "4-point curve"
	
	public static Vector3[] PlotLine( Vector3[] path, int subDivs, float tension = 0.1f, bool preventOvershooting = true, float overshootingAngle = 0.5f ) {

		List<Vector3> result = new List<Vector3>();
		result.Add( path[0] );

		for (int i = 0; i < path.Length; i++) {
			result.Add( PlotPoint( i, 0, path, tension ) );
			
			// For subDivs 4 the times are 0, 0.25, 0.5 and 0.75; time 1 is covered by the next
			// index at time 0.
			float step = 1f / subDivs;

			float c = step;
			while (c < 1f) {
				result.Add( PlotPoint( i, c, path, tension ) );
				c += step;
			}
		}

		result.Add( path[path.Length-1] );


		if (preventOvershooting) {
			// prevents overshooting when directions change too much
			// remove redundant points after overshooting starts

			float closestPoint = float.MaxValue;
			bool hasClosestPoint = false;

			// This needs at least two path points, because the final segment's direction is the
			// reference for the angles.
			Vector3 lastPoint = path[path.Length-2];
			Vector3 endPoint = path[path.Length-1];

			for (int i = 0; i < result.Count-1; i++) {
				
				Vector3 p1 = result[i];
				Vector3 p2 = result[i+1];
				
				float angle = Vector3.Angle( p1-p2, lastPoint-endPoint );
				
				float distanceToEndPoint = (endPoint-p1).sqrMagnitude;

				if (angle < overshootingAngle && distanceToEndPoint < closestPoint ) {
					closestPoint = distanceToEndPoint;
					hasClosestPoint = true;
				}

				// Once a segment turns away and lies farther off than the nearest aligned point,
				// everything from i-1 onward is dropped.
				if (hasClosestPoint && angle > overshootingAngle && distanceToEndPoint > closestPoint ) {
					result.RemoveRange( i-1, result.Count-i+1 );
					break;
				}

			}

		}
		
		return result.ToArray();
	}
	
	public static Vector3 PlotPoint( int i, float time, Vector3[] points, float tension )
	{
		int length = points.Length;
		
		Vector3 v0 = points[ System.Math.Max(0, i-1) ];
		Vector3 v1 = points[ i ];
		Vector3 v2 = points[ System.Math.Min(length-1, i+1) ];
		Vector3 v3 = points[ System.Math.Min(length-1, i+2) ];
	
		// Tension 0 gives alpha 0.5, while 0.1 gives 0.45, which shortens the tangents.
		float alpha = (1 - tension) * 0.5f;
		
		Vector3 T1 = alpha * (v2 - v0);
		Vector3 T2 = alpha * (v3 - v1);
		
		
		// These are Hermite coefficients: time 0 yields v1 and time 1 yields v2, with tangents T1
		// and T2.
		Vector3 A = 2 * v1 - 2 * v2 + T1 + T2;
		Vector3 B = -3 * v1 + 3 * v2 - 2 * T1 - T2;
		Vector3 C = T1;
		Vector3 D = v1;
		
		Vector3 a = A * Mathf.Pow( time, 3 );
		Vector3 b = B * Mathf.Pow( time, 2 );
		Vector3 c = C * Mathf.Pow( time, 1 );
		Vector3 d = D;
		
		Vector3 pos = a + b + c + d;
		
		return pos;
	}
	
	#endregion
	
}
