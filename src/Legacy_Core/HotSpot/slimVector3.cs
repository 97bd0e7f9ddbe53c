///////////////////////////////////////////////////////////////////////////
// slimVector3
// Savable stand-in of UnityEngine.Vector3 (see PersistEnvironment); in the global
// namespace, as the persistence encoder knows it by the name "slimVector3".
///////////////////////////////////////////////////////////////////////////

public struct slimVector3
{
    public float x;
    public float y;
    public float z;
}
