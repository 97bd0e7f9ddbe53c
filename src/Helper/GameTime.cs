/*
 * Static game clock that advances a scaled global time each frame and pushes it to listeners
 * grouped by priority. A GameTimer component registers through SetGameTimer, and its per-frame
 * update then drives onTimerUpdate. Focus and pause callbacks from the same component can stop
 * that advance. Start, Stop, Pause, Resume and the speed setters change shared static flags and
 * report the new status through OnGameTimeChange. Listener arrays are built lazily by Init, so
 * each method that touches them calls it first.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameTime {

	/// <summary>
	/// Invoked by GameTimeChanged with every new status; it stays null until something subscribes.
	/// </summary>
	public static GameTimeEvent OnGameTimeChange;

	public static GameTimeStatus CurrentTimeStatus;

	static float sessionStartTimestamp;
	/// <summary>
	/// Unscaled seconds since the last Start: at TimeScale 2.5, a 0.03 step adds 0.03 here but
	/// 0.075 to the global clock.
	/// </summary>
	static float sessionGameTime;

    /// <summary>
    /// Start resets these four view timers but not the help or statistics timers; all are only
    /// written through their properties.
    /// </summary>
    static float sessionShopTime;
    static float sessionTimelineTime;
    static float sessionWorldViewTime;
    static float sessionAirportViewTime;
    
    static float gameTime;
	static float pauseTime;
	static float loggedGameTime;
	static float loggedPauseTime;
    static float sessionHelpViewTime;
    static float sessionStatisticsViewTime;

    /// <summary>
    /// Start sets this to GlobalGameTime, so GlobalGameTime minus this value gives the scaled
    /// seconds elapsed in the session.
    /// </summary>
    public static float SessionStartTimestamp {
		get { return sessionStartTimestamp; }
		set { sessionStartTimestamp = value; }
	}

    public static float StatisticsTime  {
        get { return sessionStatisticsViewTime; }
        set { sessionStatisticsViewTime = value; }
    }

    public static float HelpTime  {
        get { return sessionHelpViewTime; }
        set { sessionHelpViewTime = value; }
    }

    public static float ShopTime  {
        get { return sessionShopTime; }
        set { sessionShopTime = value; }
    }

    public static float TimelineTime  {
        get { return sessionTimelineTime; }
        set { sessionTimelineTime = value; }
    }

    public static float WorldViewTime  {
        get { return sessionWorldViewTime; }
        set { sessionWorldViewTime = value; }
    }

    public static float AirportViewTime  {
        get { return sessionAirportViewTime; }
        set { sessionAirportViewTime = value; }
    }

	public static float PlayTime { // In minutes.
		get { return gameTime; }
		set { gameTime = value; }
	}
    
    // Game time that the user wasn't able to play for some reason. We update this from GameStates and Views (since they know if they were complete accesible by the user or not).
	public static float PauseTime { // In minutes.
		get { return pauseTime; }
		set { pauseTime = value; }
	}

	public static float SessionGameTime { // In seconds.
		get {
			return sessionGameTime;
		}
	}
	
	/// <summary>
	/// Kept as a double so that adding many small per-frame steps loses less precision; it is
	/// exposed as a float.
	/// </summary>
	static double globalGameTime;
	public static float GlobalGameTime { // In seconds.
		get {
			return (float)globalGameTime;
		}
	}	
	
	/// <summary>
	/// Caps the unscaled step per frame, so a 0.5 second hitch advances the clock by only 0.04
	/// before scaling.
	/// </summary>
	public static float MaxDeltaGameTime = 0.04f;
	
	static float realLastUpdateTime;
	static float deltaGameTime;
	public static float DeltaGameTime { // In seconds.
		get {
			return deltaGameTime;
		}
	}

	/// <summary>
	/// Set only by GameTimer callbacks; an application pause or lost focus stops updates without
	/// changing isPaused or firing a status event.
	/// </summary>
	static bool applicationPauzed;
	static bool isPaused, isStarted;
	/// <summary>
	/// Both arrays are indexed by the integer value of GameTimePriority and sized by its name
	/// count, which assumes the values run from 0 to count minus 1.
	/// </summary>
	static bool[] listenersEnabled;
	static List<IGameTimeListener>[] listenersCollections;
	static bool applicationFocused = true;
	
	public static bool IsPaused {
		get { return isPaused; }
	}
	
	static GameTimer timer;
	
	static bool isInited;
	
	/// <summary>
	/// Duplicates are ignored only within one priority, so a listener added under two priorities is
	/// updated twice per frame.
	/// </summary>
	public static void AddListener (GameTimePriority prio, IGameTimeListener listener) {
		Init();
		int enumPrio = (int) prio;
		if (!listenersCollections[enumPrio].Contains(listener))
			listenersCollections[enumPrio].Add(listener);
	}
	
	public static void RemoveListener (GameTimePriority prio, IGameTimeListener listener) {
		Init();
		int enumPrio = (int) prio;
		if (listenersCollections[enumPrio].Contains(listener))
			listenersCollections[enumPrio].Remove(listener);
	}
	
	/// <summary>
	/// Builds one enabled, empty list per priority the first time it is called; later calls return
	/// at once.
	/// </summary>
	static void Init () {
		if (isInited) return;
		
		int enumCount = System.Enum.GetNames(typeof(GameTimePriority)).Length;
		
		listenersEnabled = new bool[enumCount];
		listenersCollections = new List<IGameTimeListener>[enumCount];
		while (--enumCount > -1) {
			listenersEnabled[enumCount] = true;
			listenersCollections[enumCount] = new List<IGameTimeListener>();
		}
		
		isInited = true;
	}
	
	/// <summary>
	/// Replaces the clock without notifying listeners or moving SessionStartTimestamp.
	/// </summary>
	public static void SetGlobalGameTime (float value) {
		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("SetGlobalGameTime: "+value);
		
		globalGameTime = value;
	}
	
	/// <summary>
	/// Every component passed here adds its own update per frame, so the clock advances once per
	/// subscribed component each frame.
	/// </summary>
	public static void SetGameTimer (GameTimer timerComponent) {
		timerComponent.onUpdate += onTimerUpdate;
		timerComponent.onApplicationFocused += onApplicationFocused;
		timerComponent.onApplicationPaused += onApplicationPaused;
		timerComponent.onApplicationUnfocused += onApplicationUnfocused;
		timerComponent.onApplicationUnpaused += onApplicationUnpaused;
	}
	
	public static void RemoveGameTimer (GameTimer timerComponent) {
		timerComponent.onUpdate -= onTimerUpdate;
		timerComponent.onApplicationFocused -= onApplicationFocused;
		timerComponent.onApplicationPaused -= onApplicationPaused;
		timerComponent.onApplicationUnfocused -= onApplicationUnfocused;
		timerComponent.onApplicationUnpaused -= onApplicationUnpaused;
	}
	
	public static void onApplicationFocused () {
		applicationFocused = true;
	}
	
	public static void onApplicationUnfocused () {
		applicationFocused = false;
	}
	
	public static void onApplicationPaused () {
		applicationPauzed = true;
	}
	
	public static void onApplicationUnpaused () {
		applicationPauzed = false;
	}
	
	/// <summary>
	/// Stays at 0.0333 until the first update, then holds the smoothed frame delta capped at
	/// MaxDeltaGameTime.
	/// </summary>
	static float _deltaTime = 0.0333f;
	public static float deltaTime { get { return _deltaTime; } }
	
	static void onTimerUpdate () {
		Init();
		// Computed before the gate so deltaTime stays current while the clock is stopped or
		// paused.
		_deltaTime = Mathf.Min(Time.smoothDeltaTime, MaxDeltaGameTime);
		
		if (!isStarted || isPaused || applicationPauzed || !applicationFocused) return;

		float realTimeDifference = Time.realtimeSinceStartup;
		float dt = _deltaTime;
		if (dt > MaxDeltaGameTime) dt = MaxDeltaGameTime;
		// A 0.02 step at TimeScale 2.5 gives a deltaGameTime of 0.05.
		deltaGameTime = dt * TimeScale;
		
		// Dispatch Update Event
		globalGameTime += deltaGameTime;
		realLastUpdateTime = realTimeDifference;
        sessionGameTime += dt;

		// Priorities run in ascending index order. Each list runs backwards over its starting
		// count, so a listener can remove itself without skipping others, and listeners added
		// during the loop wait until the next frame.
		for (int i=0; i<listenersCollections.Length; i++) {
			if (!listenersEnabled[i]) continue;
			List<IGameTimeListener> list = listenersCollections[i];
			if (list == null) continue;
			
			int loopCount = list.Count;
			while (--loopCount > -1) {
				list[loopCount].UpdateGameTime((float)globalGameTime, deltaGameTime);	
			}
		}
	}
	
	/// <summary>
	/// Does nothing if already started. Otherwise it fires play, then speedNormal through
	/// SetNormal, so OnGameTimeChange subscribers get two events and the speed always returns to
	/// normal.
	/// </summary>
	public static void Start () {
		if (isStarted) return;

		isStarted = true;
		isPaused = false;

		realLastUpdateTime = Time.realtimeSinceStartup;
		
		GameTimeChanged(GameTimeStatus.play);

        SessionStartTimestamp   = GlobalGameTime;
        sessionGameTime         = 0;

        sessionShopTime         = 0;
        sessionTimelineTime     = 0;
        sessionWorldViewTime    = 0;
        sessionAirportViewTime  = 0;

        SetNormal();
	}

	/// <summary>
	/// Keeps the global clock and session counters; only the update gate and status change.
	/// </summary>
	public static void Stop () {
		isStarted = false;
		isPaused = false;

		GameTimeChanged(GameTimeStatus.stop);
	}
	
	public static void Pause () {
		isPaused = true;

		GameTimeChanged(GameTimeStatus.pause);
	}
	
	public static void Resume () {
		isPaused = false;
		
		// Reset the time now, since otherwise the time that we game is paused is counted along with it
		realLastUpdateTime = Time.realtimeSinceStartup;
		
		GameTimeChanged(GameTimeStatus.play);
	}
	
	/// <summary>
	/// Stores the status before invoking subscribers, so handlers see the new CurrentTimeStatus.
	/// </summary>
	static void GameTimeChanged (GameTimeStatus newStatus) {
		CurrentTimeStatus = newStatus;
		if (OnGameTimeChange != null) OnGameTimeChange(CurrentTimeStatus);
	}
	
	/// <summary>
	/// Listeners of that priority stay registered but are skipped while the clock runs on; after
	/// resuming, they get the current global time with no catch-up delta.
	/// </summary>
	public static void PauseByPrio (GameTimePriority prio) {
		Init();
		listenersEnabled[(int) prio] = false;
	}
	
	public static void ResumeByPrio (GameTimePriority prio) {
		Init();
		listenersEnabled[(int) prio] = true;
	}
	
	public static void ResumeAllPrios () {
		Init();
		int enumCount = System.Enum.GetNames(typeof(GameTimePriority)).Length;
		
		while (--enumCount > -1) {
			listenersEnabled[enumCount] = true;
		}
	}
	
	/// <summary>
	/// Changing these presets does not affect the current speed until the matching setter runs.
	/// </summary>
	public static float TimeScaleFast = 6;
	public static float TimeScaleNormal = 2.5f;
	public static float TimeScaleRealtime = 1;
	
	public static void SetFastForward () {
		timeScale = TimeScaleFast;
		GameTimeChanged(GameTimeStatus.speedFast);
	}

	public static void SetNormal () {
		timeScale = TimeScaleNormal;
		GameTimeChanged(GameTimeStatus.speedNormal);
	}
	
	public static void SetRealTime () {
		timeScale = TimeScaleRealtime;
		GameTimeChanged(GameTimeStatus.speedRealTime);

	}
	
	/// <summary>
	/// Zero until a setter runs; Start always sets it through SetNormal.
	/// </summary>
	static float timeScale;
	public static float TimeScale {
		get {
			return timeScale;
		} 
	}
	
	/// <summary>
	/// Changes the speed without firing a status event or changing CurrentTimeStatus.
	/// </summary>
	public static void SetTimeScale (float value) {
		timeScale = value;
	}

}
