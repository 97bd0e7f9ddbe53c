using System.Collections;
using UnityEngine;

using JalteVex.Garvavik;

/// <summary>
/// This a convenient class for loading various resources from the Resources folder.
/// Use it to load managers and other components that are not loaded by default with those additive scene withoujt specifying them.
/// 
/// In any case we load whole prefabs with all their components!
/// </summary>
public class SceneResourceLoader : MonoBehaviour
{	
	[HideInInspector]
	public AMEvent OnComplete;
	
	public bool SetAMCoreDirty = true;
	public bool LoadAsync = true;
	public bool SkipInstantiatingWhenPresent = true;
	
	public float AsyncWaitForSeconds = -1f;
	
	public bool LoadOnStart = false;
	
	/// <summary>
	/// Resource paths of all prefabs to be loaded in a scene.
	/// </summary>
	public string[] Paths;

	private Transform myTransform;
		
	void Awake()
	{
		myTransform = transform;
		
		// Auto Start loading prefabs & instantiate the gameobjects
		if(!LoadOnStart) StartLoading();
	}
	
	void Start()
	{
		// Auto Start loading prefabs & instantiate the gameobjects - BUT we wait until all GameObjects are Awake()'d -> Start()
		if(LoadOnStart) StartLoading();
	}
	
	public void StartLoading()
	{
		if(LoadAsync)
			StartCoroutine(LoadResourcesAsync());
		else
			LoadResourcesImmediate();
	}

	void LoadResourcesImmediate()
	{
		// Do NOT destroy objects so we can load from the editor!
		foreach(string path in Paths) LoadPath(path);
		
		// Set Dirty!
		if(SetAMCoreDirty) AMCore.SetDirty();
		
		// Fire the event
		if(OnComplete != null) OnComplete.Invoke(this);
	}

	IEnumerator LoadResourcesAsync()
	{
		// Set Dirty before objects are instantiated!
		if(SetAMCoreDirty) AMCore.SetDirty();

		// Do NOT destroy objects so we can load from the editor!
		foreach(string path in Paths)
		{
			LoadPath(path);
			
			// Debug that path just in case...
			if(DebugMaster.LOGS_LEVEL >= 3)
				Debug.Log("Loading path: "+path);
			
			if(AsyncWaitForSeconds == -1f)
				yield return new WaitForEndOfFrame();
			else
				yield return new WaitForSeconds(AsyncWaitForSeconds);
		}
		yield return new WaitForEndOfFrame();

		// Set Dirty before and after objects intantiated!
		if(SetAMCoreDirty) AMCore.SetDirty();
		
		// Fire the event
		if(OnComplete != null) OnComplete.Invoke(this);
	}
	
	// Also loads gameobjects from any folder within the resources folder which is easily not possible with Prefabs within the editor!
	void LoadPath(string path)
	{
		if(path == null || path == string.Empty)
		{
			// Empty means there is no resource at this slot!
			return;
		}
		
		Object res = Resources.Load(path);
		if(res == null)
		{
			if(DebugMaster.LOGS_LEVEL >= 1)
			Debug.LogError("SceneResourceLoader Error: "+path);
		}
		// Skip gameobject when already present, useful when using multiple instances of a game!
		else if(!SkipInstantiatingWhenPresent || myTransform.Find(res.name) == null)
		{
			// Do not use a GameObject but an Object for overall utility!
			Object go = GameObject.Instantiate(res, Vector3.zero, Quaternion.identity) as Object;
			go.name = res.name;

			// Parent it within this object - simple tree node and no pollution of the hierarchy!
			if(go is GameObject)
			{
				GameObject g = (GameObject)go;
				g.transform.parent = myTransform;
			}		
		}
	}
}
