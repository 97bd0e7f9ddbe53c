/*
 * MonoBehaviour that forwards Unity's update, render and application focus and pause callbacks to
 * delegate fields. Awake subscribes GameTime's handlers and OnDestroy removes them, so the static
 * clock advances in step with this component's Update.
 */
using UnityEngine;

/// <summary>
/// Used to get all the Unity events that GameTime is interested in.
/// </summary>
public class GameTimer : MonoBehaviour {
	
	/// <summary>
	/// GameTime hooks only onUpdate and the four application delegates; the late, fixed and render
	/// delegates are left for other subscribers.
	/// </summary>
	public GameTimerEvent onUpdate;
	public GameTimerEvent onLateUpdate;
	public GameTimerEvent onFixedUpdate;
	public GameTimerEvent onRenderObject;
	public GameTimerEvent onApplicationPaused;
	public GameTimerEvent onApplicationUnpaused;
	public GameTimerEvent onApplicationFocused;
	public GameTimerEvent onApplicationUnfocused;
	
	void Awake () {
		GameTime.SetGameTimer(this);
	}
	
	void OnDestroy () {
		GameTime.RemoveGameTimer(this);
	}
	
	void Update () {
		if (onUpdate != null) onUpdate();
	}
	
	void LateUpdate () {
		if (onLateUpdate != null) onLateUpdate();
	}
	
	void FixedUpdate () {
		if (onFixedUpdate != null) onFixedUpdate();
	}
	
	void OnRenderObject () {
		if (onRenderObject != null) onRenderObject();
	}
	
	/// <summary>
	/// Unity passes true on gaining focus; each value calls only its own delegate, if one is set.
	/// </summary>
	void OnApplicationFocus (bool focus) {
		if (focus && onApplicationFocused!=null)
			onApplicationFocused();
		else if (!focus && onApplicationUnfocused!=null)
			onApplicationUnfocused();
	}
	
	/// <summary>
	/// True when the application is paused and false when it resumes, mapped to separate delegates.
	/// </summary>
	void OnApplicationPause (bool pause) {
		if (pause && onApplicationPaused!=null)
			onApplicationPaused();
		else if (!pause && onApplicationUnpaused!=null)
			onApplicationUnpaused();
	}
	
}
