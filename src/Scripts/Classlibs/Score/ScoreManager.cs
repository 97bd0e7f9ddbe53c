/*
 * Tracks the player's per-action scores, turns game events into points and achievement ranks, and
 * keeps the data in step with an encrypted local save and a Gigya account. Event handlers change a
 * ScoreData record's current value, and checkScore lifts its high, recomputes the weighted total
 * from ScoreContent, raises OnTotalScoreChanged and may open a popup for friends just passed. The
 * shared Instance needs Start called once to hook its events; after that each populated world arms
 * the passenger listener and records a login, and its destruction disarms them. A successful login
 * fetches the server's actions, which mergeActionlists combines with local highs before sending
 * missing counts back as actions and saving the result locally and to the server.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class ScoreManager
{
    // Result should be multiplied by these multipliers (defined on the server)
    public static int neededMoneyForPoints = 10000;
    /// <summary>
    /// Passengers per passengers_flown point. It must stay above zero: OnPassengerStateChanged
    /// subtracts it in a loop until the buffer falls below it, and subtracting zero would never end
    /// that loop.
    /// </summary>
    public static int neededPassengersForPoints = 1000;
    /// <summary>
    /// Buildings per buildings_bought point; buildingPlaced adds one point and empties the buffer
    /// each time the buffer reaches this count.
    /// </summary>
    public static int neededBuildingsForPoints = 20;

    /// <summary>
    /// Set by totalScoreUpdate on any change to the total and cleared at the end of
    /// mergeActionlists, so it tells whether the total moved since the last merge with the server.
    /// </summary>
    public bool scoreChangedSinceLastSync = false;

    public ScoreSaveData scoreSaveData;
    public delegate void ScoreChangeEvent(int newScore);
    /// <summary>
    /// Static, so listeners attach without an instance; each call passes the weighted total from
    /// getTotalHighScore, not the single score that changed.
    /// </summary>
    public static ScoreChangeEvent OnTotalScoreChanged;

    // Key used for Gigya
    string scoreKeyString = "userScoresDataAndroid";

    /// <summary>
    /// Rank thresholds per achievement, replaced in Start by the matching ranksByPoints when
    /// achievement content has them. The loops that use them expect ascending order:
    /// checkLoginTimes stops at the first unmet rank, and the last element caps how many login
    /// dates are kept.
    /// </summary>
    int[] loginAchievementBy = { 5, 10, 15 };
    int[] hoopsAchievementBy = { 50, 100, 500 };
    int[] friendsAchievementBy = { 10, 50, 100 };

    #region constants - building categories, building types

    /// <summary>
    /// Used both for writing in saveData and for reading in loadData, so the two stay paired.
    /// </summary>
    private static string SavePackageKey_Score = "score_data"; // Save key. If changed saves will be lost

    // Offline building types
    // These are offline definitions of building categories
    // Do not change the values below! If updated, make sure server puts new types in AviationEmpireManager - getBuildingTypeOptions
    public static int buildingCategoryOneMaxValue = 3400;
    public static int buildingCategoryTwoMaxValue = 8000;

    // houses, etc
    private const string TYPE_ONE = "buildTypeOne";
    // Bigger buildings, airport markets etc.
    private const string TYPE_TWO = "buildTypeTwo";
    // Buildings which require another building to be connected to work
    private const string TYPE_THREE = "buildTypeThree";
    #endregion

    ScoreManagerHelper helper;

    ScoreData currentSyncingScore;

    bool savingEmptyForDebug = false;

    /// <summary>
    ///  Is a sync currently going on?
    ///  </summary>
    public bool _syncBusy;
    /// <summary>
    /// True from the moment mergeActionlists hands actions to the helper until the helper reports
    /// back through OnSyncComplete.
    /// </summary>
    public bool syncBusy { get { return _syncBusy; } }

    ScoreSaveData scoreFromServer;

    static ScoreManager _instance;

    public ScoreManager()
    {
    }

    /// <summary>
    /// Lazily creates the one shared instance with empty save data. It does not call Start, so no
    /// events are hooked and no helper exists until Start runs once.
    /// </summary>
    public static ScoreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ScoreManager();
                _instance.init();
            }
            return _instance;
        }
    }

    private void init()
    {
        scoreSaveData = new ScoreSaveData();
    }

    /// <summary>
    /// Subscribes to Gigya responses and check-in completion, loads rank thresholds, arms the
    /// world-dependent listeners either now or once the world is populated, then creates the helper
    /// object.
    /// </summary>
    public void Start()
    {
        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += handleGigyaResponse;
        GRPCore.Instance.blueSquareManager.OnCheckinComplete += onCheckinCompleet;

        AC = new AchievementContent();

        // Each lookup is optional; when an id is missing from the achievement content, the default
        // array declared with the field stays in use.
        AchievementVisualData profile = AC.achievementVisuals.Find(item => item.id == "in_a_row_logins");
        if (profile != null)
            loginAchievementBy = profile.ranksByPoints;
        profile = AC.achievementVisuals.Find(item => item.id == "hoops_cleared");
        if (profile != null)
            hoopsAchievementBy = profile.ranksByPoints;
        profile = AC.achievementVisuals.Find(item => item.id == "friends_playing");
        if (profile != null)
            friendsAchievementBy = profile.ranksByPoints;

        // Passenger listeners need the world's controllers, so when the world is not yet populated
        // the hook is deferred to OnWorldPopulated.
        if (WorldPopulator.checkWorldPopulated)
            InitDelegates();
        else
            WorldPopulator.OnWorldPopulatedBubble += OnWorldPopulated;

        initHelper();
    }

    /// <summary>
    /// ScoreManager is a plain class, so a new GameObject carrying ScoreManagerHelper supplies the
    /// MonoBehaviour side: the quit notification and the timed sending of actions. The null check
    /// keeps repeated calls from creating a second one.
    /// </summary>
    private void initHelper()
    {
        if (helper == null)
        {
            GameObject obj = new GameObject("ScoreManagerHelper");
            helper = obj.AddComponent<ScoreManagerHelper>();
            helper.OnAppQuit += OnAppQuit;
        }
    }

    /// <summary>
    /// Detaches and drops the helper before the final save, so a second quit notification from the
    /// same helper no longer reaches this method.
    /// </summary>
    private void OnAppQuit(MonoBehaviour sender)
    {
        if (helper != null)
            helper.OnAppQuit -= OnAppQuit;
        helper = null;
        saveData();
    }

    /// <summary>
    /// Unsubscribes itself first so one population triggers InitDelegates once; OnWorldDestroyed
    /// re-subscribes it for the next world.
    /// </summary>
    private void OnWorldPopulated(object sender)
    {
        WorldPopulator.OnWorldPopulatedBubble -= OnWorldPopulated;
        InitDelegates();
    }

    /// <summary>
    /// Called once per populated world: records a login, starts counting departing passengers, and
    /// listens for the world's destruction to undo this.
    /// </summary>
    private void InitDelegates()
    {
        // check login times
        checkLoginTimes();

        // MANAGE PASSENGER COUNT
        AMCore.Instance.controllers.passengers.OnPassengerStateChanged += OnPassengerStateChanged;

        GRPCore.Instance.sceneTransitionManager.OnWorldDestroyedBubble += OnWorldDestroyed;
    }

    /// <summary>
    /// Undoes InitDelegates and re-arms OnWorldPopulated, so the populate/destroy pair repeats for
    /// every world. Clearing addedCurrentTime lets the next world load record a fresh login time.
    /// </summary>
    private void OnWorldDestroyed(object sender)
    {
        GRPCore.Instance.sceneTransitionManager.OnWorldDestroyedBubble -= OnWorldDestroyed;
        AMCore.Instance.controllers.passengers.OnPassengerStateChanged -= OnPassengerStateChanged;

        WorldPopulator.OnWorldPopulatedBubble += OnWorldPopulated;
        addedCurrentTime = false;
    }

    /// <summary>
    /// Guards addLogintime so at most one login time is stored per world session, even when
    /// lastLogin is read many times.
    /// </summary>
    bool addedCurrentTime;

    private void addLogintime()
    {
        if (!addedCurrentTime)
        {
            scoreSaveData.loginDates.Add(DateTime.Now);
            addedCurrentTime = true;
        }
    }

    /// <summary>
    /// Records the current login and checks the number of logins within a day of the latest one
    /// </summary>
    private void checkLoginTimes()
    {
        addLogintime();

        // With the default ranks the cap is 15: a sixteenth stored date drops the first entry.
        // Only one date is removed per call, which matches adding at most one per call.
        if (scoreSaveData.loginDates.Count > loginAchievementBy[loginAchievementBy.Length - 1])
            scoreSaveData.loginDates.RemoveAt(0);

        // The window is the 24 hours before the last stored date; amount counts the dates strictly
        // after that point, the last one included.
        DateTime maxLogin = scoreSaveData.loginDates[scoreSaveData.loginDates.Count - 1].AddDays(-1);
        int amount = scoreSaveData.loginDates.FindAll(item => item > maxLogin).Count;

        // Raises current by one for each reached rank not yet credited. Example with ranks {5, 10,
        // 15}, amount 10 and current 0: rank 0 lifts current to 1, rank 1 lifts it to 2, and 10 <
        // 15 breaks the loop. checkScore runs after each step.
        for (int i = 0; i < loginAchievementBy.Length; i++)
        {
            if (amount >= loginAchievementBy[i])
            {
                ScoreData score = scoreSaveData.scores.Find(item => 
                        item.type == ScoreDataType.action && item.identifier == "in_a_row_logins");

                if (score == null)
                    score = AddScoreObject(ScoreDataType.action, "in_a_row_logins", 0, 0);

                if (score.current <= i)
                {
                    score.current++;
                    checkScore(score);
                }
            }
            else
                break;
        }
    }

    /// <summary>
    /// Check total count of made connections
    /// </summary>
    public void checkRoutes()
    {
        // The score is recomputed from the live connections on each call instead of being counted
        // up, so it can also fall; its high only ever rises through checkScore.
        ConnectionData[] flights = ObjectiveHelper.GetConnections(ObjectiveConnectionsType.all);

        ScoreData score = scoreSaveData.scores.Find(item =>
                        item.type == ScoreDataType.action && item.identifier == "connections_made");
        if (score == null)
            score = AddScoreObject(ScoreDataType.action, "connections_made", 0, 0);

        // Integer division halves the connection count: 7 connections give 3.
        score.current = flights.Length/2;

        checkScore(score);
    }
    #region HOOP ACHIEVEMENT DELEGATE
    public void clearedHoops()
    {
        // hoopsBuffer holds the running count of cleared hoops; unlike the passenger and building
        // buffers it is not reduced here, only zeroed by resetCurrentScores.
        scoreSaveData.hoopsBuffer += 1;

        ScoreData score = scoreSaveData.scores.Find(item =>
                   item.type == ScoreDataType.action && item.identifier == "hoops_cleared");

        if (score == null)
            score = AddScoreObject(ScoreDataType.action, "hoops_cleared", 0, 0);

        // current ends at the number of reached ranks. Example with ranks {50, 100, 500}, buffer
        // 100 and current 1: rank 0 is already credited (1 > 1 fails), rank 1 lifts current to 2,
        // and 100 < 500 skips rank 2. The loop has no break, so every rank is checked.
        for (int i = 0; i < hoopsAchievementBy.Length; i++)
            if ((scoreSaveData.hoopsBuffer) >= hoopsAchievementBy[i])
            {
                if (i + 1 > score.current)
                    score.current += 1;
            }
        checkScore(score);
    }
    #endregion
    #region AIRPORT BUILD DELEGATE
    public void buildingPlaced()
    {
        // Each call counts one building; at neededBuildingsForPoints (20) one buildings_bought
        // point is added and the buffer starts again at zero.
        scoreSaveData.buildingBuffer++;

        if (scoreSaveData.buildingBuffer >= neededBuildingsForPoints)
        {
            ScoreData score = scoreSaveData.scores.Find(item =>
                       item.type == ScoreDataType.action && item.identifier == "buildings_bought");

            if (score == null)
                score = AddScoreObject(ScoreDataType.action, "buildings_bought", 0, 0);

            score.current += 1;
            scoreSaveData.buildingBuffer = 0;

            checkScore(score);
        }
    }
    #endregion
    #region PASSENGER MANAGE DELEGATE
    /// <summary>
    /// Only the transition out of isLeaving counts, so a passenger group is counted when it
    /// finishes leaving, whatever state it moves to.
    /// </summary>
    void OnPassengerStateChanged(PassengerWO sender, PassengerState oldState, PassengerState targetState)
    {
        // Passenger left 
        if (oldState == PassengerState.isLeaving)
        {
            // UnitSize is added, so one passenger object can stand for several passengers.
            scoreSaveData.passengerBuffer += sender.UnitSize;

            if (scoreSaveData.passengerBuffer >= neededPassengersForPoints)
            {
                ScoreData score = scoreSaveData.scores.Find(item =>
                           item.type == ScoreDataType.action && item.identifier == "passengers_flown");

                if (score == null)
                    score = AddScoreObject(ScoreDataType.action, "passengers_flown", 0, 0);

                // Converts every full block into points and keeps the remainder. Example with 1000
                // per point: buffer 950 plus a unit of 1200 gives 2150, which yields 2 points and
                // leaves 150.
                while (scoreSaveData.passengerBuffer >= neededPassengersForPoints)
                {
                    scoreSaveData.passengerBuffer -= neededPassengersForPoints;
                    score.current += 1;
                }
                checkScore(score);
            }
        }
    }
    #endregion
    #region AIRPLANE DELEGATE

    public void checkAirplanePrice(string key)
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("[Add points] Check airplane price");
        }
        // Each call adds one airplanes_bought point through addPoints.
        addPoints("airplanes_bought");
    }
    #endregion

    #region SCORE MANAGEMENT

    /// <summary>
    /// Increases score value by one.
    /// </summary>
    /// <param name="scoreActionName">The action name of the point to add</param>
    public void addPoints(string scoreActionName)
    {
        // Finds or creates the action record, raises current by one and lets checkScore decide
        // whether the high and total change. Only the type action is searched, so a badge with the
        // same identifier is a separate record.
        ScoreData score = scoreSaveData.scores.Find(item => 
                item.type == ScoreDataType.action && item.identifier == scoreActionName);

        if (score == null)
            score = AddScoreObject(ScoreDataType.action, scoreActionName, 0, 0);

        score.current++;
        checkScore(score);
    }

    /// <summary>
    /// Adds a new score to the ScoreManager
    /// </summary>
    /// <param name="type">The type of score to add</param>
    /// <param name="identifier">The identifier of the score to add</param>
    /// <returns>Returns the newly added score</returns>
    private ScoreData AddScoreObject(ScoreDataType type, string identifier, int currentScore, int highScore)
    {
        // Appends without checking for an existing record with the same type and identifier;
        // callers search first.
        ScoreData score = new ScoreData(type, identifier, currentScore, highScore);
        scoreSaveData.scores.Add(score);
        return score;
    }

    /// <summary>
    /// Check if the added current score is higher than the last score.
    /// Does not save anything.
    /// </summary>
    /// <param name="score">The added score to check</param>
    private void checkScore(ScoreData score)
    {
        // The total is read before the high changes, so CompareWithFriends can tell which friends
        // lay between the old and new totals. If current does not exceed high, nothing happens.
        int lastHigh = getTotalHighScore();
        if (score.current > score.high)
        {
            score.high = score.current;
            totalScoreUpdate();
            if (AMCore.Instance.hudManager != null) CompareWithFriends(lastHigh); // its popup goes on the game's HUD
        }
    }
    /// <summary>
    /// Marks the score as changed and notifies listeners of the new total highscore.
    /// </summary>
    public void totalScoreUpdate()
    {
        // Does not save or sync; it only marks the data changed and reports the recomputed total.
        scoreChangedSinceLastSync = true;
        if (OnTotalScoreChanged != null)
            OnTotalScoreChanged(getTotalHighScore());
    }
    #endregion

    void CompareWithFriends(int lastHighScore)
    {
        // Compares the total after checkScore raised the high with lastHighScore from before;
        // nothing happens when the user is not logged in.
        int newHighScore = getTotalHighScore();
        Gigya gigya = GRPCore.Instance.socialNetworkingManager.gigya;
        if (!gigya.isLoggedIn) return;

        List<Hashtable> friends = gigya.friends;
        for (int i = 0; i < friends.Count; i++)
        {
            Hashtable friend = friends[i];
            if (friend.Contains("pointsTotal"))
            {
                int score = Convert.ToInt32(friend["pointsTotal"]);
                // Both bounds are strict. Example: old total 90, new total 120: a friend with 100
                // triggers a popup, a friend with 120 or 90 does not. One popup opens per passed
                // friend.
                if (lastHighScore < score && newHighScore > score)
                {
                    string msg = "I just beated " + friend["nickname"] + " score.";
                    GRPCore.Instance.socialSharingManager.CreateSharingPopup(DictionaryDeserializer.GetText("AviationEmpire", true), "Score beated", DictionaryDeserializer.GetText("DefaultSharingDescr", true), msg, "Share_receive", "4DC075F0-DBBD-42AD-95FE-659BED43D97E", AMCore.Instance.hudManager.popupsLayer, false);
                }
            }
        }
    }

    public void CheckScoreWithFriends()
    {
        // Passes 10 as the previous total, so every friend whose pointsTotal lies above 10 and
        // below the current total gets a popup.
        int debugScore = 10;
        CompareWithFriends(debugScore);
    }

    /// <summary>
    /// Routes Gigya responses by event type. A successful login or auto-login requests the action
    /// list, whose GetActions response leads through handleActionsAcquired into mergeActionlists.
    /// </summary>
    private void handleGigyaResponse(GigyaEventTypes type, string statusText, object data)
    {
        if (type == GigyaEventTypes.NotifyAction)
        {

        }
        else if (type == GigyaEventTypes.Login || type == GigyaEventTypes.AutoLogin)
        {
            if (statusText == Gigya.SUCCES_STATUS)
            {
                // logged in
                GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.GetActions);
            }
        }
        else if (type == GigyaEventTypes.GetFriends)
        {
            if (statusText == Gigya.SUCCES_STATUS)
            {
                onFriendsLoad(data);
            }
        }
        else if (type == GigyaEventTypes.LoadScoreData)
        {
            if (statusText == Gigya.SUCCES_STATUS)
            {
                // The response is JSON; only the entry under scoreKeyString is passed on, and
                // loadData treats it as the encrypted save string.
                Hashtable jDecode = ((Hashtable)MiniJSON.JsonDecode(data.ToString()));
                if (jDecode.Contains(scoreKeyString))
                    loadData(jDecode[scoreKeyString]);
            }
            else
            {
                // The error text is split at '|' and only its first part is logged as the code.
                string[] splitMsg = data.ToString().Split('|');
                string msgCode = string.Empty;
                if (splitMsg.Length > 0)
                    msgCode = splitMsg[0];

                if (DebugMaster.LOGS_LEVEL >= 1)
                    Debug.LogError("Error loading score data with code: " + msgCode);
            }
        }
        else if (type == GigyaEventTypes.GetActions)
        {
            if (statusText == Gigya.SUCCES_STATUS)
            {
                // The payload for GetActions is expected to be a list of hashtables, one per
                // action.
                handleActionsAcquired((List<Hashtable>)data);
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                    Debug.LogError("Gigya failed to provide actions!");
            }
        }
    }

    /// <summary>
    /// As an iterator it runs only when started as a coroutine by some MonoBehaviour; it waits half
    /// a second before each event, so three events take about 1.5 seconds.
    /// </summary>
    IEnumerator sendGigyaEventDelayed(params GigyaEventTypes[] types)
    {
        foreach (GigyaEventTypes type in types)
        {
            yield return new WaitForSeconds(0.5f);
            GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(type, false, 60);    
        }
    }

    private void handleActionsAcquired(List<Hashtable> list)
    {
        // Collect the gigya actions that belong to the default challenge
        List<string> serverActions = new List<string>();
        foreach (Hashtable localAction in list)
        {
            // Entries without actionID or challengeID are skipped, as are those of any challenge
            // other than _default.
            if (localAction.ContainsKey("actionID")
                && localAction.ContainsKey("challengeID")
                && localAction["challengeID"].ToString() == "_default")
            {
                // Add non EasterEgg challengeID actions (aka: "_default")
                serverActions.Add(localAction["actionID"].ToString());
            }
        }
        mergeActionlists(serverActions);
    }

    private void onCheckinCompleet(RALTAVEL.BlueSquare.BlueSquareLandmark landmark, RALTAVEL.BlueSquare.GpsLocation location)
    {
        // A check-in changes no stored score here; the total is recomputed and listeners are told.
        totalScoreUpdate();
    }

    /// <summary>
    /// The main function to merge score and actionlist data. 
    /// Compares data from Gigya with data saved locally to see which actions have to be synced.
    /// Saves the merged results locally once they've been resolved.
    /// </summary>
    /// <param name="serverActions"></param>
    private void mergeActionlists(List<string> serverActions)
    {
        #region set localtable (id - value)
        // Both tables map a complete identifier to a count: localTable holds local highs,
        // serverTable the action counts summed from the server list.
        Dictionary<string, int> localTable = new Dictionary<string, int>();
        Dictionary<string, int> serverTable = new Dictionary<string, int>();

        // Add local values to localtable
        foreach (ScoreData localAction in scoreSaveData.scores)
        {
            // If two records share a complete identifier, the first one's high is used and later
            // ones are ignored.
            string key = localAction.GetCompleteIdentifier();
            if (!localTable.ContainsKey(key))
            {
                localTable.Add(key, localAction.high);
            }
        }

        // Add checkin points localy
        if (GRPCore.Instance.blueSquareManager != null)
        {
            // Each check-in landmark counts as 1 under checkin_ plus its landmarkKey, unless a
            // stored record already supplied that key.
            var checkins = GRPCore.Instance.blueSquareManager.GetCheckins();
            if (checkins != null && checkins.Length > 0)
            {
                foreach (var checkIn in checkins)
                {
                    string key = "checkin_" + checkIn.landmarkKey;
                    if (!localTable.ContainsKey(key))
                    {
                        localTable.Add(key, 1);
                    }
                }
            }
        }
        #endregion
        #region set servertable (id - value) (..._value -> server to batch)
        // Server actions become counts per key: a key with a trailing number such as _5 adds 5, a
        // plain one adds 1, and keys without a known type prefix are dropped.
        foreach (string serverAction in serverActions)
        {
            AddToDict(ref serverTable, serverAction);           
        }
        #endregion
               
        // Starts as a copy of the server table so server-only actions also flow into
        // updateHighscore below.
        Dictionary<string, int> actionsAfterSync = new Dictionary<string, int>();
        foreach (KeyValuePair<string, int> server in serverTable)
            actionsAfterSync.Add(server.Key, server.Value);

        string msg = "All local actions:\n";
        foreach (KeyValuePair<string, int> local in localTable)
            msg += local.Key+ " - "+local.Value + "\n";

        msg += "\n\n";

        msg += "All server actions:\n";
        foreach (KeyValuePair<string, int> server in serverTable)
            msg += server.Key + " - " + server.Value + "\n";

        msg += "\n\n";

        // Check system for actions that needs to be synced with server
        List<string> toBeSynced = new List<string>();
        string add = string.Empty;
        // Loop trough localaction
        foreach (KeyValuePair<string, int> localAction in localTable)
        {
            // Can simple compare
            string localCompleteID = localAction.Key;
            add += localCompleteID + " - " + localAction.Value;
            int high = localAction.Value;
            int diff = 0;

            // Server contains action aswell
            if (serverTable.ContainsKey(localCompleteID))
            {
                add += " (from server: " + localCompleteID + " - " + serverTable[localCompleteID] + ")\n";
                int serverAction = serverTable[localCompleteID];
                int localAChIon = localAction.Value;

                // The merged high is the larger of the two; diff is how many units the server
                // lacks. Example: local 12, server 9 gives high 12 and diff 3; local 4, server 9
                // gives high 9 and diff 0, so nothing is sent.
                high = Mathf.Max(localAChIon, serverAction);
                diff = high - serverAction;
            }
            else
            {
                add += "(only local)\n";
                // An action the server does not have is sent in full.
                diff = localAction.Value;
            }

            // Update active highscores (for checks after sync)
            if (!actionsAfterSync.ContainsKey(localCompleteID))
                actionsAfterSync.Add(localCompleteID, high);
            else
                actionsAfterSync[localCompleteID] = high;

            // Add actions to sync system
            if (diff > 0)
            {
                add += "Diff between server " + localCompleteID + ": " + diff + "\n";

                // Add actions as batched
                if (SyncScoreConversion.Table.ContainsKey(localCompleteID))
                {
                    // Batches are taken from the end of the array, so the values need ascending
                    // order for the greedy split to use the largest first. Example with {1, 5, 10}
                    // and diff 17: one _10, one _5 and two _1 keys are queued. A remainder smaller
                    // than every batch value is not sent.
                    int[] batches = SyncScoreConversion.Table[localCompleteID];

                    int index = batches.Length;
                    while (--index > -1 && diff > 0)
                    {
                        int batchValue = batches[index];
                        if (diff >= batchValue)
                        {
                            while (diff >= batchValue)
                            {
                                // These suffixed keys come back from the server through AddToDict
                                // as the base key with the batch value added, so the server count
                                // rises by exactly the amount sent.
                                string batchedKey = localCompleteID + "_" + batchValue;
                                diff -= batchValue;
                                toBeSynced.Add(batchedKey);
                                add += "add BATCHED way: " + batchedKey + ", leftover diff: " + diff + "\n";
                            }
                        }
                    }

                }
                // Add actions as singles
                else
                {
                    add += "add normal way: " + diff + "\n";
                    // Queues the plain identifier diff times: diff 3 gives three entries.
                    while (--diff > -1)
                        toBeSynced.Add(localCompleteID);
                }
            }
            else
            {
                add += "No diff between server\n";
            }
        }

        msg += "Tobesynced actions: \n";
        foreach (string sync in toBeSynced)
            msg += sync + "\n";
        msg += "\n\n";

        msg += "total new action table:\n";
        foreach (KeyValuePair<string, int> kvp in actionsAfterSync)
        {
            msg += kvp.Key + " - " + kvp.Value + "\n";
            // Every merged value, from either side, is written into the stored records before
            // saving.
            updateHighscore(kvp.Key, kvp.Value);
        }

        // Saves locally and to the server, then reports the new total.
        saveData();
        totalScoreUpdate();

        if (toBeSynced.Count > 0)
        {
            _syncBusy = true;
            // The helper sends the queued actions; syncBusy stays true until OnSyncComplete runs.
            // This needs the helper created in Start.
            helper.SendGigyaActions(toBeSynced.ToArray(), OnSyncComplete, 5f);
        }

        // Cleared right after queuing, not when the send finishes.
        scoreChangedSinceLastSync = false;
        GRPCore.Instance.socialNetworkingManager.gigya.finishMergingActions();
    }

    /// <summary>
    /// Splits up action identifiers and their value. So when the key is "checkin_AMS_2", the values will be:
    /// checkin_AMS (without _2), and the value split up from the key: 2.
    /// </summary>
    /// <param name="storeTo">Where to store the parsed key and value in.</param>
    /// <param name="key">The key to parse (like this: checkin_AMS_2).</param>
    private void AddToDict(ref Dictionary<string, int> storeTo, string key)
    {
        // Split up identifier and value: checkin = 0, AMS = 1, value = 2
        string[] keyParts = key.Split('_');
        // The key's first part must equal a ScoreDataType name exactly, case included; anything
        // else, or none, leaves type as none and the key is ignored.
        ScoreDataType type = ScoreDataType.none;
        string firstPartOfKey = keyParts[0];

        // Parse string to enum
        foreach (ScoreDataType scoreType in Enum.GetValues(typeof(ScoreDataType)))
        {
            if (firstPartOfKey == scoreType.ToString())
            {
                type = scoreType;
                break;
            }
        }

        if (type != ScoreDataType.none) // Succesfully parsed type
        {
            // Try parsing value from the end
            int currentValue = 1;
            if (keyParts != null && keyParts.Length > 0)
            {
                // A numeric last part becomes the value and is cut from the key: "checkin_AMS_2"
                // gives checkin_AMS with 2. Otherwise the whole key counts as 1.
                if (!int.TryParse(keyParts[keyParts.Length - 1], out currentValue))
                    currentValue = 1; // default to 1 value
                else
                    key = key.Replace("_" + currentValue, string.Empty);
            }
                
            // Add only new values first
            if (!storeTo.ContainsKey(key))
            {
                // Repeated keys are summed: "checkin_AMS" and "checkin_AMS_2" together give
                // checkin_AMS with 3.
                storeTo.Add(key, currentValue);
            }
            else
            {
                // Add up new values
                storeTo[key] += currentValue;
            }
        }
    }

    private void updateHighscore(string completeID, int high)
    {
        string id = string.Empty;
        ScoreDataType type = ScoreDataType.none;
        // Unparseable ids are skipped. A check-in id is also passed to the check-in manager so its
        // landmark list includes it.
        ScoreData.GetTypeAndIndentifierFromActionName(completeID, out type, out id);

        if (type == ScoreDataType.none)
            return;

        if (type == ScoreDataType.checkin)
            GRPCore.Instance.blueSquareManager.MergeNamesIntoList(id);

        // An existing record only has its high overwritten, keeping its current; an unknown one is
        // added with current 0.
        ScoreData dataObj = scoreSaveData.scores.Find(item => item.type == type && item.identifier == id);
        if (dataObj != null)
            dataObj.high = high;
        else
            AddScoreObject(type, id, 0, high);
    }

    /// <summary>
    /// Invoked by the helper when sending ends.
    /// </summary>
    void OnSyncComplete(MonoBehaviour sender)
    {
        _syncBusy = false;
    }

    private void onFriendsLoad(object result)
    {
        // count valid friends
        int friends = 0;
        // A null result counts as zero friends; only entries with a nickname count.
        if (result != null)
        {
            foreach (Hashtable data in (List<Hashtable>)result)
            {
                if (data.Contains("nickname"))
                {
                    friends++;
                }
            }
        }

        ScoreData score = scoreSaveData.scores.Find(item => item.type == ScoreDataType.action && item.identifier == "friends_playing");
        if (score == null)
            score = AddScoreObject(ScoreDataType.action, "friends_playing", 0, 0);

        // Same rank logic as clearedHoops: current ends at the number of reached thresholds. With
        // {10, 50, 100} and 60 friends, current becomes 2. current is only ever increased here, so
        // a smaller friend count on a later load does not lower it.
        for (int i = 0; i < friendsAchievementBy.Length; i++)
            if (friends >= friendsAchievementBy[i])
              if (i + 1 > score.current)
                  score.current += 1;
        checkScore(score);
    }

    #region SAVE/LOAD FUNCTIONS
    /// <summary>
    /// Create a xml serialization of the ScoreSaveData
    /// </summary>
    /// <returns>The converted string</returns>
    private string createScoreXml()
    {
        // Serializes the whole save data, passing the extra types from
        // ScoreSaveData.GetIncludedTypes to the serializer.
        string xml = SerializeAndEncryptHelper.SerializeXML<ScoreSaveData>(scoreSaveData, ScoreSaveData.GetIncludedTypes());
        return xml;
    }

    /// <summary>
    /// Save current scoremanager to disk
    /// </summary>
    public void saveData()
    {
        string xml = createScoreXml();
        // The encrypted string is both written to disk under SavePackageKey_Score and sent as
        // SaveScoreData, so local and server copies get the same content.
        string dataToEncode = SerializeAndEncryptHelper.EncryptData(xml, SerializeAndEncryptHelper.EncryptionKEY);

        PersistenceHelper.SaveToPersistentDataPath(SavePackageKey_Score, dataToEncode);
        GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.SaveScoreData, dataToEncode);
    }

    /// <summary>
    /// Load the scoremanager from disk
    /// </summary>
    public void loadData(object loadScore = null)
    {
        // With no argument the save is read from disk; handleGigyaResponse passes the string from
        // the LoadScoreData response instead.
        object score = loadScore;
        if (score == null)
        {
            PersistenceHelper.LoadFromPersistentDataPath(SavePackageKey_Score, out score);
        }
        if (score != null)
        {
            try
            {
                string xml = score.ToString();
                // The data is decrypted and deserialized first; scoreSaveData is replaced only
                // after both succeed, so a failure leaves the current data in place and is only
                // logged.
                xml = SerializeAndEncryptHelper.DecryptData(xml, SerializeAndEncryptHelper.EncryptionKEY);

                Type[] includedTypes = ScoreSaveData.GetIncludedTypes();
                ScoreSaveData obj = SerializeAndEncryptHelper.DeserializeXML<ScoreSaveData>(xml, includedTypes);

                string uid = string.Empty;
                if (GRPCore.Instance.socialNetworkingManager.gigya.user != null && GRPCore.Instance.socialNetworkingManager.gigya.user.Contains("UID"))
                {
                    uid = GRPCore.Instance.socialNetworkingManager.gigya.user["UID"].ToString();
                }

                scoreSaveData = obj;
                // Saving right away writes the loaded data back to disk and to the server, so both
                // copies match it.
                saveData();
            }
            catch (Exception e)
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                    Debug.LogError("Could not load score: " + e.Message + e.StackTrace);
            }
        }
    }
    #endregion

    #region SIMULATOR RESPONSE
    /// <summary>
    /// Requests the action list, then feeds a fixed sample response into the
    /// SocialNetworkingManager found in the scene.
    /// </summary>
    private void simulateResponse()
    {
        GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.GetActions);

        SocialNetworkingManager smm =
                (SocialNetworkingManager)UnityEngine.Object.FindObjectOfType(typeof(SocialNetworkingManager));

        string actions2 = "{\"actions\":[{\"time\":\"2012-04-1609:17:00Z\",\"actionID\":\"years_unlocked\",\"points\":10,\"ip\":\"127.0.0.1\",\"challengeID\":\"_default\"},{\"time\":\"2012-04-1609:16:45Z\",\"actionID\":\"checkin_AMS\",\"points\":10,\"ip\":\"192.168.10.213\",\"challengeID\":\"books\"}],\"statusCode\":200,\"errorCode\":0,\"statusReason\":\"OK\",\"callId\":\"dd62d65ba14d4352ac239fc1f37a53c3\"}";

        smm.actionsAcquired(actions2);
    }
    #endregion

    /// <summary>
    /// Merges the two login date index, the smaller set with the bigger set.
    /// </summary>
    /// <param name="serverDates">The login date of the server to merge on</param>
    private void mergeLoginDates(List<DateTime> serverDates)
    {
        // Adds each local date the server list lacks, then sorts newest first; the passed list
        // itself is modified and becomes the stored list.
        foreach (DateTime date in scoreSaveData.loginDates)
            if (!serverDates.Contains(date))
                serverDates.Add(date);

        serverDates.Sort((t1, t2) => DateTime.Compare(t1, t2));
        serverDates.Reverse();

        while (serverDates.Count > loginAchievementBy[loginAchievementBy.Length - 1])
            serverDates.RemoveAt(0);

        scoreSaveData.loginDates = serverDates;
    }

    /// <summary>
    /// Reset all current scores and buffers
    /// </summary>
    public void resetCurrentScores()
    {
        // Only current values and buffers are cleared; highs stay, so the total does not drop.
        foreach (ScoreData score in scoreSaveData.scores)
        {
            score.current = 0;
        }

        scoreSaveData.passengerBuffer = 0;
        scoreSaveData.moneyBuffer = 0;
        scoreSaveData.hoopsBuffer = 0;
        scoreSaveData.buildingBuffer = 0;

        // After the reset eras_unlocked goes from 0 to 1; its high changes only if it was 0
        // before.
        addPoints("eras_unlocked");
    }

    /// <summary>
    /// Get score from achievement
    /// </summary>
    /// <param name="badgeName">The name of the badge on the server</param>
    public void completedAchievement(string badgeName)
    {
        ScoreData score = scoreSaveData.scores.Find(item =>
                    item.type == ScoreDataType.badge && item.identifier == badgeName);

        // Badges can be collected only once
        if (score == null)
        {
            // The badge is created with current 1 and high 0, so checkScore always raises the high
            // to 1 and updates the total; the search above keeps this to once per badge name.
            score = AddScoreObject(ScoreDataType.badge, badgeName, 1, 0);
            checkScore(score);
            AMCore.Instance.hudManager.achievementPopup.CreateBadgePopup(badgeName);
        }
    }

    /// <summary>
    /// What achievements (actions) have been completed so far
    /// </summary>
    public List<string> getCompletedAchievementsActions()
    {
        List<ScoreData> badges = scoreSaveData.scores.FindAll(item => item.type == ScoreDataType.badge);
        List<string> actions = new List<string>(badges.Count);
        // Walks from the end, so identifiers come out in reverse order of storage.
        for (int i = badges.Count; --i > -1; )
            actions.Add(badges[i].identifier);

        return actions;
    }

    private AchievementContent AC;
    /// <summary>
    /// Reading has a side effect: if no login was recorded for this world session, the current time
    /// is stored first and returned.
    /// </summary>
    public DateTime lastLogin
    {
        get
        {
            addLogintime();

            return scoreSaveData.loginDates[scoreSaveData.loginDates.Count - 1];
        }
    }

    /// <summary>
    /// Get the score (high or current) with its value score by action name
    /// </summary>
    private int getScoreByBoundAction(string boundActionName, bool highscore)
    {
        // Returns 0 when no content matches the name. The weight scoreOnServer multiplies each
        // record's high or current value.
        ScoreContentData scoreContentData = ScoreContent.GetScoreContentDataByBoundAction(boundActionName);

        List<ScoreData> datas = null;

        int result = 0;
        if (scoreContentData != null)
        {
            switch (scoreContentData.type)
            {
                case ScoreDataType.action:
                    // Matches on identifier only, so records of any type with that name are
                    // summed.
                    datas = scoreSaveData.scores.FindAll(item => item.identifier == boundActionName);
                    break;
                case ScoreDataType.badge:
                    // Badges are summed together with the three achievement action records, which
                    // also earn badge points in getTotalHighScore. Example with weight 50: two
                    // badges at 1 and hoops_cleared at 2 give (1 + 1 + 2) × 50 = 200.
                    datas = scoreSaveData.scores.FindAll(item => item.type == ScoreDataType.badge);
                    List<ScoreData> achv = scoreSaveData.scores.FindAll(item => item.identifier == "hoops_cleared"
                                                || item.identifier == "in_a_row_logins"
                                                || item.identifier == "friends_playing");
                    datas.AddRange(achv);
                    break;
                // Check-ins add nothing here, so this returns 0 for them.
                case ScoreDataType.checkin:
                    break;

            }

            if (datas != null)
                foreach (ScoreData data in datas)
                {
                    if (highscore)
                        result += data.high * scoreContentData.scoreOnServer;
                    else
                        result += data.current * scoreContentData.scoreOnServer;
                }
        }
        return result;
    }

    /// <summary>
    /// Sums each record's high times its weight from ScoreContent. It expects content for every
    /// stored action identifier and for the check-in and badge keys, since the results are used
    /// without null checks.
    /// </summary>
    public int getTotalHighScore()
    {
        int score = 0;
        foreach (ScoreData data in scoreSaveData.scores)
        {
            ScoreContentData scoreContentData = null;
            switch (data.type)
            {
                case ScoreDataType.checkin:
                    scoreContentData = ScoreContent.GetScoreContentDataByBoundAction(ScoreContent.SCORES_CHECKIN);
                    score += data.high * scoreContentData.scoreOnServer;
                    break;
                case ScoreDataType.badge:
                    scoreContentData = ScoreContent.GetScoreContentDataByBoundAction(ScoreContent.SCORES_BADGE);
                    // Badges, and actions below, count only when their content has a non-empty
                    // titleOnServer.
                    if (scoreContentData.titleOnServer != null && scoreContentData.titleOnServer != string.Empty)
                    {
                        score += data.high * scoreContentData.scoreOnServer;
                    }
                    break;
                case ScoreDataType.action:
                    scoreContentData = ScoreContent.GetScoreContentDataByBoundAction(data.identifier);
                    if (scoreContentData.titleOnServer != null && scoreContentData.titleOnServer != string.Empty)
                    {
                        score += data.high * scoreContentData.scoreOnServer;
                    }

                    // If the action is for achievements, give extra badge points multipled by the new point (+1)
                    if (data.identifier == "hoops_cleared" || data.identifier == "in_a_row_logins" || data.identifier == "friends_playing")
                    {
                        // Example: hoops_cleared with high 2, own weight 10 and badge weight 50
                        // gives 2 × 10 + 2 × 50 = 120.
                        scoreContentData = ScoreContent.GetScoreContentDataByBoundAction(ScoreContent.SCORES_BADGE);
                        score += data.high * scoreContentData.scoreOnServer;
                    }
                    break;
            }
        }
        return score;
    }

    /// <summary>
    /// Gets the highscore of a certain type
    /// </summary>
    /// <param name="scoreName">Name of the bind action</param>
    /// <returns>Total score by action</returns>
    public int getHighscoreByType(string scoreName)
    {
        // Same as getScoreByBoundAction with highs instead of current values.
        return getScoreByBoundAction(scoreName, true);
    }
}
