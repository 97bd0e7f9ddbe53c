using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AirplaneStateSettings : MonoBehaviour
{
    // Fields
    #region
    [Tooltip("Amount of update cycles airport gives permission to taxi to gate. Incremented in above half time, half speed outside.")]
    public int maxBordingPriorityCycles = 50;
    [Tooltip("Amount of update cycles airport has to prepare airplane departure. Incremented when above half time or not quick boarded.")]
    public int maxInAirQueueCycles = 10;
    [Tooltip("Increment applied every update cycle while airplane is in state InAirQueue. " +
        "Incremented when inAirQueueCycles over half cycles or not quick boarded.")]
    public float upkeepIncrement = 1f;
    [Tooltip("Health decrement applied if next update cycle upkeep above half MaxUpkeep.")]
    public float maintenanceHealthDecrement = 0.5f;
    [Tooltip("Health in percentage(0-1) at which the maintenance stops and instead puts the plane in 'needsMaintenance' state.")]
    public float maintenanceHealthThreshold = 0.35f;
    [Tooltip("Health increment per second while airplane is in state Maintenance. Scaled with MaintenanceMultiplier.")]
    public float maintenanceRepairSpeed = 0.1f;
    [Tooltip("Max repair costs reduction if airplane lands at airport with maintenance.")]
    public float maintenanceBottomCostReduction = 20f;
    [Tooltip("Deicing threshold in percentage(0-1) at which the progression stops and puts " +
        "the plane in idle for WaitAtGate-duration of application of deicing in seconds.")]
    public float deicingAmountThreshold = 0.35f;
    [Tooltip("Deicing increment per second, equal to speed of WaitAtGate-duration.")]
    public float deicingBaseRepairSpeed = 0.01f;
    [Tooltip("Extra deicing increment per second if airplane is in State 'isWaitingDeicing'.")]
    public float deicingExtraRepairSpeed = 0.005f;
    [Tooltip("Value is multiplied with cruisingSpeed distance (km/h) per second.")]
    public float cruisingSpeedMultiplier = 0.01f;
    [Tooltip("StateInAir duration will be multiplied by this value if airplane health is < 1.")]
    public float cruisingDurationDamagedMultiplier = 2f;
    [Tooltip("StateInAir duration will be multiplied by this value if deicing is enabled and airplane is iced.")]
    public float cruisingDurationIcedMultiplier = 2f;
    [Tooltip("Base duration for state IsFlying. Will be increased by distance to next airport.")]
    public float stateIsFlyingBaseDuration = 5f;
    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting idle = new StateProgressionSetting(5f, 2f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting taxiToGate = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting atGate = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting taxiToRunway = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting isDeparting = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting inAirQueue = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting isDescending = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting isLanding = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting taxiToDropOff = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting atDropOff = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting taxiToMaintenance = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting taxiToDeicing = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    [Tooltip("Different speeds per speed classification. Default int classification is 0")]
    public float[] cruisingSpeedClassifications;

    [HideInInspector]
    public Dictionary<AirplaneState, StateProgressionSetting> stateProgressions;

    #endregion

    #region 
    private void Awake()
    {
        this.stateProgressions = new Dictionary<AirplaneState, StateProgressionSetting>();

        this.stateProgressions.Add(AirplaneState.idle, this.idle);

        this.stateProgressions.Add(AirplaneState.taxiToGate, this.taxiToGate);

        this.stateProgressions.Add(AirplaneState.atGate, this.atGate);

        this.stateProgressions.Add(AirplaneState.taxiToRunway, this.taxiToRunway);

        this.stateProgressions.Add(AirplaneState.isDescending, this.isDescending);

        this.stateProgressions.Add(AirplaneState.isDeparting, this.isDeparting);

        this.stateProgressions.Add(AirplaneState.inAirQueue, this.inAirQueue);

        this.stateProgressions.Add(AirplaneState.isLanding, this.isLanding);

        this.stateProgressions.Add(AirplaneState.taxiToDropOff, this.taxiToDropOff);

        this.stateProgressions.Add(AirplaneState.atDropOff, this.atDropOff);

        this.stateProgressions.Add(AirplaneState.taxiToMaintenance, this.taxiToMaintenance);
        this.stateProgressions.Add(AirplaneState.taxiToDeicing, this.taxiToDeicing);
    }

    #endregion

    #region

    public float GetCruisingSpeed(SpeedClassification speedClassification)
    {
        return cruisingSpeedClassifications[(int)speedClassification];
    }
    #endregion
}
