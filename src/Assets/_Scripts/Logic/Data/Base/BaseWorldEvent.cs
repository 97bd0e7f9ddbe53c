/*
 * Holds the saved data and the globe presentation of a world event, plus a small record type for
 * finished events. A concrete event overrides the position and duration hooks, calls
 * InitVisualisation once its zone is set, and then gets one StartFase_/StartTurn_ call per state
 * change. Each of those calls drives the shared marker, the globe overlay, the audio and the
 * GameTime pause priorities. ResumeState rebuilds the same marker, overlay and pause setup from
 * the stored state field alone, and Dispose removes the marker and flags the event as disposed.
 */
using UnityEngine;
using System;
using JalteVex.Garvavik;

[Savable]
[Serializable]
public class CompletedBaseWorldEvent
{
    [Savable]
    public WorldEventType EventType;
    [Savable]
    public float startTimeStamp;
    [Savable]
    public float endTimeStamp;

    public CompletedBaseWorldEvent(WorldEventType type, float startTimeStamp, float endTimeStamp)
    {
        this.EventType = type;
        this.startTimeStamp = startTimeStamp;
        this.endTimeStamp = endTimeStamp;
    }
}


[Savable]
[Serializable]
public class BaseWorldEvent
{
    // Savable variables
    [Savable]
    public WorldEventType eventType;
    [Savable]
    public WorldEventState state;
    [Savable]
    public WorldEventZone zone;
    [Savable]
    public int eventChance = 100;
    [Savable]
    public float startTimeStamp;
    [Savable]
    public float stateDuration = 1.0f;
    [Savable]
    public bool isGlobalEvent;
    [Savable]
    public bool isFalseAlarm;
    [Savable]
    public bool isVisible = true;
    /// <summary>
    /// Fraction of the current state already elapsed; GetTimeLeftText treats 1 as finished and
    /// shows 00:00 for anything above 1.
    /// </summary>
    [Savable]
    public float stateProgression;
    [Savable]
    public bool isDisposed;

    private WorldEventMarker marker;
    private GlobeVisualStateHandler globeHandler;


    /// <summary>
    /// Stamps the start with the global game time at construction.
    /// </summary>
    public BaseWorldEvent()
    {
        this.startTimeStamp = GameTime.GlobalGameTime;
    }


    /// <summary>
    /// The base throws, so any event type whose position is assigned through this hook has to
    /// override it.
    /// </summary>
    public virtual Vector3 AssignWorldPosition(Vector3 lastKnownEventOrigin, Vector3 customSpawnPos)
    {
        throw new System.NotImplementedException("Please implement foo!");
    }

    /// <summary>
    /// The base throws here too, so subclasses that use this hook must override it.
    /// </summary>
    public virtual void AssignStateDuration()
    {
        throw new System.NotImplementedException("Please implement foo!");
    }


    /// <summary>
    /// Requires zone to be set, because its origin and radius are read straight away. The marker's
    /// up axis points along the zone origin away from the world origin, and its forward axis is
    /// tangent to a sphere centred there, so the marker lies flat on the globe surface.
    /// </summary>
    public virtual void InitVisualisation()
    {
        this.marker = WorldEventMarker.FromObject(AMCore.Instance.libraries.worldEvents.EventZoneMarker);
        this.marker.transform.position = this.zone.zoneOrigin;
        this.marker.transform.rotation = Quaternion.LookRotation(Vector3.Cross(this.zone.zoneOrigin, Vector3.up).normalized, this.zone.zoneOrigin.normalized);
        this.marker.zoneRadius = this.zone.zoneRadius;
        this.marker.pinLabel = this.eventChance + "%";

        // SET THIS STUFF FOR ANIMATIONS START APPLY CM
        this.globeHandler = (GlobeVisualStateHandler)UnityEngine.Object.FindObjectOfType(typeof(GlobeVisualStateHandler));
    }

    public virtual void InitActiveCounterMeasures()
    {
    }

    /// <summary>
    /// Passes zero for both timing arguments, unlike the state methods, which use 1.5 and 0.5.
    /// </summary>
    public virtual void SetVisibility(bool isVisible)
    {
        this.isVisible = isVisible;

        if (this.marker != null)
        {
            this.marker.SetPinVisibility(isVisible, 0.0f, 0.0f);
            this.marker.SetZoneVisibility(isVisible, 0.0f, 0.0f);
        }
    }


    /**
     * EVENT STATES
     */


