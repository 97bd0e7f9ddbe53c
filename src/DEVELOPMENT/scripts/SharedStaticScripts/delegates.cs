/// <summary>
/// Callback types for save-game events and store item events.
/// </summary>
public delegate void SaveGameManagerEvent(bool isResumedGame);
public delegate void StoreKitEvent(MarketItemSettings marketItem);
