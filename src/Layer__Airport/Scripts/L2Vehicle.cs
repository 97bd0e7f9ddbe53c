/*
 * Vehicle component holding path and state progress for other code to advance. Awake starts
 * progress at a random 0 to 0.5 and sets a per-vehicle step of 0.051 to 0.066, which is 0.17 to
 * 0.22 times 0.3.
 */
using UnityEngine;
using System.Collections.Generic;

public class L2Vehicle : MonoBehaviour {
	
	public int currentStateIndex;
	public Transform currentEntity;
	public List<Node> path = new List<Node>();
	public int currentPathIndex;
	public float currentStateProgress, timeIncrement;
	public Vector2 startPosition = Vector2.zero;
	public Transform myTransform;

	void Awake() {
		myTransform = transform;
		currentStateProgress = UnityEngine.Random.Range(0f, 0.5f);
		float normalized = 0.3f;
		timeIncrement = UnityEngine.Random.Range(0.17f, 0.22f) * normalized;
	}
}
