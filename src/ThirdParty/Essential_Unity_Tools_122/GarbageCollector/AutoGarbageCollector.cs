using UnityEngine;
using System;

public class AutoGarbageCollector : MonoBehaviour {
	
	//Set  the Garbage collectors
	public float CarbageCollectingInterval =15f;
	public float UnloadAssetsInterval=15f;
	
	// Use this for initialization
	void Start () {
		//Run the Collect garbage function every X seconds
		InvokeRepeating("CollectGarbage", 0f, CarbageCollectingInterval);

		//Run the Unload function every X seconds
		InvokeRepeating("UnloadAssets", 0f, UnloadAssetsInterval);
	}
	
	//When the first function is called
	void CollectGarbage()
	{
		//Collect all the garbage!!!
		GC.Collect();
	}
	
	
	//When the second Function is called
	void UnloadAssets()
	{
		//Unload all the asests..
		Resources.UnloadUnusedAssets();
	}
}
