using UnityEngine;

/// <summary>
/// Adds rotation to thate game object to which this is attached to at a set speed
/// </summary>
public class Rotate : MonoBehaviour {

	[SerializeField] float speed = 2f;

	void Update(){
		if (enabled){
			// Spins about local Y at speed degrees per second, independent of frame rate.
			transform.Rotate(0,Time.deltaTime*speed,0);
		}
	}
}
