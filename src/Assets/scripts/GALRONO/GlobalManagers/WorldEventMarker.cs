/*
 * Shows a world event on the globe: a child "Pin" object pops in or out by scale, a child "Area"
 * disc grows or shrinks on the surface, and a text label is drawn on screen above the pin.
 * SetPinVisibility and SetZoneVisibility either snap or start a coroutine that moves pinState or
 * zoneState between 0 and 1. OnGUI reads pinState to size the label, and Update reads zoneState to
 * decide whether to feed the camera zoom into the Area's pulse shader. HideAndDestroy fades both
 * parts out and then destroys the whole object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JalteVex.Garvavik;

public class WorldEventMarker : MonoBehaviour {
	public string pinLabel;
	public int pinLabelGUIDepth = 0;

	
	private const float zoomedInMinRange = 25f;
	private const float zoomedInMaxRange = 115f;

	private const float zoomedOutMinRange = 50f;
	private const float zoomedOutMaxRange = 150f;
	
	
	public float pinSize = 15.0f;
	public float zoneRadius = 1;
	public float pinLabel3DOffset = 6;
	public float pinLabel2DOffset = 15;


	private float fadeDuration;
	private float pinState = 0;
	private float zoneState = 0;
	
	private Transform myTransform;
	private Transform pinTransform;
	private Transform zoneTransform;
	
	private WorldCameraController cameraController;
	
	private Material pulseMaterial;
	private Texture2D pinLabelTexture;
	private Camera cam;


	
	/// <summary>
	/// On an active object, Awake runs inside AddComponent and Start runs later, so a pinLabel set
	/// right after this call is still baked into the label texture.
	/// </summary>
	public static WorldEventMarker FromObject(GameObject objectToInstantiate) {
		GameObject marker = (GameObject)Object.Instantiate(objectToInstantiate, Vector3.zero, Quaternion.identity);
		return marker.AddComponent<WorldEventMarker>();
	}

	
	void Awake () {
		myTransform = transform;
		pinTransform = myTransform.Find("Pin");
		zoneTransform = myTransform.Find("Area");
		
		cam = Camera.main;
		
		if(zoneTransform != null) {
			pulseMaterial = MaterialHelper.GetAllMaterials(zoneTransform.gameObject, null, false, false, false)[0];
		}
		
		cameraController = AMCore.Instance.controllers.worldCamera;
		SetPinVisibility(false, 0, 0);
		SetZoneVisibility(false, 0, 0);
	}
	
	void Start () {
		if(!string.IsNullOrEmpty(pinLabel)) {
			FlattenTextureData[] texturesData = new FlattenTextureData[] {
				new FlattenTextureData(0, 0, GRPCore.Instance.textureLoader["event_chance_64x128"]),
				new FlattenTextureData(32, 75, pinLabel, Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.MiddleCenter)
			};
			// Bakes the background image and the label text into one 64x128 texture for OnGUI;
			// with an empty label pinLabelTexture stays null and no label is drawn.
			pinLabelTexture = GRPCore.Instance.textureUtility.FlattenTexture(64, 128, texturesData, false, true, true);
		}
	}

	
	public void SetPinVisibility(bool visible, float fadeDuration = 0, float delay = 0) {
		if(pinTransform == null) return;
		
		if(fadeDuration == 0 && delay == 0) {
			pinState = visible ? 1 : 0;
			pinTransform.gameObject.SetActive(visible);
			pinTransform.localScale = new Vector3(pinState * pinSize, pinState * pinSize, pinState * pinSize);
			return;
		}
		
		StartCoroutine(UpdatePinAnimation(visible, fadeDuration, delay));
	}
	
	IEnumerator UpdatePinAnimation(bool visible, float fadeDuration, float delay) {
		float targetScale = visible ? 1 : 0;
		float currentScale = targetScale;
		
		// The pin is activated and zeroed in scale before the delay, so it is present but
		// invisible while waiting.
		pinTransform.gameObject.SetActive(true);
		pinTransform.localScale = new Vector3(0, 0, 0);
		if(delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		
		// Clamp01 lands exactly on 0 or 1, so this exact float comparison ends the loop; each
		// frame moves the state by deltaTime / fadeDuration, e.g. 0.5 s at 60 fps steps about
		// 0.033, so the fade takes about 30 frames.
		while(pinState != targetScale) {
			if(visible) {
				pinState = Mathf.Clamp01(pinState + Time.deltaTime / fadeDuration);
				currentScale = MathHelper.LerpBounce(pinState);
			
			}else {
				pinState = Mathf.Clamp01(pinState - Time.deltaTime / fadeDuration);
				currentScale = MathHelper.EaseOutQ(pinState, 0, 1, 1);
			}
			
			ApplyPinScale(currentScale);			
			yield return new WaitForEndOfFrame();
		}
		
		ApplyPinScale(targetScale);
		pinTransform.gameObject.SetActive(visible);
	}
	
	private void ApplyPinScale(float scale) {
		float newScale = scale * pinSize;
		pinTransform.localScale = new Vector3(newScale, newScale, newScale);
	}

	
	void OnGUI() {
		if(AMCore.Instance.hudManager.storePopup.isCreated || AMCore.Instance.hudManager.timelineScreen.visible) return;
		
		if(pinState > 0 && pinLabelTexture != null && cam != null) {
			Vector3 camPosition = cam.transform.position;
			
			Vector3 labelWorldPos = myTransform.position;
			// Pushes the label further out along the line from the world origin through the
			// marker, by pinLabel3DOffset units.
			labelWorldPos += labelWorldPos.normalized * pinLabel3DOffset;
			
			float labelWidth = pinLabelTexture.width * pinState;
			float labelHeight = pinLabelTexture.height * pinState;
			
			// A positive dot product means the camera and the label lie on the same side of the
			// origin, so labels on the far side of the globe are not drawn.
			float dot = Vector3.Dot(camPosition, labelWorldPos);
			if(dot > 0) {
				Vector2 guiCoords = (Vector2)cam.WorldToScreenPoint(labelWorldPos);
				// GUI y grows downward while screen y grows upward, hence Screen.height - y; with
				// the point at GUI y 400, height 128 and offset 15, the label spans 287 to 415, so
				// its bottom sits 15 pixels below the point.
				Rect labelRect = new Rect((int)(guiCoords.x - labelWidth * 0.5f), (int)(Screen.height - guiCoords.y - labelHeight + pinLabel2DOffset), labelWidth, labelHeight);
				GUI.DrawTexture(labelRect, pinLabelTexture);
			}
		}
	}

	
	public void SetZoneVisibility(bool visible, float fadeDuration = 0, float delay = 0) {		
		if(zoneTransform == null) return;

		if(fadeDuration == 0 && delay == 0) {
			zoneState = visible ? 1 : 0;
			zoneTransform.gameObject.SetActive(visible);
			zoneTransform.localScale = new Vector3(zoneState * zoneRadius, zoneState * zoneRadius, zoneState * zoneRadius);
			return;
		}
		
		StartCoroutine(UpdateZoneAnimation(visible, fadeDuration, delay));
	}
	
	IEnumerator UpdateZoneAnimation(bool visible, float fadeDuration, float delay) {
		float targetScale = visible ? 1 : 0;
		float currentScale = targetScale;
		
		zoneTransform.gameObject.SetActive(true);
		zoneTransform.localScale = new Vector3(0, 0, 0);
		if(delay > 0) {
			yield return new WaitForSeconds(delay);
		}

		while(zoneState != targetScale) {
			if(visible) {				
				zoneState = Mathf.Clamp01(zoneState + Time.deltaTime / fadeDuration);
				currentScale = MathHelper.LerpBounce(zoneState);
			
			}else {
				zoneState = Mathf.Clamp01(zoneState - Time.deltaTime / fadeDuration);
				currentScale = MathHelper.EaseOutQ(zoneState, 0, 1, 1);
			}
			
			ApplyZoneScale(currentScale);
			yield return new WaitForEndOfFrame();
		}
		
		ApplyZoneScale(targetScale);
		zoneTransform.gameObject.SetActive(visible);
	}
	
	private void ApplyZoneScale(float scale) {
		float target = scale * zoneRadius;
		
		// Sinks the disc toward the centre by the depth of a spherical cap: with the marker 100
		// from the origin and a scaled radius of 60, sqrt(100² − 60²) = 80, so local y becomes
		// −20; a radius larger than that distance makes Sqrt return NaN.
		float pos = myTransform.position.magnitude;
		float val = Mathf.Sqrt(pos * pos - (target * target));
		
		zoneTransform.localPosition = new Vector3(zoneTransform.localPosition.x, val - pos, zoneTransform.localPosition.z);
		zoneTransform.localScale = new Vector3(target, target, target);
	}
	
	public void SetZonePulse(Color color, float intensity, float pulseSpeed = 4) {
		if(pulseMaterial == null) return;
		
		pulseMaterial.SetColor("_PulseColor", color);
		pulseMaterial.SetFloat("_PulseIntensity", intensity);
		pulseMaterial.SetFloat("_PulseSpeed", pulseSpeed);
	}
	
	
	void Update () {
		if(cameraController == null || pulseMaterial == null || zoneState == 0) return;
		
		// Blends the zoomed-in and zoomed-out ranges; at zoomDistanceLerp 0.5 this gives 37.5 for
		// _RangeMin and 132.5 for _RangeMax.
		pulseMaterial.SetFloat("_RangeMin", Mathf.Lerp(zoomedInMinRange, zoomedOutMinRange, cameraController.zoomDistanceLerp));
		pulseMaterial.SetFloat("_RangeMax", Mathf.Lerp(zoomedInMaxRange, zoomedOutMaxRange, cameraController.zoomDistanceLerp));
	}
	
	
	public void HideAndDestroy() {
		StartCoroutine(DoHideAndDestroy());
	}
	
	IEnumerator DoHideAndDestroy() {
		// The zone fades over 1.5 s starting now, while the pin waits 0.5 s and then fades over 1
		// s, so both end near the same moment.
		SetZoneVisibility(false, 1.5f);
		SetPinVisibility(false, 1, 0.5f);
		
		// Exits as soon as either state reaches 0, and at once if a part is missing or was never
		// shown, since its state is then already 0; Destroy then also ends any fade coroutine
		// still running.
		while(pinState > 0 && zoneState > 0) {
			yield return new WaitForEndOfFrame();
		}
		
		if(DebugMaster.LOGS_LEVEL >= 2) 
			Debug.LogWarning("DoHideAndDestroy - WorldEventMarker!");
		
		Destroy(gameObject);
	}
}
