/*
 * Makes an object blink by flipping the enabled state of each child mesh renderer, lens flare and
 * particle renderer once every Interval seconds. It uses real time, so it keeps blinking when the
 * time scale is zero.
 */
using UnityEngine;

public class OnOffSwitch : MonoBehaviour
{
	[SerializeField]
	private float Interval = 1f;
	
	[SerializeField]
	private float IntervalOffSet;
	
	private MeshRenderer[] renderers;
	
	private LensFlare[] flairs;
	
	private ParticleSystem[] particles;
	
	private float lastTime;
    // Use this for initialization
    void Awake () {
		renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		
		flairs = gameObject.GetComponentsInChildren<LensFlare>();
		
		particles = gameObject.GetComponentsInChildren<ParticleSystem>();
		
		// The offset pushes the first toggle later so several switches can run out of step. Offset
		// 0.5 with interval 1 first toggles about 1.5 seconds in.
		lastTime = Time.realtimeSinceStartup+IntervalOffSet;
	}
	
	// Update is called once per frame
	void Update () {
        float time = Time.realtimeSinceStartup;
		if(time-lastTime>Interval){
			foreach(MeshRenderer renderer in renderers){
				// Each part flips its own state, so parts that start in opposite states stay
				// opposite.
				renderer.enabled = !renderer.enabled;
			}
			foreach(LensFlare flair in flairs){
				flair.enabled = !flair.enabled;
			}
			
			foreach(ParticleSystem particle in particles){
				particle.renderer.enabled = !particle.renderer.enabled;
			}
			
			lastTime = time;
		}
	}
}
