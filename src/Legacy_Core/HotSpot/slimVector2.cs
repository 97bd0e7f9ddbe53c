///////////////////////////////////////////////////////////////////////////
// slimVector2
// Savable stand-in of UnityEngine.Vector2 (see PersistEnvironment); in the global
// namespace, as the persistence encoder knows it by the name "slimVector2".
///////////////////////////////////////////////////////////////////////////

public struct slimVector2
{
    public float x;
    public float y;
}
