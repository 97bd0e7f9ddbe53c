/*
 * Shows pending check-in rewards one popup at a time over a darkened screen. ShowRewards fetches
 * unclaimed rewards, hides the advisor panel, disables world input and starts OpenNextPopup on the
 * HUD manager. The first call waits two seconds and then pauses game time after recording its
 * status. Each call fades out the previous popup, grants the reward at currentRewardIdx, builds a
 * new popup and fades it in. Each click advances the index and starts the next popup. Once the
 * index passes the end, the data is saved and Hide fades everything out and restores input. While
 * a fade runs, fadeBusy makes handleClick swallow clicks.
 */
using System.Collections;

using RALTAVEL.BlueSquare;
using UnityEngine;

public class BlueSquareRewardScreen : Element2D
{
    private string popupNameID = "claimRewardPopup";
    /// <summary>
    /// Loaded once when the class initializes; CreateRewardPopup replaces their [CITYNAME] and
    /// [CREDITS] placeholders.
    /// </summary>
    private static string popupText_Congratulations_Normal = DictionaryDeserializer.GetText("BSRewardCongratsNormal");
    private static string popupText_Congratulations_Fallback = DictionaryDeserializer.GetText("BSRewardCongratsDefault");

    /// <summary>
    /// Time status captured just before the first popup pauses the game; Hide reads it when
    /// resuming.
    /// </summary>
    GameTimeStatus status = GameTimeStatus.speedNormal;
    private bool stillOpen = false;
    private bool fadeBusy = false;
    /// <summary>
    /// Index of the reward currently shown; handleClick advances it and FadeOutAndDispose resets it
    /// to 0.
    /// </summary>
    private int currentRewardIdx = 0;
    private CheckinReward[] unclaimedRewards = null;

    private Element2D popupWIndow = null;
    private Element2D blackScreen = null;
    /// <summary>
    /// Set by OpenNextPopup and read by handleClick to choose between stepping through rewards and
    /// closing.
    /// </summary>
    private bool _isReward = false;

    public BlueSquareRewardScreen()
    {
        base.visible = false;
    }

    public void ShowRewards()
    {
        unclaimedRewards = GRPCore.Instance.blueSquareRewardManager.GetUnclaimedRewards();
        // With nothing unclaimed the screen stays hidden and input is never disabled.
        if (unclaimedRewards != null && unclaimedRewards.Length > 0)
        {
            base.visible = true;
            AMCore.Instance.worldInputManager.DisableInput();
            AMCore.Instance.hudManager.advisorButtonsPanel.visible = false;
            AMCore.Instance.hudManager.StartCoroutine(OpenNextPopup(true, true));
            stillOpen = true;
        }
    }

