/*
 * Keeps a pool of reusable GameObjects as inactive children of this object's transform, matched by
 * object name. Fetch first reuses a stored child whose name equals the key. Otherwise it loads the
 * prefab from Resources under ResourceLocation, caches it and instantiates it, swapping in
 * fallback materials when the platform needs them and the option is enabled. Each fetched object
 * is bound to this pool through its IResettablePoolComponent components, so ReturnToPool can route
 * it back to Store. Store destroys the object when a storage limit is reached; otherwise it resets
 * the object, deactivates it and reparents it here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PrefabPool : MonoBehaviour
{

	/// <summary>
	/// Folder under Resources that Fetch puts in front of the key, so key "Tree" loads
	/// "Prefabs/Tree".
	/// </summary>
	public string ResourceLocation = "Prefabs";

	/// <summary>
	/// Store destroys an object instead of keeping it once this many inactive children with the
	/// same name are stored.
	/// </summary>
	public int MaxPrefabsPerKey = 3;

	/// <summary>
	/// Limit on all inactive children of any name; Store checks it before the per-key limit.
	/// </summary>
	public int MaxPrefabsTotal = 15;

	/// <summary>
	/// Applied to each fetched object and its children through PhysicsHelper.SetLayerRecursively.
	/// </summary>
	public LayerMask FetchGameObjectMask;

	public bool MaterialFallbackEnabled = false;

	public List<FallbackMaterialRelation> fallbackRelations;
	
	/// <summary>
	/// Prefabs loaded from Resources, keyed by fetch key, so each key is loaded only once.
	/// </summary>
	private Dictionary<string, GameObject> objectsToInstantiate = new Dictionary<string, GameObject>();

	/// <summary>
	/// Local scale of each new instance at creation, keyed by instance ID; Store restores it, and
	/// objects with no entry get a scale of one.
	/// </summary>
	private Dictionary<int, Vector3> fetchedObjectIdentityScale = new Dictionary<int, Vector3>();

	private Transform myTransform;
	private bool MaterialsNeedFallback = false;
	/// <summary>
	/// Replacement materials keyed by the source material's name with "(Instance)" and "(Clone)"
	/// removed, so objects that share a material also share one replacement.
	/// </summary>
	private Dictionary<string, Material> fallbackConversionMaterials = new Dictionary<string, Material>();

	
	void Awake()
	{
		myTransform = transform;
	}
	/// <summary>
	/// Rebuilds each MeshRenderer's material array. A slot uses the cached replacement for its
	/// name, or else a new copy of the first fallback relation with a fallbackMaterial and a
	/// replaceShaderName equal to the slot's shader name. Slots with no match keep their old
	/// material.
	/// </summary>
	private void HandleMaterialSupport (GameObject instantiatedObject)
	{
		MeshRenderer[] renders = instantiatedObject.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer curRender in renders) {
			Material[] newMaterials = new Material[curRender.materials.Length];

			int totalMaterialSlotCount = curRender.materials.Length;

			// The pre-decrement visits indexes from Length-1 down to 0; with 3 slots the body runs
			// for 2, 1 and 0.
			while (--totalMaterialSlotCount > -1) {
				Material oldMaterial = curRender.materials [totalMaterialSlotCount];
				Material newReplacementMaterial = null;

				// Some objects like ROADS can share the same material, and we only load 1 instance per item, we need to make
				// sure if it was going to be replaced by a new replacement fallback material, all items use the "SAME" replacement material
				string replaceMaterialName = oldMaterial.name;
				replaceMaterialName = replaceMaterialName.Replace ("(Instance)", string.Empty);
				replaceMaterialName = replaceMaterialName.Replace ("(Clone)", string.Empty);
				if (fallbackConversionMaterials.ContainsKey (replaceMaterialName)) {
					newReplacementMaterial = fallbackConversionMaterials [replaceMaterialName];
					if (DebugMaster.LOGS_LEVEL >= 2)
						Debug.LogWarning ("fallbackConversionMaterials ID FOUND!! " + newReplacementMaterial.name);

				} else 
				if (this.fallbackRelations != null) {
					var fallbackRelation = this.fallbackRelations.Find (item =>
						item.fallbackMaterial != null &&
						item.replaceShaderName == oldMaterial.shader.name);

					if (fallbackRelation != null) {
						newReplacementMaterial = UnityEngine.Object.Instantiate (fallbackRelation.fallbackMaterial) as Material;
						if (DebugMaster.LOGS_LEVEL >= 3)
							Debug.Log (oldMaterial.name + ": fallbackRelation found! " + fallbackRelation.fallbackMaterial.name + ", newMatID: " + newReplacementMaterial.GetInstanceID ());
						
						// The copy is cached before its textures are set, so later objects with
						// the same material name reuse this instance and skip the texture copy.
						fallbackConversionMaterials.Add (replaceMaterialName, newReplacementMaterial);
						foreach (var slotSync in fallbackRelation.slotSync) {
								// Each slotSync copies the old material's texture from
								// sourceShaderProperty into the copy's targetShaderProperty.
								newReplacementMaterial.SetTexture (slotSync.targetShaderProperty, oldMaterial.GetTexture (slotSync.sourceShaderProperty));
						}
					} else {
						if (DebugMaster.LOGS_LEVEL >= 3)
							Debug.Log (oldMaterial.name + ": fallbackRelation NOT found!");
					}
				}

				if (newReplacementMaterial != null) {
					newMaterials [totalMaterialSlotCount] = newReplacementMaterial;
				} else {
					newMaterials [totalMaterialSlotCount] = oldMaterial;
				}
			}
			// Renderer.materials returns a copy of the array, so changes only take effect when a
			// whole array is assigned back.
			curRender.materials = newMaterials;
		}
	}
	/// <summary>
	/// Returns null for a null or empty key, or when the prefab cannot be loaded or is not a
	/// GameObject.
	/// </summary>
	public GameObject Fetch(string key, bool activate = true)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		GameObject newObject = null;

		// Stored objects are found by name; Store renames each object to its key so this match
		// works.
		var childCount = myTransform.childCount;
		for (int index = 0; index < childCount; index++)
		{
			Transform child = myTransform.GetChild(index);
			if (child.name == key)
			{
				newObject = child.gameObject;
				break;
			}
		}
		if (newObject != null)
		{
			// Once detached, the object is no longer a child, so the count methods and later
			// fetches no longer see it.
			newObject.transform.parent = null;

			if (activate)
			{
				newObject.SetActive(true);
			}
		}
		else
		{

			// Only a successful load is cached; a failed load returns null and is tried again on
			// the next Fetch.
			if (!objectsToInstantiate.ContainsKey(key))
			{
				string resourceId = this.ResourceLocation + "/" + key;
				var fetchResult = Resources.Load(resourceId);
				if (fetchResult is GameObject)
				{
					objectsToInstantiate.Add(key, fetchResult as GameObject);
				}
				else
				{
					if (DebugMaster.LOGS_LEVEL >= 1)
						Debug.LogError("PrefabPool.Fetch ERROR: \"" + key + "\" does not exist! You are trying to fetch a GameObject which Key could not be loaded!, or isn't an GameObject! " + resourceId);
					return null;
				}
                	
			}

			GameObject gameObjectToPresent = objectsToInstantiate[key];
			if (gameObjectToPresent == null)
			{
				if (DebugMaster.LOGS_LEVEL >= 1)
					Debug.LogError("PrefabPool.Fetch ERROR: You are trying to fetch a present Key, but the prefab is Null! " + key + " (in " + this.ResourceLocation + ")");
				return null;
			}
			newObject = UnityEngine.Object.Instantiate(gameObjectToPresent) as GameObject;
			// Instantiate adds "(Clone)" to the name; restoring the prefab name lets the object be
			// matched by key.
			newObject.name = gameObjectToPresent.name;
			newObject.transform.position = Vector3.zero;
			newObject.transform.rotation = Quaternion.identity;
			// Recorded only for new instances; reused objects keep the entry from when they were
			// first created.
			fetchedObjectIdentityScale.Add(newObject.GetInstanceID(), newObject.transform.localScale);
			if (!activate)
			{
				newObject.SetActive(false);
			}

			if (GRPCore.Instance.platformWatchdog != null && GRPCore.Instance.platformWatchdog.performanceIndex == PlatformPerformanceIndex.fallbackRequired && MaterialFallbackEnabled) {
				HandleMaterialSupport (newObject);
			}
		}

		// A new instance with no resettable component gets a BasicResettablePoolComponent, so it
		// can still be returned. Binding to this pool and key is repeated on every fetch.
		IResettablePoolComponent[] resettablePoolComponents = GetRessetableComponents(newObject);

		if (resettablePoolComponents == null || resettablePoolComponents.Length == 0)
		{
			resettablePoolComponents = new IResettablePoolComponent[] { newObject.AddComponent <BasicResettablePoolComponent>() };
		}



		foreach (IResettablePoolComponent poolComponent in resettablePoolComponents)
		{
			poolComponent.BindToPool(this, key);
			poolComponent.OnFetch();
		}

		PhysicsHelper.SetLayerRecursively(newObject, FetchGameObjectMask);
		return newObject;
	}

	/// <summary>
	/// Total limit first, then per-key limit; either one destroys the object. With the defaults 15
	/// and 3, a fourth stored "Tree" is destroyed even if only 5 objects are stored in all.
	/// </summary>
	public void Store(IResettablePoolComponent poolComponent, string key)
	{
        MonoBehaviour component = poolComponent as MonoBehaviour;
		if (this.GetTotalStoredPrefabs() >= MaxPrefabsTotal)
		{
			if (component != null && component.gameObject != null)
			{
    			UnityEngine.Object.Destroy(component.gameObject);
			}
		}
		else if (GetStoredPrefabCountByKey(key) >= MaxPrefabsPerKey)
		{
			if (component != null && component.gameObject != null)
				UnityEngine.Object.Destroy(component.gameObject);
		}
		else if (component != null && component.gameObject != null)
		{
			GameObject gameObject = component.gameObject;

			// Reset all potential IResettableGameObject, and call the interface method.
			// This is needed to reset vital variables to fresh state, of objects which are not affected by the IResettablePoolComponent (not only object, but also world, etc)
			ResetIResettableGameObject(gameObject);

			poolComponent.OnStore();
			gameObject.SetActive(false);
			// Renaming to the key lets Fetch and GetStoredPrefabCountByKey match this object
			// later.
			gameObject.name = key;
			Transform t = gameObject.transform;
			t.position = Vector3.zero;
            t.rotation = Quaternion.identity;
            if (fetchedObjectIdentityScale.ContainsKey(gameObject.GetInstanceID()))
                t.localScale = fetchedObjectIdentityScale[gameObject.GetInstanceID()];
            else
                t.localScale = Vector3.one;
			
            // Reparenting last is what makes the object count as stored and lets Fetch find it.
            t.parent = this.myTransform;
		}
	}

    /// <summary>
    /// Calls ResetGameObject on each component in the hierarchy that implements
    /// IResettableGameObject; GetComponentsInChildren without arguments skips inactive children,
    /// which is why Store calls this before deactivating.
    /// </summary>
    private void ResetIResettableGameObject(GameObject obj)
    {
        MonoBehaviour[] mbs = obj.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour mb in mbs)
        {
            if (mb is IResettableGameObject)
                (mb as IResettableGameObject).ResetGameObject();
        }
    }

	public static void ReturnToPool(MonoBehaviour component, bool destroyIfStoreFailes = true)
	{
		ReturnToPool(component.gameObject, destroyIfStoreFailes);
	}

	/// <summary>
	/// Asks each resettable component to return the object. If none exists or any reports false,
	/// the object is destroyed, at once outside play mode, where Destroy cannot be used.
	/// </summary>
	public static void ReturnToPool(GameObject gameObject, bool destroyIfStoreFailes = true)
	{
		IResettablePoolComponent[] resettableComponents = GetRessetableComponents(gameObject);
		bool poolReturned = resettableComponents != null;
		if (poolReturned)
		{
			foreach (IResettablePoolComponent resettablePoolComponent in resettableComponents)
			{
				if (!resettablePoolComponent.ReturnToPool())
				{
					poolReturned = false;
				}
			}
		}

		if (!poolReturned)
		{
			if (!Application.isPlaying)
			{
				UnityEngine.Object.DestroyImmediate(gameObject);
			}
			else
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Walks from the object up through its parents and stops at the first level that has any
	/// IResettablePoolComponent, returning only that level's components. Returns null if none is
	/// found up to the root.
	/// </summary>
	public static IResettablePoolComponent[] GetRessetableComponents(GameObject obj)
	{
		List<IResettablePoolComponent> resettablePoolComponents = new List<IResettablePoolComponent>();
		for (Transform objTransform = obj.transform; resettablePoolComponents.Count == 0 && objTransform != null; objTransform = objTransform.parent)
		{
			MonoBehaviour[] monoBehaviours = objTransform.gameObject.GetComponents<MonoBehaviour>();

			if (monoBehaviours != null && monoBehaviours.Length > 0)
			{
				foreach (MonoBehaviour monoBehaviour in monoBehaviours)
				{
					if (monoBehaviour is IResettablePoolComponent)
					{						
						resettablePoolComponents.Add(monoBehaviour as IResettablePoolComponent);
                    }
                }
            }
		}
                
        if (resettablePoolComponents.Count == 0)
		{
			return null;
		}
                
		return resettablePoolComponents.ToArray();
	}

	/// <summary>
	/// Counts inactive children whose name equals the key; if the pool object itself is inactive,
	/// every child counts as inactive.
	/// </summary>
	public int GetStoredPrefabCountByKey(string key)
	{
		if (myTransform.childCount == 0)
		{
			return 0;
		}

		int count = 0;
		var childCount = myTransform.childCount;
		for (int index = 0; index < childCount; index++)
		{
			Transform child = myTransform.GetChild(index);
			if (child.name == key)
			{
				if (!child.gameObject.activeInHierarchy)
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Counts all children that are inactive in the hierarchy, whatever their name.
	/// </summary>
	public int GetTotalStoredPrefabs()
	{
		if (myTransform.childCount == 0)
		{
			return 0;
		}
		int totalCount = 0;
		var childCount = myTransform.childCount;
		for (int index = 0; index < childCount; index++)
		{
			Transform child = myTransform.GetChild(index);
			if (!child.gameObject.activeInHierarchy)
			{
				totalCount++;
			}
		}

		return totalCount;
	}

	/// <summary>
	/// Walks from the last child to the first and destroys only inactive ones. Destroy runs at the
	/// end of the frame, so these still count as stored until then.
	/// </summary>
	public void DestroyAllStoredPrefabs()
	{
		int index = myTransform.childCount;
		while (--index > -1)
		{
			Transform child = myTransform.GetChild(index);
			if (!child.gameObject.activeInHierarchy)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}
}
