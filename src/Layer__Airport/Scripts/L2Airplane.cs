/*
 * Scene component that holds an airplane's runway, destination and path-following state for other
 * code to drive. Awake caches its transform. Each LateUpdate pins a child named shadow to world
 * height 5, whatever the plane's own height. SetVisible switches every child renderer on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class L2Airplane : MonoBehaviour {
	
	public bool doDebug;
	public Transform currentRunway;
	public Transform currentRunwayStart;
	public Transform currentRunwayEnd;
	public Transform destinationEntity;
	public Transform myTransform;
	public List<Node> path = new List<Node>();
	public int currentPathIndex;
	public Vector2 startPosition = Vector2.zero;
	public float alpha = 1;
	public float easedPitch = 1;
	public AirplaneWO myAirplaneWO;
	public bool markedForDeletion;

	void Awake() {
		myTransform = transform;
	}

	void LateUpdate () {
		Transform shadow = transform.FindChild("shadow");
		if (shadow != null)
			shadow.position = new Vector3(shadow.position.x, 5, shadow.position.z);
	}

	public void SetVisible(bool val) {
		foreach (Renderer r in transform.GetComponentsInChildren<Renderer>()) {
			if (r != null)
				r.enabled = val;
		}
	}
}
