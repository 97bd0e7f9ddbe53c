/*
 * Starts every active particle system on this object and its children whenever enabled.
 */
using UnityEngine;

public class PlayParticlesOnEnable : MonoBehaviour {
	
	private void OnEnable () {
		ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();
		
		foreach ( ParticleSystem p in particles ) {
			p.Play();
		}
	}
}
