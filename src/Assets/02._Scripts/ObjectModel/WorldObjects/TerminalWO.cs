/*
 * Models an airport terminal that owns a list of child gates and its own passenger queue, both
 * marked Savable. GetPassengersQueue exposes the terminal's queue through the shared queue
 * interface, so debug views can treat terminals and gates alike. Dispose tears down the base
 * entity, then each gate, then the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalteVex.Garvavik;

[Serializable]
public class TerminalWO : AirportEntityWO, IPassengersQueueWO {

    /// <summary>
    /// Holds all Gate models childs from this terminal
    /// </summary>
    [Savable]
    public List<GateWO> Gates = new List<GateWO>();

    /// <summary>
    /// Instances a new PassengersQueue for the terminal
    /// </summary>
    [Savable]
    public PassengersQueue terminalPassengers = new PassengersQueue();

    public TerminalWO() {

    }

    public PassengersQueue GetPassengersQueue() {
        return terminalPassengers;
    }

    /*****************************************************************************/
    // Methods

    public override void Dispose() {
        base.Dispose();

        if (Gates != null) {
            // Gates are disposed from the last index to the first, before the list reference is
            // dropped.
            for (int i = Gates.Count - 1; i > -1; i--) {
                Gates[i].Dispose();
            }
            // After disposal Gates is null, so code that still holds a disposed terminal has to
            // check it before iterating.
            Gates = null;
        }

        if (terminalPassengers != null) {
            terminalPassengers.Dispose();
            terminalPassengers = null;
        }
    }

}
