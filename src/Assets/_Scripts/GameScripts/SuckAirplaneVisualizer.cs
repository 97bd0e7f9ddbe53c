using System.Collections.Generic;
using UnityEngine;

public class SuckAirplaneVisualizer : MonoBehaviour
{
	// audio
	private float fxAudio_MinRange = 10.0f;
	private float fxAudio_MaxRange = 250.0f;
	private float fxAudio_Volume = 1.75f;

	// path destortion
	public int updatePathDestortionInterval = 1;	// desired update interval relative to world frame, not value is an update every N-frame
	public float maxTurbulenceDisplacement = 0.35f;
	public float maxTurbulenceBanking = 2.0f;

	// airplane data
	private List<SuckAirplaneData> visualizedAirplanes = new List<SuckAirplaneData>();

	// visibility
	bool isVisible = true;


	private void Start()
	{
	}

	internal void SetVisualizedAirplanesVisibility(bool isVisible)
	{
		this.isVisible = isVisible;
	}

	public void VisualizeTouchedAirplanes(Vector3 currentVortexPosition, AirplaneWO airplane)
	{
		if(airplane == null || airplane.isDisposed || airplane.myComponent == null) return;

		// Only the world layer records airplanes. The distance measured here becomes
		// startDistToCenter, the divisor of every later distance ratio.
		if(AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
		{
			// add airplane
			visualizedAirplanes.Add(new SuckAirplaneData(airplane, (airplane.myComponent.transform.position - currentVortexPosition).magnitude));
		}
	}

	public void StopVisualizing(int[] woIDs)
	{
		// set visualized airplanes' flying-paths back to default
		int idx = woIDs.Length; while(--idx > -1)
		{
			// Walking backwards lets RemoveAt run without skipping the next entry.
			int woID = woIDs[idx];

			// check for matching airplanes
			int i = visualizedAirplanes.Count; while(--i > -1)
			{
				// cache data
				AirplaneWO airplane = visualizedAirplanes[i].airplane;

				// reset airplane alteration delegates
				if(!airplane.isDisposed && airplane.ID == woID)
				{
					// Delegates are cleared only on live airplanes, but entries of disposed
					// airplanes are dropped below whatever their ID.
					airplane.myComponent.alterRoutePathDelegate		= null;
					airplane.myComponent.alterPositionsDelegate		= null;
				}

				// dispose and remove matching entry
				if(airplane.isDisposed || airplane.ID == woID)
				{
					visualizedAirplanes[i].Dispose();
					visualizedAirplanes.RemoveAt(i);
				}
			}
		}
	}

	public void UpdateVortexPosition(Vector3 currentVortexPosition, int[] woIDs)
	{
		int idx = woIDs.Length; while(--idx > -1)
		{
			int woID = woIDs[idx];

			int i = visualizedAirplanes.Count; while(--i > -1)
			{
				// Add does not check for duplicates, so only the highest-index entry with this ID
				// is updated.
				if(visualizedAirplanes[i].airplane.ID == woID)
				{
					UpdatePathDestortionInterval(visualizedAirplanes[i], currentVortexPosition);
					break;
				}
			}
		}
	}

	private void UpdatePathDestortionInterval(SuckAirplaneData data, Vector3 currentVortexPosition)
	{
		// set cached vortexPostion
		data.currentVortexPosition = currentVortexPosition;

		// The vortex position is stored before this guard, so it is kept even when the airplane
		// check fails.
		if(data.airplane == null || data.airplane.isDisposed || data.airplane.myComponent == null) return;

		// check distance-lerp and state
		float distToCenter		= (data.airplane.myComponent.transform.position - currentVortexPosition).magnitude;
		// Example: touched at 100 units and now 40 away gives 0.4. A start distance of 0 makes the
		// ratio infinite or NaN, and neither passes the < 1 test below.
		data.distToCenterLerp	= Mathf.Clamp01(distToCenter / data.startDistToCenter);

		if(data.distToCenterLerp < 1.0f && data.airplane.State != AirplaneState.isLanding)
		{
			data.airplane.myComponent.alterRoutePathDelegate = AlterAirplaneRoute;
		}
		else
		{
			// The cache is cleared as well, so distorting again later caches the path as it is at
			// that point.
			data.airplane.myComponent.alterRoutePathDelegate	= null;

			// clear cached path elements
			data.origionalPathPoints.Clear();
		}
	}

	/// <summary>
	/// Adding ID staggers airplanes. With an interval of 3, ID 1 is distorted on frames 2, 5, 8. An
	/// interval of 0 makes the float modulo NaN, so paths are never altered.
	/// </summary>
	public void AlterAirplaneRoute(int ID, ref LinearPath path)
	{
		// min update interval
		if((float)(Time.frameCount + ID) % (float)updatePathDestortionInterval == 0.0f)
		{
			// check for known
			SuckAirplaneData data = visualizedAirplanes.Find(item => item.airplane.ID == ID);

			// valid data
			if(data != null)
			{
				if(data.airplane != null && data.airplane.myComponent != null)
				{
					// init cached points
					if(!data.origionalPathPoints.ContainsKey(path))
					{
						// create new array for cached path
						Vector3[] origionalPath = new Vector3[path.Length];

						// store orgional points
						System.Array.Copy(path.points, origionalPath, path.Length);

						// add to cache
						data.origionalPathPoints.Add(path, origionalPath);
					}

					// Points are always rebuilt from these cached originals, so distortion does
					// not pile up across frames.
					Vector3[] origionalPoints = data.origionalPathPoints[path];


					// state
					float localRadius		= data.startDistToCenter * 0.65f;
					// A start distance of 100 gives a radius of 65, compared squared as 4225.
					float localRadiusSQR	= localRadius * localRadius;

					// vortex vars
					Vector3 vortexAxis = data.currentVortexPosition.normalized;

					// ease to - inTime
					float easeToNegative = 1.0f;

					// at start
					if(data.airplane.StatePosition < 0.1f)
					{
						// Ramps in over the first 10% of the state: 0.05 gives 0.5.
						easeToNegative = data.airplane.StatePosition * 10.0f;
					}
					else if(data.airplane.StatePosition > 0.8f)
					{
						// Ramps out over the last 20%: 0.9 gives 0.5 and 1.0 gives 0.
						easeToNegative = 1.0f - (data.airplane.StatePosition - 0.8f) * 5.0f;
					}

					bool pathAltered = false;

					// iterrate all points
					int idx = path.Length; while(--idx > -1)
					{
						// cache current point
						Vector3 origPoint		= origionalPoints[idx];
						Vector3 currentPos		= path[idx];

						// get offset from vortex center
						Vector3 offsetFromCenter	= currentPos - data.currentVortexPosition;

						// node inside localRange
						if(offsetFromCenter.sqrMagnitude < localRadiusSQR)
						{
							// vector from axis to current node
							Vector3 dirToCenterNode		= offsetFromCenter.normalized;

							// vector from current vortex center to current node
							Vector3 toCenterVector		= Vector3.Cross(vortexAxis, Vector3.Cross(dirToCenterNode, vortexAxis));

							// origion mag
							float origionMag = origPoint.magnitude;

							// toCenterVector is the node direction minus its part along the axis.
							// The target is then rescaled to the original point's length, so its
							// distance from the world origin stays the same.
							currentPos = Vector3.Lerp(origPoint, data.currentVortexPosition + toCenterVector * localRadius, easeToNegative);

							// source point normalized
							currentPos = currentPos.normalized * origionMag;

							// apply
							path[idx] = currentPos;

							pathAltered = true;
						}
					}

					// check update
					if(pathAltered)
					{
						// set dirty
						path.SetDirty();

						// redistrubute points on path
						LinearPath.RedistrubutePointsOnPath(path);
					}
				}
			}
		}	
	}

	private class SuckAirplaneData
	{
		public AirplaneWO airplane;
		public float distToCenterLerp;
		public float startDistToCenter;
		public Vector3 currentVortexPosition;

		// path alter vars
		public Dictionary<LinearPath, Vector3[]> origionalPathPoints = new Dictionary<LinearPath, Vector3[]>();

		public SuckAirplaneData(AirplaneWO airplane, float startDistToCenter)
		{
			this.airplane			= airplane;
			this.startDistToCenter	= startDistToCenter;
		}

		/// <summary>
		/// Nulls the fields, so a disposed entry must leave the list, as StopVisualizing does.
		/// </summary>
		public void Dispose()
		{
			if(origionalPathPoints != null)
			{
				origionalPathPoints.Clear();
			}

			airplane				= null;
			origionalPathPoints		= null;
		}
	}
}
