using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-state passenger settings plus the happiness decrease factors. Other components look the
/// settings up through stateProgressions.
/// </summary>
[Serializable]
public class PassengerStateSettings : MonoBehaviour
{
    #region
    [Tooltip("Increment per update cycle in relation to base per journey type.")]
    public float happinessDecreasePioneers = 0.7f;
    public float happinessDecreaseGlobal = 0.75f;
    public float happinessDecreaseJet = 0.8f;
    public float happinessDecreaseModern = 0.85f;
    [Tooltip("Increment per update cycle in relation to base per flight distance.")]
    public float happinessDecreaseShortHaul = 1f;
    public float happinessDecreaseMediumHaul = 0.5f;
    public float happinessDecreaseLongHaul = 0.25f;
    [Tooltip("If incomingAirline happyness is this value more than outgoing airline happyness, passenger will leave.")]
    public float TransferPassengerDropoutRate = 0.35f;

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting enteringAirport = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting atTerminal = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting atGate = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting inQueue = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting isBoarding = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting atDropOff = new StateProgressionSetting(5f, 1.5f);

    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting atBagageBelts = new StateProgressionSetting(5f, 1.5f);
     
    [SerializeField]
    //@AnimationCurve of how long an airplane takes to execute displaystate.actions
    private StateProgressionSetting isLeaving = new StateProgressionSetting(5f, 1.5f);

    /// <summary>
    /// Unity does not serialize a Dictionary, so this stays empty until Awake fills it from the
    /// serialized fields. Only the eight states added in Awake have entries, and an indexer lookup
    /// of any other state throws KeyNotFoundException.
    /// </summary>
    [HideInInspector]
    public Dictionary<PassengerState, StateProgressionSetting> stateProgressions = new Dictionary<PassengerState, StateProgressionSetting>();
    #endregion


    #region 
    /// <summary>
    /// Unity does not guarantee the order of Awake across objects. Readers should use the
    /// dictionary from Start or later. Dictionary.Add throws on a duplicate key, so each state may
    /// be added only once.
    /// </summary>
    private void Awake()
    {
        stateProgressions.Add(PassengerState.enteringAirport, enteringAirport);
        stateProgressions.Add(PassengerState.atTerminal, atTerminal);
        
        stateProgressions.Add(PassengerState.atGate, atGate);
        // The field named inQueue is registered under PassengerState.inGateQueue.
        stateProgressions.Add(PassengerState.inGateQueue, inQueue);
        stateProgressions.Add(PassengerState.isBoarding, isBoarding);
        stateProgressions.Add(PassengerState.atDropOff, atDropOff);
        stateProgressions.Add(PassengerState.atBagageBelts, atBagageBelts);
        stateProgressions.Add(PassengerState.isLeaving, isLeaving);
    }
    #endregion
}
