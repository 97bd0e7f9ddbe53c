/*
 * Holds references to two passenger visualizers, an airport highlighter and an activity notifier,
 * each located once at construction.
 */
using System;
using UnityEngine;

#pragma warning disable CS0618 //Disable warning Obsolete in this file

namespace JalteVex.RALTAVEL.AMCore
{
    public class DataVisualizers
    {
        public PassengerConnectionVisualizer passengerConnections;
        public PassengerBoosterVisualizer passengerBooster;

        public AirportHighlighter airportHighlighter;
        public WorldActivityNotifier worldActivityNotifier;

        public DataVisualizers()
        {
            passengerConnections = GameObjectHelper.FindHiddenObjectOfType<PassengerConnectionVisualizer>();
            passengerBooster = GameObjectHelper.FindHiddenObjectOfType<PassengerBoosterVisualizer>();

            // Unlike the lookups above, these use Unity's FindObjectOfType, which skips inactive
            // objects and yields null when nothing matches.
            airportHighlighter = (AirportHighlighter)GameObject.FindObjectOfType(typeof(AirportHighlighter));
            worldActivityNotifier = (WorldActivityNotifier)GameObject.FindObjectOfType(typeof(WorldActivityNotifier));
        }
    }
}
