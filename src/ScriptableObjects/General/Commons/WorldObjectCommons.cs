/*
 * Gives each world object an integer ID, using two statics shared by all instances: IDinc, the
 * next fresh ID, and IDRecycle, the freed IDs that are reused first. The constructor, SetID and
 * Init each raise IDinc above the object's own ID. Init assigns an ID only while it is -1, and
 * Dispose returns the ID to the queue.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using JalteVex.Garvavik;

[Serializable]
public class WorldObject
{
    #region VARIABLES
	[Savable]
    protected bool _isDisposed;

    [UnityEngine.SerializeField]
    [Savable]
    int _ID = -1;
    #endregion

    public WorldObject()
    {
        // call ctor too
        IDincIntegrity();
    }

    #region COUNTER
    public static int IDinc = 0;
    public static Queue<int> IDRecycle = new Queue<int>();
    #endregion

    #region GETTERS
    public bool isDisposed
    {
        get { return _isDisposed; }
    }

    public int ID
    {
        get { return _ID; }
    }
    #endregion

    #region MTHODS
    public void SetID(int value)
    {
        // clear id if possible
        if (_ID != -1 && _ID != value) IDRecycle.Enqueue(_ID);
        // Rebuilds the queue without value so an ID that is taken is not handed out again. This
        // replaces the static queue instance.
        if (IDRecycle.Contains(value)) IDRecycle = new Queue<int>(IDRecycle.Where(id => id != value));

        _ID = value;
        IDincIntegrity();
    }

    public virtual void Init()
    {
        if (_ID == -1)
        {
            // Example: with queue [2,5] and IDinc 9, the object gets 2. With an empty queue it
            // gets 9, and IDinc becomes 10.
            _ID = (IDRecycle.Count > 0) ? IDRecycle.Dequeue() : IDinc;
        }

        IDincIntegrity();
    }

    void IDincIntegrity()
    {
        IDinc = System.Math.Max(IDinc, _ID + 1);
    }

    public virtual WOSharedInfo GetSharedInfo()
    {
        throw new NotImplementedException("WorldObject ERROR: Implement \"GetMyInfo\" please!");
    }

    public virtual IWorldObjectComponent GetMyComponent()
    {
        throw new NotImplementedException("WorldObject ERROR: Implement \"GetMyInfo\" please!");
    }

    public virtual void SetComponent(IWorldObjectComponent value)
    {
        throw new NotImplementedException("WorldObject ERROR: Implement \"GetMyInfo\" please!");
    }

    public virtual void Dispose()
    {
        if (_ID != -1) IDRecycle.Enqueue(_ID);
        _ID = -1;
        _isDisposed = true;
    }
    #endregion
}
