/*
 * Destroys this object once its child particle systems have emitted and then all run out. Waiting
 * for the first live particle keeps it from being destroyed before emission begins.
 */
using UnityEngine;

public class DestroyOnOutOfParticles : MonoBehaviour {
	
	private bool hasStarted;
	private ParticleSystem[] emitters;
	
	void Start () {
		emitters = gameObject.GetComponentsInChildren<ParticleSystem>();
	}
	
	void Update () {
		if (!hasStarted) {
			foreach (ParticleSystem emitter in emitters) {
				if (emitter.particleCount > 0) {
					hasStarted = true;
					return;
				}
			}
		} else {
			int aliveParticles = 0;
			foreach (ParticleSystem emitter in emitters) {
				if (emitter.particleCount > 0) {
					aliveParticles++;
				}
			}
			if (aliveParticles == 0) {
				Destroy( gameObject );
			}
		}
	}
}
