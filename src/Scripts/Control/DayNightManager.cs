/*
 * Runs a day cycle in which CurrentTime counts days as a fraction, and every assignment re-rotates
 * the sun, moon and space dust about their local up axes. When simulate is on, LateUpdate advances
 * the time so that one day takes simulationDayInSeconds. Awake makes the last instance to wake the
 * singleton, and Instance throws if there is none.
 */
using UnityEngine;

public class DayNightManager : MonoBehaviour {
    public float CurrentTime {
        get {
            return _currentTime;
        }
        set {
            _currentTime = value;
            UpdatePositions();
        }
    }

    /// <summary>
    /// Shows the same value in hours, so 0.5 days reads as 12 hours.
    /// </summary>
    public float CurrentTimeHours {
        get {
            return CurrentTime * 24f;
        }
        set {
            CurrentTime = value / 24f;
        }
    }

    [SerializeField]
    private float _currentTime;

    public bool simulate = true;
    public float simulationDayInSeconds = 10;

    public float sunOrbitPeriod = 1;
    public float moonOrbitPeriod = 29;
    public float dustOrbitPeriod = 1;

    public Transform sun = null;
    public Transform moon = null;
    public Transform spaceDust = null;

    static DayNightManager _instance = null;
    public static DayNightManager Instance {

        get {
            if (_instance) {
                return _instance;
            }
            else {
                throw new System.Exception("Tried to acces DayNightManager but it is not instantiated.");
            }

        }
    }

    void Awake() {
        _instance = this;
    }


    public void UpdatePositions() {
        if (sun) {
            // The angle is the time divided by the period, times 360. At time 0.5 with period 1
            // this gives 180 degrees. CurrentTime never wraps, so the angle keeps growing.
            sun.localRotation = Quaternion.AngleAxis(_currentTime * 360f * (1 / sunOrbitPeriod), Vector3.up);
        }

        if (spaceDust) {
            spaceDust.localRotation = Quaternion.AngleAxis(_currentTime * 360f * (1 / dustOrbitPeriod), Vector3.up);
        }

        if (moon) {
            // The negated period turns the moon the other way. With period 29 it moves about 12.4
            // degrees per day.
            moon.localRotation = Quaternion.AngleAxis(_currentTime * 360f * (1 / -moonOrbitPeriod), Vector3.up);
        }
    }

    void LateUpdate() {
        if (simulate) {
            // With simulationDayInSeconds at 10, each second adds 0.1 to CurrentTime.
            CurrentTime += Time.deltaTime * (1 / simulationDayInSeconds);
        }
    }
}
