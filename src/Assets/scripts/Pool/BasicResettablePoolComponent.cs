using UnityEngine;

/// <summary>
/// The IResettablePoolComponent PrefabPool adds to a fetched GameObject that has none of its own:
/// it remembers the pool and key the object came from, so ReturnToPool can store it there again.
/// </summary>
public class BasicResettablePoolComponent : MonoBehaviour, IResettablePoolComponent
{
	private PrefabPool myPool;
	private string myPoolKey;
	private bool isStored;

	public void BindToPool(PrefabPool myPool, string myPoolKey)
	{
		this.myPool = myPool;
		this.myPoolKey = myPoolKey;
	}

	public void OnFetch()
	{
		isStored = false;
	}

	public void OnStore()
	{
		isStored = true;
	}

	/// <summary>
	/// Stores the GameObject in its pool (the pool destroys it when full).
	/// Returns false if it has no pool (anymore).
	/// </summary>
	public bool ReturnToPool()
	{
		if (myPool == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 2)
				Debug.LogWarning("BasicResettablePoolComponent.ReturnToPool: " + gameObject.name + " has no pool to return to (key: " + myPoolKey + ")");
			return false;
		}

		if (!isStored)
		{
			myPool.Store(this, myPoolKey);
		}
		return true;
	}
}
