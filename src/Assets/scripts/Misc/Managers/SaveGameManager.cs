/*
 * Saves and loads the game state. World, inventory, objective, event and purchase data go into a
 * SaveGamePackage, which is encoded to XML, compressed with CLZF and stored under a save key, with
 * a separate XML metadata summary stored under the same key plus a suffix. Before each write, the
 * current save and metadata are copied to a backup slot. The backup is copied back when packaging
 * fails, when a load cannot decode the save, or at startup when the resume save is missing. Saves
 * come from app quit, pause and focus loss, a timed auto-save coroutine, a manual coroutine and
 * debug actions. Both coroutines wait for popups, transitions and cleanup, then pause the game and
 * input and set autoSaveBussy so that OnGUI shows a saving notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JalteVex.Garvavik;

/// <summary>
/// ErrorLog, autoSaveBussy, autoSaveStarted and dataHasBeenRestored are state shared across the
/// save, load, coroutine and GUI paths. Init runs the startup backup recovery and builds the
/// notification texture.
/// </summary>
public class SaveGameManager : UniqueMonoBehaviour
{
    #region Variables

    /// <summary>
    /// GUI.depth used while drawing the debug panel; in Unity's immediate GUI, lower depth values
    /// draw on top of higher ones.
    /// </summary>
    public int guiDebugDepth = -10000;
    /// <summary>
    /// Passed to PersistableDataEncoder.EncodeDataPackage each time the save package is encoded.
    /// </summary>
    public bool includeProperties = true;
    /// <summary>
    /// Logs the full saved and loaded strings, but only when DebugMaster.LOGS_LEVEL is also at
    /// least 3.
    /// </summary>
    public bool debugSavegameString;

    /// <summary>
    /// When set, OnGUI draws the debug panel every GUI pass.
    /// </summary>
    public bool showDebugControls;
    
    /// <summary>
    /// Gates the saves made from OnApplicationQuit, OnApplicationPause and OnApplicationFocus; the
    /// timed and manual saves ignore it.
    /// </summary>
    public bool SaveOnExitEnabled = true;
    /// <summary>
    /// Seconds AutoSaveRoutine waits before each pass, so 1800 gives one auto-save attempt every
    /// thirty minutes.
    /// </summary>
    public int AutoSaveInterval = 1800;
    /// <summary>
    /// GUI.depth applied before drawing the saving notification and its background.
    /// </summary>
    public int AutoSaveGUIDepth = -10000;

    /// <summary>
    /// Text log of the latest packaging attempt plus backup, restore and unpack messages.
    /// ExecutePackageSaveGame resets it, and the backup helpers append to it through ref.
    /// </summary>
    [HideInInspector]
    public string ErrorLog = string.Empty;
    private Vector2 catchErrorScroll = Vector2.zero;
    private Vector2 saveScroll = Vector2.zero;
    private Vector2 loadScroll = Vector2.zero;

    /// <summary>
    /// Toggled by the debug panel's collapse button; a collapsed panel is 60 pixels tall.
    /// </summary>
    private bool windowExpand = true;
    /// <summary>
    /// AutoSaveRoutine loops while this is true, so clearing it ends the loop after the pass in
    /// progress.
    /// </summary>
    private bool autoSaveStarted = false;

    /// <summary>
    /// Set by both save coroutines for the length of a save; OnGUI draws the notification while it
    /// is true.
    /// </summary>
    [HideInInspector]
    public bool autoSaveBussy = false;

    /// <summary>
    /// Icon with the localized Saving text baked in, built once in Init.
    /// </summary>
    private Texture2D autoSaveNotification;
    /// <summary>
    /// Optional full-screen overlay drawn behind the notification; OnGUI skips it when the resource
    /// did not load.
    /// </summary>
    private Texture2D autoSaveNotificationBG;

    /// <summary>
    /// Metadata followed by the save string from the last SaveGameToStorage call, shown in the
    /// debug panel.
    /// </summary>
    private string debugSavedString;
    /// <summary>
    /// Set only when decompression succeeded, so it keeps the previous value after a failed
    /// decompression.
    /// </summary>
    private string debugLoadedString;
        
    #endregion

    #region Save and Load PlayPrefs Functions

    /// <summary>
    /// Appended to a save key to form its metadata key; for example, "saveGame_Resume" keeps its
    /// summary under "saveGame_Resume_MetaData".
    /// </summary>
    public static string MetaDataSuffix = "_MetaData";

    /// <summary>
    /// Single backup slot; SaveGameToStorage backs up into it whatever save key it is writing.
    /// </summary>
    public static string SavePackageKey_Backup = "saveGame_Backup";
    /// <summary>
    /// Key of the save that is resumed, auto-saved, manually saved and uploaded to the cloud.
    /// </summary>
    public static string SavePackageKey_Resume = "saveGame_Resume";

    /// <summary>
    /// Recovers a missing resume save from the backup, then pre-renders the notification shown
    /// while saving.
    /// </summary>
    protected override void Init()
    {
        // The save and its metadata are recovered separately, so a missing metadata file can be
        // restored even when the save itself exists.
        PersistenceHelper.RestoreBackupIfSaveGameMissing(SavePackageKey_Resume, SavePackageKey_Backup, ref ErrorLog);
        PersistenceHelper.RestoreBackupIfSaveGameMissing(SavePackageKey_Resume + MetaDataSuffix,
            SavePackageKey_Backup + MetaDataSuffix, ref ErrorLog);



        // The notification is composed from two layers: the icon at the origin, and the localized
        // Saving text offset by width/2-20 and 42. For a 200-pixel-wide icon, that places the text
        // at x = 80.
        var autoSaveComponents = new List<FlattenTextureData>();
        var savingIconText = ((Texture2D) Resources.Load("Textures/GUI/Misc/SavingNotification"));
        autoSaveComponents.Add(new FlattenTextureData(0, 0, savingIconText));

        // S - A - V -  I - N - G
        autoSaveComponents.Add(new FlattenTextureData(savingIconText.width/2-20, 42,
                    DictionaryDeserializer.GetText("Saving", true), Color.white, LCFont.Noa, LCFontSize._32, TextAnchor.LowerCenter,
                    -1, false));

        // Flattening both layers into one icon-sized texture lets OnGUI draw the notification with
        // a single DrawTexture call.
        autoSaveNotification = GRPCore.Instance.textureUtility.FlattenTexture(savingIconText.width, savingIconText.height,
                                                                          autoSaveComponents.ToArray());

        autoSaveNotificationBG = (Texture2D) Resources.Load("Textures/GUI/Misc/SavingNotificationBG");
    }

    void OnApplicationQuit()
    {
        // Sent on every quit, including quits outside the game scene.
        AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Game close");
        if (SaveOnExitEnabled && GRPCore.Instance.sceneTransitionManager.currentScene ==
                                 SceneTransitionManager.GameScene.gameScene)
        {
            // isFirstTime stays true until a resume save exists, so these lifecycle hooks only
            // overwrite an existing save and never create the first one.
            if (!isFirstTime)
            {
                SaveGameToStorage(SavePackageKey_Resume, "App quit");
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Pause and focus events are ignored in the editor, while the quit hook still saves there.
        if (Application.isEditor)
        {  
            return;
        }

        if (SaveOnExitEnabled && GRPCore.Instance.sceneTransitionManager.currentScene ==
                                 SceneTransitionManager.GameScene.gameScene)
        {
            if (!isFirstTime)
            {
                // Saves only on entering pause, not on resuming.
                if (pause)
                {
                    SaveGameToStorage(SavePackageKey_Resume, "App pause");
                }                
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (Application.isEditor)
        {
            return;
        }
        // Sent on every focus change outside the editor, whether focus is gained or lost.
        AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Startup game");
        if (SaveOnExitEnabled && GRPCore.Instance.sceneTransitionManager.currentScene ==
                                 SceneTransitionManager.GameScene.gameScene)
        {
            if (!isFirstTime)
            {
                // Saves only when focus is lost.
                if (!focus)
                {
                    SaveGameToStorage(SavePackageKey_Resume, "App focus");
                }
            }
        }
    }

    /// <summary>
    /// True when no resume save exists in the persistent data path.
    /// </summary>
    public bool isFirstTime
    {
        get { return !PersistenceHelper.CheckPersistentDataPath(SavePackageKey_Resume); }
    }

    #endregion

    [ContextMenu("DebugAutoSave")]
    private void DebugAutoSave()
    {
        // Starts one pass with no initial wait. The pass enters its loop only if autoSaveStarted
        // is already true, and clearing the flag here ends that loop, and the loop of any running
        // StartAutoSave coroutine, once the current pass finishes.
        StartCoroutine("AutoSaveRoutine", 0);
        autoSaveStarted = false;
    }

    // Auto Save

    public void StartAutoSave()
    {
        // Prevents a second call from starting a parallel loop.
        if (autoSaveStarted) return;        
        autoSaveStarted = true;
        StartCoroutine("AutoSaveRoutine", AutoSaveInterval);
    }

    public void StopAutoSave()
    {
        if (!autoSaveStarted)
        {
            return;
        }
        autoSaveStarted = false;
        // Stopping by name works because StartAutoSave started the coroutine by name; a save
        // already running is cut off at its next yield.
        StopCoroutine("AutoSaveRoutine");
    }

    /// <summary>
    /// Each pass waits the interval, checks the auto-save setting, waits until nothing blocks a
    /// save, then locks the game, saves to the resume key and unlocks it.
    /// </summary>
    private IEnumerator AutoSaveRoutine(float intervalSeconds)
    {
        while (autoSaveStarted)
        {
            // A zero interval, as passed by DebugAutoSave, skips the wait entirely.
            if (intervalSeconds > 0)
            {
                yield return new WaitForSeconds(intervalSeconds);                
            }

            // Skip if autosave settings == off
            if (!Settings.GetBoolValue(Settings.AutoSaveKey))
            {
                // With auto-save switched off in Settings, the pass is skipped and the loop waits
                // another interval.
                continue;
            }

            // Wait till no popups are visible
            if (FlyAirplane.minigameEnabled) // Minigame
            {
                // Each gate yields one frame at a time until its condition clears; the gates are
                // checked one after another, minigame first.
                while (FlyAirplane.minigameEnabled)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // The store popup and timeline screen gates are checked only when a HUD manager
            // exists.
            if (AMCore.Instance.hudManager != null) // HUD
            {
                if (AMCore.Instance.hudManager.storePopup.isCreated)
                {
                    while (AMCore.Instance.hudManager.storePopup.isCreated)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                if (AMCore.Instance.hudManager.timelineScreen.visible) // Game Layers
                {
                    while (AMCore.Instance.hudManager.timelineScreen.visible)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            // Waits out a game layer transition, if a layer manager exists.
            if (AMCore.Instance.gameLayerManager != null && AMCore.Instance.gameLayerManager.transitionBusy)
            {
                while (AMCore.Instance.gameLayerManager.transitionBusy)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Don't do autosave while unloading stuff (It can hack the notification pop-up behind the loading screen 
            if (GRPCore.Instance.memoryManager != null && GRPCore.Instance.memoryManager.isBusyCleaning)
            {
                while (GRPCore.Instance.memoryManager.isBusyCleaning)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Waiting for all Personalize items to finish downloading
            if (AMCore.Instance.store.templateHelper != null && AMCore.Instance.store.templateHelper.isBusy)
            {
                while (AMCore.Instance.store.templateHelper.isBusy)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Saves the current pause state so that the end of the pass restores it instead of
            // always resuming.
            autoSaveBussy = true;
            bool IsPaused = GameTime.IsPaused;
            GameTime.Pause();
            if (AMCore.Instance.hudManager != null)
            {
                AMCore.Instance.hudManager.DisableInput();
            }

            if (AMCore.Instance.worldInputManager != null)
            {
                AMCore.Instance.worldInputManager.DisableInput();
            }

            // Two end-of-frame waits give OnGUI a frame to draw the notification before the
            // synchronous save blocks the main thread.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // The same resume key is written on every pass, after a backup of the previous save.
            SaveGameToStorage(SavePackageKey_Resume, "Auto");

            // Keeps the notification visible and input locked for half a second after the save
            // returns.
            yield return new WaitForSeconds(0.5f);

            if (AMCore.Instance.hudManager != null)
            {
                AMCore.Instance.hudManager.EnableInput();
            }

            if (AMCore.Instance.worldInputManager != null)
            {
                AMCore.Instance.worldInputManager.EnableInput();
            }
            autoSaveBussy = false;
            // If the Game was not paused when we started. Let it resume again.
            if (!IsPaused)
            {
                GameTime.Resume();
            }
        }
    }

    //Save function for settings menu

    public void startSaveGame()
    {
        // Runs the settings-menu save as a coroutine so that it can wait for popups and
        // transitions before saving.
        StartCoroutine("saveGameRoutine");
    }

    /// <summary>
    /// Uses the same gating and lock sequence as AutoSaveRoutine, but runs once, with no interval,
    /// no auto-save setting check and no minigame gate. It saves with action "Manual".
    /// </summary>
    private IEnumerator saveGameRoutine()
    {
        if (AMCore.Instance.hudManager != null)
        {
            if (AMCore.Instance.hudManager.storePopup.isCreated)
            {
                while (AMCore.Instance.hudManager.storePopup.isCreated)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            if (AMCore.Instance.hudManager.timelineScreen.visible)
            {
                while (AMCore.Instance.hudManager.timelineScreen.visible)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        if (AMCore.Instance.gameLayerManager != null && AMCore.Instance.gameLayerManager.transitionBusy)
        {
            while (AMCore.Instance.gameLayerManager.transitionBusy)
            {
                yield return new WaitForEndOfFrame();
            }
        }


        // Don't do autosave while unloading stuff (It can hack the notification pop-up behind the loading screen 
        if (GRPCore.Instance.memoryManager != null && GRPCore.Instance.memoryManager.isBusyCleaning)
        {
            while (GRPCore.Instance.memoryManager.isBusyCleaning)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // Waiting for all Personalize items to finish downloading
        if (AMCore.Instance.store.templateHelper != null && AMCore.Instance.store.templateHelper.isBusy)
        {
            while (AMCore.Instance.store.templateHelper.isBusy)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        autoSaveBussy = true;
        // IsPaused is only logged here; this routine calls GameTime.Resume at the end whatever the
        // earlier state was.
        bool IsPaused = GameTime.IsPaused;
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("[Saving...] Is the game paused? " + IsPaused);
        }
        GameTime.Pause();
        if (AMCore.Instance.hudManager != null)
        {
            AMCore.Instance.hudManager.DisableInput();
        }

        if (AMCore.Instance.worldInputManager != null)
        {
            AMCore.Instance.worldInputManager.DisableInput();
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        SaveGameToStorage(SavePackageKey_Resume, "Manual");

        yield return new WaitForSeconds(0.5f);

        if (AMCore.Instance.hudManager != null)
        {
            AMCore.Instance.hudManager.EnableInput();
        }

        if (AMCore.Instance.worldInputManager != null)
        {
            AMCore.Instance.worldInputManager.EnableInput();
        }
        autoSaveBussy = false;
        GameTime.Resume();
    }

    /// <summary>
    /// Finds every active component of type T in the scene and destroys the GameObject that holds
    /// it.
    /// </summary>
    private void RemoveComponentsOfType<T>() where T : Component
    {
        T[] components = (T[])FindObjectsOfType(typeof(T));
        foreach (T component in components)
        {
            // Destroys the whole GameObject, with its other components and children, not just the
            // component.
            Destroy(component.gameObject);
        }
    }

    // Cloud saving
    public void SaveGameToCloud()
    {
        // Starts the upload coroutine; the call returns before anything is sent.
        StartCoroutine(SaveGameToCloudOverTime());
    }

    /// <summary>
    /// Uploads the stored resume save and then its metadata through gigya events, each only when
    /// data exists, the user is logged in and the internet is reachable.
    /// </summary>
    private IEnumerator SaveGameToCloudOverTime()
    {
        // Starts a full cleanup that runs over time, then waits frame by frame until it finishes
        // before reading storage.
        GRPCore.Instance.memoryManager.PerformCleanupOverTime_Full(false);
        while (GRPCore.Instance.memoryManager.isBusyCleaning)
        {
            yield return new WaitForEndOfFrame();
        }


        string saveKey = SavePackageKey_Resume;
        string metaKey = saveKey + MetaDataSuffix;

        object byteArrayObject = null;
        // Reads the bytes as stored, still CLZF-compressed. SaveGigyaBase64String writes such
        // bytes back without recompressing, so the round trip keeps the same format.
        PersistenceHelper.LoadFromPersistentDataPath(saveKey, out byteArrayObject, true);
        // The metadata step below checks the login and reachability conditions again on its own,
        // so the save can be sent while the metadata is not.
        if (byteArrayObject != null && GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn &&
            InternetConnectivityChecker.InternetReachable)
        {
            // Base64 turns the compressed bytes into text that can travel as an event payload.
            string base64 = Convert.ToBase64String((Byte[]) byteArrayObject);
            if (DebugMaster.LOGS_LEVEL >= 2) {Debug.LogWarning("UPLOADING SAVEGAME (" + saveKey + ")!\n\n" + base64);}
            GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.SaveGame, base64);
        }

        yield return new WaitForEndOfFrame();

        byteArrayObject = null;
        // The metadata is sent one frame and one second after the save.
        yield return new WaitForSeconds(1f);

        string MetaloadString = null;
        object boxedString = null;
        // Metadata is stored as an XML string and read with the flag false, whereas the compressed
        // save uses true.
        PersistenceHelper.LoadFromPersistentDataPath(metaKey, out boxedString, false);
        MetaloadString = (string) boxedString;
        if (MetaloadString != null && MetaloadString != string.Empty && GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn &&
            InternetConnectivityChecker.InternetReachable)
        {
            GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.SaveMetaData, MetaloadString);
        }
    }

    /// <summary>
    /// Writes a save and metadata received as strings to storage. The save must be base64 of the
    /// compressed bytes, as produced by SaveGameToCloudOverTime, and the metadata goes under
    /// saveKey plus the suffix.
    /// </summary>
    public void SaveGigyaBase64String(string gigyaSaveString, string gigyaMetaString, string saveKey)
    {
        if (DebugMaster.LOGS_LEVEL >= 2)
        {
            Debug.LogWarning("Saving Cloud game to storage device.");
        }

        var metaKey = saveKey + MetaDataSuffix;
        try
        {
            // Decoding comes first, so an invalid base64 string throws before either file is
            // written, and the exception is only logged.
            Byte[] byteArray = Convert.FromBase64String(gigyaSaveString);
            PersistenceHelper.SaveToPersistentDataPath(saveKey, byteArray);
            PersistenceHelper.SaveToPersistentDataPath(metaKey, gigyaMetaString);
        }
        catch (Exception e)
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("Cannot save game:\n" + e.Message + "\n" + e.StackTrace + "\n" + e.Data);
        }
    }

    /// <summary>
    /// Cleans memory, saves scores, backs up the current save, packages the new save and metadata,
    /// and writes both only if both are non-empty. The action string labels the analytics event.
    /// </summary>
    public void SaveGameToStorage(string saveKey, string action = "Auto")
    {
        AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Save", action);

        // Uses an instant full cleanup, unlike the cloud upload, which runs its cleanup over time.
        GRPCore.Instance.memoryManager.PerformCleanupInstant_Full(false);
        try
        {
            // Score saving failures are logged and do not stop the game save.
            ScoreManager.Instance.saveData();
        }
        catch (Exception e)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                Debug.LogError(e.Message + e.StackTrace);
            }
        }
        // Start time for the timing event below, in seconds since startup.
        var currentTime = Time.realtimeSinceStartup;
        var metaKey = saveKey + MetaDataSuffix;

        // Copies the current save and metadata into the backup slot before anything new is
        // written, so that PackageSaveGame and LoadSaveGameFromStorage can restore the previous
        // state.
        PersistenceHelper.MakeBackup(saveKey, SavePackageKey_Backup, ref ErrorLog);
        PersistenceHelper.MakeBackup(metaKey, SavePackageKey_Backup + MetaDataSuffix, ref ErrorLog);

        // PackageSaveGame returns null on failure, while PackageMetaData is not wrapped and its
        // exceptions reach the caller.
        var saveGameString = PackageSaveGame();
        var saveGameMetaData = PackageMetaData();

        debugSavedString = saveGameMetaData + "\n\n" + saveGameString;

        // Reports the elapsed seconds, measured from before the backups and covering both
        // packaging steps.
        AnalyticsBinding.doTimingEvent(AnalyticsEventTypes.ResourcesTime, ((Time.realtimeSinceStartup - currentTime)),
            "Time to save game");

        if (debugSavegameString && DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("Saved String:\n" + saveGameString);
        }

        // Writes happen only if both strings are non-empty, so a failed package leaves storage as
        // the backup and restore steps left it.
        if (saveGameString != null && saveGameString != string.Empty && saveGameMetaData != null &&
            saveGameMetaData != string.Empty)
        {
            currentTime = Time.realtimeSinceStartup;
            // Only the save string is compressed; the metadata is stored as plain XML so that it
            // can be read without decompression.
            var bytes = CLZF.CompressStringToBytes(saveGameString);
            currentTime = Time.realtimeSinceStartup;
            PersistenceHelper.SaveToPersistentDataPath(saveKey, bytes);
            PersistenceHelper.SaveToPersistentDataPath(metaKey, saveGameMetaData);
        }
        else if (DebugMaster.LOGS_LEVEL >= 1)
        {
            Debug.LogError("String saved is null or metadata is null");
        }
    }

    /// <summary>
    /// Wraps ExecutePackageSaveGame. Any exception is appended to ErrorLog, the backups are
    /// restored, and the outcome is reported to analytics.
    /// </summary>
    private string PackageSaveGame()
    {
        try
        {
            return ExecutePackageSaveGame();
        }
        catch (Exception e) // Catch Savegame Data if Something goes Wrong!
        {
            ErrorLog += "PackageAndSaveGame ERROR!\n" + e.Message + e.StackTrace;

            // When the resume key is being saved, the backup made moments earlier in
            // SaveGameToStorage holds that key's previous data, so the restore puts that data
            // back.
            if (RestoreBackups())
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[PackageSaveGame] (RESTORED): " + e.Message);
                if (DebugMaster.LOGS_LEVEL >= 1)
                {
                    Debug.LogError("Restored " + ErrorLog);
                }
            }
            else
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[PackageSaveGame] (RESTORE FAILED): " + e.Message);
                if (DebugMaster.LOGS_LEVEL >= 1)
                {
                    Debug.LogError("Not restored! " + ErrorLog);
                }
            }
        }
        // Null tells SaveGameToStorage to write nothing.
        return null;
    }

    /// <summary>
    /// True only if both restores succeed. Because of &amp;&amp;, the metadata restore is skipped
    /// when the save restore fails.
    /// </summary>
    private bool RestoreBackups()
    {
        return
                PersistenceHelper.RestoreBackup(SavePackageKey_Resume, SavePackageKey_Backup, ref ErrorLog)
                && PersistenceHelper.RestoreBackup(SavePackageKey_Resume + MetaDataSuffix,
                        SavePackageKey_Backup + MetaDataSuffix, ref ErrorLog);
    }

    // Second phase of packaging and saving the game, so we can catch all exceptions for this part of the save game sequence
    private string ExecutePackageSaveGame()
    {
        // Resetting here also discards what MakeBackup appended moments before, so after a save
        // ErrorLog holds only this attempt and any later restore messages.
        ErrorLog = "[SAVEGAME LOG]\n"; // Reset ErrorLog
        ErrorLog += " -- start packaging SaveGamePackage-data.\n";

        SaveGamePackage package = new SaveGamePackage();   

        // AMCore.SetDirty is called when any of the three core references is missing. The package
        // is then filled anyway: era falls back to Pioneers and optional parts become null.
        // worldData is dereferenced next, so if it is still null the NullReferenceException is
        // caught by PackageSaveGame.
        if (AMCore.Instance.worldData == null || AMCore.Instance.gameLayerManager == null || AMCore.Instance.objectiveManager == null)
        {
            AMCore.SetDirty();
        }
        package.GameTime = GameTime.GlobalGameTime;   
        package.currentEra = AMCore.Instance.gameLayerManager != null ? AMCore.Instance.gameLayerManager.currentEra : Era.Pioneers;
        package.worldData = AMCore.Instance.worldData;
        package.worldData.PerformAllStatemachineMaintenance();
        package.inventoryData = AMCore.Instance.inventoryData;
        package.objectives = AMCore.Instance.objectiveManager != null ? AMCore.Instance.objectiveManager.GetSaveData() : null;
        package.historyData = AMCore.Instance.historyManager != null ? AMCore.Instance.historyManager.SaveDataWithOnlyCurrentFlights() : null;
        package.worldEvents = AMCore.Instance.worldEvents.manager != null ? AMCore.Instance.worldEvents.manager.GetSaveData() : null;
        package.purchaseHistory = AMCore.Instance.store.manager != null ? AMCore.Instance.store.manager.BoughtItems : null;

        ErrorLog += "       Done packaging SaveGamePackage-data.\n";
        
        
        // Start Serializing
        var timer = Time.realtimeSinceStartup;
        ErrorLog += " -- start packaging persist data.\n";
        // Two stages are used: the package is first encoded into a PersistDataPackage, then
        // serialized to XML.
        JalteVex.Garvavik.PersistDataPackage persistSaveGame = PersistableDataEncoder.EncodeDataPackage(package, includeProperties);
        // Elapsed seconds are multiplied by 1000, so 0.012 seconds is logged as 12 ms.
        ErrorLog += "       Done packaging persist data ( in: " +
                    (Time.realtimeSinceStartup - timer)*1000 + " ms).\n";

        // Start Serializing
        timer = Time.realtimeSinceStartup;
        ErrorLog += " -- start serializing packaged-data.\n";
        // This XML string is what SaveGameToStorage compresses and stores.
        string saveGameString = XmlPackageSerializer.SerializeDataPackage(persistSaveGame);
        ErrorLog += "       Done serializing packaged-data ( in: " +
                    (Time.realtimeSinceStartup - timer) * 1000 + " ms).\n";

        // The intermediate package is disposed once the string has been produced.
        persistSaveGame.Dispose();
        return saveGameString;
    }

    /// <summary>
    /// Decompresses and decodes the stored save, then applies it to the live managers. On failure
    /// it restores the backup and retries once.
    /// </summary>
    public void LoadSaveGameFromStorage(string saveKey)
    {
        AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Loading game");


        object boxedByteArray = null;
        // The bytes are read with the flag true, matching the compressed format written by
        // SaveGameToStorage.
        PersistenceHelper.LoadFromPersistentDataPath(saveKey, out boxedByteArray, true);

        var saveGameString = "";
        bool failed = false;
        try
        {
            // Any decompression exception marks the load as failed, which leads to the backup
            // restore below.
            saveGameString = CLZF.DecompressBytesToString((Byte[]) boxedByteArray);
        }
        catch (Exception e)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                Debug.LogError("LoadSaveGameFromStorage ERROR:\n" + e.Message + e.StackTrace);
            }
            failed = true;
        }

        if (!failed)
        {
            if (debugSavegameString && DebugMaster.LOGS_LEVEL >= 3)
            {
                Debug.Log("Loaded savegame string:\n" + saveGameString);
            }
            debugLoadedString = saveGameString;

            // An empty decompressed string is neither applied nor treated as a failure, so no
            // backup restore happens.
            if (saveGameString != null && saveGameString != string.Empty)
            {
                var saveGameData = UnpackSaveGameString(saveGameString);
                if (saveGameData != null)
                {
                    // Game time, era, purchase history and world data are set directly. Inventory,
                    // world events and objectives then go through calls that report errors; each
                    // error is logged and sent to analytics, and loading continues with the next
                    // part.
                    GameTime.SetGlobalGameTime(saveGameData.GameTime);

                    AMCore.Instance.gameLayerManager.currentEra = saveGameData.currentEra;
                    AMCore.Instance.store.manager.BoughtItems = saveGameData.purchaseHistory;
                    AMCore.Instance.worldData.SetSaveData(saveGameData.worldData);

                    string unpackError;
                    // Inventory is migrated field by field into the existing inventoryData object
                    // instead of being replaced.
                    if (!PersistenceHelper.MigrateSavableFields(saveGameData.inventoryData, AMCore.Instance.inventoryData, false, out unpackError))
                    {
                        if (DebugMaster.LOGS_LEVEL >= 1)
                        {
                            Debug.LogError("Migrate INVENTORY Error : " + unpackError);
                        }
                        AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[LoadSaveGameFromStorage] Migrate INVENTORY Error: " + unpackError);
                    }

                    // A missing world events manager is reported as a load error as well.
                    if ((AMCore.Instance.worldEvents.manager == null ||
                        !AMCore.Instance.worldEvents.manager.SetSaveData(saveGameData.worldEvents, out unpackError)))
                    {
                        if (DebugMaster.LOGS_LEVEL >= 1)
                        {
                            Debug.LogError("WorldEventManager SetSaveData Error : " + unpackError);
                        }
                        AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[LoadSaveGameFromStorage] WorldEventManager SetSaveData Error: " + unpackError);
                    }

                    if (!AMCore.Instance.objectiveManager.SetSaveData(saveGameData.objectives, out unpackError))
                    {
                        if (DebugMaster.LOGS_LEVEL >= 1)
                        {
                            Debug.LogError("ObjectiveManager SetSaveData Error : " + unpackError);
                        }
                        AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[LoadSaveGameFromStorage] ObjectiveManager SetSaveData Error: " + unpackError);
                    }
                    // Disposed only after every part has been handed to its manager.
                    saveGameData.Dispose();
                }
                else
                {
                    // We don't have valid savedata!!!! RESTORE BACKUP!!! FROM BACKUP -> BACK TO RESUME
                    if (DebugMaster.LOGS_LEVEL >= 1)
                    {
                        Debug.LogError("saveGameData == null!\n" + ErrorLog);
                    }

                    // Null means UnpackSaveGameString caught an exception; this is treated like a
                    // decompression failure.
                    failed = true;
                }
            }
        }

        // dataHasBeenRestored limits recovery to one restore and retry. The recursive call runs
        // with the flag set, so a second failure reaches the totally failed branch instead of
        // restoring again.
        if (failed)
        {
            if (!dataHasBeenRestored)
            {
                if (RestoreBackups())
                {
                    if (DebugMaster.LOGS_LEVEL >= 1)
                    {
                        Debug.LogError("saveGameData == null! Backup restored! - Retry loading!\n" + ErrorLog);
                    }

                    AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[LoadSaveGameFromStorage] saveGameData == null! Backup restored! - Retry loading: " + ErrorLog);
                    dataHasBeenRestored = true;
                    LoadSaveGameFromStorage(saveKey);
                }
                else
                {
                    if (DebugMaster.LOGS_LEVEL >= 1)
                    {
                        Debug.LogError("saveGameData == null! restore Failed!!\n" + ErrorLog);
                    }
                    AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[LoadSaveGameFromStorage] saveGameData == null! Backup restored! - Restore failed! " + ErrorLog);
                    // Cleared on final failures so that a later load may attempt a restore again.
                    dataHasBeenRestored = false;
                }
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                {
                    Debug.LogError("Loading totaly failed!!! \n" + ErrorLog);
                }
                AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[LoadSaveGameFromStorage] Loading totaly failed! " + ErrorLog);
                dataHasBeenRestored = false;
            }
        }
    }

    /// <summary>
    /// Guards the single restore-and-retry in LoadSaveGameFromStorage; it is set before the retry
    /// and cleared when loading finally fails.
    /// </summary>
    private bool dataHasBeenRestored;

    /// <summary>
    /// Deserializes the XML into a PersistDataPackage and decodes it into a SaveGamePackage. Any
    /// exception is appended to ErrorLog, logged, sent to analytics and turned into null.
    /// </summary>
    private SaveGamePackage UnpackSaveGameString(string saveString)
    {
        try
        {
            PersistDataPackage package  = XmlPackageSerializer.DeserializeDataPackage(saveString);
            SaveGamePackage returnPackage = (SaveGamePackage) PersistedDataDecoder.DecodeDataPackage(package);
            package.Dispose();
            return returnPackage;
        }
        catch (Exception e)
        {
            ErrorLog += "UnpackSaveGameString ERROR!\n" + e.Message + e.StackTrace;
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                Debug.LogError("Savegame corrupted " + ErrorLog);
            }
            AnalyticsBinding.doEvent(AnalyticsEventTypes.Error, "[UnpackSaveGameString] Savegame corrupted: " + ErrorLog);
        }

        return null;
    }

    // For the Cloud
    private SaveGamePackage GetPackageFromStorage(string saveKey)
    {
        // Decodes the stored save without applying it. Any decompression or decoding failure gives
        // null, and no backup restore is attempted.
        object boxedByteArray = null;
        PersistenceHelper.LoadFromPersistentDataPath(saveKey, out boxedByteArray, true);

        string saveGameString = null;
        try
        {
            saveGameString = CLZF.DecompressBytesToString((Byte[]) boxedByteArray);
            if (saveGameString != null && saveGameString != string.Empty)
            {
                return UnpackSaveGameString(saveGameString);
            }
        }
        catch (Exception e)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                Debug.LogError("GetPackageFromStorage ERROR:\n" + e.Message + e.StackTrace);
            }
        }
        return null;
    } 

    /// <summary>
    /// Returns null when the metadata string for the key is null or empty; UnpackMetaData errors
    /// are passed to the caller.
    /// </summary>
    public SaveGameMetaData GetSaveGameMetaData (string saveKey)
    {
        var metaKey = saveKey + MetaDataSuffix;

        string MetaloadString = null;
        object boxedString = null;
        PersistenceHelper.LoadFromPersistentDataPath(metaKey, out boxedString, false);
        MetaloadString = (string)boxedString;
        if (MetaloadString != null && MetaloadString != string.Empty)
        {
            return UnpackMetaData(MetaloadString);
        }
        return null;
    }

    /// <summary>
    /// Builds the small XML summary stored next to each save, so save details can be shown without
    /// decompressing and decoding the full save.
    /// </summary>
    private string PackageMetaData()
    {
        SaveGameMetaData metaData = new SaveGameMetaData();

        metaData.Credits = AMCore.Instance.inventoryData.Credits;
        metaData.UnixTime = PersistenceHelper.GetUnixTimeStamp();
        metaData.GlobalGameTime = GameTime.GlobalGameTime;

        // Year keeps its default value when there is no current objective.
        var currentObjective = AMCore.Instance.objectiveManager.getCurrentObjective();
        if (currentObjective != null)
        {
            metaData.Year = currentObjective.year;
        }
        // Only airports with Owned set are listed, by key.
        var unlockedAirports = AMCore.Instance.worldData.airports.FindAll(item => item.Owned);
        metaData.UnlockedAirports = new string[unlockedAirports.Count];
        for (int i = 0; i < unlockedAirports.Count; i++)
        {
            metaData.UnlockedAirports[i] = unlockedAirports[i].Key;
        }

        // These counts include every plane, while planeMetaData below holds only keys found in the
        // shared airplane info.
        metaData.AmountOfInventoryAirplanes = AMCore.Instance.inventoryData.Airplanes.Count;
        metaData.AmountOfWorldAirplanes = AMCore.Instance.worldData.airplanes.Count;

        // Planes are grouped by key across inventory and world. For example, inventory keys A and
        // A plus world key B give two entries, A with 2 planes and B with 1.
        var planes = new List<PlaneMetaData>();
        foreach (var plane in AMCore.Instance.inventoryData.Airplanes)
        {
            addPlaneMetaData(plane, ref planes);
        }
        foreach (var plane in AMCore.Instance.worldData.airplanes)
        {
            addPlaneMetaData(plane.Key, ref planes);
        }

        metaData.planeMetaData = planes;

        return XmlPackageSerializer.SerializeSingleObject(metaData);
    }

    /// <summary>
    /// Increments the count of an existing entry for the key, or adds a new entry with count 1 that
    /// copies capacity, name, range and speed class from the shared airplane info.
    /// </summary>
    private void addPlaneMetaData(string key, ref List<PlaneMetaData> planeMetaData)
    {
        var planeData = planeMetaData.Find(item => item.planeKey == key);
        if (planeData != null) // Already in a list
        {
            planeData.numberOfPlanes++;
        }
        else
        {
            // Keys with no shared info entry are dropped and not counted.
            var airplaneShare = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(item => item.Key == key);
            if (airplaneShare != null) // and is not null - add it to the list
            {
                var newPlaneMetaData = new PlaneMetaData();
                newPlaneMetaData.numberOfPlanes = 1;
                newPlaneMetaData.numberOfSeats = airplaneShare.Capacity;
                newPlaneMetaData.planeKey = key;
                newPlaneMetaData.planeName = airplaneShare.FullName;
                newPlaneMetaData.range = airplaneShare.RangeClass;
                newPlaneMetaData.speed = airplaneShare.SpeedClassification;
                planeMetaData.Add(newPlaneMetaData);
            }
        }
    }

    /// <summary>
    /// Not wrapped in a try, so deserialization errors reach the caller.
    /// </summary>
    public SaveGameMetaData UnpackMetaData(string dataString)
    {
        return XmlPackageSerializer.DeserializeSingleObject<SaveGameMetaData>(dataString);
    }

    /// <summary>
    /// Draws the debug panel when enabled, and the saving notification while a coroutine save is
    /// running.
    /// </summary>
    void OnGUI()
    {
        if (showDebugControls)
        {
            DrawDebugControlls();
        }

        if (autoSaveBussy && autoSaveNotification != null)
        {
            GUI.depth = AutoSaveGUIDepth;
            if (autoSaveNotificationBG != null)
            {
                // The background stretches over the whole screen, behind the icon.
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), autoSaveNotificationBG);
            }

            // Anchored 220 pixels from the right and 75 from the bottom at the texture's own size;
            // on a 1920x1080 screen its top-left corner is at (1700, 1005).
            GUI.DrawTexture(
                    new Rect(Screen.width - 220, Screen.height - 75, autoSaveNotification.width,
                            autoSaveNotification.height), autoSaveNotification);
        }
    }

    /// <summary>
    /// Draws a collapsible panel with three scrolling columns, each with a copy-to-clipboard
    /// button.
    /// </summary>
    private void DrawDebugControlls()
    {     
        GUI.depth = guiDebugDepth;

        float y = 250.0f;
        // The panel starts 250 pixels down and, when expanded, leaves 50 pixels free at the
        // bottom; on a 1080-pixel screen it is 780 pixels tall.
        Rect areaRect = new Rect(10.0f, y, Screen.width - 20, windowExpand ? Screen.height - 300 : 60);

        GUI.Box(areaRect, string.Empty);
        GUILayout.BeginArea(areaRect);

        GUILayout.BeginVertical();

        if (GUILayout.Button(windowExpand ? "collapse" : "expand"))
        {
            windowExpand = !windowExpand;
        }

        if (windowExpand)
        {
            GUILayout.BeginHorizontal();

            // Each column is a third of the panel width: last saved string, last loaded string,
            // then error logs.
            saveScroll = GUILayout.BeginScrollView(saveScroll, GUILayout.Width(areaRect.width / 3));
            if (debugSavedString != null)
            {
                GUILayout.BeginVertical();
                if (GUILayout.Button("copy to clipboard"))
                {
                    SetClipboardString(debugSavedString);
                }
                GUILayout.Label(debugSavedString, GUILayout.Width(areaRect.width / 3));
                GUILayout.EndVertical();
            }
            GUILayout.EndScrollView();

            loadScroll = GUILayout.BeginScrollView(loadScroll, GUILayout.Width(areaRect.width / 3));
            if (debugLoadedString != null)
            {
                GUILayout.BeginVertical();
                if (GUILayout.Button("copy to clipboard"))
                {
                    SetClipboardString(debugLoadedString);
                }
                GUILayout.Label(debugLoadedString, GUILayout.Width(areaRect.width / 3));
                GUILayout.EndVertical();
            }
            GUILayout.EndScrollView();

            catchErrorScroll = GUILayout.BeginScrollView(catchErrorScroll, GUILayout.Width(areaRect.width / 3));
            // The copied text joins this manager's log with the static logs of the encoder and the
            // decoder, while the label below shows only ErrorLog.
            string logString = ErrorLog;
            logString += "\nn--------------------------------------------\n\n";
            logString += PersistableDataEncoder.ErrorLog;
            logString += "\nn--------------------------------------------\n\n";
            logString += PersistedDataDecoder.ErrorLog;
            if (logString != null)
            {
                GUILayout.BeginVertical();
                if (GUILayout.Button("copy to clipboard"))
                {
                    SetClipboardString(logString);
                }
                GUILayout.Label(ErrorLog, GUILayout.Width(areaRect.width / 3));
                GUILayout.EndVertical();
            }
            GUILayout.EndScrollView();


            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();

        GUILayout.EndArea();
    }

    #region Editor Debug buttons

    /// <summary>
    /// Selecting all text in a throwaway TextEditor and calling Copy places the text on the system
    /// clipboard.
    /// </summary>
    private void SetClipboardString(string text)
    {
        TextEditor textEditor = new TextEditor();
        textEditor.content = new GUIContent(text);
        textEditor.SelectAll();
        textEditor.Copy();
    }

    [ContextMenu("VAULT: Tell me whats wrong")]
    private void CheckSaveData()
    {
    }

    /// <summary>
    /// The report is logged only at log level 3 or higher.
    /// </summary>
    [ContextMenu("VAULT: Log all values")]
    private void LogVaultValues()
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("SaveGameManager::LogVaultValues: " + ShadowVariableVault.Instance.GetStatusReport());
        }
    }

    [ContextMenu("VAULT: Reset it")]
    private void ResetSaveData()
    {
        if (DebugMaster.LOGS_LEVEL >= 2)
        {
            Debug.LogWarning("Reset savedata");
        }
        // The vault is reset, then the resume save is overwritten immediately, with the previous
        // save backed up first.
        ShadowVariableVault.Instance.Reset();
        SaveGameToStorage(SavePackageKey_Resume, "Reset");
    }

    #endregion
}
