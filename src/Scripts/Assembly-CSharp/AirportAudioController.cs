/*
 * Drives looping airport sound from the main camera position in three layers: a weather ambience,
 * the nearest airport entity whose type has a sound key, and the airplane nearest a point on the
 * ground ahead of the camera. StartListening stores the airport, its world object and the A*
 * manager. Update then refreshes all three layers each frame while those references are non-null.
 * StopListening clears the references and fades out every held clip. Each layer keeps at most one
 * SimpleAudioClipData. When the wanted key changes, the old clip is stopped and a new one is
 * played in the same frame; otherwise only its targetVolume (and, for airplanes, pitch) is
 * adjusted.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirportAudioController : MonoBehaviour {

	private bool isListening;
	private Airport airport;
	private AirportWO airportWO;
	private AStarManager aStarManager;

	private SimpleAudioClipData airportEntityClip;
	private Dictionary<AirportEntityType, string> entityTypeAudioKeyRelation;
	private SimpleAudioClipData currentWeatherConditionClip;
	private SimpleAudioClipData airplaneClip;

	public float maxAirportEntityRange = 750f;
	public float minAirportEntityRange = 25f;
	public float airportEntityVolume = 0.4f;

	public float maxAirplaneRange = 1250f;
	public float minAirplaneRange = 25f;
	public float airplaneVolume = 0.45f;
	public float maxAirplanePitch = 1.15f;
	public float minAirplanePitch = 0.6f;
	public float maxListenerForwardDist = 500f;

	public float weatherAmbienceVolume = 0.75f;

	public void StartListening(Airport airport, AirportWO airportWO, AStarManager aStarManager) {

		// Repeated calls while listening are ignored, so the first set of references stays until
		// StopListening runs.
		if(this.isListening) return;

		this.isListening = true;

		this.airport = airport;
		this.airportWO = airportWO;
		this.aStarManager = aStarManager;

		this.InitWeatherCondition();
		this.InitAirportEntityListening();
		this.InitAirplaneListening();
	}
	public void StopListening() {

		if(!this.isListening) return;

		this.isListening = false;
		this.airport = null;
		this.airportWO = null;
		this.aStarManager = null;

		this.DisposeWeatherCondition();
		this.DisposeAirportEntityListening();
		this.DiposeAirplaneListening();
	}

	private void Update() {

		// The layers read the stored references directly, so nothing runs until StartListening has
		// supplied them and after StopListening has cleared them.
		if(!this.isListening || this.airport == null || this.airportWO == null || this.aStarManager == null) return;

		this.UpdateWeatherCondition();
		this.UpdateAiportEntityListening();
		this.UpdateAirplaneListening();
	}

	private void InitAirportEntityListening() {

		// The type-to-key map is built once and kept across Stop/Start cycles. Only enum values
		// for which FindClosestAvailableKey returns a key get an entry, so entities of other types
		// are never picked as a sound source.
		if(this.entityTypeAudioKeyRelation == null) {

			AirportEntityType[] values = (AirportEntityType[])System.Enum.GetValues(typeof(AirportEntityType));
			this.entityTypeAudioKeyRelation = new Dictionary<AirportEntityType, string>();

			for(int i = 0; i < values.Length; ++i) {
				
				string soundKey = GRPCore.Instance.simpleAudioManager.FindClosestAvailableKey(values[i].ToString());
				
				if(soundKey != null) {

					this.entityTypeAudioKeyRelation.Add(values[i], soundKey);
				}
			}
		}
	}
	private void DisposeAirportEntityListening() {

		if(this.airportEntityClip != null) {
			
			GRPCore.Instance.simpleAudioManager.Stop(this.airportEntityClip, 1f);
		}

		this.airportEntityClip = null;
	}
	private void UpdateAiportEntityListening() {

		Vector3 listenerPos = Camera.main.transform.position;
		// The comparison uses squared distances, and the threshold shrinks to each closer match,
		// so the loop ends holding the nearest eligible entity within maxAirportEntityRange.
		float maxRangeSqMag = this.maxAirportEntityRange * this.maxAirportEntityRange;
		int closestAiportEntityIdx = -1;

		int count = this.airport.entities.Count;
		while(--count > -1) {

			AirportEntity currentEntity = this.airport.entities[count];
			float currentSqMag = (currentEntity.transform.position - listenerPos).sqrMagnitude;

			if(currentSqMag < maxRangeSqMag && this.entityTypeAudioKeyRelation.ContainsKey(currentEntity.airportEntityWO.myData.airportEntityType))
			{
				maxRangeSqMag = currentSqMag;
				closestAiportEntityIdx = count;
			}
		}

		// Example with min 25 and max 750: the nearest entity at 387.5 gives (387.5 - 25) / 725 =
		// 0.5, so targetVol = 0.5 * 0.4 = 0.2. Anything at 25 or closer plays at full
		// airportEntityVolume.
		float rangeLerp = Mathf.Clamp01(((Mathf.Sqrt(maxRangeSqMag)) - this.minAirportEntityRange) / (this.maxAirportEntityRange - this.minAirportEntityRange));
		float targetVol = (1f - rangeLerp) * this.airportEntityVolume;

		if(closestAiportEntityIdx != -1) {

			AirportEntity ae = this.airport.entities[closestAiportEntityIdx];
			string soundKey = this.entityTypeAudioKeyRelation[ae.airportEntityWO.myData.airportEntityType];

			if(this.airportEntityClip != null) {

				// On a key change the old clip gets a 0.35 fade-out and is nulled, so the block
				// below starts the new key in the same frame.
				if(this.airportEntityClip.key != soundKey) {

					GRPCore.Instance.simpleAudioManager.Stop(this.airportEntityClip, 0.35f);
					this.airportEntityClip = null;
				
				}else {

					this.airportEntityClip.targetVolume = targetVol;
				}
			}

			if(this.airportEntityClip == null && soundKey != null) {
			
				// The new loop starts straight at the distance-based volume. Later frames only
				// move targetVolume.
				this.airportEntityClip = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.airportLayer, soundKey, targetVol, true, 0.35f, 1f, false);
			}

		}else if(this.airportEntityClip != null) {

			GRPCore.Instance.simpleAudioManager.Stop(this.airportEntityClip, 0.35f);
			this.airportEntityClip = null;
		}
	}

	private void InitAirplaneListening() {
		
	}
	private void DiposeAirplaneListening() {
		
		if(this.airplaneClip != null) {
			
			GRPCore.Instance.simpleAudioManager.Stop(this.airplaneClip, 0.5f);
		}
		
		this.airplaneClip = null;
	}
	private void UpdateAirplaneListening() {

		Vector3 listenerPos = Camera.main.transform.position;
		Vector3 listenerForward = Camera.main.transform.forward;
		// Projects along the camera's forward vector to height 0. With the camera at y = 100 and
		// forward.y = -0.5, the scale is -200, giving pos + 200 * forward at y = 0. Max caps the
		// distance at maxListenerForwardDist ahead, so a shallow view angle does not push the
		// point arbitrarily far.
		Vector3 listenerForwardPosGround = listenerPos - (listenerForward * Mathf.Max((listenerPos.y / listenerForward.y), -this.maxListenerForwardDist));

		// Debug ray marking the projected ground point. It has no effect on audio.
		Debug.DrawRay(listenerForwardPosGround, Vector3.up * 50f, Color.red);
		float maxRangeSqMag = this.maxAirplaneRange * this.maxAirplaneRange;
		int closestAirplaneIdx = -1;

		int count = this.aStarManager.airplanes.Count;
		while(--count > -1) {

			L2Airplane currentAirplane = this.aStarManager.airplanes[count];
			float currentSqMag = (currentAirplane.transform.position - listenerForwardPosGround).sqrMagnitude;

			if(currentSqMag < maxRangeSqMag)
			{
				maxRangeSqMag = currentSqMag;
				closestAirplaneIdx = count;
			}
		}

		float rangeLerp = Mathf.Clamp01(((Mathf.Sqrt(maxRangeSqMag)) - this.minAirplaneRange) / (this.maxAirplaneRange - this.minAirplaneRange));
		float targetVol = (1f - rangeLerp) * this.airplaneVolume;

		if(closestAirplaneIdx != -1) {

			L2Airplane ae = this.aStarManager.airplanes[closestAirplaneIdx];
			// The airplane's world-object key doubles as the sound key, so two planes sharing a
			// key keep the same clip running.
			string soundKey = ae.myAirplaneWO.Key;
			
			if(this.airplaneClip != null) {
				
				if(this.airplaneClip.key != soundKey) {
					
					GRPCore.Instance.simpleAudioManager.Stop(this.airplaneClip, 0.35f);
					this.airplaneClip = null;
					
				}else {
					
					this.airplaneClip.targetVolume = targetVol;

					// Pitch moves by deltaTime / 3 each frame, i.e. 1/3 per second. Going from 0.6
					// to 1.15 therefore takes 0.55 * 3 = 1.65 s while landing or departing, and
					// the same time to fall back otherwise.
					if(ae.myAirplaneWO.State == AirplaneState.isLanding || ae.myAirplaneWO.State == AirplaneState.isDeparting) {

						this.airplaneClip.pitch = Mathf.Min(this.maxAirplanePitch, this.airplaneClip.pitch + Time.deltaTime / 3f);
					
					}else {

						this.airplaneClip.pitch = Mathf.Max(this.minAirplanePitch, this.airplaneClip.pitch - Time.deltaTime / 3f);
					}
				}
			}
			
			if(this.airplaneClip == null && soundKey != null) {
				
				// A new airplane clip starts at minAirplanePitch, so any rise in pitch comes from
				// the ramp above.
				this.airplaneClip = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.airportLayer, soundKey, targetVol, true, 1f, this.minAirplanePitch, false);
			}
			
		}else if(this.airplaneClip != null) {
			
			GRPCore.Instance.simpleAudioManager.Stop(this.airplaneClip, 0.5f);
			this.airplaneClip = null;
		}
	}

	private void InitWeatherCondition() {
		
	}
	private void DisposeWeatherCondition() {

		if(this.currentWeatherConditionClip != null) {
		   
			GRPCore.Instance.simpleAudioManager.Stop(this.currentWeatherConditionClip, 0.5f);
		}
	   
		this.currentWeatherConditionClip = null;
	}
	private void UpdateWeatherCondition() {

		// Good weather and snow both use "goodAmbience", fog uses "WindAmbience" and rain uses
		// "rainAmbience". Any other condition keeps the default.
		string targetWeatherConditionSndKey = "goodAmbience";

		switch(this.airportWO.weatherCondition) {

		case WeatherCondition.fog: targetWeatherConditionSndKey = "WindAmbience";
			break;
		case WeatherCondition.rain: targetWeatherConditionSndKey = "rainAmbience";
			break;
		case WeatherCondition.snow: targetWeatherConditionSndKey = "goodAmbience";
			break;
		}

		// A weather change fades out the old loop over 0.25, and the check below starts the new
		// one in the same frame.
		if(this.currentWeatherConditionClip != null && this.currentWeatherConditionClip.key != targetWeatherConditionSndKey) {
		
			GRPCore.Instance.simpleAudioManager.Stop(this.currentWeatherConditionClip, 0.25f);
			this.currentWeatherConditionClip = null;
		}

		if(this.currentWeatherConditionClip == null) {

			this.currentWeatherConditionClip = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.airportLayer, targetWeatherConditionSndKey, this.weatherAmbienceVolume, true, 0.5f, 1f, false);
		}
	}
}
