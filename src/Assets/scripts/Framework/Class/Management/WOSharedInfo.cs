using System;

/// <summary>
/// Base of the static stats every kind of world object shares (held by the SharedInfoLibrary).
/// A WorldObject hands out its shared info through GetSharedInfo().
/// </summary>
[Serializable]
public class WOSharedInfo
{
    // Name shown on cards, in the store and in the logs
    public string FullName;
}
