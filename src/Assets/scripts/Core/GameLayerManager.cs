/*
 * Drives the switch between the world view and an airport view, and the sideways slide from one
 * airport to the next. GotoAirportLayer and GotoWorldLayer check the current layer, start the
 * camera exit and set transitionBusy, after which Update steps a fade state machine in which
 * transitionProgression climbs to 1. A dispose coroutine then hides the old layer and waits for
 * memory cleanup, and chains a load coroutine that shows the new layer and sets currentGameLayer.
 * The state machine holds at transitionPoint until that layer is set, fades back to 0 and raises
 * OnEnterGameLayer. While transitionBusy is set, OnGUI draws a full-screen overlay whose opacity
 * follows transitionProgression.
 */
using UnityEngine;
using System.Collections;
using JalteVex.RALTAVEL;
using JalteVex.RALTAVEL.AMCore;

public class GameLayerManager : MonoBehaviour
{
	/// <summary>
	/// Reads transition while a fade runs; the load coroutines set it to world or airport, which is
	/// what lets the state machine leave transitionPoint.
	/// </summary>
	[HideInInspector]
	public GameLayerType currentGameLayer = GameLayerType.world;
	
	/// <summary>
	/// Set by GotoAirportLayer or by an airport-to-airport switch; the return-to-world coroutine
	/// uses it to place the world camera and to tag analytics.
	/// </summary>
	[HideInInspector]
	public AirportWO currentAirportWorldObject;	
	
	public Era currentEra;

	//Transition States
	[HideInInspector]
	public bool transitionBusy = false;

	/// <summary>
	/// Idle outside layer fades; the airport-to-airport slide leaves it idle, so during that slide
	/// UpdateTransitionState runs but matches no branch.
	/// </summary>
	[HideInInspector]
	public GameLayerTransitionState transitionState = GameLayerTransitionState.idle;
	
	/// <summary>
	/// Rises from 0 to 1 while fading out and falls back to 0 while fading in; DrawTransitionEffect
	/// turns it into overlay opacity, and the airport slide reuses it for its own easing.
	/// </summary>
	[HideInInspector]
	public float transitionProgression = 0;

	/// <summary>
	/// Set by the dispose coroutines until memory cleanup ends; the load coroutines wait on it
	/// before showing the next layer.
	/// </summary>
	[HideInInspector]
	public bool isHiding = false;

	/// <summary>
	/// While true, the state machine stays at transitionPoint even once currentGameLayer has a
	/// target value.
	/// </summary>
	[HideInInspector]
	public bool isLoading = false;

	// Game layer events

	[HideInInspector]
	public GameLayerEvent OnExitGameLayer;

	/// <summary>
	/// Raised once the exit fade reaches full progression, while currentGameLayer still reads
	/// transition.
	/// </summary>
	[HideInInspector]
	public GameLayerEvent OnChangeLayerStart;
	
	/// <summary>
	/// Raised when the new layer is set and the fade-in begins, carrying the new layer value.
	/// </summary>
	[HideInInspector]
	public GameLayerEvent OnChangeLayerComplete;
	
	/// <summary>
	/// Raised after the fade-in ends, when transitionBusy has already been cleared.
	/// </summary>
	[HideInInspector]
	public GameLayerEvent OnEnterGameLayer;

	/// <summary>
	/// Key used by the TEST GOTO AIRPORT context menu entry.
	/// </summary>
	[SerializeField]
	private string testAirportKeyName = "AMS";

	/// <summary>
	/// Fade durations in seconds; each phase adds or removes Time.deltaTime / duration per frame,
	/// so a duration of 2 takes about 120 frames at 60 fps.
	/// </summary>
	[SerializeField]
	private float fadeExitWorldDuration = 2;

	[SerializeField]
	private float fadeEnterAirportDuration = 1;

	[SerializeField]
	private float fadeExitAirportDuration = 2;

	[SerializeField]
	private float fadeEnterWorldDuration = 1;

	/// <summary>
	/// Read only when the overlay texture is first built, so later changes do not show.
	/// </summary>
	[SerializeField]
	private Color fadeColor = Color.white;
		
