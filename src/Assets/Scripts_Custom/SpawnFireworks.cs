/*
 * Periodically instantiates a firework prefab loaded from Resources as a child of this object,
 * tilted randomly around -90 degrees on x. It then plays the particle system and attaches
 * DestroyOnOutOfParticles. If the resource fails to load, nothing is ever spawned.
 */
using UnityEngine;

public class SpawnFireworks : MonoBehaviour 
{
	public float interval = 2.0f;
	public string fireworksResourcePath = "Prefabs/Shop 2.0/FireworkStore";
	
	public float range=25;
	
	public float timeOffset;
	
	private float time;
	private GameObject fireWorksResource;
	
	// Use this for initialization
	void Start ()
	{
		// timeOffset shifts the first spawn later by that many seconds.
		time = Time.realtimeSinceStartup + timeOffset;
		fireWorksResource = Resources.Load(fireworksResourcePath) as GameObject;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(fireWorksResource == null)
			return;
		
		if(Time.realtimeSinceStartup - time > interval)
		{
			// The next spawn is timed a full interval from the current time.
			time = Mathf.Max(Time.realtimeSinceStartup, time + interval);
			GameObject go = Instantiate(fireWorksResource) as GameObject;
			go.transform.parent = transform;
			// With range 25, x tilt lies in -115 to -65 and y in -25 to 25 degrees.
			go.transform.localEulerAngles = new Vector3(Random.Range(-90 - range, -90 + range), Random.Range(-range, range), 0.0f);
			go.transform.localPosition = Vector3.zero;
			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			
			if(ps != null)
				ps.Play();
	
			if(go != null)
				go.AddComponent<DestroyOnOutOfParticles>();
		}
	}
	
	void OnDestroy()
	{
	}
}
