/*
 * Keeps a child camera's far clip plane at its distance to Target plus Ofset, including in the
 * editor.
 */
using UnityEngine;
[ExecuteInEditMode]
public class AutoCameraClippingDist : MonoBehaviour {
	
	public Transform Target;
	public float Ofset;
	
	private Camera cam;
	
	private Transform camTransform;
	
	void Start () {
		cam = gameObject.GetComponentInChildren<Camera>();
		
		if(cam!=null){
			camTransform = cam.transform;
		}
	}
	
	void Update () {
		if(Target!=null && cam!=null){
			cam.farClipPlane = (Target.position-camTransform.position).magnitude+Ofset;
		}
	}
}
