/*
 * Schedules, runs and persists world events, keeping one HUD screen in step with them. Start
 * creates empty save data and subscribes to game time, world population and layer changes, and
 * SetSaveData can replace that data later. Events already in the save data resume once the world
 * is populated. On each game-time tick, UpdateGameTime advances the spawn timer, but only while no
 * event exists. It then moves each event's state progression forward and records, disposes and
 * removes terminated events. Update runs the per-frame logic of each live event, and only on the
 * world layer.
 */
using System;
using System.Collections.Generic;
using JalteVex.Garvavik;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
[Savable]
public class WorldEventSaveData
{
	/// <summary>
	/// Game time accumulated since the last spawn; SpawnNewEvent sets it back to 0.
	/// </summary>
	[Savable] public float timeSinceLastEvent;

	/// <summary>
	/// Spawn threshold in game time; a value of 0 or less (RecalcEventTimer returns -1 when its
	/// conditions fail) disables the spawn check until a later recalculation gives a positive
	/// value.
	/// </summary>
	[Savable] public float nextEventTime;

	/// <summary>
	/// Passed into AssignWorldPosition and replaced by its return value on each spawn.
	/// </summary>
	[Savable] public Vector3 lastKnownEventOrigin;

	/// <summary>
	/// GetCurrentEvent treats index 0 as the current event.
	/// </summary>
	[Savable]
	public List<BaseWorldEvent> currentEvents = new List<BaseWorldEvent>();

	/// <summary>
	/// Appended when an event terminates, holding its type, start time and the global game time at
	/// termination.
	/// </summary>
	[Savable]
	public List<CompletedBaseWorldEvent> completedEvents = new List<CompletedBaseWorldEvent>();
}

public class WorldEventManager : MonoBehaviour, IGameTimeListener
{
	public bool spawnEventShiftClick;

	/// <summary>
	/// Wait used when the event factor is 0; minEventWait is used at factor 1, so a higher factor
	/// means a shorter wait.
	/// </summary>
	private readonly float maxEventWait = 15000;

	private readonly float minEventWait = 9000;
	/// <summary>
	/// One screen shared by all events; CreateEventScreen disposes and replaces it each time an
	/// event is spawned or resumed.
	/// </summary>
	public BaseWorldEventScreen currentEventScreen;

	private bool worldReady;
	private WorldEventSaveData saveData;
	/// <summary>
	/// Real time of the last completed layer change; timed spawning waits 5 real seconds after it.
	/// </summary>
	private float postponeTimeStamp;

	/// <summary>
	/// Set by every spawn and cleared nowhere in this class, so after one spawn the timer no longer
	/// spawns during this component's lifetime, and periodic recalculation restarts the timer
	/// instead of shortening it.
	/// </summary>
	private bool currentSessionUsed;


