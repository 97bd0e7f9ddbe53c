/*
 * Destroys this object when its child camera isn't the main camera.
 */
using UnityEngine;

public class CheckForDoubleMainCameras : MonoBehaviour
{
	void Awake()
	{
		Camera mycamera = this.GetComponentInChildren<Camera>();	
		if(mycamera!=null && Camera.main!=mycamera)
		{
			Destroy(gameObject);
		}
	}
}
