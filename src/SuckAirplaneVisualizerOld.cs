/*
 * Animates airplanes caught in a vortex, drawing each with a fresh pooled prefab rather than the
 * airplane's own component. VisualizeTouchedAirplanes copies the airplane's pose and velocity into
 * a SuckAirplaneDataOld record, UpdateVortexPosition moves the helix center for records whose ID
 * matches, and UpdateGameTime, called by GameTime once Start has registered this listener,
 * advances each record's state from 0 to 1. Over that run the plane flies forward, blends onto a
 * helix around the vortex axis, spins and shrinks, then goes back to the pool. Outside the world
 * layer, airplanes are only removed and not animated.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuckAirplaneVisualizerOld : MonoBehaviour, IGameTimeListener
{
	// settings
	private float animationGameTime = 25.0f;
	/// <summary>
	/// Share of the state range during which the plane keeps flying straight ahead at its start
	/// velocity while blending onto the helix.
	/// </summary>
	private float transitionPart = 0.3f;
	private float movementEaseTime = 0.25f;
	private float movementLookAtTime = 0.5f;
	private float helixRotationSpeed = 4.0f;
	private float localRotationCycles = 4.0f;
	/// <summary>
	/// Height along the vortex axis, measured from the vortex position, that the helix center
	/// reaches at the end.
	/// </summary>
	private float helixTarget = 1.0f;
	
	// airplane data
	private List<SuckAirplaneDataOld> visualizedAirplanes = new List<SuckAirplaneDataOld>();

	private void Start()
	{
		// add to global gametime
		GameTime.AddListener(GameTimePriority.worldEventHavok, this);
	}

	public void VisualizeTouchedAirplanes(Vector3 helixCenter, AirplaneWO airplane, bool disposeAirplane)
	{
		if(AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
		{
			// add airplane
			SuckAirplaneDataOld data = new SuckAirplaneDataOld(airplane.ID, helixCenter, airplane.myComponent.currentVelocity, airplane.myComponent.transform.position, airplane.myComponent.transform.rotation, airplane.myComponent.transform.localScale);
			string woType = airplane.Key;

			// detach component and dispose work-object
			if(disposeAirplane)
			{
				AMCore.Instance.controllers.airplanes.DetachAirplaneComponent(airplane);
				AMCore.Instance.controllers.airplanes.RemoveAirplaneWO(airplane);
			}

			// create new plane for tornado-display
			GameObject go = AMCore.Instance.libraries.prefabs.worldAirplanePool.Fetch(woType, true);
			// If the pool returns nothing, no record is added, so the airplane may be removed
			// without any visual.
			if(go != null) data.transform = go.transform;

			// add to visualized planes list
			if(data.transform != null) visualizedAirplanes.Add(data);
		}
		// visualization in low detail mode - just remove the airplanes
		else
		{
			if(disposeAirplane)
			{
				// detach component and dispose work-object
				AMCore.Instance.controllers.airplanes.DetachAirplaneComponent(airplane);
				AMCore.Instance.controllers.airplanes.RemoveAirplaneWO(airplane);
			}
		}
	}

	public void SetVisualizedAirplanesVisibility(bool isVisible)
	{
		foreach(SuckAirplaneDataOld data in visualizedAirplanes)
		{
			if(data.transform != null) data.transform.gameObject.SetActive(isVisible);
		}
	}

	public void UpdateVortexPosition(Vector3 currentVortexPosition, int[] woIDs)
	{
		int idx = woIDs.Length; while(--idx > -1)
		{
			int woID = woIDs[idx];
			// The search runs from the end and breaks on the first hit, so only the newest record
			// with a given ID is updated.
			int i = visualizedAirplanes.Count; while(--i > -1)
			{
				if(visualizedAirplanes[i].woID == woID)
				{
					// set new vortex position
					visualizedAirplanes[i].currentVortexPosition = currentVortexPosition;
					break;
				}
			}
		}
	}

	public void UpdateGameTime(float globalGameTime, float deltaGameTime)
	{
		// Iterating backwards lets RemoveAt drop finished entries without skipping unvisited ones.
		int idx = visualizedAirplanes.Count; while(--idx > -1)
		{
			// cache data
			SuckAirplaneDataOld data = visualizedAirplanes[idx];

			// update state
			data.state += deltaGameTime / animationGameTime;

			// full lerp - remove elements
			if(data.state > 1.0f)
			{
				// return object to pool
				PrefabPool.ReturnToPool(data.transform.gameObject, true);

				// remove from list
				visualizedAirplanes.RemoveAt(idx);
			}
			else
			{
				// state vars
				float rotationLerp	= data.state * data.state;
				// Triangle wave over rotationLerp: it rises to 1 at 0.5 and falls back to 0.
				// Example: state 0.5 gives rotationLerp 0.25 and sin 0.5.
				float sin			= (rotationLerp < 0.5f) ? rotationLerp * 2.0f : 1.0f - ((rotationLerp - 0.5f) * 2.0f);

				// axis vector
				Vector3 axis		= data.currentVortexPosition.normalized;

				// build vector
				Vector3 heightPos	= data.currentVortexPosition + (axis * Mathf.Lerp(data.startHeight, helixTarget, rotationLerp));


				// vector from current airplane pos to helix center
				Vector3 vec	= heightPos - data.currentPos;

				// control offsetAxis-distance
				float ease	= Mathf.Lerp(data.startAxisDistance * 0.75f, data.startAxisDistance * 0.2f, sin);
				// The double cross product keeps the part of vec perpendicular to the axis and
				// flips its sign, giving a direction from the helix center toward the plane. Its
				// length runs from 0.75 to 0.2 and back to 0.75 of startAxisDistance.
				Vector3 tmp	= Vector3.Cross(axis, Vector3.Cross(axis, vec)).normalized * ease;

				// build rotation around height-pos
				Quaternion rot			= Quaternion.AngleAxis(-data.state * helixRotationSpeed, axis);
				// The angle is in degrees and reaches helixRotationSpeed at state 1.
				Vector3 offsetAxisPos	= heightPos + (rot * tmp);

				// draw helix-axis
				Debug.DrawLine(data.currentVortexPosition, offsetAxisPos, Color.red);

				// ease position lag
				Vector3 easedPosition	= data.currentPos + ((offsetAxisPos - data.currentPos) * (deltaGameTime * movementEaseTime));

				// interpolate movement between eased-pos and offsetAxisPos
				Vector3 position		= Vector3.Lerp(easedPosition, offsetAxisPos, data.state);

				// scale
				Vector3 scale			= Vector3.Lerp(data.startLocalScale, new Vector3(0.0001f, 0.0001f, 0.0001f), rotationLerp * rotationLerp);

				// transition-part lerp forwards movement
				if(data.state < transitionPart)
				{
					// lerp time
					float lerpTime		= Mathf.Clamp01(data.state * (1.0f / transitionPart));

					// head-to-forward-vectr
					Vector3 forwardPos	= data.currentPos + (data.currentRotation * Vector3.forward * (data.startVelocity * deltaGameTime));

					// update position
					data.currentPos		= Vector3.Lerp(forwardPos, position, lerpTime);

					// draw end-forward vector
					Debug.DrawLine(data.currentPos, forwardPos, Color.white);
				}
				else
				{
					// update position
					data.currentPos		= position;
				}

				// set transform values
				data.transform.position		= data.currentPos;
				// The spin angle grows with state squared, so the plane makes localRotationCycles
				// full turns about its random axis by the end.
				data.transform.rotation		= data.currentRotation * Quaternion.AngleAxis(rotationLerp * localRotationCycles * 360.0f, data.localRotationAxis);
				data.transform.localScale	= scale;
			}
		}
	}

	void OnDrawGizmos()
	{
		foreach(SuckAirplaneDataOld data in visualizedAirplanes)
		{
			Vector3 pos = data.currentVortexPosition + (data.currentVortexPosition.normalized * data.startHeight);

			Gizmos.color = Color.red;
			Gizmos.DrawLine(data.currentVortexPosition, pos);

			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(pos, data.currentPos);
		}
	}

	private class SuckAirplaneDataOld
	{
		public int woID;
		public float state;
		public float startHeight;
		public Vector3 currentVortexPosition;
		public float startVelocity;
		public Vector3 startLocalScale;
		public float startAxisDistance;
		public Vector3 localRotationAxis;
		public Vector3 currentPos;
		public Quaternion currentRotation;
		public Transform transform;

		public SuckAirplaneDataOld(int woID, Vector3 currentVortexPosition, float startVelocity, Vector3 currentAirplanePos, Quaternion startRotation, Vector3 startLocalScale)
		{
			this.woID = woID;
			this.currentVortexPosition = currentVortexPosition;
			this.currentPos = currentAirplanePos;
			this.currentRotation = startRotation;
			this.startVelocity = startVelocity;
			this.startLocalScale = startLocalScale;

			// startHeight is how far the projected point lies beyond the vortex position in
			// length, and startAxisDistance is the gap between the airplane and that point.
			Vector3 projectToAxis = MathHelper.ProjectVector(currentPos, currentVortexPosition);

			startHeight = projectToAxis.magnitude - currentVortexPosition.magnitude;
			startAxisDistance = (projectToAxis - currentAirplanePos).magnitude;
			localRotationAxis = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized;
		}
	}
}
