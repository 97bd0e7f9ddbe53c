using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 	Loads assets from the Resources folders just in time: an asset is only loaded the first time its key is asked for,
/// 	and stays cached until it is disposed.
/// 	The key of an asset is its file name (case insensitive), the path is its location inside a Resources folder.
/// </summary>
public class JITResourceLoader : MonoBehaviour
{
	/// <summary>
	/// 	The Resources paths (without extension) of all assets this loader may load, e.g. "Textures/GUI/Misc/Black_2X2".
	/// </summary>
	public List<string> resourcePaths = new List<string>();

	private Dictionary<string, string> keyPathRelations = new Dictionary<string, string>();
	private int mappedPathCount = -1;
	private Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();

	/// <summary>
	/// 	Key (lower case file name) to Resources path of every asset this loader knows, built from resourcePaths
	/// 	(again when paths were added).
	/// </summary>
	public Dictionary<string, string> jitKeyPathRelations
	{
		get
		{
			if (mappedPathCount != resourcePaths.Count)
			{
				MapKeysToPaths();
			}
			return keyPathRelations;
		}
	}

	protected virtual void Awake()
	{
		MapKeysToPaths();
	}

	private void MapKeysToPaths()
	{
		keyPathRelations.Clear();

		for (int i = 0; i < resourcePaths.Count; i++)
		{
			string path = resourcePaths[i];
			if (string.IsNullOrEmpty(path))
			{
				continue;
			}

			string key = ToKey(path.Substring(path.LastIndexOf('/') + 1));
			if (keyPathRelations.ContainsKey(key))
			{
				if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning(GetType().Name + ": key '" + key + "' is used by " + keyPathRelations[key] + " and " + path + ", keeping the first");
				continue;
			}
			keyPathRelations.Add(key, path);
		}

		mappedPathCount = resourcePaths.Count;

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log(GetType().Name + ": " + keyPathRelations.Count + " assets available just in time");
	}

	public Object this[string Key]
	{
		get { return GetAssetByKey(Key, true); }
	}

	/// <summary>
	/// 	Whether this loader knows an asset with this key.
	/// </summary>
	public bool ContainsPathKey(string key)
	{
		return key != null && jitKeyPathRelations.ContainsKey(ToKey(key));
	}

	/// <summary>
	/// 	Gets the asset with this key; loads it first when loadIfNotLoaded is set and it is not loaded yet.
	/// </summary>
	/// <returns>The asset, or null when the key is unknown (or not loaded and loading was not asked for).</returns>
	public Object GetAssetByKey(string key, bool loadIfNotLoaded)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		key = ToKey(key);

		Object asset;
		if (loadedAssets.TryGetValue(key, out asset))
		{
			if (asset != null)
			{
				return asset;
			}
			loadedAssets.Remove(key);
		}

		if (!loadIfNotLoaded)
		{
			return null;
		}

		string path;
		if (!jitKeyPathRelations.TryGetValue(key, out path))
		{
			if (DebugMaster.LOGS_LEVEL >= 3) Debug.LogWarning(GetType().Name + ": no asset with key '" + key + "'");
			return null;
		}

		asset = Resources.Load(path);
		if (asset == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError(GetType().Name + ": could not load '" + path + "' for key '" + key + "'");
			return null;
		}

		loadedAssets.Add(key, asset);
		return asset;
	}

	/// <summary>
	/// 	Unloads the asset with this key, if it is loaded. The next request loads it again.
	/// </summary>
	public void DisposeAsset(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}

		key = ToKey(key);

		Object asset;
		if (loadedAssets.TryGetValue(key, out asset))
		{
			loadedAssets.Remove(key);
			if (asset != null)
			{
				Resources.UnloadAsset(asset);
			}
		}
	}

	/// <summary>
	/// 	Unloads every asset this loader has loaded.
	/// </summary>
	public virtual void DisposeAllResources()
	{
		foreach (KeyValuePair<string, Object> item in loadedAssets)
		{
			if (item.Value != null)
			{
				Resources.UnloadAsset(item.Value);
			}
		}

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log(GetType().Name + ": disposed " + loadedAssets.Count + " assets");

		loadedAssets.Clear();
	}

	private static string ToKey(string name)
	{
		return name.ToLowerInvariant();
	}
}
