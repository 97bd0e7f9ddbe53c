/*
 * Shows the player's badges as a scrollable grid of thumbnails and opens a detail popup, with an
 * optional share button, when a badge is tapped. Three filter buttons switch the grid between
 * aviation achievements, location check-in badges, or both. createScreen builds the intro text and
 * filter buttons, then showBadges rebuilds the PictureShower grid through makeAviationList and
 * makeLocationList. Each thumbnail's nameID encodes a running counter and a sub index, which
 * handleBadgeClicked parses back into an achievement or a sorted landmark, so the builders and the
 * click handler must agree on order. showAchievement and showLandMark record the last selection in
 * shared fields that shareLastSelected later reads.
 */
using UnityEngine;
using System.Collections.Generic;
using RALTAVEL.BlueSquare;
using System;

public class BadgeScreen : BaseScreen
{
    /// <summary>
    /// Prefix of every thumbnail nameID; handleButtons treats any tapped name containing it as a
    /// badge tap.
    /// </summary>
    private const string BADGE = "Badge_Button";
    /// <summary>
    /// nameID given to the popup's title and description texts.
    /// </summary>
    private const string BADGEPOPUP = "BadgePopup";

    PictureShower badgeDisplay;
    Button allbutton;
    Button aviationButton;
    Button bluesquare;

    Element2D introText;
    Element2D windowContainer;

    /// <summary>
    /// Source of achievement visuals; its list order defines the counter values that thumbnails
    /// carry in their nameIDs.
    /// </summary>
    AchievementContent AC;

    /// <summary>
    /// This field and the next four describe the badge last opened in a popup: showAchievement or
    /// showLandMark write them, and shareLastSelected reads them.
    /// </summary>
    string imagePath = string.Empty;
    /// <summary>
    /// Holds BadgeStatus.all (the enum default) before the first build; showBadges skips a rebuild
    /// only when a display already exists, so the first call still builds.
    /// </summary>
    BadgeStatus currentStatus;
    string lastSelectedBadgeName;
    private bool isBluesquareBadge;
    private string imageUrl;
    /// <summary>
    /// Used only by showLandMark, to look up an online image for a landmark key.
    /// </summary>
    private CountryCodeImages CCI;

    public BadgeScreen(Vector2 position)
        : base(position)
    {
        screenId = DictionaryDeserializer.GetText("BadgesScreenId");
    }

    public override void createScreen(bool withAnimation = true, object[] paramsForScreen = null)
    {
        // A second call on an already created screen does nothing.
        if (isCreated)
        {
            return;
        }
        AC = new AchievementContent();

        //make intro
        int height = 0;
        int unwantedInt = 0;
        introText = new Element2D();
        // Only the height output is used, to place the filter buttons 10 pixels under the intro;
        // the text wraps at the screen width minus both side borders.
        Texture2D introTexture = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("IntroTextBadgesScreen"), out unwantedInt, out height, ColorHelper.HexToColor("#ffffff"), LCFontSize._24, LCFont.Noa, Screen.width - mainMenu.borderSpacingSide * 2, true, true);
        introText.InitElement2D(new Vector2(mainMenu.borderSpacingSide, mainMenu.borderSpacingTop), introTexture);
        addChild(introText);

        //make hoopbuttons
        allbutton = new Button(DictionaryDeserializer.GetText("AllBadgesButton"), false, Vector2.zero, "BadgeAll");
        aviationButton = new Button(DictionaryDeserializer.GetText("AviationEmpire"), false, Vector2.zero, "BadgeAviation");
        bluesquare = new Button(DictionaryDeserializer.GetText("CheckinsBadgesButton"), false, Vector2.zero, "BadgeBluesquare");

        // Buttons sit left to right with 10-pixel gaps, each starting after the previous button's
        // maxWidth.
        allbutton.x = introText.x;
        aviationButton.x = allbutton.x + allbutton.maxWidth + 10;
        bluesquare.x = aviationButton.x + aviationButton.maxWidth + 10;

        aviationButton.y = allbutton.y = bluesquare.y = introText.y + height + 10;

        //MakeBadges
        showBadges(BadgeStatus.all);