	private void Start()
	{
		// Gives the checks and Update a valid, empty event list before SetSaveData is called.
		saveData = new WorldEventSaveData();
		AddListeners();
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	#region ActiveEvents

	public bool SetSaveData(WorldEventSaveData saveData, out string errorString)
	{
		// Null input still leaves a usable empty save object, so callers only need to report the
		// error string.
		if (saveData == null)
		{
			this.saveData = new WorldEventSaveData();

			errorString = "\nSetSaveData: saveData null!";
			return false;
		}

		this.saveData = saveData;
		errorString = string.Empty;
		return true;
	}

	public WorldEventSaveData GetSaveData()
	{
		return saveData;
	}

	#endregion

	#region Listeners

	//---------------------------------------------------------------------------------
	private void AddListeners()
	{
		// Registers for UpdateGameTime callbacks at the world-event priority.
		GameTime.AddListener(GameTimePriority.worldEventStates, this);
		
		// worldPopulator
		if (AMCore.Instance.worldPopulator.IsComplete)
		{
			OnWorldPopulated(null);
		}
		else
		{
			AMCore.Instance.worldPopulator.OnWorldPopulated += OnWorldPopulated;
		}

		AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnEnterGameLayer;
		AMCore.Instance.gameLayerManager.OnExitGameLayer += OnExitGameLayer;
	}

	//---------------------------------------------------------------------------------
	private void RemoveListeners()
	{
		GameTime.RemoveListener(GameTimePriority.worldEventStates, this);
		
		// Removing a handler that was never added is a no-op for C# events, so the else branch
		// above needs no tracking.
		AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
		AMCore.Instance.gameLayerManager.OnChangeLayerComplete -= OnEnterGameLayer;
		AMCore.Instance.gameLayerManager.OnExitGameLayer -= OnExitGameLayer;
	}

	//---------------------------------------------------------------------------------
	private void OnEnterGameLayer(GameLayerType currentGameLayer)
	{
		if (currentGameLayer == GameLayerType.world)
		{
			ChangeEventVisibility(true);
		}

		// Runs for every layer, not just the world, so any layer change restarts the 5-second
		// spawn delay.
		postponeTimeStamp = Time.realtimeSinceStartup;
	}

	//---------------------------------------------------------------------------------
	private void OnExitGameLayer(GameLayerType currentGameLayer)
	{
		if (currentGameLayer == GameLayerType.world)
		{
			ChangeEventVisibility(false);
		}
	}

	private void OnWorldPopulated(object sender)
	{
		worldReady = true;
		ResumeCurrentEvents();
	}

	//---------------------------------------------------------------------------------

	#endregion
	
	#region ControlFunctions

	public bool CheckEventActive()
	{
		// True only when some event is in turn_result; CheckEventPresent is true for any event at
		// all.
		bool result = saveData != null && saveData.currentEvents != null &&
		              saveData.currentEvents.FindIndex(item =>
			              {
				              return item.state == WorldEventState.turn_result;
			              }) > -1;

		return result;
	}

	public bool CheckEventPresent()
	{
		bool result = saveData != null && saveData.currentEvents != null && saveData.currentEvents.Count > 0;
		return result;
	}

	public BaseWorldEvent GetCurrentEvent()
	{
		if (saveData == null || saveData.currentEvents == null || saveData.currentEvents.Count == 0)
		{
			return null;
		}
		
		return saveData.currentEvents[0];
	}
	
	public BaseWorldEvent SpawnNewEvent(bool resetRandomTimer = true)
	{
		WorldEventType type = GenerateNewEventType();
		// Passes Vector3.zero as the custom spawn position.
		return SpawnNewEvent(type, resetRandomTimer, Vector3.zero);
	}

	public BaseWorldEvent SpawnNewEvent(WorldEventType type, bool resetRandomTimer, Vector3 customSpawnPos)
	{
		BaseWorldEvent worldEvent;
		// Only hurricane is handled; any other type, including a random pick from
		// GenerateNewEventType, returns null without touching the save data or timers.
		switch (type)
		{
			case WorldEventType.hurricane:
				worldEvent = new HurricaneWorldEvent();
				break;
			
			default:
				if (DebugMaster.LOGS_LEVEL >= 1)
				{
					Debug.LogError("World event type not added to check " + type);
				}

				return null;
		}
		
		InitWorldEvent(worldEvent, customSpawnPos);

		saveData.currentEvents.Add(worldEvent);
		saveData.timeSinceLastEvent = 0.0f;

		if (resetRandomTimer)
		{
			// A non-positive result keeps the previous nextEventTime.
			float time = RecalcEventTimer();

			if (time > 0)
			{
				saveData.nextEventTime = time;
			}
		}

		currentSessionUsed = true;

		return worldEvent;
	}

	private WorldEventType GenerateNewEventType()
	{
		Array values = Enum.GetValues(typeof(WorldEventType));
		// The integer overload of Range excludes its maximum, so every enum value is equally
		// likely.
		int random = UnityEngine.Random.Range(0, values.Length);

		return (WorldEventType)values.GetValue(random);
	}

	private void InitWorldEvent(BaseWorldEvent worldEvent, Vector3 customSpawnPos)
	{
		// Order matters: the state must be notification before StartupWorldEventStates starts that
		// phase and assigns its duration, and the screen is created last so it can read the
		// initialized event.
		saveData.lastKnownEventOrigin = worldEvent.AssignWorldPosition(saveData.lastKnownEventOrigin, customSpawnPos);
		AssignEventChance(worldEvent);
		worldEvent.InitVisualisation();
		worldEvent.state = WorldEventState.notification;

		StartupWorldEventStates(worldEvent);

		CreateEventScreen(worldEvent);
		StartupEventScreen(worldEvent);
	}

	private void ResumeCurrentEvents()
	{
		// Uses ResumeState rather than the phase-start calls, and with several events the last one
		// resumed owns the shared screen.
		foreach (BaseWorldEvent worldEvent in saveData.currentEvents)
		{
			CreateEventScreen(worldEvent);
			StartupEventScreen(worldEvent);
			worldEvent.InitVisualisation();

			worldEvent.ResumeState();
			if (worldEvent.state == WorldEventState.turn_applyCM ||
			    worldEvent.state == WorldEventState.turn_result)
			{
				worldEvent.InitActiveCounterMeasures();
			}
		}
	}

	/// <summary>
	/// Returns -1 when credits are negative, fewer than 5 planes are owned (inventory plus world),
	/// fewer than 3 airports are owned, or the era matches none of the four cases; otherwise
	/// returns a wait between minEventWait and maxEventWait.
	/// </summary>
	private float RecalcEventTimer()
	{
		WorldData worldData = AMCore.Instance.worldData;
		InventoryData inventoryData = AMCore.Instance.inventoryData;

		if (inventoryData.Credits < 0)
		{
			return -1;
		}

		int ownedPlanes = inventoryData.Airplanes.Count + worldData.airplanes.Count;
		if (ownedPlanes < 5)
		{
			return -1;
		}

		int ownedAirports = worldData.airports.Count;
		int i = ownedAirports;

		int finalOwnedAirports = 0;
		while (--i > -1)
		{
			if (worldData.airports[i].Owned)
			{
				++finalOwnedAirports;
			}
		}

		if (finalOwnedAirports < 3)
		{
			return -1;
		}

		// Example: Jet era gives 0.4, credits of 1,200,000 double it to 0.8, 60 planes make it
		// 1.0, and the lerp returns 9000; Pioneers with 100,000 credits and 10 planes stays at 0.1
		// and returns 14400.
		float eventFactor = -1;
		switch (AMCore.Instance.gameLayerManager.currentEra)
		{
			case Era.Pioneers:
				eventFactor = 0.1f;
				break;

			case Era.Global:
				eventFactor = 0.3f;
				break;

			case Era.Jet:
				eventFactor = 0.4f;
				break;

			case Era.Modern:
				eventFactor = 0.5f;
				break;
		}

		if (eventFactor != -1)
		{
			if (inventoryData.Credits > 2000000)
			{
				eventFactor *= 2.5f;
			}
			else if (inventoryData.Credits > 1000000)
			{
				eventFactor *= 2f;
			}
			else if (inventoryData.Credits > 500000)
			{
				eventFactor *= 1.5f;
			}

			if (ownedPlanes > 50)
			{
				eventFactor *= 1.25f;
			}

			// Clamp01 caps high factors: Modern era with more than 2,000,000 credits gives 1.25,
			// which is treated as 1.
			float timer = Mathf.Lerp(maxEventWait, minEventWait, Mathf.Clamp01(eventFactor));
			return timer;
		}

		return -1;
	}

	private void AssignEventChance(BaseWorldEvent worldEvent)
	{
		InventoryData inventoryData = AMCore.Instance.inventoryData;

		// 100 is only the base for an era outside the four cases.
		int finalValue = 100;

		switch (AMCore.Instance.gameLayerManager.currentEra)
		{
			case Era.Pioneers:
				finalValue = 50;
				break;

			case Era.Global:
				finalValue = 60;
				break;

			case Era.Jet:
				finalValue = 70;
				break;

			case Era.Modern:
				finalValue = 80;
				break;
		}

		if (inventoryData.Credits > 6000000)
		{
			finalValue += 50;
		}
		else if (inventoryData.Credits > 300000)
		{
			finalValue += 30;
		}
		else if (inventoryData.Credits > 100000)
		{
			finalValue += 20;
		}

		// Example: Global era gives 60, and credits of 400,000 add 30 for 90; the random offset of
		// -20..20 gives 70..110, which is clamped to 70..100.
		finalValue += UnityEngine.Random.Range(-20, 21);
		
		worldEvent.eventChance = Mathf.Clamp(finalValue, 50, 100);
	}

	public void ChangeEventVisibility(bool isVisible)
	{
		if (saveData == null || saveData.currentEvents == null)
		{
			return;
		}

		foreach (BaseWorldEvent worldEvent in saveData.currentEvents)
		{
			worldEvent.SetVisibility(isVisible);
		}

		// The airplane and airport visualizers are optional and are toggled only when they exist.
		if (AMCore.Instance.worldEvents.suckAirplaneVisualizer != null)
		{
			AMCore.Instance.worldEvents.suckAirplaneVisualizer.SetVisualizedAirplanesVisibility(isVisible);
		}

		if (AMCore.Instance.worldEvents.suckAirportVisualizer != null)
		{
			AMCore.Instance.worldEvents.suckAirportVisualizer.SetVisualizedObjectsVisibility(isVisible);
		}
	}
	
	public void Update()
	{
		if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
		{
			return;
		}
		
		if (saveData.currentEvents.Count > 0)
		{
			if (AMCore.Instance.controllers.worldCamera != null)
			{
				// Reset on every frame that has an event, before the event updates run.
				AMCore.Instance.controllers.worldCamera.cameraShakeFactor = 0;
			}
			
			int index = saveData.currentEvents.Count;
			// Walks backwards; terminated events are skipped here and removed in UpdateGameTime.
			while (--index > -1)
			{
				BaseWorldEvent worldEvent = saveData.currentEvents[index];
				if (worldEvent.state != WorldEventState.terminated)
				{
					worldEvent.Update();
				}
			}
		}
	}

	public void UpdateGameTime(float globalGameTime, float deltaGameTime)
	{
		if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
		{
			return;
		}

		//DEBUG
		if (!CheckEventPresent())
		{
			if (GRPCore.Instance.debugMaster.WorldEvents_SpawnEventsOverTime &&
			    Time.realtimeSinceStartup - postponeTimeStamp >= 5)
			{
				if (saveData.nextEventTime > 0)
				{
					saveData.timeSinceLastEvent += deltaGameTime;
					if (saveData.timeSinceLastEvent >= saveData.nextEventTime && !currentSessionUsed)
					{
						SpawnNewEvent(true);
					}
					else if (Time.frameCount % 1000f == 0)
					{
						float time = RecalcEventTimer();

						if (time > 0)
						{
							if (currentSessionUsed)
							{
								saveData.nextEventTime = time;
								saveData.timeSinceLastEvent = 0;
							}
							else
							{
								saveData.nextEventTime = Mathf.Min(saveData.nextEventTime, time);
							}
						}
					}
				}
				else if (Time.frameCount % 1000f == 0)
				{
					// Stored as is, so a -1 keeps this branch active until the conditions are met.
					saveData.nextEventTime = RecalcEventTimer();
				}
			}
		}
		//END

		if (saveData.currentEvents.Count > 0)
		{
			int index = saveData.currentEvents.Count;
			// Iterating backwards keeps RemoveAt from skipping the next event.
			while (--index > -1)
			{
				BaseWorldEvent worldEvent = saveData.currentEvents[index];
				UpdateWorldEventStateProgression(worldEvent, deltaGameTime);
				// Re-read after progression, because MoveToNextState may have changed the state in
				// the call above.
				if (worldEvent.state == WorldEventState.terminated)
				{
					// Records the event before disposing it, so its type and start time are still
					// readable.
					AddCompletedEventToList(worldEvent);
					worldEvent.StopCompleteFase();
					currentEventScreen.StopCompleteFase();
					worldEvent.Dispose();
					saveData.currentEvents.RemoveAt(index);
				}
				else
				{
					worldEvent.UpdateGameTime(deltaGameTime);
				}
			}
		}
	}

	public void MoveToNextState(BaseWorldEvent worldEvent)
	{
		if (worldEvent == null)
		{
			return;
		}
		
		// Restores normal game speed on every state change.
		GameTime.SetNormal();
		
		worldEvent.stateProgression = 0;
		worldEvent.ChangeState();
		StartupWorldEventStates(worldEvent);
		StartupEventScreen(worldEvent);
	}

	private void UpdateWorldEventStateProgression(BaseWorldEvent worldEvent, float deltaGameTime)
	{
		switch (worldEvent.state)
		{
			case WorldEventState.idle:
				//do nothing
				break;
			case WorldEventState.notification:
			case WorldEventState.prepareCM:
			case WorldEventState.turn_applyCM:
			case WorldEventState.turn_result:
			case WorldEventState.completed:
				// Progression is the elapsed fraction of the state's duration; the Max(1, ...)
				// keeps short or zero durations from dividing by less than 1. Example: a duration
				// of 200 and delta of 50 add 0.25 per tick, and the fifth tick (1.25) passes 1
				// because the check is strict.
				worldEvent.stateProgression += deltaGameTime / Mathf.Max(1, worldEvent.stateDuration);

				if (worldEvent.stateProgression > 1.0f)
				{
					MoveToNextState(worldEvent);
				}

				break;
		}
	}

	private void StartupWorldEventStates(BaseWorldEvent worldEvent)
	{
		switch (worldEvent.state)
		{
			case WorldEventState.notification:
				worldEvent.StartFase_Notification();
				break;

			case WorldEventState.prepareCM:
				worldEvent.StartFase_PrepareCountermeasures();
				break;

			case WorldEventState.turn_applyCM:
				worldEvent.StartTurn_ApplyCountermeasures();
				break;

			case WorldEventState.turn_result:
				worldEvent.StartTurn_Result();
				break;

			case WorldEventState.completed:
				worldEvent.StartFase_Completion();
				break;
		}

		// Assigned after the phase start, for every state, so the new state's duration drives the
		// next progression.
		worldEvent.AssignStateDuration();
	}
	
	private void AddCompletedEventToList(BaseWorldEvent baseWorldEvent)
	{
		CompletedBaseWorldEvent completed = new CompletedBaseWorldEvent(baseWorldEvent.eventType, baseWorldEvent.startTimeStamp, GameTime.GlobalGameTime);
		
		saveData.completedEvents.Add(completed);
	}

	private void StartupEventScreen(BaseWorldEvent worldEvent)
	{
		// Counter-measures are re-initialized before each state's screen phase starts.
		currentEventScreen.InitActiveCounterMeasures();

		switch (worldEvent.state)
		{
			case WorldEventState.notification:
				currentEventScreen.StartFase_Notification();
				break;

			case WorldEventState.prepareCM:
				currentEventScreen.StartFase_PrepareCountermeasures();
				break;

			case WorldEventState.turn_applyCM:
				currentEventScreen.StartTurn_ApplyCountermeasures();
				break;

			case WorldEventState.turn_result:
				currentEventScreen.StartTurn_Result();
				break;

			case WorldEventState.completed:
				currentEventScreen.StartFase_Completion();
				break;

			case WorldEventState.terminated:
				currentEventScreen.StopCompleteFase();
				break;
		}
	}

	private void CreateEventScreen(BaseWorldEvent worldEvent)
	{
		if (currentEventScreen != null)
		{
			// The old screen is detached and disposed first, so only one screen stays in the
			// container.
			AMCore.Instance.hudManager.worldEventContainer.removeChild(currentEventScreen, false);
			currentEventScreen.Dispose(false);
		}

		switch (worldEvent.eventType)
		{
			case WorldEventType.hurricane:
				currentEventScreen = new HurricaneEventScreen();
				break;
		}

		currentEventScreen.InitScreen(worldEvent);
		AMCore.Instance.hudManager.worldEventContainer.addChild(currentEventScreen);
	}

	public bool HandleClick(string tappedElementName)
	{
		if (currentEventScreen == null)
		{
			return false;
		}
		
		// Returns false when no screen exists; otherwise the screen decides whether the tap was
		// handled.
		return currentEventScreen.HandleClick(tappedElementName);
	}
	#endregion
	
	
	#region Debug
	private void OnGUI()
	{
		if (GRPCore.Instance.debugMaster.WorldEvents_DrawDebugGUI)
		{
			GUI.BeginGroup(new Rect(Screen.width - 400, 250, 400f, 400f));

			GUI.depth = -100000;

			if (saveData.nextEventTime > 0)
			{
				float timeLeft = saveData.nextEventTime - saveData.timeSinceLastEvent;
				// Converts remaining game time to real seconds; a time scale of 0 yields Infinity
				// or NaN, which the next check reports as an error.
				float realTimeLeft = timeLeft / GameTime.TimeScale;

				if (!float.IsNaN(realTimeLeft) && realTimeLeft > 0 && !float.IsInfinity(realTimeLeft))
				{
					TimeSpan time = TimeSpan.FromSeconds(realTimeLeft);
					string str = string.Format("{0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms", time.Hours, time.Minutes, time.Seconds,
						time.Milliseconds);

					GUI.Label(new Rect(0, 0, 400f, 200f), "timeLeft: " + timeLeft + "\n" + str);
				}
				else
				{
					GUI.Label(new Rect(0, 0, 400f, 200f),
						"timeLeft: error! " + saveData.nextEventTime + ", timeLeft: " + timeLeft);
				}
			}
			else
			{
				GUI.Label(new Rect(0, 0, 400f, 200f), "timeLeft: unknown!");
			}

			if (GUI.Button(new Rect(150, 0f, 120f, 35f), "Spawn Event"))
			{
				if (saveData.currentEvents.Count == 0)
				{
					SpawnNewEvent(true);
				}
			}
			
			int index = saveData.currentEvents.Count;
			while (--index > -1)
			{
				GUI.Label(new Rect(0, 65 + 20 * index, 400f, 200f),
					saveData.currentEvents[index].eventType.ToString() + " - " +
					saveData.currentEvents[index].state);
				// The slider writes progression directly, so dragging it past 1 triggers a state
				// change on the next game-time tick.
				saveData.currentEvents[index].stateProgression = GUI.HorizontalSlider(
					new Rect(150, 70f + 20 * index, 175, 35f),
					saveData.currentEvents[index].stateProgression, 0f, 1f);

				if (GUI.Button(new Rect(335, 65 + 20 * index, 25, 25f), ">"))
				{
					// Exactly 1 does not pass the strict check, so the next positive tick pushes
					// it over and advances the state.
					saveData.currentEvents[index].stateProgression = 1f;
				}
			}

			GUI.EndGroup();
		}

		//CLICK TO ADD EVENT IN CURRENT POS FOR DEBUG
		if (spawnEventShiftClick && Input.GetMouseButtonUp(0) && Input.GetKey(KeyCode.LeftShift) &&
		    !CheckEventPresent())
		{
			LayerMask earthMask = PhysicsHelper.NameToLayerMask("Earth");

			RaycastHit hit;
			// Casts from the main camera along its forward direction onto the Earth layer, limited
			// to the camera's distance from the origin, and spawns a hurricane at the hit point.
			if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit,
				Camera.main.transform.position.magnitude, earthMask))
			{
				SpawnNewEvent(WorldEventType.hurricane, true, hit.point);
			}
		}
		//END
	}
	#endregion
}