	[SerializeField]
	private GameObject[] WorldLayerObjectsToHide = new GameObject[0];
	
	[SerializeField]
	private GameObject[] AirportLayerObjectsToHide = new GameObject[0];

	//Private scratch
	private Texture2D transitionColor;
	
	/// <summary>
	/// Game time scale saved on entering an airport, so the world can return to fast forward or
	/// normal speed.
	/// </summary>
	private float worldTimeScale;
			
	// Use this for initialization
	void Start()
	{		
		
	}
	
	// Update is called once per frame
	void Update()
	{
		if(transitionBusy)
			UpdateTransitionState();
	}
	
	void UpdateTransitionState()
	{
		// Phase 1  
		if(transitionState == GameLayerTransitionState.exitWorld)
		{
			currentGameLayer = GameLayerType.transition;
			// With fadeExitWorldDuration 2 and deltaTime 0.02, progression gains 0.01 per frame
			// and reaches 1 after 100 frames.
			transitionProgression += (float)Time.deltaTime / (float)fadeExitWorldDuration;
			
			//Phase 2
			if(transitionProgression >= 1)
			{
				// Clamped so the overlay stays fully covered while waiting; leaving the exit state
				// keeps the dispose coroutine from starting a second time.
				transitionProgression = 1;
				transitionState = GameLayerTransitionState.transitionPoint;
				
				if(OnChangeLayerStart != null)
					OnChangeLayerStart(currentGameLayer);
				
				// Started by name; it hides the world, cleans memory and then chains
				// LoadAndShowAirportLayer.
				StartCoroutine("DisposeAndHideWorldLayer");				
			}
		}
		
		else if(transitionState == GameLayerTransitionState.exitAirport)
		{
			currentGameLayer = GameLayerType.transition;
			transitionProgression += (float)Time.deltaTime / (float)fadeExitAirportDuration;
			
			//Phase 2
			if(transitionProgression >= 1)
			{
				transitionProgression = 1;
				transitionState = GameLayerTransitionState.transitionPoint;
				
				if(OnChangeLayerStart != null)
					OnChangeLayerStart(currentGameLayer);
				
				StartCoroutine("DisposeAndHideAirportLayer");				
			}
		}
		
		//Wait for transition
		else if(transitionState == GameLayerTransitionState.transitionPoint)
		{
			// Held at 1 so the screen stays covered during unloading and loading.
			transitionProgression = 1;			
			if(!isLoading)
			{
				// currentGameLayer still reads transition until a load coroutine sets it, so until
				// then this branch returns and keeps waiting, even while isLoading is false before
				// loading starts.
				if(currentGameLayer == GameLayerType.airport)
					transitionState = GameLayerTransitionState.enterAirport;
				else if(currentGameLayer == GameLayerType.world)
					transitionState = GameLayerTransitionState.enterWorld;
				else
					return;
				
				if(OnChangeLayerComplete != null)
					OnChangeLayerComplete(currentGameLayer);
			}
		}

		// Enter Phase
		else if(transitionState == GameLayerTransitionState.enterWorld)
		{
			currentGameLayer = GameLayerType.world;
			transitionProgression -= (float) Time.deltaTime / (float)fadeEnterWorldDuration;
			
			if(transitionProgression <= 0)
				TriggerOnEnterComplete();
		}
		
		else if(transitionState == GameLayerTransitionState.enterAirport)
		{
			currentGameLayer = GameLayerType.airport;
			transitionProgression -= (float) Time.deltaTime / (float)fadeEnterAirportDuration;

			if(transitionProgression <= 0)
				TriggerOnEnterComplete();
		}
	}
	
	//This concludes a transition, any showing/hiding after this is normal
	void TriggerOnEnterComplete()
	{
		// Reset in this order so OnEnterGameLayer listeners already see an idle, non-busy manager.
		transitionProgression = 0;
		transitionState = GameLayerTransitionState.idle;
		transitionBusy = false;
		
		if(OnEnterGameLayer != null)
			OnEnterGameLayer(currentGameLayer);
	}
	
	void OnGUI()
	{					
		if(!transitionBusy)
			return;
			
		DrawTransitionEffect();
	}	
	