    public virtual void StartFase_Notification()
    {
        // The camera moves to the event only when a marker exists; the notification sound plays
        // either way.
        if (this.marker != null)
        {
            this.marker.SetPinVisibility(true, 1.5f, 0.0f);
            this.marker.SetZoneVisibility(true, 1.5f, 0.5f);
            this.marker.SetZonePulse(new Color(1.0f, 0.5f, 0.0f), 1.0f, 4.0f);

            AMCore.Instance.controllers.worldCamera.MoveTo(this.marker.transform.position);
        }

        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "Notification", 0.6f, false, 0.0f, 1, false);
  
    }

    /// <summary>
    /// Besides the world systems paused by PauseWorldActivity, this also pauses the
    /// worldEventStates priority, which PauseWorldActivity leaves running and ResumeWorldActivity
    /// resumes.
    /// </summary>
    public virtual void StartFase_PrepareCountermeasures()
    {
        if (this.globeHandler != null)
            this.globeHandler.FadeIn();

        this.PauseWorldActivity();
        GameTime.PauseByPrio(GameTimePriority.worldEventStates);
    }

    /// <summary>
    /// Pauses the world systems but, unlike the preparation state, not the worldEventStates
    /// priority; the pin is hidden while the zone pulses red.
    /// </summary>
    public virtual void StartTurn_ApplyCountermeasures()
    {
        if (this.globeHandler != null)
            this.globeHandler.FadeIn();

        this.PauseWorldActivity();

        if (this.marker != null)
        {
            this.marker.SetZonePulse(Color.red, 1.0f, 4.0f);
            this.marker.SetPinVisibility(false, 1.5f, 0.5f);
        }

        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "Notification", 0.6f, false, 0.0f, 1, false);
    }

    /// <summary>
    /// Resumes every priority paused earlier, including worldEventStates, and plays the alarm sound
    /// instead of the notification.
    /// </summary>
    public virtual void StartTurn_Result()
    {
        this.ResumeWorldActivity();

        if (marker != null)
        {
            this.marker.SetZonePulse(Color.red, 1.0f, 4.0f);
            this.marker.SetPinVisibility(false, 1.5f, 0.5f);
        }

        if (this.globeHandler != null)
            this.globeHandler.FadeOut();

        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "TornadoAlarm", 1.0f, false, 0.0f, 1, false);
    }

    /// <summary>
    /// Changes only the pulse, the globe overlay and the sound; no pause priority is touched here.
    /// </summary>
    public virtual void StartFase_Completion()
    {
        if (marker != null)
            this.marker.SetZonePulse(Color.cyan, 0.25f, 4.0f);

        if (this.globeHandler != null)
            this.globeHandler.FadeOut();

        GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "Notification", 0.6f, false, 0.0f, 1.0f, false);
    }



    public virtual void StopCompleteFase()
    {
    }



    /// <summary>
    /// Rebuilds the presentation and the pause setup from state alone, without the
    /// StartFase_/StartTurn_ calls that led there. The globe overlay fades in only for prepareCM
    /// and turn_applyCM. Each state branch below sets pin, zone and pulse together, so the result
    /// does not depend on how the marker looked before.
    /// </summary>
    public virtual void ResumeState()
    {
        if (this.globeHandler != null)
        {
            if (this.state == WorldEventState.prepareCM || this.state == WorldEventState.turn_applyCM)
                this.globeHandler.FadeIn();
            else
                this.globeHandler.FadeOut();
        }

        if (this.marker != null)
        {
            if (this.state == WorldEventState.notification)
            {
                this.marker.SetPinVisibility(true, 1.5f, 0.0f);
                this.marker.SetZoneVisibility(true, 1.5f, 0.5f);
                this.marker.SetZonePulse(new Color(1.0f, 0.5f, 0.0f), 1.0f, 4.0f);

                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "Notification", 0.6f, false, 0.0f, 1.0f, false);
            }

            if (state == WorldEventState.prepareCM)
            {
                this.marker.SetZonePulse(Color.blue, 1.0f, 4.0f);
                this.marker.SetZoneVisibility(true, 1.5f, 0.5f);
                this.marker.SetPinVisibility(true, 1.5f, 0.5f);

                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "Notification", 0.6f, false, 0.0f, 1.0f, false);
            }
            else if (state == WorldEventState.turn_applyCM)
            {
                this.marker.SetZonePulse(Color.red, 1.0f, 4.0f);
                this.marker.SetZoneVisibility(true, 1.5f, 0.5f);
                this.marker.SetPinVisibility(false, 1.5f, 0.5f);

                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "Notification", 0.6f, false, 0.0f, 1.0f, false);
            }

            if (state == WorldEventState.turn_result)
            {
                this.marker.SetZonePulse(Color.red, 1.0f, 4.0f);
                this.marker.SetZoneVisibility(true, 1.5f, 0.5f);
                this.marker.SetPinVisibility(false, 1.5f, 0.5f);

                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "TornadoAlarm", 1.0f, false, 0.0f, 1.0f, false);
            }
            else if (this.state == WorldEventState.completed)
            {
                this.marker.SetPinVisibility(false, 0.0f, 0.0f);
                this.marker.SetZoneVisibility(true, 1.5f, 0.5f);
                this.marker.SetZonePulse(Color.cyan, 0.25f, 4.0f);

                GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "Notification", 0.6f, false, 0.0f, 1.0f, false);
            }

            // Runs for any state, including states that none of the branches above match.
            AMCore.Instance.controllers.worldCamera.MoveTo(this.marker.transform.position);
        }


        // Uses the same pause pattern as the forward path: prepareCM also pauses worldEventStates,
        // turn_applyCM pauses only the world systems, and any other state resumes all of them.
        if (this.state == WorldEventState.prepareCM)
        {
            this.PauseWorldActivity();
            GameTime.PauseByPrio(GameTimePriority.worldEventStates);
        }
        else if (this.state == WorldEventState.turn_applyCM)
        {
            this.PauseWorldActivity();
        }
        else
        {
            this.ResumeWorldActivity();
        }
    }



    /** 
     * Helpers 
     */

    protected virtual void PauseWorldActivity()
    {
        // Paired with ResumeWorldActivity, which resumes these seven priorities and
        // worldEventStates as well.
        GameTime.PauseByPrio(GameTimePriority.airplaneComponents);
        GameTime.PauseByPrio(GameTimePriority.airportComponents);
        GameTime.PauseByPrio(GameTimePriority.passengerComponents);
        GameTime.PauseByPrio(GameTimePriority.airplanesController);
        GameTime.PauseByPrio(GameTimePriority.airportsController);
        GameTime.PauseByPrio(GameTimePriority.passengersController);
        GameTime.PauseByPrio(GameTimePriority.worldEventHavok);
    }

    protected virtual void ResumeWorldActivity()
    {
        GameTime.ResumeByPrio(GameTimePriority.airplaneComponents);
        GameTime.ResumeByPrio(GameTimePriority.airportComponents);
        GameTime.ResumeByPrio(GameTimePriority.passengerComponents);
        GameTime.ResumeByPrio(GameTimePriority.airplanesController);
        GameTime.ResumeByPrio(GameTimePriority.airportsController);
        GameTime.ResumeByPrio(GameTimePriority.passengersController);
        GameTime.ResumeByPrio(GameTimePriority.worldEventHavok);
        GameTime.ResumeByPrio(GameTimePriority.worldEventStates);
    }

    public string GetTimeLeftText()
    {
        // Remaining seconds are the duration times the unfinished fraction, divided by
        // GameTime.TimeScaleNormal, truncated to an int and clamped at zero. For example, a
        // duration of 120, a progression of 0.25 and a scale of 1 give 90 seconds. That splits
        // into 1 minute and 30 seconds and renders as "01:30".
        int gameSecondsLeft = (int)Math.Max(0, (int)(stateDuration * (1.0f - this.stateProgression) / GameTime.TimeScaleNormal));
        int gameMinutes = (int)Mathf.Floor(gameSecondsLeft / 60.0f);
        int gameSeconds = gameSecondsLeft - gameMinutes * 60;
        // Pads single digits with a leading zero; minutes of 100 or more print in full, so the
        // text can grow past five characters.
        string gameMinutesTxt = gameMinutes < 10 ? "0" + gameMinutes : gameMinutes.ToString();
        string gameSecondsTxt = gameSeconds < 10 ? "0" + gameSeconds : gameSeconds.ToString();

        return gameMinutesTxt + ":" + gameSecondsTxt;
    }


    /**
     * Update (eventhandlers)
     */

    public virtual void UpdateGameTime(float deltaGameTime) {}
  
    public virtual void Update() {}

    public virtual void ChangeState() {}
  
    /// <summary>
    /// Hides and destroys the marker before dropping the references. Because zone becomes null,
    /// InitVisualisation cannot run again on this instance until a new zone is assigned.
    /// </summary>
    public virtual void Dispose()
    {
        if (this.marker != null)
        {
            this.marker.HideAndDestroy();
        }

        this.zone = null;
        this.marker = null;
        this.isDisposed = true;
    }
}
