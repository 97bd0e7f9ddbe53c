/*
 * Wraps one store item's 3D display object. The constructor picks idle, transition, buy and sell
 * styles and a decor type from the item type and whether it is unlocked or owned, then creates the
 * object and caches its body and shadow transforms. Objects come from prefab pools or Resources
 * depending on type, are scaled into per-type size bounds, moved to the Store2.0 layer and left
 * inactive. Dispose destroys the object and any generated airport texture.
 */
using UnityEngine;

public class VisualizedStoreItem {
    public const string buildingsPrefabFolder = "Prefabs/l2_airport_buildings";
    public const string airportsPrefabPath = "Prefabs/Shop 2.0/AirportVisualPrefab";

    public AEStoreItemType itemType;
    public string itemKey;

    public bool unlockedOrOwned;
    public GameObject gameObject;
    public Transform transform;
    public Transform bodyTransform;
    public Transform shadowTransform;
    /// <summary>
    /// The shadow pose is captured at construction and stays at defaults when there is no shadow
    /// child.
    /// </summary>
    public Vector3 shadowInitalEuler;
    public Vector3 shadowInitalPos;
    public Vector3 shadowInitalScale;

    public IdleStyle idleStyle;
    public TransitionInStyle transitionInStyle;
    public TransitionOutStyle transitionOutStyle;
    public BuyStyle buyStyle;
    public SellStyle sellStyle;
    public DecorType decorType;

    public VisualizeState state;
    public float stateOffset;
    public float statePosition;
    public bool stateDirty;
    
    public Vector3 stateStartPos = Vector3.zero;
    public Vector3 stateStartScale = Vector3.one;
    public Quaternion stateStartRotation = Quaternion.identity;

    public bool dragAllowed = true;

    public bool isFirstTimeVisible = true;
	
	/// <summary>
	/// Base airplane scale before size clamping; owned airplanes double it.
	/// </summary>
	private float scaleAirplanes = 1.35f;
	/// <summary>
	/// A counter texture generated for airports, owned by this item and destroyed in Dispose.
	/// </summary>
	private Texture2D customTexture;
	
	/// <summary>
	/// Fields are assigned before InitGameObjectByType because it reads itemType, itemKey and
	/// unlockedOrOwned. An item type other than the four handled leaves styles and decor at none,
	/// leaves dragging allowed, and creates no game object.
	/// </summary>
	public VisualizedStoreItem(AEStoreItemType itemType, string itemKey, bool unlockedOrOwned)
    {
        this.itemType = itemType;
        this.itemKey = itemKey;
        this.unlockedOrOwned = unlockedOrOwned;

        state = VisualizeState.transitionIn;

        switch (itemType)
        {
            case AEStoreItemType.Airplanes:
                idleStyle = unlockedOrOwned ? IdleStyle.none : IdleStyle.hover;
                transitionInStyle = TransitionInStyle.flyIn;
                transitionOutStyle = TransitionOutStyle.flyOut;
                buyStyle = BuyStyle.liftOff;
                sellStyle = SellStyle.flyBack;
                // Owned airplanes and buildings cannot be dragged, and airports never can.
                dragAllowed = !unlockedOrOwned;
                break;
            case AEStoreItemType.Miscellaneous:
                idleStyle = IdleStyle.slowSpin;
                transitionInStyle = TransitionInStyle.dropIn;
                transitionOutStyle = TransitionOutStyle.scaleOut;
                buyStyle = BuyStyle.spinn;
                sellStyle = SellStyle.collapse;
                break;
            case AEStoreItemType.Buildings:
                idleStyle = unlockedOrOwned ? IdleStyle.none : IdleStyle.slowSpin;
                transitionInStyle = TransitionInStyle.dropIn;
                transitionOutStyle = TransitionOutStyle.scaleOut;
                buyStyle = BuyStyle.spinn;
                sellStyle = SellStyle.collapse;
                dragAllowed = !unlockedOrOwned;
                break;
            case AEStoreItemType.Airports:
                idleStyle = IdleStyle.none;
                transitionInStyle = TransitionInStyle.dropIn;
                transitionOutStyle = TransitionOutStyle.flyOut;
                buyStyle = BuyStyle.spinn;
                sellStyle = SellStyle.collapse;
                dragAllowed = false;
                break;
        }

        InitGameObjectByType();
        SetDecorType(unlockedOrOwned);


        if(gameObject != null)
		{
            transform = gameObject.transform;
            // Falling back to the root keeps bodyTransform non-null whenever gameObject exists.
            bodyTransform = GameObjectHelper.FindChild(transform, "Holder", false);
            if(bodyTransform == null)
                bodyTransform = transform;
			shadowTransform = GameObjectHelper.FindChild(transform, "shadow", false);
			if(shadowTransform != null)
			{
				shadowInitalEuler = shadowTransform.localEulerAngles;
				shadowInitalPos = shadowTransform.localPosition;
				shadowInitalScale = shadowTransform.localScale;
			}
		}
	}

