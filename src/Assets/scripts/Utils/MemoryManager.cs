/*
 * Frees memory in staged passes: it disposes JIT resource loaders, clears TextureUtility caches,
 * empties prefab pools, unloads unused assets and forces garbage collection. Each public
 * PerformCleanup entry point runs a different subset of these steps. Most of them run as a
 * coroutine that waits waitForSecondsTime between steps, spreading the work over several frames;
 * the instant variant runs its steps in one call. isBusyCleaning stays set for the life of each
 * coroutine, and every entry point returns early while it is true, so at most one staged pass runs
 * at a time. A separate repeating timer performs only a garbage collection and skips itself during
 * busy game states.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MemoryManager:
/// Manager that responsible for free up the allocated memory to the game's unsued objects as textures, prefabs, etc...
/// </summary>
public class MemoryManager : UniqueMonoBehaviour
{
	/// <summary>
	/// Pause between cleanup steps in seconds; a five-step pass such as the full one therefore
	/// lasts at least 0.75 s.
	/// </summary>
	private float waitForSecondsTime 	= 0.15f;
	
    /// <summary>
    /// Tracks whether the repeating timer is scheduled, so repeated StartAutoClean or StopAutoClean
    /// calls do nothing.
    /// </summary>
    public bool autoCleanEnabled { get; private set; }
    public bool isBusyCleaning   { get; private set; }
    
    public void StartAutoClean()
    {
        if(autoCleanEnabled){
            return;
        }
        autoCleanEnabled = true;
        // The first run comes after 10 s, then one every 5 s until StopAutoClean cancels it; the
        // method is named by a string, so renaming InvokeAutoClean breaks both calls.
        InvokeRepeating("InvokeAutoClean",10,5);
    }
    
    public void StopAutoClean()
    {
        if(!autoCleanEnabled){
            return;
        }
        autoCleanEnabled = false;
        CancelInvoke("InvokeAutoClean");
    }
    
    /// <summary>
    /// The checks below skip this tick during a staged cleanup, the airplane minigame, an open
    /// store popup or a layer transition, leaving collection to a later tick.
    /// </summary>
    void InvokeAutoClean()
    {
        if(isBusyCleaning){
            return;
        }
        
        if(FlyAirplane.minigameEnabled){
            return;
        }
        
        if(AMCore.Instance.hudManager.storePopup.isCreated){
            return;
        }
        
        if(AMCore.Instance.gameLayerManager.transitionBusy){
            return;
        }
        
        // Unlike callGarbageCollector, no second collection follows the wait for finalizers.
        GC.Collect(Int32.MaxValue, GCCollectionMode.Optimized);
        GC.WaitForPendingFinalizers();
    }
	
	// This method is called in case of iOS device send out a low memory warning
	public void receivedLowMemoryWarning(string message)
	{
        // The message argument is not read; the warning only starts a full staged cleanup that
        // keeps the alive flattened textures.
        if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("[XCODE] Low memory warning received");
		PerformCleanupOverTime_Full ();
	}
	
	/// <summary>
	/// destroyAllAliveFlattendTextures is passed on to each TextureUtility; when it is false, only
	/// pixel buffers and font maps are cleared.
	/// </summary>
	public void PerformCleanupOverTime_Full(bool destroyAllAliveFlattendTextures = false)
	{
		if(isBusyCleaning)
			return;
		
		StartCoroutine(handleOverTime_Full(destroyAllAliveFlattendTextures));
	}
	
	/// <summary>
	/// Loaders release their resources and pools destroy their stored prefabs before
	/// UnloadUnusedAssets runs, so assets held only by them are no longer referenced at that point;
	/// the collection then reclaims the managed objects freed along the way.
	/// </summary>
	IEnumerator handleOverTime_Full(bool destroyAllAliveFlattendTextures = false)
	{
		// Set before the first yield so that calls arriving during the waits are rejected.
		isBusyCleaning = true;
		long startMem = GC.GetTotalMemory(false);
		
		disposeJitResourceLoaders();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeTextureUtilities(true, destroyAllAliveFlattendTextures);
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposePrefabPools();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeUnusedResources();
		yield return new WaitForSeconds(waitForSecondsTime);

		callGarbageCollector();
		yield return new WaitForSeconds(waitForSecondsTime);

		// Asks each TextureUtility to track its flattened textures only after everything else has
		// been released.
		trackAliveFlattendTextures();
		long currentMem = GC.GetTotalMemory(false);
		
		isBusyCleaning = false;
	}
	
	/// <summary>
	/// Runs the same steps as the full coroutine with no waits, so the whole cost falls in one
	/// frame; it does not set isBusyCleaning because nothing can interleave with a synchronous
	/// call.
	/// </summary>
	public void PerformCleanupInstant_Full(bool destroyAllAliveFlattendTextures = false)
	{
		if(isBusyCleaning)
			return;
		
		long startMem = GC.GetTotalMemory(false);
		
		disposeJitResourceLoaders();
		disposeTextureUtilities(true, destroyAllAliveFlattendTextures);
		disposePrefabPools();
		disposeUnusedResources();
		callGarbageCollector();
		trackAliveFlattendTextures();
		
		long currentMem = GC.GetTotalMemory(false);
		// Byte counts are divided by 1,000,000, e.g. 52,000,000 bytes logs as 52mb; Removed is
		// negative if memory grew during the pass.
		if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("MemoryManager - FULL: " + (float)currentMem/1000000.0f + "mb! Removed: " + (startMem-currentMem)/1000000.0f + "mb!\n" + GC.MaxGeneration);
	}
	
	public void PerformCleanupOverTime_Transition()
	{
		if(isBusyCleaning)
			return;
		
		StartCoroutine(handleOverTime_Transition());
	}
	
	/// <summary>
	/// Lighter pass: font maps are kept, and neither loaders nor prefab pools are touched.
	/// </summary>
	IEnumerator handleOverTime_Transition()
	{
		isBusyCleaning = true;
		long startMem = GC.GetTotalMemory(false);
		
		disposeTextureUtilities(false, false);
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeUnusedResources();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		callGarbageCollector();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		long currentMem = GC.GetTotalMemory(false);
		if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("MemoryManager - Transition: " + (float)currentMem/1000000.0f + "mb! Removed: " + (startMem-currentMem)/1000000.0f + "mb!\n" + GC.MaxGeneration);
		
		isBusyCleaning = false;
	}
	
	public void PerformCleanupOverTime_EnterWorld()
	{
		if(isBusyCleaning)
			return;
		
		StartCoroutine(handleOverTime_EnterWorld());
	}
	
	/// <summary>
	/// Waits one interval before its first step, then only unloads unused assets and collects.
	/// </summary>
	IEnumerator handleOverTime_EnterWorld()
	{
		isBusyCleaning = true;
		long startMem = GC.GetTotalMemory(false);
		
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeUnusedResources();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		callGarbageCollector();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		long currentMem = GC.GetTotalMemory(false);
		if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("MemoryManager - EnterWorld: " + (float)currentMem/1000000.0f + "mb! Removed: " + (startMem-currentMem)/1000000.0f + "mb!\n" + GC.MaxGeneration);
		
		isBusyCleaning = false;
	}
	
	public void PerformCleanupOverTime_OpenTimeline()
	{
		if(isBusyCleaning)
			return;
		
		StartCoroutine(handleOverTime_OpenTimeline());
	}
	
	/// <summary>
	/// Same as the full pass, except that font maps and alive flattened textures are kept and no
	/// tracking step runs.
	/// </summary>
	IEnumerator handleOverTime_OpenTimeline()
	{
		isBusyCleaning = true;
		long startMem = GC.GetTotalMemory(false);
		
		disposeJitResourceLoaders();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeTextureUtilities(false, false);
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposePrefabPools();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeUnusedResources();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		callGarbageCollector();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		long currentMem = GC.GetTotalMemory(false);
		if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("MemoryManager - OpenTimeline: " + (float)currentMem/1000000.0f + "mb! Removed: " + (startMem-currentMem)/1000000.0f + "mb!\n" + GC.MaxGeneration);
		
		isBusyCleaning = false;
	}
	
	public void PerformCleanupOverTime_CloseTimeline()
	{
		if(isBusyCleaning)
			return;
		
		StartCoroutine(handleOverTime_CloseTimeline());
	}
	
	/// <summary>
	/// Same as the open-timeline pass without the prefab pool step.
	/// </summary>
	IEnumerator handleOverTime_CloseTimeline()
	{
		isBusyCleaning = true;
		long startMem = GC.GetTotalMemory(false);
		
		disposeJitResourceLoaders();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeTextureUtilities(false, false);
		yield return new WaitForSeconds(waitForSecondsTime);
		
		disposeUnusedResources();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		callGarbageCollector();
		yield return new WaitForSeconds(waitForSecondsTime);
		
		long currentMem = GC.GetTotalMemory(false);
		if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("MemoryManager - CloseTimeline: " + (float)currentMem/1000000.0f + "mb! Removed: " + (startMem-currentMem)/1000000.0f + "mb!\n" + GC.MaxGeneration);
		
		isBusyCleaning = false;
	}

	private void disposeJitResourceLoaders()
	{
		// Each call searches the loaded scene objects for this component type, so the cost grows
		// with the number of objects in the scene.
		JITResourceLoader[] rls = (JITResourceLoader[])GameObject.FindObjectsOfType(typeof(JITResourceLoader));
		
		for(int i = 0; i < rls.Length; i++)
		{
			rls[i].DisposeAllResources();
		}
	}
	
	/// <summary>
	/// Pixel buffers are always cleared; the two flags add the texture destruction and font map
	/// steps.
	/// </summary>
	private void disposeTextureUtilities(bool clearBitmapFonts, bool destroyAllAliveFlattendTextures)
	{
		TextureUtility[] tus = (TextureUtility[])GameObject.FindObjectsOfType(typeof(TextureUtility));
		
		for(int i = 0; i < tus.Length; i++)
		{
			tus[i].ClearCachedPixelBuffers();
			
			if(destroyAllAliveFlattendTextures)
				tus[i].DestroyAllAliveTextures();
			
			if(clearBitmapFonts)
				tus[i].ClearCachedFontMaps();
		}
	}
	
	private void disposePrefabPools()
	{
		PrefabPool[] pp = (PrefabPool[])GameObject.FindObjectsOfType(typeof(PrefabPool));
		
		for(int i = 0; i < pp.Length; i++)
		{
			pp[i].DestroyAllStoredPrefabs();
		}
	}
	
	private void disposeUnusedResources()
	{
		// Assets are unloaded only when a debugMaster exists and its
		// MemoryManager_UnloadUnusedResources switch is on; otherwise this step does nothing.
		if (GRPCore.Instance.debugMaster != null && GRPCore.Instance.debugMaster.MemoryManager_UnloadUnusedResources == true)
			Resources.UnloadUnusedAssets();
	}
	
	private void callGarbageCollector()
	{
		// First collection, then finalizers run, then a second collection reclaims objects whose
		// finalizers have finished.
		GC.Collect(Int32.MaxValue, GCCollectionMode.Optimized);
		GC.WaitForPendingFinalizers();
		GC.Collect();
	}
	
	private void trackAliveFlattendTextures()
	{
		TextureUtility[] tus = (TextureUtility[])GameObject.FindObjectsOfType(typeof(TextureUtility));
		
		for(int i = 0; i < tus.Length; i++)
		{
			tus[i].TrackFlattendTextures();
		}
	}
}
