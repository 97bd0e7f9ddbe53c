using System;

/// <summary>
/// How long a world object stays in one state of its statemachine: duration +/- random (in game seconds).
/// Used by AirplaneStateSettings and PassengerStateSettings.
/// </summary>
[Serializable]
public class StateProgressionSetting
{
    // Average time of the state
    public float duration;
    // Maximum deviation from the average, both ways
    public float random;

    public StateProgressionSetting(float duration, float random)
    {
        this.duration = duration;
        this.random = random;
    }
}