    /// <summary>
    /// Updates only decorType from the given flag, leaving styles, dragAllowed and the game object
    /// as they were.
    /// </summary>
    public void SetDecorType(bool unlockedOrOwned)
    {
        switch (itemType)
        {
            case AEStoreItemType.Airplanes:
                decorType = unlockedOrOwned ? DecorType.airplaneUnlocked : DecorType.airplaneDefault;
                break;
            case AEStoreItemType.Miscellaneous:
                decorType = DecorType.miscDefault;
                break;
            case AEStoreItemType.Buildings:
                decorType = unlockedOrOwned ? DecorType.buildingUnlocked : DecorType.buildingDefault;
                break;
            case AEStoreItemType.Airports:
                decorType = unlockedOrOwned ? DecorType.airportsSold : DecorType.airportsForSale;
                break;
        }
    }

	public void InitGameObjectByType()
	{
        switch(itemType)
        {
            case AEStoreItemType.Miscellaneous:
                gameObject = GetPrefab_Misc(itemKey);
                break;
            case AEStoreItemType.Airplanes:
                gameObject = GetPrefab_Airplanes(itemKey);
                break;
            case AEStoreItemType.Buildings:
                gameObject = GetPrefab_Buildings(itemKey);
                break;
            case AEStoreItemType.Airports:
                gameObject = GetPrefab_Airports(this);
                break;
        }

		if(gameObject != null)
		{
			// The layer is set recursively, so every child also ends up on Store2.0.
			PhysicsHelper.SetLayerRecursively(gameObject, PhysicsHelper.NameToLayer("Store2.0"));
		}
		
        // Every created object starts hidden.
        if(gameObject != null)
            gameObject.SetActive(false);
	}
	
	private GameObject GetPrefab_Misc(string Key)
	{
        GameObject prefab = AMCore.Instance.libraries.prefabs.storeMiscPool.Fetch(Key, true);
		return prefab;
	}
	
	/// <summary>
	/// Owned airplanes come from the airport airplane pool with their shadow child destroyed. They
	/// start at scale 1.35 × 2 = 2.7 and are clamped to extents 20–150. Other airplanes come from
	/// the store pool at 1.35 and are clamped to 35–125. A missing owned key logs a warning and
	/// returns null.
	/// </summary>
	private GameObject GetPrefab_Airplanes(string Key)
	{
		GameObject prefab = null;
        float minSizeMultiplier = 1;
		float minSizeOwned = 35f;
        float maxSizeOwned = 125f;
        if(unlockedOrOwned)
        {
            prefab = AMCore.Instance.libraries.prefabs.airportAirplanePool.Fetch(Key, true);

            if(prefab == null)
            {
                if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Key not found!");
                return null;
            }

            Transform shadow = GameObjectHelper.FindChild(prefab.transform, "shadow", false);
            if(shadow != null)
                GameObject.Destroy(shadow.gameObject);

            Transform airplane = GameObjectHelper.FindChild(prefab.transform, "airplane", false);
            minSizeOwned = 20f;
            maxSizeOwned = 150f;
            minSizeMultiplier = 2;
        }else{
            prefab = AMCore.Instance.libraries.prefabs.storeAirplanePool.Fetch(Key, true);
        }
		if(prefab != null)
		{
			float scale = scaleAirplanes * minSizeMultiplier;
			prefab.transform.localScale = new Vector3(scale, scale, scale);
			ScalePrefabToMaxSizes(prefab, new Vector3(minSizeOwned, minSizeOwned, minSizeOwned), new Vector3(maxSizeOwned, maxSizeOwned, maxSizeOwned));
		}
		return prefab;
	}
	
	/// <summary>
	/// When the resource has more than one building child, only the first one is instantiated,
	/// inside a new wrapper, and offset so its bounding-box center sits over the wrapper origin in
	/// x and z while y is kept. Otherwise the whole resource is instantiated. A missing resource
	/// returns null.
	/// </summary>
	private GameObject GetPrefab_Buildings(string Key)
	{
		GameObject prefab = null;
		GameObject refIN = Resources.Load(buildingsPrefabFolder + "/" + Key) as GameObject;
		if(refIN != null)
		{
			Transform[] decorBuilding = GameObjectHelper.FindChildren(refIN.transform, "building", false);
			if(decorBuilding != null && decorBuilding.Length > 1)
			{
				GameObject instance = GameObject.Instantiate(decorBuilding[0].gameObject) as GameObject;
				Bounds aabb = GameObjectHelper.GetAABoundingBox(instance);
				prefab = new GameObject(Key + "_wrapper");
				instance.transform.parent = prefab.transform;
				instance.transform.localPosition = new Vector3(-aabb.center.x, 0, -aabb.center.z);
			}else{
				prefab = GameObject.Instantiate(refIN) as GameObject;
			}
            ScalePrefabToMaxSizes(prefab, new Vector3(35, 25, 30), new Vector3(155, 120, 155));
		}
		return prefab;
	}

