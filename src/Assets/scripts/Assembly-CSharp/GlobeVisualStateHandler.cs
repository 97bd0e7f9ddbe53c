/*
 * Runs a timed fade of the globe's look between a disabled and an enabled state. FadeIn and
 * FadeOut only start from the matching settled state; they set transitionLerp to its starting end
 * and toggle weather effects. Update then steps transitionLerp toward the other end each frame and
 * passes it to UpdateTransitions, which eases it and applies it to the tree scale and the land and
 * water shader colours. Reaching 0 or 1 settles the state, and finishing a fade out also fades the
 * HUD screen in. Start must run before any transition so the materials and land rim start values
 * exist.
 */
using UnityEngine;

public class GlobeVisualStateHandler : MonoBehaviour {
    [HideInInspector]
	public float transitionLerp;
	[HideInInspector]
	public float transitionTime = 1.0f;
	[HideInInspector]
	public GlobeVisualState state;
	[HideInInspector]
	public float treesOutScale = 0.925f;
	private Material landMaterial;
	private Material waterMaterial;
	private Color landStartRimColor;
	private Color landEndRimColor = new Color(0.585f, 0.95f, 1f);
	private float landStartRimIntensity;
	private float landEndRimIntensity = 2.75f;
	private Color DimColorWater;
    private Color DimColorEarth;
	private Transform treeTransform;
	private AirportHighlighter airportHighlighter;
	private GameObject[] weatherFX;
    private float treesStartScale = 1f;

	private void Start() {
		landMaterial = FindMaterial("land");
		waterMaterial = FindMaterial("water");

		DimColorWater = ColorHelper.HexToColor("0e1d28");
		DimColorEarth = ColorHelper.HexToColor("19280e");
		airportHighlighter = (AirportHighlighter) FindObjectOfType(typeof(AirportHighlighter));
		
		GameObject treeObj = GameObject.Find("earthVegetatie");
		treeTransform = treeObj != null ? treeObj.transform : null;

		// Rim start values are read only on the optimal tier, the same check UpdateTransitions
		// uses before writing rim values.
		if(landMaterial != null && GRPCore.Instance.platformWatchdog.performanceIndex == PlatformPerformanceIndex.optimal) {
			landStartRimColor = landMaterial.GetColor("_RimColor");
			landStartRimIntensity = landMaterial.GetFloat("_RimIntensity");
		}
	}

	private Material FindMaterial( string gameObjectName ) {
		GameObject gameObject = GameObject.Find(gameObjectName);
		if(gameObject != null) {
			// Only the first material found on the object is used.
			return MaterialHelper.GetAllMaterials(gameObject)[0];
		}
		return null;
	}
	
	public void FadeIn() {
		// Returns early during a transition or when already enabled, so a fade is never restarted
		// halfway.
		if(state != GlobeVisualState.disabled) return;

		state = GlobeVisualState.transitionIn;
		transitionLerp = 0;
		
		AMCore.Instance.weatherManager.ToggleWeatherFX(false);
	}

	public void FadeOut() {
		if(state != GlobeVisualState.enabled) return;

		state = GlobeVisualState.transitionOut;
		transitionLerp = 1;
		airportHighlighter.StopAllHighlights();
		
		AMCore.Instance.weatherManager.ToggleWeatherFX(true);
	}

	private void Update() {
		switch(state) {
		case GlobeVisualState.transitionIn:
			// With transitionTime 1 at 60 frames per second this adds about 0.0167 per frame, so
			// the fade lasts about one second; Clamp01 makes the exact check against 1 reach true.
			transitionLerp = Mathf.Clamp01(transitionLerp + Time.deltaTime/transitionTime);
			UpdateTransitions();
			if(transitionLerp == 1) {
				transitionLerp = 1;
				OnTransitionInComplete();
			}
			break;
		case GlobeVisualState.transitionOut:
			transitionLerp = Mathf.Clamp01(transitionLerp - Time.deltaTime/transitionTime);
			UpdateTransitions();
			if(transitionLerp == 0) {
				transitionLerp = 0;
				OnTransitionOutComplete();
			}
			break;
		}
	}

	private void OnTransitionInComplete() {
		state = GlobeVisualState.enabled;
	}
	private void OnTransitionOutComplete() {
		state = GlobeVisualState.disabled;
		
		AMCore.Instance.hudManager.fadeInScreen();
	}

	private void UpdateTransitions() {
		// [transition.quartic.easeInOut(time,oldStart,oldEnd-oldStart,end)]
		float easeLerp = MathHelper.EaseInOutQ(transitionLerp, 0, 1, 1);

		if(treeTransform != null) {
			// As easeLerp goes from 0 to 1 the tree scale shrinks from 1 to 0.925.
			float treeScale = Mathf.Lerp(treesStartScale,treesOutScale, easeLerp);
			// At full ease the scale equals treesOutScale, so the trees are hidden instead of
			// shown at their smallest size.
			if(treeScale > treesOutScale) {
				treeTransform.gameObject.SetActive(true);
				treeTransform.localScale = new Vector3(treeScale, treeScale, treeScale);
			} else {
				treeTransform.gameObject.SetActive(false);
			}
		}

		// On other performance tiers the land dim and rim values are left unchanged.
		if(landMaterial != null && GRPCore.Instance.platformWatchdog.performanceIndex == PlatformPerformanceIndex.optimal) {
			landMaterial.SetColor("_DimColor", Color.Lerp(Color.white, DimColorEarth, easeLerp));
			landMaterial.SetFloat("_RimIntensity", Mathf.Lerp(landStartRimIntensity, landEndRimIntensity, easeLerp));
			landMaterial.SetColor("_RimColor", Color.Lerp(landStartRimColor, landEndRimColor, easeLerp));
		}

		if(waterMaterial != null) {
			waterMaterial.SetColor("_DimColor", Color.Lerp(Color.white, DimColorWater, easeLerp));
		}
	}

	public void SetWeatherLerps( float north, float south ) {
		// The two values go straight into the shader's weather intensities; without a land
		// material only a log line is written.
		if(landMaterial != null) {
			landMaterial.SetFloat("_WeatherIntensityB", north); // north
			landMaterial.SetFloat("_WeatherIntensityA", south); // south
		} else {
			if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("SetWeatherLerps::landMaterial is NULL!");
		}
	}
}
