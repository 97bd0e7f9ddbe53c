/*
 * Grants in-game rewards for landmark check-ins and keeps the player's check-in list in sync with
 * the Gigya account. On Start it writes the current reward table to a backup save file and
 * subscribes to Gigya responses. A successful login or auto-login requests the stored check-ins. A
 * successful load merges them, saves them and pushes them back, while a failed load pushes the
 * local check-ins instead. When the player enters the world, CheckRewardsOnEnterWorld picks either
 * the backup or the saved table and asks the reward screen to show pending rewards; the screen
 * then calls GetUnclaimedRewards, the ClaimReward methods and SaveRewardData in turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RALTAVEL.BlueSquare;

/// <summary>
/// With this manager the Player can get rewards if he checks in with a Bluesquare landmark
/// </summary>
public class BlueSquareAEManager : UniqueMonoBehaviour
{
    /// <summary>
    /// Reward table in use. LoadRewardData or RestoreRewardData replace it when their file
    /// deserializes, and the reward screen sets each entry's claimed flag in place before
    /// SaveRewardData writes the table out.
    /// </summary>
    public CheckinRewardData BlueSquareRewardsData;

    /// <summary>
    /// We don't update this file itself, only save its copy if everything is OK, so we always have a backup.
    /// To store CheckinRewardData.
    /// </summary>
    private static string BlueSquareRewardsBackupSaveFile = "bsrwrdbckp";

    /// <summary>
    /// Save file on disk to store the updated CheckinRewardData
    /// </summary>
    private static string BlueSquareRewardsSaveFile = "bsrwrddta";

    /// <summary>
    /// Copies the table as it stands when this component starts into the backup file, which is the
    /// copy RestoreRewardData reads back later.
    /// </summary>
    private void Start()
    {
        #region Generate Backup XML
        // CheckinReward.GetIncludedTypes supplies the extra type the XML serializer needs for the
        // rewardType field.
        SerializeAndEncryptHelper.SerializeAndSaveXML<CheckinRewardData>(BlueSquareRewardsData, BlueSquareRewardsBackupSaveFile, CheckinReward.GetIncludedTypes(), true);

        #endregion

        // Every Gigya response passes through OnGigyaResponse from here on, so this component
        // drives the login, load and save steps of the sync.
        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += new GigyaGeneralEventHandler(OnGigyaResponse);
    }

    private void OnDestroy()
    {
        // A new delegate built from the same instance method compares equal to the one added in
        // Start, so this removes that subscription.
        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= new GigyaGeneralEventHandler(OnGigyaResponse);
    }

    private void OnGigyaResponse(GigyaEventTypes type, string status, object result)
    {
        // Without a blue square manager there is nowhere to merge or read check-ins, so every
        // event type is dropped with a warning.
        if (GRPCore.Instance.blueSquareManager != null)
        {
            switch (type)
            {
                case GigyaEventTypes.Login:
                case GigyaEventTypes.AutoLogin:
                    if (status == Gigya.SUCCES_STATUS)
                    {
                        // First step of the sync chain: the answer to this request comes back into
                        // this handler as LoadBluesquareData.
                        GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.LoadBluesquareData);
                    }
                    break;
                case GigyaEventTypes.LoadBluesquareData:
                    if (status == Gigya.SUCCES_STATUS)
                    {
                        // The payload must arrive as a string; getStringForObect then pulls its
                        // "userBlueData" field, which is passed on to the merge.
                        if (result is string)
                        {
                            try
                            {
                                string gigyaResultString = GRPCore.Instance.socialNetworkingManager.gigya.getStringForObect(result, "userBlueData");
                                bool hasData = GRPCore.Instance.blueSquareManager.MergeBlueSquareCheckinsFromString(gigyaResultString);
                                // When the merge reports no data, nothing is saved locally or sent
                                // back; the failure is only logged.
                                if (hasData)
                                {
                                    // Order matters: the score is refreshed from the merged
                                    // check-ins, the merge is written locally, and then the merged
                                    // set is pushed so the online copy matches the device.
                                    ScoreManager.Instance.totalScoreUpdate();   //this will update and show a score bounce message as well
                                    GRPCore.Instance.blueSquareManager.Save();
                                    SendGigyaSaveBlueSquareEvent();
                                }
                                else
                                {
                                    if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("BlueSquareRewardManager Sync: MergeBlueSquareCheckinsFromString FAILED!");
                                }
                            }
                            catch (Exception e)
                            {
                                if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError(e.Message + e.StackTrace);
                            }
                        }
                        else
                        {
                            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("BlueSquareRewardManager Sync: FAIL: result not string!");
                        }
                    }
                    else
                    {
                        //No Data found, lets overwrite what is online with current data. This is obviously not 100% secure when 2 devices were
                        //working parallel when one of those was offline, but I have decided to choose the simplest and safest for now
                        try
                        {
                            // Any non-success status on load is treated as "no online data", and
                            // exceptions from the push are only logged.
                            SendGigyaSaveBlueSquareEvent();
                        }
                        catch (Exception e)
                        {
                            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError(e.Message + e.StackTrace);
                        }
                    }
                    break;
                case GigyaEventTypes.SaveBluesquareData:
                    // The outcome of a save is only logged; nothing retries a failed save.
                    if (status == Gigya.SUCCES_STATUS)
                    {
                        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("BlueSquareRewardManager Sync: SUCCES!");
                    }
                    else
                    {
                        if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("BlueSquareRewardManager Sync: FAILED!");
                    }
                    break;
            }
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("BlueSquareRewardManager Sync: FAILED!");
        }
    }

    private void SendGigyaSaveBlueSquareEvent()
    {
        // Only a non-empty check-in string is sent; a null or empty string is logged and the save
        // request is skipped.
        string blueSquareCheckinsString = GRPCore.Instance.blueSquareManager.ReceiveCheckinsDataString();
        if (blueSquareCheckinsString != null && blueSquareCheckinsString != string.Empty)
        {
            GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.SaveBluesquareData, new string[] { blueSquareCheckinsString});
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("BlueSquareRewardManager Sync: ReceiveCheckinsDataString NULL or Empty!");
        }
    }

    /// <summary>
    /// Returns rewards list
    /// </summary>
    public CheckinReward[] GetRewardsByKey(string Key)
    {
        // Returns null when there is no table or no rewards array. Otherwise it returns every
        // entry whose landmarkKey equals Key exactly (case-sensitive), which may be an empty array
        // or several rewards for one landmark.
        if (BlueSquareRewardsData != null && BlueSquareRewardsData.rewards != null)
        {
            return Array.FindAll<CheckinReward>(BlueSquareRewardsData.rewards, delegate (CheckinReward item)
            {
                return item.landmarkKey == Key;
            });
        }
        else
        {
            return null;
        }
    }

    public void SaveRewardData()
    {
        // Writes to the main save file only; the backup written in Start is left as it is.
        SerializeAndEncryptHelper.SerializeAndSaveXML<CheckinRewardData>(BlueSquareRewardsData, BlueSquareRewardsSaveFile, CheckinReward.GetIncludedTypes(), true);
    }

    public void LoadRewardData()
    {
        CheckinRewardData tempDta = (CheckinRewardData)SerializeAndEncryptHelper.LoadAndDeserializeXML<CheckinRewardData>(BlueSquareRewardsSaveFile, CheckinReward.GetIncludedTypes(), true);

        // A null result, such as when nothing could be loaded, keeps the current table instead of
        // clearing it.
        if (tempDta != null)
        {
            BlueSquareRewardsData = tempDta;
        }
    }

    public void RestoreRewardData()
    {
        CheckinRewardData tempDta = (CheckinRewardData)SerializeAndEncryptHelper.LoadAndDeserializeXML<CheckinRewardData>(BlueSquareRewardsBackupSaveFile, CheckinReward.GetIncludedTypes(), true);

        // Same rule as LoadRewardData but reads the backup copy, so the table reverts to what it
        // was when Start ran.
        if (tempDta != null)
        {
            BlueSquareRewardsData = tempDta;
        }
    }

    /// <summary>
    /// Used to set which data to use when player enters world
    /// </summary>
    /// <param name="startMode"></param>
    public void CheckRewardsOnEnterWorld(SceneTransitionManager.GameStartMode startMode)
    {
        //If this is a new game...
        if (startMode == SceneTransitionManager.GameStartMode.newGame)
        {
            // A new game takes the backup copy, discarding claimed flags saved since; every other
            // start mode reads the main save file.
            RestoreRewardData();
        }
        else
        {
            LoadRewardData();
        }

        // Runs after the table has been chosen, so the screen's unclaimed list is based on the
        // selected data.
        AMCore.Instance.hudManager.blueSquareRewardScreen.ShowRewards();
    }

    /// <summary>
    /// This checks all checkins on the phone and checks if the checkins corresponds to a reward and if it
    ///  hasn't yet been claimed returns the rewards.
    /// </summary>
    public CheckinReward[] GetUnclaimedRewards()
    {
        List<CheckinReward> tempRewards = new List<CheckinReward>();
        // Each stored check-in is matched against the table. When two check-ins share a landmark
        // key, that landmark's unclaimed rewards are added once per check-in.
        PersonalCheckin[] blueSquareCheckins = GRPCore.Instance.blueSquareManager.GetCheckins();

        int i = blueSquareCheckins.Length;
        // The pre-decrement walks indices from Length-1 down to 0; for 3 check-ins, i takes 2, 1,
        // 0. With no check-ins the body never runs and an empty array is returned.
        while (--i > -1)
        {
            CheckinReward[] currentRewards = GetRewardsByKey(blueSquareCheckins[i].landmarkKey);
            if (currentRewards != null && currentRewards.Length > 0)
            {
                foreach (CheckinReward reward in currentRewards)
                {
                    if (!reward.claimed)
                    {
                        tempRewards.Add(reward);
                    }
                }
            }
            else
            {
                // A check-in with no matching reward is logged and skipped; this branch also runs
                // for every check-in when the table or its rewards are null.
                if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("CHECKIN " + blueSquareCheckins[i].landmarkKey + " COULD NOT BE FOUND IN REWARD DATA!");
            }
        }

        return tempRewards.ToArray();
    }

    public bool ClaimReward_Airplanes(string AirplaneKey, int amount)
    {
        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("ClaimReward_Airplanes: " + AirplaneKey);

        // Looks up the key case-sensitively in the shared airplane info, but the inventory
        // receives the upper-cased key.
        AirplaneSharedInfo airplane = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(delegate (AirplaneSharedInfo item)
        {
            return item.Key == AirplaneKey;
        });
        if (airplane != null && airplane.ArtAvailable)
        {
            // Adds one airplane per unit of amount: an amount of 2 runs the body for --amount
            // values 1 and 0. An amount of 0 or less adds nothing but still returns true.
            while (--amount > -1)
            {
                AMCore.Instance.inventoryData.AddAirplane(AirplaneKey.ToUpper());
            }
            return true;
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("ClaimReward_Airplanes " + AirplaneKey + " ERROR: Key does not Exist in SharedInfo or its art is not available!");
        }

        return false;
    }

    public bool ClaimReward_City(string AirportKey, out int fallbackCredits)
    {
        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("ClaimReward_City: " + AirportKey);

        // -1 signals that the airport itself was granted; it stays -1 when the key is not found
        // and false is returned.
        fallbackCredits = -1;
        AirportWO Airport = AMCore.Instance.worldData.airports.Find(delegate (AirportWO item)
        {
            return item.Key == AirportKey;
        });
        if (Airport != null)
        {
            // An airport the player already owns is paid out as credits equal to its price,
            // truncated to int, and that value is also reported through fallbackCredits; otherwise
            // the airport is added to the inventory.
            if (Airport.Owned)
            {
                //Fallback Credits!
                fallbackCredits = (int)Airport.Price;
                AMCore.Instance.inventoryData.changeCredits((int)Airport.Price, false, ChangeCreditsType.reward, 2014);
            }
            else
            {
                AMCore.Instance.inventoryData.AddAirport(Airport);
            }
            return true;
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("GiveReward_City " + AirportKey + " ERROR: Key does not Exist in WorldData!");
        }

        return false;
    }

    public bool ClaimReward_Credits(int amount)
    {
        if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("ClaimReward_Credits: " + amount);

        // The amount is passed on unchecked, and the method always reports success.
        AMCore.Instance.inventoryData.changeCredits(amount, false, ChangeCreditsType.reward, 2014);
        return true;
 
    }

    /// <summary>
    /// Replaces all city rewards with new ones generated from WorldData.
    /// Only used in the EDITOR
    /// </summary>
    [ContextMenu("Remove all Cities and generate new from WorldData")]
    void UpdateAllCitiesFromWorldData()
    {
        // Runs from the component's context menu and changes only the in-memory table, not any
        // save file. It uses the first WorldData found in the scene and keeps every non-city
        // reward in its original order. It then appends one unclaimed city reward per airport,
        // with both keys set to the airport key, an amount of 1, and the airport's full name as
        // text.
        WorldData tempWorldData = (WorldData)FindObjectOfType(typeof(WorldData));
        if (tempWorldData != null)
        {
            List<CheckinReward> tempRewardList = new List<CheckinReward>();
            foreach (CheckinReward item in BlueSquareRewardsData.rewards)
            {
                if (item.rewardType != CheckinRewardType.city)
                {
                    tempRewardList.Add(item);
                }
            }
            foreach (AirportWO wo in tempWorldData.airports)
            {
                CheckinReward tempReward = new CheckinReward();
                tempReward.landmarkKey = wo.Key;
                tempReward.rewardKey = wo.Key;
                tempReward.rewardType = CheckinRewardType.city;
                tempReward.amount = 1;
                tempReward.claimed = false;
                tempReward.rewardText = wo.FullName;
                tempRewardList.Add(tempReward);
            }
            BlueSquareRewardsData.rewards = tempRewardList.ToArray();

            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("DONE UpdateAllCitiesFromWorldData!");
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("WorldData could not be found!");
        }
    }
}





/// <summary>
/// Root object for the reward save and backup files.
/// </summary>
[Serializable()]
public class CheckinRewardData
{
    public int version;
    /// <summary>
    /// Starts as an empty array, so a freshly created instance has no null rewards list.
    /// </summary>
    public CheckinReward[] rewards = new CheckinReward[0];
}

[Serializable()]
public class CheckinReward
{
    /// <summary>
    /// Compared with PersonalCheckin.landmarkKey to decide which check-in earns this reward.
    /// </summary>
    public string landmarkKey;
    public CheckinRewardType rewardType;
    /// <summary>
    /// For airplanes this is the airplane key passed to ClaimReward_Airplanes; for cities the
    /// reward screen uses it only to look up the display name.
    /// </summary>
    public string rewardKey;
    /// <summary>
    /// Number of airplanes or credits granted; city rewards built from WorldData use 1.
    /// </summary>
    public int amount;
    /// <summary>
    /// Display name shown for non-city rewards.
    /// </summary>
    public string rewardText;
    /// <summary>
    /// Set from the claim result by the reward screen; only entries still false are returned by
    /// GetUnclaimedRewards.
    /// </summary>
    public bool claimed;

    public static Type[] GetIncludedTypes()
    {
        return new Type[] { typeof(CheckinRewardType) };
    }
}
