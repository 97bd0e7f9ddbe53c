using UnityEngine;

public class RotateParticleEmitter : MonoBehaviour {
	
	
	public float rotationSpeed = 1.0f;
	public float maxRotation = 5;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.localEulerAngles = new Vector3(Mathf.Sin(Time.realtimeSinceStartup /rotationSpeed) * maxRotation, 0.0f, 0.0f);
	}
}