        // An optional first parameter names an achievement id to open at once, and an optional int
        // second parameter picks its rank; e.g. {"hoops_cleared", 2} opens that achievement's
        // third rank. Only achievements are looked up, so a landmark popup cannot be opened this
        // way.
        if (paramsForScreen != null && paramsForScreen.Length > 0 && paramsForScreen[0] is string) {
			if(paramsForScreen.Length > 1 && paramsForScreen[1] is int) {
				openBadgePopup((string)paramsForScreen[0], (int)paramsForScreen[1]);
			} else {
				openBadgePopup((string)paramsForScreen[0]);
			}
        }

        // The base call runs after all children exist because it computes each child's off-screen
        // start position for the slide-in.
        base.createScreen(withAnimation, paramsForScreen);

        // Created last; a popup opened above goes through showAchievement, which does not use it.
        CCI = new CountryCodeImages();
    }

    private void openBadgePopup(string achievementName, int subIndex = 0)
    {
        // An id with no match finds nothing, and no popup opens.
        AchievementVisualData AVD = AC.achievementVisuals.Find((AchievementVisualData item) => { return item.id == achievementName; });

        if (AVD != null) {
            showAchievement(AVD, subIndex);
        }
    }

    private void showBadges(BadgeStatus badgeStatus)
    {
        // Tapping the filter that is already shown keeps the current grid.
        if (badgeStatus == currentStatus && badgeDisplay != null)
        {
            return;
        }

        // The old grid is removed and cleaned up before a new one is built, so only one
        // PictureShower is a child at a time.
        if (badgeDisplay != null)
        {
            removeChild(badgeDisplay);
            badgeDisplay.Cleanup();
        }

        List<Element2D> badgethumbs = new List<Element2D>();
        // Shared by both list builders; in the all view aviation thumbnails come first, so
        // landmark counters start at the number of achievements.
        int selectionCounter = 0;

        switch (badgeStatus)
        {
            case BadgeStatus.all:
                AnalyticsBinding.doPageVisit("/Home/My Badges/All");
                // The shown filter's button gets selected false, and the other two get true.
                allbutton.selected = false;
                aviationButton.selected = true;
                bluesquare.selected = true;
                makeAviationList(ref badgethumbs, ref selectionCounter);
                makeLocationList(ref badgethumbs, ref selectionCounter);
                break;
            case BadgeStatus.aviation:
                AnalyticsBinding.doPageVisit("/Home/My Badges/Aviation Empire");
                allbutton.selected = true;
                aviationButton.selected = false;
                bluesquare.selected = true;
                makeAviationList(ref badgethumbs, ref selectionCounter);
                break;
            case BadgeStatus.bluesquare:
                AnalyticsBinding.doPageVisit("/Home/My Badges/Check-ins");
                allbutton.selected = true;
                aviationButton.selected = true;
                bluesquare.selected = false;
                makeLocationList(ref badgethumbs, ref selectionCounter);
                break;
        }

        badgeDisplay = new PictureShower();

        int spacing = 15;
        float xPos = introText.x;
        float yPos = Screen.height / 2;
        float screenSpace = Screen.width - mainMenu.borderSpacingSide * 2;

        // The column count comes from the first thumbnail's width, so the list needs at least one
        // entry; e.g. a 944-pixel usable width and an 85-pixel slot (70 plus 15 spacing) give
        // 11.1, so 11 columns.
        float wantedSpace = badgethumbs[0].maxWidth + spacing;
        float iCanShoMs = screenSpace / wantedSpace;
        int widthCount = Mathf.FloorToInt(iCanShoMs);

        badgeDisplay.InitShower(new Vector2(xPos, yPos), true, Screen.height / 2 - (Screen.height - mainMenu.borderSpacingBottom), badgethumbs, spacing, "", widthCount, spacing);
        addChild(badgeDisplay);

        // Recorded after the rebuild; handleBadgeClicked uses it to map a tapped counter back to a
        // badge.
        currentStatus = badgeStatus;

        //move buttons to the top
        removeChild(allbutton);
        removeChild(aviationButton);
        removeChild(bluesquare);

		// createScreen never adds the buttons itself, so on the first call these adds put them on
		// the screen; later calls re-add them after the new grid.
		addChild(allbutton);
		addChild(aviationButton);
		addChild(bluesquare);

    }

    /// <summary>
    /// Adds one thumbnail per rank picture of every achievement. The counter advances once per
    /// achievement, while i names the rank.
    /// </summary>
    private void makeAviationList(ref List<Element2D> thumblist, ref int counter)
    {
        foreach (AchievementVisualData AVD in AC.achievementVisuals)
        {
            int completee = checkBagdeCompleted(AVD);
            for (int i = 0; i < AVD.completedPictures.Length; i++)
            {
				Element2D E = new Element2D();
                Texture2D badge = null;
                // With completee = 2, ranks 0 and 1 use completed pictures, and rank 2 onward use
                // uncompleted ones.
                if (completee <= i) { //UNCOMPLETED
                    badge = GRPCore.Instance.textureLoader[AVD.uncompletedPictures[i]];
                } else { //COMPLETED
                    badge = GRPCore.Instance.textureLoader[AVD.completedPictures[i]];
                }          

                // A missing texture falls back to a generic locked badge.
                if (badge == null)
                {
                    badge = GRPCore.Instance.textureLoader["Special_badge_Locked"];
                }

                E.InitElement2D(Vector2.zero, badge);
                // E.g. the second rank of the fourth achievement is named "Badge_Button_3_1".
                E.nameID = BADGE + "_" + counter + "_" + i;
                E.width = E.height = 70;

                thumblist.Add(E);
            }
            counter++;
        }
    }

    /// <summary>
    /// Adds one thumbnail per landmark in case-insensitive key order, locked unless the player has
    /// a check-in for it. The counter advances per landmark, so in the all view it keeps counting
    /// after the achievements.
    /// </summary>
    private void makeLocationList(ref List<Element2D> thumblist, ref int counter) {
        BlueSquareLandmark[] _sortedLands = sortedLandmarks();
		for(int i=0; i<_sortedLands.Length; i++)
        {
			BlueSquareLandmark land = _sortedLands[i];
            Element2D E = new Element2D();
            Texture2D badge = null;

            PersonalCheckin checkin = GRPCore.Instance.blueSquareManager.GetCheckinByKey(land.landmarkKey);
            string imageName = (checkin == null) ? "Badge_City_Locked" : "Badge_City_" + land.landmarkKey;

            // A checked-in landmark without its own texture also falls back to the locked image.
            badge = GRPCore.Instance.textureLoader[imageName];                  
            if (badge == null)
            {
                badge = GRPCore.Instance.textureLoader["Badge_City_Locked"];
            }

            E.InitElement2D(Vector2.zero, badge);
            E.width = E.height = 70;
            E.nameID = BADGE + "_" + counter + "_" + i;

            thumblist.Add(E);
			
			counter++;
        }
    }

    /// <summary>
    /// Returns a sorted copy, leaving the manager's array order untouched; makeLocationList and
    /// handleBadgeClicked both call this so their indices match.
    /// </summary>
    private BlueSquareLandmark[] sortedLandmarks()
    {
        BlueSquareLandmark[] _landmarks = (BlueSquareLandmark[])GRPCore.Instance.blueSquareManager.BlueSquareLandmarks.landmarks.Clone();
        Array.Sort(_landmarks, (BlueSquareLandmark land1, BlueSquareLandmark land2) =>
        {
            string key1 = land1.landmarkKey.ToLower();
            string key2 = land2.landmarkKey.ToLower();

            return key1.CompareTo(key2);
        });
		return _landmarks;
    }

    /// <summary>
    /// Returns how many ranks of an achievement are reached, from the first score entry whose
    /// identifier matches its id, or 0 if none matches.
    /// </summary>
    private int checkBagdeCompleted(AchievementVisualData AVD)
    {
        foreach (ScoreData data in ScoreManager.Instance.scoreSaveData.scores)
        {
            if (data.identifier == AVD.id)
            {
                // For these three ids the stored high value is used directly as the rank count.
                if(AVD.id == "hoops_cleared" || AVD.id == "in_a_row_logins" || AVD.id == "friends_playing")
                {
                    return data.high;
                }
                else
                {
                    int count = 0;
                    // Otherwise ranks are counted by threshold; with ranksByPoints {100, 500,
                    // 1000} and a high of 600, the result is 2.
                    foreach (int i in AVD.ranksByPoints)
                    {
                        if (data.high >= i)
                        {
                            count++;
                        }
                    }

                    return count;
                }
            }
        }
        return 0;
    }

    public override void update()
    {
        base.update();
        // The base slide animation runs before this guard; badgeDisplay exists only once the
        // screen is created.
        if (!isCreated)
        {
            return;
        }
        badgeDisplay.UpdateContent();
    }

    public override void OnGui()
    {
        // badgeDisplay is built only during createScreen.
        if (!isCreated)
        {
            return;
        }

        badgeDisplay.OnGui();
    }

    public override void disposeScreen()
    {
        // Any open popup is closed first; the base call then removes the remaining children before
        // the fields are cleared.
        ClosePopup();

        base.disposeScreen();

        badgeDisplay.Cleanup();
        badgeDisplay = null;

        allbutton = null;
        aviationButton = null;
        bluesquare = null;

        windowContainer = null;
    }

    public override void handleButtons(string tappedElementName)
    {
        if (!isCreated)
        {
            return;
        }

        // While a popup is visible, any tap other than its share button closes the popup instead
        // of acting on what lies beneath.
        if (windowContainer != null && windowContainer.visible && tappedElementName != "BadgeShare") {
            handlePopupClicked();
        } else if (tappedElementName == "BadgeAll") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Badges filter - All", null);
            mainMenu.playButtonClicked();
            showBadges(BadgeStatus.all);
        } else if (tappedElementName == "BadgeAviation") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Badges filter - Aviation Empire", null);
            mainMenu.playButtonClicked();
            showBadges(BadgeStatus.aviation);
        } else if (tappedElementName == "BadgeBluesquare") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Badges filter - Check-ins", null);
            mainMenu.playButtonClicked();
            showBadges(BadgeStatus.bluesquare);
        } else if (tappedElementName.Contains(BADGE) && !badgeDisplay.isSliding) {
            handleBadgeClicked(tappedElementName);
            mainMenu.playButtonClicked();
        } else if (tappedElementName == "BadgeShare") {
            mainMenu.playButtonClicked();
            // Sharing reads the fields left by the last popup; the popup is then closed at once.
            shareLastSelected();
            ClosePopup();
        }
    }

    private void ClosePopup()
    {
        // Also passed to fadePicture as a callback; does nothing when no popup is open.
        if (windowContainer != null) {
            removeChild(windowContainer);
            windowContainer.removeAllChildren();
            windowContainer = null;
        }
    }

    private void shareLastSelected()
    {
        string responseTitle = DictionaryDeserializer.GetText("DefaultSharingDescr");
        AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Share", "Badge: " + lastSelectedBadgeName, 0);
        string avTxt;
        // Check-in badges use one share text, while achievement badges pick one of three at
        // random; both pass the last image path and online image URL.
        if (isBluesquareBadge)
        {
            DictionaryTextVariable[] _paramsBls = { new DictionaryTextVariable("Badge", lastSelectedBadgeName) };
            avTxt = DictionaryDeserializer.GetDynamicText("UserTextShareCheckinBadge", _paramsBls);

            GRPCore.Instance.socialSharingManager.CreateSharingPopup(DictionaryDeserializer.GetText("AviationEmpire"), lastSelectedBadgeName, responseTitle, avTxt, imagePath, imageUrl, this, true);

        } else {

            DictionaryTextVariable[] _paramsAviationEmpire = { new DictionaryTextVariable("Badge", lastSelectedBadgeName) };
            string[] _tmpText = { DictionaryDeserializer.GetDynamicText("UserTextShareAEBadge1", _paramsAviationEmpire),
                                    DictionaryDeserializer.GetDynamicText("UserTextShareAEBadge2", _paramsAviationEmpire),
                                    DictionaryDeserializer.GetDynamicText("UserTextShareAEBadge3", _paramsAviationEmpire)};
            // Random.Range with int bounds excludes the upper bound, so the index is 0, 1 or 2.
            int AEindex = UnityEngine.Random.Range(0, _tmpText.Length);
            avTxt = _tmpText[AEindex];

            GRPCore.Instance.socialSharingManager.CreateSharingPopup(DictionaryDeserializer.GetText("AviationEmpire"), lastSelectedBadgeName, responseTitle, avTxt, imagePath, imageUrl, this, true);
        }
    }

    private void handlePopupClicked()
    {
        mainMenu.playButtonClicked();
        // Fades the popup out, passing ClosePopup as the callback.
        GRPCore.Instance.socialSharingManager.fadePicture(false, windowContainer, ClosePopup);
    }

    private void handleBadgeClicked(string tappedElementName)
    {
        // "Badge_Button_7_2" splits into Badge, Button, 7 and 2: part 2 is the counter, and part 3
        // is the sub index.
        string[] parameters = tappedElementName.Split('_');
        int selectedId = int.Parse(parameters[2]);
        int subIndex = int.Parse(parameters[3]);
        BlueSquareLandmark[] _sortedLands = sortedLandmarks();
        
        if (DebugMaster.LOGS_LEVEL >= 3) {
            Debug.Log("Clicked badge: " + tappedElementName);
        }

        switch (currentStatus) {
            case BadgeStatus.all:
                // In the all view, counters at or above the achievement count are landmarks; with
                // 5 achievements, counter 7 maps to sorted landmark 2.
                if (selectedId < AC.achievementVisuals.Count) {
                    showAchievement(AC.achievementVisuals[selectedId], subIndex);
                } else {
                    showLandMark(_sortedLands[selectedId - AC.achievementVisuals.Count]);
                }
                break;
            case BadgeStatus.aviation:
                showAchievement(AC.achievementVisuals[selectedId], subIndex);
                break;
            case BadgeStatus.bluesquare:
                showLandMark(_sortedLands[selectedId]);
                break;
        }

        // Logs the name that showAchievement or showLandMark just stored.
        AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Badge", lastSelectedBadgeName, 0);
    }

    private void showLandMark(BlueSquareLandmark landmark)
    {
        BlueSquareLandmark[] localVisited = GRPCore.Instance.blueSquareManager.GetLandmarksByCheckins();
        bool isVisited = false;

        // A landmark counts as visited when the same object appears in the array returned for the
        // player's check-ins, compared by reference.
        foreach (BlueSquareLandmark visited in localVisited)
        {
            if(landmark == visited)
            {
                isVisited = true;
            }
        }

        // The city image is chosen first, then swapped for the locked image and the second
        // description when not visited.
        imagePath = "Badge_City_" + landmark.landmarkKey;

        string friendlyCityName = DictionaryDeserializer.GetText("AirportCityName_" + landmark.landmarkKey);
        DictionaryTextVariable[] _paramsTtl = { new DictionaryTextVariable("Landmark", friendlyCityName) };
		string description = DictionaryDeserializer.GetDynamicText("DescriptionShowLandmark1", _paramsTtl);

        if (!isVisited) {
            imagePath = "Badge_City_Locked";
            description = DictionaryDeserializer.GetDynamicText("DescriptionShowLandmark2", _paramsTtl);
        }

		string title = friendlyCityName;
        // The share button appears only for visited landmarks. The stored name is landmark.name,
        // while the popup title is the dictionary city name.
        createPopup(title, description, imagePath, isVisited);
        lastSelectedBadgeName = landmark.name;
        isBluesquareBadge = true;
        imageUrl = CCI.getOnlineImage(landmark.landmarkKey);
        
    }

    private void showAchievement(AchievementVisualData selectedAchievement, int subIndex)
    {
        // subIndex must be a valid index into titles, onlineImage and the picture and description
        // arrays.
        lastSelectedBadgeName = selectedAchievement.titles[subIndex];
        isBluesquareBadge = false;
        imageUrl = selectedAchievement.onlineImage[subIndex];

        int completed = checkBagdeCompleted(selectedAchievement);

        string description = string.Empty;
        bool isCompleted = false;

        // Same rule as makeAviationList, so the popup matches its thumbnail: ranks below the
        // completed count show as completed.
        if (subIndex >= completed) { //UNCOMPLETED
            imagePath = selectedAchievement.uncompletedPictures[subIndex];
            description = selectedAchievement.uncompletedDescriptions[subIndex];
        } else { //COMPLETED
            imagePath = selectedAchievement.completedPictures[subIndex];
            description = selectedAchievement.completedDescriptions[subIndex];
            isCompleted = true;
        }

		string title = selectedAchievement.titles[subIndex];
		createPopup(title, description, imagePath, isCompleted);
    }

    /// <summary>
    /// Builds the popup: a sharing background from the manager, the badge icon on the left, and the
    /// title and description beside it. All of it sits inside windowContainer, which later taps and
    /// ClosePopup act on.
    /// </summary>
    private void createPopup(string title, string description, string pictureName, bool isCompleted, bool isSecondShare = false)
    {
        Element2D container;
        Element2D whiteWindow = GRPCore.Instance.socialSharingManager.createSharingBackgroud(out container, Screen.height / 3);

        windowContainer = new Element2D();
        windowContainer.InitElement2D();

        windowContainer.addChild(whiteWindow);
        windowContainer.addChild(container);

        Texture2D badgeImage = GRPCore.Instance.textureLoader[pictureName];
        // A missing picture falls back to a default locked badge.
        if (badgeImage == null)
        {
            badgeImage = GRPCore.Instance.textureLoader["Badge_AE_Locked_Default"];
        }

        Element2D badgeIcon = new Element2D();
        badgeIcon.InitElement2D(Vector2.zero, badgeImage);
        // The icon is 128 pixels square unless the container is shorter, in which case it takes
        // the container height. It is centred vertically, with the same margin on the left.
        badgeIcon.height = badgeIcon.width = 128;

        if (badgeIcon.height > container.maxHeight)
        {
            badgeIcon.width = badgeIcon.height = container.maxHeight;
        }

        badgeIcon.x = (container.maxHeight - badgeIcon.height) / 2;
        badgeIcon.y = badgeIcon.x;

        container.addChild(badgeIcon);

        int textWidth;
        int textHeight;

        // Text wraps at the screen width minus the side borders, the icon width, the icon margin
        // and 100 pixels.
        Texture2D titleTexture = GRPCore.Instance.textureUtility.TextToTexture2D(title, out textWidth, out textHeight, ColorHelper.HexToColor("#003145"), LCFontSize._40, LCFont.Noa, Screen.width - mainMenu.borderSpacingSide * 2 - (int)badgeIcon.width - 100 - (int)badgeIcon.x, false, true);
        Element2D tTitle = new Element2D();
        // The title starts one margin to the right of the icon.
        tTitle.InitElement2D(new Vector2(badgeIcon.x + badgeIcon.maxWidth + badgeIcon.x, 20), titleTexture);
        tTitle.nameID = BADGEPOPUP;
        container.addChild(tTitle);

        // The description begins half a title height below the title; with the title at y 20 and
        // 40 pixels tall, it starts at 80.
        int descriptionY = (int)tTitle.y + textHeight + textHeight / 2;

        Texture2D descriptionTexture = GRPCore.Instance.textureUtility.TextToTexture2D(description, out textWidth, out textHeight, ColorHelper.HexToColor("#003145"), LCFontSize._24, LCFont.Noa, Screen.width - mainMenu.borderSpacingSide * 2 - (int)badgeIcon.width - 100 - (int)badgeIcon.x, false, true);
        Element2D tDescription = new Element2D();
        tDescription.InitElement2D(new Vector2(tTitle.x, descriptionY), descriptionTexture);
        tDescription.nameID = BADGEPOPUP;
        container.addChild(tDescription);

        windowContainer.updateMaxSizes();

        // Only completed achievements and visited landmarks get a share button.
        if (isCompleted)
        {
            createShareButton(container);
        }
        // Starts hidden and is handed to fadePicture; handleButtons treats the popup as open only
        // while visible is true.
        windowContainer.visible = false;

        GRPCore.Instance.socialSharingManager.fadePicture(true, windowContainer);
        addChild(windowContainer);
    }

    /// <summary>
    /// Places the button 20 pixels in from the container's right edge, with its vertical middle on
    /// the container's bottom edge. It is added to windowContainer so it goes away with the popup.
    /// </summary>
    private void createShareButton(Element2D window)
    {
        string buttonText = DictionaryDeserializer.GetText("ShareButton");

        Button b = new Button(buttonText, false, Vector2.zero, "BadgeShare");
        b.x = window.x + window.maxWidth - b.maxWidth - 20;
        b.y = window.y + window.maxHeight - b.maxHeight / 2;

        windowContainer.addChild(b);
    }

    /// <summary>
    /// Grid filters; all is the default value, which currentStatus holds before the first build.
    /// </summary>
    public enum BadgeStatus
    {
        all,
        aviation,
        bluesquare
    }
}