    /// <summary>
    /// Instantiates the airport display and prints the first three characters of itemKey, spaced
    /// out (ABC becomes A B C), onto the second material of counter_bare. itemKey therefore needs
    /// at least three characters.
    /// </summary>
    private GameObject GetPrefab_Airports(VisualizedStoreItem item)
	{
        GameObject prefab = null;
		GameObject storePrefab = Resources.Load(airportsPrefabPath) as GameObject;
		if(storePrefab != null)
		{
			FlattenTextureData data = new FlattenTextureData(64, 30, item.itemKey[0] + " " + item.itemKey[1] + " " + item.itemKey[2], Color.white, LCFont.Verdana, LCFontSize._48, TextAnchor.MiddleCenter);
            customTexture = GRPCore.Instance.textureUtility.FlattenTexture(128, 64, new FlattenTextureData[] { data });
			prefab = GameObject.Instantiate(storePrefab) as GameObject;
			Transform counter = prefab.transform.FindChild("counter_bare");
			if(counter != null && counter.renderer.materials.Length>1)
			{
                counter.renderer.materials[1].mainTexture = customTexture;
			}
		}
		return prefab;
	}

    /// <summary>
    /// Rescales a prefab so its bounding-box half-extents fall within minSize to maxSize and stores
    /// the result in stateStartScale. When any axis is too large, the smallest ratio is used so
    /// every axis fits: extents (200,50,100) against max (155,120,155) give 0.775, 2.4 and 1.55, so
    /// 0.775. Otherwise, when any axis is too small, the largest ratio is used, which can push
    /// another axis past its maximum.
    /// </summary>
    void ScalePrefabToMaxSizes(GameObject prefab, Vector3 minSize, Vector3 maxSize, float scaleMultiplier=1.0f)
    {
        Bounds aabb = GameObjectHelper.GetAABoundingBox(prefab);
        Vector3 initialScale = prefab.transform.localScale;
        float multiplier = 1;
        bool tooLarge = (aabb.extents.x > maxSize.x || aabb.extents.y > maxSize.y || aabb.extents.z > maxSize.z); 
        bool tooSmall = (aabb.extents.x < minSize.x || aabb.extents.y < minSize.y || aabb.extents.z < minSize.z); 

		if(tooLarge)
        {
            float[] mults = new float[] { (maxSize.x / aabb.extents.x), (maxSize.y / aabb.extents.y), (maxSize.z / aabb.extents.z) };
            multiplier = Mathf.Min(mults);
        }else if(tooSmall){
            float[] mults = new float[] { (minSize.x / aabb.extents.x), (minSize.y / aabb.extents.y), (minSize.z / aabb.extents.z)};
            multiplier = Mathf.Max(mults);   
        }
        
        stateStartScale = prefab.transform.localScale = new Vector3(initialScale.x * multiplier * scaleMultiplier, initialScale.y * multiplier * scaleMultiplier, initialScale.z * multiplier * scaleMultiplier);
    }
	
	/// <summary>
	/// Destroys the object and the generated texture, then clears gameObject and bodyTransform.
	/// </summary>
	public void Dispose()
	{
		if(gameObject != null)
		{
			GameObject.Destroy(gameObject);
		}
		
		if(customTexture != null)
			GameObject.Destroy(customTexture);
		gameObject = null;
		bodyTransform = null;
	}

    public enum BuyStyle
    {
        none,
        liftOff,
        spinn
    }

    public enum DecorType
    {
        none,
        airplaneDefault,
        airplaneUnlocked,
        buildingDefault,
        buildingUnlocked,
        airportsForSale,
        airportsSold,
        miscDefault
    }
    public enum IdleStyle
    {
        none,
        hover,
        slowSpin
    }

    public enum SellStyle
    {
        none,
        flyBack,
        collapse
    }

    public enum TransitionInStyle
    {
        none,
        flyIn,
        scaleIn,
        dropIn
    }

    public enum TransitionOutStyle
    {
        none,
        flyOut,
        scaleOut
    }

    /// <summary>
    /// The constructor starts every item in transitionIn.
    /// </summary>
    public enum VisualizeState
    {
        idle,
        transitionIn,
        transitionOut,
        buyItem,
        sellItem
    }
};