    public IEnumerator OpenNextPopup(bool isFirstTime, bool isReward)
    {
        fadeBusy = true;

        _isReward = isReward;

        if (isFirstTime)
        {
            // This two-second delay runs before the game is paused.
            yield return new WaitForSeconds(2f);
            status = GameTime.CurrentTimeStatus;
            GameTime.Pause();
        }
        if (isReward)
        {
            // A null or empty list skips all popup work and only clears fadeBusy.
            if (unclaimedRewards != null && unclaimedRewards.Length > 0)
            {
                GRPCore.Instance.simpleAudioManager.Play(1, "ObjectiveSemiCompleted");
                if (popupWIndow != null)
                {
                    //Clear Last popup
                    while (popupWIndow.alpha > 0)
                    {
                        // Alpha drops by 2 per second, so a fully shown popup fades out in about
                        // half a second. The black screen follows at 65% of the popup's alpha, so
                        // it peaks at 0.65.
                        popupWIndow.alpha = Mathf.Max(0, popupWIndow.alpha - Time.deltaTime * 2f);
                        blackScreen.alpha = popupWIndow.alpha * 0.65f;
                        yield return new WaitForEndOfFrame();
                    }
                    // The old popup and backdrop are removed before CreateRewardPopup builds
                    // replacements in the same fields.
                    popupWIndow.Dispose();
                    base.removeChild(popupWIndow);
                    blackScreen.Dispose();
                    base.removeChild(blackScreen);
                }

                if (currentRewardIdx < unclaimedRewards.Length)
                {
                    CheckinReward reward = unclaimedRewards[currentRewardIdx];
                    // The claimed flag comes from the grant result, so a failed grant leaves the
                    // reward unclaimed and it will be offered again by the next ShowRewards.
                    reward.claimed = CreateRewardPopup(reward);
                    if (popupWIndow != null && blackScreen != null)
                    {
                        popupWIndow.alpha = 0f;
                        blackScreen.alpha = 0f;
                        while (popupWIndow.alpha < 1f)
                        {
                            popupWIndow.alpha = Mathf.Min(1, popupWIndow.alpha + Time.deltaTime * 2f);
                            blackScreen.alpha = popupWIndow.alpha * 0.65f;
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
                else
                {
                    // Reached once handleClick has moved the index past the last reward. With 3
                    // rewards, the third click sets the index to 3, which triggers the save and
                    // hide.
                    SaveData();
                    Hide();
                }
            }
        }
        else
        {
            // The non-reward path fades the existing popup back in without rebuilding it.
            popupWIndow.alpha = 0f;
            blackScreen.alpha = 0f;
            while (popupWIndow.alpha < 1f)
            {
                popupWIndow.alpha = Mathf.Min(1, popupWIndow.alpha + Time.deltaTime * 2f);
                blackScreen.alpha = popupWIndow.alpha * 0.65f;
                yield return new WaitForEndOfFrame();
            }
        }
        fadeBusy = false;
    }

    public void Hide()
    {
        // The fade runs on the HUD manager while game time is resumed right away.
        AMCore.Instance.hudManager.StartCoroutine(FadeOutAndDispose());
        if (status != GameTimeStatus.speedNormal
                || status != GameTimeStatus.stop)
        {
            GameTime.Resume();
        }
    }

    /// <summary>
    /// Only fades; the popup and backdrop stay as children until the next reward pass removes them
    /// at the start of OpenNextPopup.
    /// </summary>
    public IEnumerator FadeOutAndDispose()
    {
        fadeBusy = true;

        if (popupWIndow != null)
        {
            //Clear Last popup
            while (popupWIndow.alpha > 0)
            {
                popupWIndow.alpha = Mathf.Max(0, popupWIndow.alpha - Time.deltaTime * 2f);
                if (blackScreen != null)
                {
                    blackScreen.alpha = popupWIndow.alpha * 0.65f;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        currentRewardIdx = 0;
        unclaimedRewards = null;
        fadeBusy = false;
        stillOpen = false;
        base.visible = false;
        // Restores what ShowRewards turned off and clears the state so the next ShowRewards starts
        // at the first reward.
        AMCore.Instance.worldInputManager.EnableInput();
        AMCore.Instance.hudManager.advisorButtonsPanel.visible = true;
    }

    /// <summary>
    /// A return of true means the click was consumed by this screen. A hidden screen passes every
    /// click on, and any click during a fade is swallowed.
    /// </summary>
    public bool handleClick(string tappedElementName)
    {
        if (base.visible == false)
            return false;

        if (fadeBusy)
        {
            return true;
        }

        if (_isReward)
        {
            if (unclaimedRewards == null)
            {
                // A missing list can only close the screen, and the click is not consumed.
                Hide();
                return false;
            }
            else if (currentRewardIdx < unclaimedRewards.Length)
            {
                // Moves to the next reward before the coroutine runs, so OpenNextPopup sees either
                // the next index or one past the end.
                currentRewardIdx += 1;
                AMCore.Instance.hudManager.StartCoroutine(OpenNextPopup(false, true));
                GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton", 1f, false, 0f, 1, false);
                return true;
            }
            else
            {
                // Reached when the index is already at or past the end; the data is saved and the
                // click falls through as not consumed.
                SaveData();
            }
        }
        else
        {
            Hide();
            return true;
        }

        return false;
    }

    private void SaveData()
    {
        // The reward table with its new claimed flags is written first, then the resume save under
        // "Auto".
        GRPCore.Instance.blueSquareRewardManager.SaveRewardData();
        GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
    }


    /// <summary>
    /// This deals with rewards.
    /// </summary>
    /// <param name="reward"></param>
    /// <returns>true if the reward was given</returns>
    private bool CreateRewardPopup(CheckinReward reward)
    {
        // Badge texture key built from the landmark; CreatePopupWindow falls back to the default
        // badge when the loader has none.
        string textureString = "Badge_City_" + reward.landmarkKey;
        // City rewards take their name from the dictionary by rewardKey; every other type shows
        // its stored rewardText.
        string displayName = reward.rewardType == CheckinRewardType.city ? DictionaryDeserializer.GetText("AirportFullName_" + reward.rewardKey) : reward.rewardText;
        DictionaryTextVariable[] tempVars = new DictionaryTextVariable[] {
            new DictionaryTextVariable("reward", displayName)
        };
        string unlockText = DictionaryDeserializer.GetDynamicText("UnlockReward", tempVars);
        string additionalText = string.Empty;
        bool rewardGiven = false;
        switch (reward.rewardType)
        {
            case CheckinRewardType.airplane:
                rewardGiven = GRPCore.Instance.blueSquareRewardManager.ClaimReward_Airplanes(reward.rewardKey, reward.amount);
                if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("BlueSquareRewardScreen - CreateRewardPopup ERROR: This needs to be build!");
                break;
            case CheckinRewardType.credits:
                rewardGiven = GRPCore.Instance.blueSquareRewardManager.ClaimReward_Credits(reward.amount);
                if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("BlueSquareRewardScreen - CreateRewardPopup ERROR: This needs to be build!");
                break;
            case CheckinRewardType.city:
                //Credits are reward if things go wrong:
                int fallbackCredits = -1;
                // The airport is looked up by landmarkKey rather than rewardKey. A fallbackCredits
                // value of -1 selects the normal text; any other value selects the fallback text,
                // where an airport price of 5000 puts "5000" in place of [CREDITS].
                rewardGiven = GRPCore.Instance.blueSquareRewardManager.ClaimReward_City(reward.landmarkKey, out fallbackCredits);
                if (rewardGiven)
                {
                    //String Congrats normal
                    if (fallbackCredits == -1)
                    {
                        additionalText = popupText_Congratulations_Normal;
                    }
                    else
                    {
                        additionalText = popupText_Congratulations_Fallback;
                    }
                    additionalText = additionalText.Replace("[CITYNAME]", displayName);
                    additionalText = additionalText.Replace("[CREDITS]", fallbackCredits.ToString());

                    // The festive unlock is only played while the world layer is active.
                    if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
                    {
                        AMCore.Instance.hudManager.unlockFestively(RewardType.airport, reward.landmarkKey);
                    }
                }
                break;
        }

        // A popup is built even when the grant failed, in which case the additional text stays
        // empty and is not drawn.
        CreatePopupWindow(textureString, unlockText, additionalText);
        return rewardGiven;
    }

    /// <summary>
    /// A popup window near the center of the screen that shows the reward badge and texts
    /// </summary>
    private void CreatePopupWindow(string textureString, string unlockText, string additionalText = null)
    {
        blackScreen = new Element2D();
        // The full-screen backdrop uses a city-focus texture in the world layer and a plain black
        // one elsewhere, and it accepts clicks over the whole screen.
        Texture2D tempBackground2 = AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world ? GRPCore.Instance.textureLoader["bluesquare_reward_cityfocus"] : GRPCore.Instance.textureLoader["Black_2X2"];
        blackScreen.InitElement2D(Vector2.zero, tempBackground2);
        blackScreen.width = blackScreen.clickableArea.width = Screen.width;
        blackScreen.height = blackScreen.clickableArea.height = Screen.height;
        blackScreen.alpha = 0f;
        blackScreen.scaleMode = ScaleMode.ScaleAndCrop;
        addChild(blackScreen);


        // The window spans half the screen height minus 100 and the full width minus 100, placed
        // at 50,50. On a 1080x1920 screen that gives 980 by 860.
        int height = (int)((float)Screen.height / 2.0f) - 100;
        int width = Screen.width - 100;
        popupWIndow = NineSliceHelper.nineSliceWindow(new Vector2(50f, 50f), width, height,
            1.0f, string.Empty);
        popupWIndow.nameID = popupNameID;
        popupWIndow.alpha = 0f;
        addChild(popupWIndow);


        
        Texture2D badgeIconTexture = GRPCore.Instance.textureLoader[textureString];
        if (badgeIconTexture == null)
            badgeIconTexture = GRPCore.Instance.textureLoader["Badge_City_Default"];

        Element2D badgeIcon = new Element2D();
        // The badge sits 40 from the left and is centred vertically: with a window height of 860
        // and a 256-high texture, y = 430 - 128 = 302.
        badgeIcon.InitElement2D(new Vector2(40f, ((float)height / 2f) - ((float)badgeIconTexture.height / 2f)), badgeIconTexture);
        popupWIndow.addChild(badgeIcon);


        Element2D unlockElem = new Element2D();
        int tempWidth;
        int tempHeight;
        // Text wraps to the window width minus the badge width, and tempHeight is kept so the
        // additional text can be placed 15 below it.
        Texture2D unlockTextTexture = GRPCore.Instance.textureUtility.TextToTexture2D(unlockText, out tempWidth, out tempHeight, Color.black, LCFontSize._32, LCFont.Noa, (int)popupWIndow.maxWidth - (int)badgeIcon.maxWidth, true, true);
        unlockElem.InitElement2D(new Vector2(badgeIcon.maxX + 30f, 10f), unlockTextTexture);
        popupWIndow.addChild(unlockElem);

        if (additionalText != null && additionalText != string.Empty)
        {
            Element2D additionalElem = new Element2D();
            // The additional text wraps to the window width minus the unlock text's x position and
            // a 50 margin, and it starts at the unlock text's left edge.
            Texture2D additionalTextTexture = GRPCore.Instance.textureUtility.TextToTexture2D(additionalText, ColorHelper.HexToColor("x003145"), LCFontSize._24, LCFont.Noa, width - (int)unlockElem.x - 50, true, true);
            additionalElem.InitElement2D(new Vector2(unlockElem.x, unlockElem.y + ((float)tempHeight) + 15f), additionalTextTexture);
            popupWIndow.addChild(additionalElem);
        }
    }
}
