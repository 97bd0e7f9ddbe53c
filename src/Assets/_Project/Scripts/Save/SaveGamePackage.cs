/*
 * Holds a full save's state: the time values and era, plus the lists and data objects for
 * purchases, unlocked airplanes, inventory, world, objectives, history and world events, each
 * field marked [Savable].
 */
using JalteVex.Garvavik;

public class SaveGamePackage
{
    [Savable] public  double UnixTime;
    [Savable] public float GameTime;
    [Savable] public Era currentEra;

    [Savable] public System.Collections.Generic.List<string> purchaseHistory;
    [Savable] public System.Collections.Generic.List<string> unlockedAirplanes;
    [Savable] public InventoryData inventoryData;
    [Savable] public WorldData worldData;
    [Savable] public ObjectiveSaveData objectives;
    [Savable] public HistorySaveData historyData;
    [Savable] public WorldEventSaveData worldEvents;

    /// <summary>
    /// Sets every list and data-object field to null so its data can be released; UnixTime,
    /// GameTime and currentEra are left unchanged.
    /// </summary>
    internal void Dispose()
    {
        purchaseHistory = null;
        unlockedAirplanes = null;
        inventoryData = null;
        worldData = null;
        objectives = null;
        historyData = null;
        worldEvents = null;
    }
}
