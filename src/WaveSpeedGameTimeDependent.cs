/*
 * Feeds the water material a wrapping game time, scaled by waterSpeed, each frame. On platforms
 * that need a fallback, it removes itself.
 */
using UnityEngine;

public class WaveSpeedGameTimeDependent : MonoBehaviour {
	public string waterSpeedShaderProperty = "_WaterSpeed";
	public float waterSpeed = 1f;
	
	private Material waterMat;
	
	void Awake () {
		waterMat = renderer.material;
		if ( GRPCore.Instance.platformWatchdog.performanceIndex == PlatformPerformanceIndex.fallbackRequired ) {
			Destroy( this );
		}
	}
	
	void Update () {
		if ( waterMat != null ) {
			float time = GameTime.GlobalGameTime * waterSpeed;
			// Only the fraction is passed, so 3.7 becomes 0.7.
			waterMat.SetFloat( "_GameTime", time-Mathf.Floor(time) );
		}
	}
}
