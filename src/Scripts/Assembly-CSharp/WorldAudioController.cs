/*
 * Mixes world-map audio. Four looping ambiences (space, land, sea, wind) start silent in Start and
 * are rebalanced every few frames from the camera's zoom and how much of the view hits land. A
 * selected airplane gets its own loop whose volume falls with camera distance. Start subscribes to
 * input and airplane-controller events and OnDestroy removes the same handlers. The handlers play
 * one-shot state cues for the selected airplane and air-traffic lines when an owned airport is
 * selected.
 */
using UnityEngine;


public class WorldAudioController : MonoBehaviour {

	[SerializeField]
	public int updateWorldAmbienceInterval = 15;
	[SerializeField]
	private float maxVolumeSea = 1f;
	[SerializeField]
	private float maxVolumeGround = 1f;
	[SerializeField]
	private float maxVolumeSpace = 1f;
	[SerializeField]
	private float maxVolumeWind = .65f;
	[SerializeField]
	private float maxVolumeSelectedAirplane = .5f;
	[SerializeField]
	private float selectedAirplaneMinRange = 3f;
	[SerializeField]
	private float selectedAirplaneMaxRange = 20f;

	private LayerMask earthLayer;
	private SimpleAudioClipData spaceAmbienceClip;
	private SimpleAudioClipData groundAmbienceClip;
	private SimpleAudioClipData seaAmbienceClip;
	private SimpleAudioClipData windAmbienceClip;
	private SimpleAudioClipData selectedAirplaneAudio;
	private AirplaneWO selectedAirplaneWO;
	/// <summary>
	/// Viewport points in 0..1 screen space: the centre and the four corners of an inner box. The
	/// share of them hitting land sets the land/sea balance.
	/// </summary>
	private Vector3[] rayCastOrigins =
	{
		new Vector3(0.3f, 0.3f, 0f),
		new Vector3(0.3f, 0.7f, 0f),
		new Vector3(0.5f, 0.5f, 0f),
		new Vector3(0.7f, 0.3f, 0f),
		new Vector3(0.7f, 0.7f, 0f)
	};
	private float audioFadeSpeed = 1f;