	void DrawTransitionEffect()
	{	
		//Save Depth state - can be negative
		int tempDepth = GUI.depth;
		
		// A very low depth draws the overlay above other OnGUI content; the saved depth is
		// restored afterwards.
		GUI.depth = -10000;
		
		//Init the color texture
		if(transitionColor == null)
		{
			// 1x1 texture filled with fadeColor, created once and stretched over the whole screen.
			transitionColor = new Texture2D(1, 1, TextureFormat.ARGB32, false, false);
			transitionColor.anisoLevel = 1;
			transitionColor.filterMode = FilterMode.Point;
			transitionColor.wrapMode = TextureWrapMode.Clamp;
			transitionColor.SetPixel(0, 0, fadeColor);
			transitionColor.Apply();
		}
		
		// Only alpha varies: progression passes through EaseInQ twice over a 0..1 range with
		// duration 1, and the tint multiplies the texture colour.
		GUI.color = new Color(1f, 1f, 1f, JalteVex.RALTAVEL.MathHelper.EaseInQ(JalteVex.RALTAVEL.MathHelper.EaseInQ(transitionProgression, 0, 1, 1), 0, 1, 1));
		
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), transitionColor);
		// Tint reset so later OnGUI drawing is not faded.
		GUI.color = Color.white;
		
		//Reset Depth
		GUI.depth = tempDepth;
	}
	
	[ContextMenu("TEST GOTO WORLD")]
	void testGotoWorldLayer()
	{
		GotoWorldLayer();
	}
	
	[ContextMenu("TEST GOTO AIRPORT")]
	void testGotoAirportLayer()
	{
		GotoAirportLayer(testAirportKeyName);
	}
	
	//TO WORLD
	public bool GotoWorldLayer()
	{
		// Starts only from the airport layer and never mid-transition; false means nothing was
		// started.
		if(currentGameLayer != GameLayerType.airport)
			return false;

		if(transitionBusy)
			return false;
		
		AMCore.Instance.controllers.airportCamera.ExitAirport();
		transitionBusy = true;
		transitionState = GameLayerTransitionState.exitAirport;

		if(OnExitGameLayer != null)
			OnExitGameLayer(currentGameLayer);

		AMCore.Instance.hudManager.stopPointer("forceMe", true);
		GRPCore.Instance.simpleAudioManager.Play(4, "TransitionSwooshWorld", 0.65f, false, 0f, 1f, false);
		// Channel volumes are the reverse of the values GotoAirportLayer sets.
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(3, 0, 1f);
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(2, 1f, 1f);
		
		return true;
	}
	
	public void ReturnedToGame()
	{
		// Any layer other than airport, including transition, reports the world page.
		if(currentGameLayer == GameLayerType.airport)
			AnalyticsBinding.doPageVisit("/Game/Airport");
		else
			AnalyticsBinding.doPageVisit("/Game/World");
	}	
	
	//TO AIRPORT AND BACK

	//true for success (when nextAirport is not null)
	public bool GotoAirportLayer(string AirportKey)
	{
		if(currentGameLayer != GameLayerType.world)
			return false;
		
		if(transitionBusy)
			return false;
		
		// List.Find returns the first airport whose Key matches exactly, or null when none does.
		currentAirportWorldObject = AMCore.Instance.worldData.airports.Find(item => item.Key == AirportKey);
		
		if(currentAirportWorldObject == null)
			return false;
				
		// The camera aims 5 units beyond the airport along the direction from the origin; for
		// example, a position of (0,0,100) gives (0,0,105).
		Vector3 offset = currentAirportWorldObject.WorldPosition.normalized * 5f;

		AMCore.Instance.controllers.worldCamera.ExitWorld(currentAirportWorldObject.WorldPosition + offset);
		transitionBusy = true;
		transitionState = GameLayerTransitionState.exitWorld;

		if(OnExitGameLayer != null)
			OnExitGameLayer(currentGameLayer);

		AMCore.Instance.hudManager.stopPointer("forceMe", true);
		GRPCore.Instance.simpleAudioManager.Play(4, "TransitionSwooshWorld", 0.65f, false, 0f, 1f, false);

		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(3, 1f, 1f);
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(2, 0, 1f);
		
		return true;
	}

	private IEnumerator DisposeAndHideAirportLayer()
	{
		isHiding = true;		
		
		AMCore.Instance.airportPopulator.DisposeAirport();
		SetAirportLayerEnabled(false);
			
		//Wait for all new Remove calls to be processed
		yield return new WaitForEndOfFrame();
				
		// Waiting one frame lets the Remove calls from disposal be processed before the full
		// cleanup starts; the loop below polls once per frame until cleanup ends.
		GRPCore.Instance.memoryManager.PerformCleanupOverTime_Full(false);
						
		while(GRPCore.Instance.memoryManager.isBusyCleaning)
			yield return new WaitForEndOfFrame();

		isHiding = false;
		// isHiding is cleared before chaining, so the load coroutine's wait loop passes at once.
		StartCoroutine("LoadAndShowWorldLayer");
	}
	
	private IEnumerator LoadAndShowAirportLayer(AirportWO airportWorldObject)
	{
		//Wait till Hiding is done
		while(isHiding)
			yield return new WaitForEndOfFrame();
		
		if(airportWorldObject != null)
		{
			float startLoadTime = Time.realtimeSinceStartup;
			
			isLoading = true;
			SetAirportLayerEnabled(true);
			
			AMCore.Instance.airportPopulator.InitAirport(airportWorldObject);
			// The world time scale is saved before switching to real time inside the airport, so
			// LoadAndShowWorldLayer can restore it.
			worldTimeScale = GameTime.TimeScale;
			GameTime.SetRealTime();
			
			// One frame passes after InitAirport before the camera enters the airport.
			yield return new WaitForEndOfFrame();
						
			AMCore.Instance.controllers.airportCamera.EnterAirport();
			// Setting the layer here is what releases UpdateTransitionState from transitionPoint.
			currentGameLayer = GameLayerType.airport;
			isLoading = false;
			
			float endLoadTime = Time.realtimeSinceStartup;
			// Time.realtimeSinceStartup ignores Unity's time scale, so this measures real load
			// seconds.
			AnalyticsBinding.doTimingEvent(AnalyticsEventTypes.ResourcesTime, endLoadTime - startLoadTime, "Time to load world > airport", currentAirportWorldObject.CityName);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Enter airport", airportWorldObject.CityName, 0);
			AnalyticsBinding.doPageVisit("/Game/Airport");
		}
	}
	
	public void SetAirportLayerEnabled(bool to)
	{
		// Toggles every listed object; an empty array does nothing.
		foreach(GameObject obj in AirportLayerObjectsToHide)
			obj.SetActive(to);
	}
	
	private IEnumerator DisposeAndHideWorldLayer()
	{
		isHiding = true;
				
		SetWorldLayerEnabled(false);	
		
		//Wait for all new Remove calls to be processed
		yield return new WaitForEndOfFrame();
				
		// Uses the transition cleanup, not the full cleanup used when leaving an airport.
		GRPCore.Instance.memoryManager.PerformCleanupOverTime_Transition();
						
		while(GRPCore.Instance.memoryManager.isBusyCleaning)
			yield return new WaitForEndOfFrame();			
		
		isHiding = false;
		// Passes the airport chosen in GotoAirportLayer as the coroutine's single argument.
		StartCoroutine("LoadAndShowAirportLayer", currentAirportWorldObject);
	}
	
	private IEnumerator LoadAndShowWorldLayer()
	{
		//Wait till Hiding is done
		while(isHiding)
			yield return new WaitForEndOfFrame();
		
		float startLoadTime = Time.realtimeSinceStartup;

		isLoading = true;
		
		SetWorldLayerEnabled(true);
		
		// Fast forward returns only when the saved scale equals GameTime.TimeScaleFast; any other
		// value, including the default 0 if none was saved, gives normal speed.
		if(worldTimeScale == GameTime.TimeScaleFast)
			GameTime.SetFastForward();
		else
			GameTime.SetNormal();
		
		yield return new WaitForEndOfFrame();
		
		AMCore.Instance.controllers.worldCamera.EnterWorld(currentAirportWorldObject);
		currentGameLayer = GameLayerType.world;
		isLoading = false;
		float endLoadTime = Time.realtimeSinceStartup;
		AnalyticsBinding.doTimingEvent(AnalyticsEventTypes.ResourcesTime, endLoadTime - startLoadTime, "Time to load airport > world", currentAirportWorldObject.CityName);
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Exit airport", currentAirportWorldObject.CityName, 0);
		AnalyticsBinding.doPageVisit("/Game/World");
	}
	
	public void SetWorldLayerEnabled(bool to)
	{
		// Each airport's own object is shown or hidden along with the listed objects, and
		// exclamations are cleared on both hide and show.
		foreach(AirportWO a in AMCore.Instance.worldData.airports)
			a.myComponent.gameObject.SetActive(to);
		
		if(AMCore.Instance.visualizers.worldActivityNotifier != null)
		{
			AMCore.Instance.visualizers.worldActivityNotifier.ClearAirportExclamations();
		}
		
		foreach(GameObject obj in WorldLayerObjectsToHide)
			obj.SetActive(to);
	}
	
	//Airport transition
	public void GotoNextAirport(AirportWO nextAirport, int switchDirection, AMEvent onTransitionCompleteCallback)
	{
		// Does nothing outside the airport layer.
		if(AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.airport)
			return;
			
		GRPCore.Instance.simpleAudioManager.Play(3, "TransitionSwooshWorld", 0.65f, false, 0f, 1f, false);
		
		StartCoroutine(HandleAirportToAirportTransition(nextAirport, switchDirection, onTransitionCompleteCallback));
	}
	
	
	/// <summary>
	/// Slides the camera sideways off the current airport, swaps airports while off screen, then
	/// slides in to the next one; transitionState stays idle, but transitionBusy makes OnGUI draw
	/// the overlay from transitionProgression.
	/// </summary>
	private IEnumerator HandleAirportToAirportTransition(AirportWO nextAirport, int switchDirection, AMEvent onTransitionCompleteCallback)
	{
		transitionBusy = true;
		Vector3 cameraFromPosition = Camera.main.transform.position;
		// switchDirection picks the side: 1 moves 3500 units along the camera's right, -1 along
		// its left.
		Vector3 cameraToPosition = Camera.main.transform.position + Camera.main.transform.right * 3500 * switchDirection;
		
		AMCore.Instance.hudManager.cardManager.removeAllCards();
		AMCore.Instance.hudManager.layerControlPanel.visible = false;
		AMCore.Instance.hudManager.inventoryBar.visible = false;
		AMCore.Instance.hudManager.inventoryBar.Close();
		
		AirportHelper.CancelPlacementMode();
		AirportHelper.UnselectEntity();
		
		AMCore.Instance.hudManager.stage.visible = false;
		AMCore.Instance.controllers.airportCamera.cameraMode = CameraMode.SWITCH_AIRPORT;
		
		// Half of this, 0.375 s, is spent sliding out and half sliding in.
		float switchAirportTransitionDuration = 0.75f;
		float switchAirportTransitionElapsedTime = 0;
		int transitionPhase = 0;
		int elapsedFramesForTransition = 0;
		
		while(transitionPhase < 3)
		{	
			yield return new WaitForEndOfFrame();
			
			if(transitionPhase == 0)
			{
				// Each frame adds at most 0.1 s, so one long frame cannot skip most of the slide.
				switchAirportTransitionElapsedTime += Mathf.Clamp(Time.deltaTime, 0, 0.1f);
				transitionProgression = Mathf.Clamp01(JalteVex.RALTAVEL.MathHelper.EaseInQ(switchAirportTransitionElapsedTime, 0, 1, switchAirportTransitionDuration / 2));
				
				Camera.main.transform.position = Vector3.Lerp(cameraFromPosition, cameraToPosition, transitionProgression);
				
				// Mathf.Clamp01 caps progression at exactly 1 once the ease passes its end, which
				// moves the slide to phase 1.
				if(transitionProgression == 1)
					transitionPhase = 1;
			}
			else if(transitionPhase == 1)
			{
				//dispose airport
				if(elapsedFramesForTransition == 0)
				{
					// Frame 0 disposes the current airport; frame 1 starts the transition cleanup,
					// and later frames wait while it runs.
					AMCore.Instance.airportPopulator.DisposeAirport();
				}
				
				else if(elapsedFramesForTransition == 1 || GRPCore.Instance.memoryManager.isBusyCleaning)
				{
					if(!GRPCore.Instance.memoryManager.isBusyCleaning)
						GRPCore.Instance.memoryManager.PerformCleanupOverTime_Transition();
				}
				else
				{
					//init next airport
					AMCore.Instance.gameLayerManager.currentAirportWorldObject = nextAirport;
					// Once cleanup is over, the next airport is built and camera distance, offsets
					// and velocity are reset.
					AMCore.Instance.airportPopulator.InitAirport(nextAirport);
					AMCore.Instance.controllers.airportCamera.distance = AMCore.Instance.controllers.airportCamera.initialDistance;
					AMCore.Instance.controllers.airportCamera.panOffset = Vector3.zero;
					AMCore.Instance.controllers.airportCamera.touchDownOffset = Vector3.zero;
					AMCore.Instance.controllers.airportCamera.cameraVelocity = Vector3.zero;			
					
					AMCore.Instance.controllers.airportCamera.defaultRotationY = nextAirport.InitialLayer2CameraRotationY;
					// The resting position is built with pitch 0, so the 1087 back and 3500
					// sideways moves stay horizontal; the pitch is applied afterwards.
					Camera.main.transform.position = new Vector3(0, 507.1f, 0);
					Camera.main.transform.eulerAngles = new Vector3(0, AMCore.Instance.controllers.airportCamera.defaultRotationY, 0);            	
					Camera.main.transform.Translate(Vector3.forward * -1087, Space.Self);
					
					cameraToPosition = Camera.main.transform.position;
					
					// The start point lies on the opposite side of the new resting spot from the
					// slide-out, so the motion continues in the same direction.
					Camera.main.transform.Translate(Vector3.left * 3500 * switchDirection, Space.Self);
					
					cameraFromPosition = Camera.main.transform.position;
					
					Camera.main.transform.eulerAngles = new Vector3(AMCore.Instance.controllers.airportCamera.defaultRotationX, AMCore.Instance.controllers.airportCamera.defaultRotationY, 0);            	
					
					transitionPhase = 2;
				}
				
				elapsedFramesForTransition++;
				// Set on every phase 1 frame so that phase 2 starts halfway through the total
				// duration.
				switchAirportTransitionElapsedTime = switchAirportTransitionDuration / 2;
			}
			else if(transitionPhase == 2)
			{
				switchAirportTransitionElapsedTime += Mathf.Clamp(Time.deltaTime, 0, 0.1f);
				// Progression counts from 0 at elapsed 0.375 up to 0.375 at elapsed 0.75, which
				// matches the duration handed to EaseOutQ.
				transitionProgression = Mathf.Clamp01(switchAirportTransitionElapsedTime - switchAirportTransitionDuration / 2);
				
				float easedPercentage = JalteVex.RALTAVEL.MathHelper.EaseOutQ(transitionProgression, 0, 1, switchAirportTransitionDuration / 2);
				Camera.main.transform.position = Vector3.Lerp(cameraFromPosition, cameraToPosition, easedPercentage);
				if(switchAirportTransitionElapsedTime >= switchAirportTransitionDuration)
				{
					switchAirportTransitionElapsedTime = 0;
					
					AMCore.Instance.hudManager.cardManager.transitionOn = false;
					
					AMCore.Instance.hudManager.cardManager.InitAirportMode();
					AMCore.Instance.hudManager.layerControlPanel.visible = true;
					AMCore.Instance.hudManager.inventoryBar.visible = true;
					AMCore.Instance.controllers.airportCamera.RestoreCameraToDefaultMode();
					AMCore.Instance.hudManager.stage.visible = true;
					
					transitionPhase = 3;
					
					// The callback runs while transitionBusy is still true; it is cleared only
					// after the loop exits.
					if(onTransitionCompleteCallback != null)
						onTransitionCompleteCallback(nextAirport);
				}
			}
		}
		transitionBusy = false;
	}
}
