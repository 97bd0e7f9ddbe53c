/*
 * Holds the objective state marked Savable: two free-to-play flags and the objective list.
 */
using System.Collections.Generic;

public class ObjectiveSaveData
{
    [JalteVex.Garvavik.Savable] public bool freeToPlay;
    [JalteVex.Garvavik.Savable] public bool freeToPlayAwardsGiven;
    [JalteVex.Garvavik.Savable] public List<Objective> objectives;
}