	private void Start() {

		this.earthLayer = PhysicsHelper.NameToLayerMask(new string[]{"Earth"});

		// All four loops start at volume 0; UpdateWorldAmbience later raises them through
		// targetVolume.
		this.spaceAmbienceClip = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "SpaceAmbience", 0f, true, this.audioFadeSpeed, 1f, false);
		this.groundAmbienceClip = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "LandAmbience", 0f, true, this.audioFadeSpeed, 1f, false);
		this.seaAmbienceClip = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "SeaAmbience", 0f, true, this.audioFadeSpeed, 1f, false);
		this.windAmbienceClip = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "WindAmbience", 0f, true, this.audioFadeSpeed, 1f, false);

		// Events
		if(AMCore.Instance.worldInputManager != null) {

			AMCore.Instance.worldInputManager.OnAirplaneSelected += OnAirplaneSelected;
			AMCore.Instance.worldInputManager.OnAirplaneDeselected += OnAirplaneDeselected;
			AMCore.Instance.worldInputManager.OnAirportSelect += OnAirportSelect;
		}

		if(AMCore.Instance.controllers.airplanes != null) {

			AMCore.Instance.controllers.airplanes.BeforeAirplaneRemoved += BeforeAirplaneRemoved;
			AMCore.Instance.controllers.airplanes.OnAirplaneStateChanged += OnAirplaneStateChanged;
		}
	}
	private void OnDestroy() {

		if(AMCore.Instance.worldInputManager != null) {

			AMCore.Instance.worldInputManager.OnAirplaneSelected -= OnAirplaneSelected;
			AMCore.Instance.worldInputManager.OnAirplaneDeselected -= OnAirplaneDeselected;
			AMCore.Instance.worldInputManager.OnAirportSelect -= OnAirportSelect;
		}

		if(AMCore.Instance.controllers.airplanes != null) {
			
			AMCore.Instance.controllers.airplanes.BeforeAirplaneRemoved -= BeforeAirplaneRemoved;
			AMCore.Instance.controllers.airplanes.OnAirplaneStateChanged -= OnAirplaneStateChanged;
		}
	}

	private void OnAirplaneSelected(WorldObject sender) {

		this.selectedAirplaneWO = (AirplaneWO)sender;
		this.selectedAirplaneAudio = GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, this.selectedAirplaneWO.Key, 1f, true, 0.65f, 1f, false);

		this.PlayAirplaneState(this.selectedAirplaneWO.State);
	}
	private void OnAirplaneDeselected(WorldObject sender) {

		this.DisposeSelectedAirplaneClip();
	}

	private void BeforeAirplaneRemoved(WorldObject sender) {

		// Only the selected airplane's removal matters here. Clearing it first keeps
		// UpdateSelectedAirplaneAudio from reading a removed object.
		if(sender == this.selectedAirplaneWO) this.DisposeSelectedAirplaneClip();
	}
	private void DisposeSelectedAirplaneClip() {

		if(this.selectedAirplaneAudio != null) {
			
			GRPCore.Instance.simpleAudioManager.Stop(this.selectedAirplaneAudio, 0.5f);
		}

		// Both fields are cleared even when no clip existed, which is what makes
		// UpdateSelectedAirplaneAudio skip from then on.
		this.selectedAirplaneWO = null;
		this.selectedAirplaneAudio = null;
	}

	private void OnAirplaneStateChanged(AirplaneWO sender, AirplaneState oldState, AirplaneState targetState) {

		if(this.selectedAirplaneWO == sender) {

			this.PlayAirplaneState(targetState);
		}
	}
	private void PlayAirplaneState(AirplaneState state) {

		// Random.Range with int bounds excludes the upper bound, so the suffix is 1, 2 or 3, e.g.
		// "isLanding2".
		string key = state.ToString() + UnityEngine.Random.Range(1, 4);

		// Variants without a registered clip are skipped silently, so a state needs no sound at
		// all.
		if(GRPCore.Instance.simpleAudioManager.ContainsPathKey(key)) {

			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, key);
		}
	}

	private void OnAirportSelect(WorldObject sender) {

		if(sender is AirportWO) {

			AirportWO airportWO = (AirportWO)sender;

			if(!airportWO.Owned) {
				
				return;
			}

			if(airportWO.weatherCondition != WeatherCondition.good) {
				
				// Only owned airports get a line. Bad weather takes priority and builds a key such
				// as "ATC_rain3".
				GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "ATC_" + airportWO.weatherCondition.ToString() + UnityEngine.Random.Range(1, 4), 0.5f);
				
			}else if((int)GameStatsHelper.GetCurrent_AirportMaintenance(airportWO) < 2 || (int)GameStatsHelper.GetCurrent_AirportLandingCapacity(airportWO) < 2) {
				
				// Reached only in good weather: either stat, cast to int, below 2 picks the
				// infrastructure line.
				GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "ATC_LackOfInfrastructure" + UnityEngine.Random.Range(1, 4), 0.5f);
				
			}else {
				
				GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "ATC_Operational" + UnityEngine.Random.Range(1, 4), 0.5f);
			}
		}
	}

	private void Update() {
		
		this.UpdateWorldAmbience();
		this.UpdateSelectedAirplaneAudio();
	}

	private void UpdateWorldAmbience() {
		
		// Runs only on frames whose count divides evenly by the interval; with 15 that is every
		// 15th frame. An interval of 0 makes the float modulo NaN, so it always returns.
		if((float)Time.frameCount % this.updateWorldAmbienceInterval != 0f) return;
		
		WorldCameraController world = AMCore.Instance.controllers.worldCamera;
		
		if(world == null || this.spaceAmbienceClip == null || this.groundAmbienceClip == null || this.seaAmbienceClip == null || this.windAmbienceClip == null) {
			
			return;
		}
		
		int hitCount = 0;
		
		for(int i = 0; i < this.rayCastOrigins.Length; ++i) {

			RaycastHit hit;
			var viewportRay = Camera.main.ViewportPointToRay(this.rayCastOrigins[i]);

			// A point counts as land only if it hits a MeshCollider on the Earth layer within 200
			// units.
			if(Physics.Raycast(viewportRay, out hit, 200f, this.earthLayer) && hit.collider is MeshCollider ) {
				
				++hitCount;
			}
		}
		
		// Example: 3 of 5 hits gives 0.6. With zoomDistanceLerp 0.5, ground = 0.5 * 0.6 = 0.3, sea
		// = 0.5 * 0.4 = 0.2, space = 0.5, and wind = Clamp01(1.0) * 0.65 = 0.65. Wind stays at
		// full until zoom passes 0.5 and reaches 0 at full zoom-out.
		float mainOnlyParam = (float)hitCount / this.rayCastOrigins.Length;
		this.groundAmbienceClip.targetVolume = (1f - world.zoomDistanceLerp) * mainOnlyParam * this.maxVolumeGround;
		this.seaAmbienceClip.targetVolume = (1f - world.zoomDistanceLerp) * (1f - mainOnlyParam) * this.maxVolumeSea;
		this.spaceAmbienceClip.targetVolume = world.zoomDistanceLerp * this.maxVolumeSpace;
		this.windAmbienceClip.targetVolume = Mathf.Clamp01((1f - world.zoomDistanceLerp) * 2) * this.maxVolumeWind;

	}
	private void UpdateSelectedAirplaneAudio() {

		// While the minigame runs, the loop keeps whatever targetVolume it last had.
		if(FlyAirplane.minigameEnabled) return;

		if(this.selectedAirplaneAudio == null || this.selectedAirplaneWO == null || this.selectedAirplaneWO.myComponent == null) return;

		// Only flying, queued-in-air and descending states keep the loop; any other state or a
		// disposed airplane fades it out over 0.5.
		if(this.selectedAirplaneWO.isDisposed || (this.selectedAirplaneWO.State != AirplaneState.isFlying && this.selectedAirplaneWO.State != AirplaneState.inAirQueue && this.selectedAirplaneWO.State != AirplaneState.isDescending)) {

			this.DisposeSelectedAirplaneClip();

		}else {
			
			float dist = (Camera.main.transform.position - this.selectedAirplaneWO.myComponent.transform.position).magnitude;
			// Example with range 3..20: a distance of 11.5 gives (11.5 - 3) / 17 = 0.5, so the
			// volume is 0.25.
			float rangeLerp = Mathf.Clamp01((dist - this.selectedAirplaneMinRange) / (this.selectedAirplaneMaxRange - this.selectedAirplaneMinRange));
			
			this.selectedAirplaneAudio.targetVolume = (1f - rangeLerp) * this.maxVolumeSelectedAirplane;
		}
	}
}
