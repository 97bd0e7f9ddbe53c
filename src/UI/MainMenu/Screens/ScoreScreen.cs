/*
 * Builds a score screen from two sources: per-type high scores from ScoreManager, and landmark
 * check-ins from the blue-square manager. Each source becomes a PictureShower of rows with
 * alternate stripes, under a header of icon, title, xp icon and column total. createScreen lays
 * out the central window, builds the left (high score) and right (check-in) columns, and passes
 * both totals to createTotalWindow, which shows their sum. The showers are kept in fields so
 * update and OnGui can forward per-frame calls and disposeScreen can clean them up. A full-screen
 * popup showing one score's title and explanation is built in showScore and removed in
 * handlePopupClicked through windowContainer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using JalteVex.Garvavik;
using RALTAVEL.BlueSquare;

public class ScoreScreen : BaseScreen
{
	/// <summary>
	/// Cached singleton; createdIngameStatsWindow reads each score type's high score from it.
	/// </summary>
	ScoreManager scoreManager;
	
	Element2D blueScoreContainer;
	PictureShower bleusquareStats;
	PictureShower aviationStats;
	Element2D windowContainer;
	
	/// <summary>
	/// Scale applied to every xp icon after it is placed, so a 50-pixel icon is drawn at 40 by 40.
	/// </summary>
	float xpSizeMod 	= 0.8f;
	
	public ScoreScreen(Vector2 position) : base(position) { 
        screenId            = DictionaryDeserializer.GetText("MyScore");
        scoreManager        = ScoreManager.Instance;
	}

    /// <summary>
    /// nameID given to every part of the popup built in showScore, so any tapped part of it reports
    /// the same name.
    /// </summary>
    const string SCOREPOPUP                 = "ScorePopup";
	
	/// <summary>
	/// Identifiers passed as the last InitShower argument for the check-in list and the high score
	/// list respectively.
	/// </summary>
	const string BLUESQUARE                 = "BluesquareScores";
	const string AVIATION                   = "AviationScore";
	
	public static string SCREENPARAMTRAVELSTATS = "travelStats";
	
	public override void createScreen(bool withAnimation = true, object[] paramsForScreen = null) {
		// Returning early keeps a second call from adding a duplicate set of children.
		if (isCreated) return;
		AnalyticsBinding.doPageVisit("/Home/My Score");
		int marginTop 					= 0; 
		
		float backrgoundAlpha               = 0.1f;
		// The window is inset by the side border on both sides; its height runs from the top
		// border to borderSpacingBottom, less marginTop.
		Element2D centralWindow 			= NineSliceHelper.nineSliceWindow(new Vector2(mainMenu.borderSpacingSide, mainMenu.borderSpacingTop), Screen.width - (mainMenu.borderSpacingSide * 2), (mainMenu.borderSpacingBottom) - (mainMenu.borderSpacingTop + marginTop), backrgoundAlpha);
		addChild(centralWindow);

		int spacing 					= 20;
		float percentageOfStatsHeight 	= 0.4f;
		// Both lists start 40% of the way down the window and get the remaining 60% minus spacing:
		// with maxHeight 500 they start at y + 200 and are 280 high, and with maxWidth 1000 each
		// is 440 wide.
		float StatsHeight 				= centralWindow.y + (centralWindow.maxHeight * percentageOfStatsHeight);
		float maximumStatssHeight 		= centralWindow.maxHeight * (1 - percentageOfStatsHeight) - spacing;
		float maximumStatsWidth 		= ((centralWindow.maxWidth / 2) - (spacing * 3));
		// Passed to both showers as their spacing argument, so rows in each list are given a
		// spacing of -5.
		int badJuju 					= -5; 
		
		int totalYesterday; 
		// Left column holds the high score list; despite its name, totalYesterday receives that
		// list's total.
		createdIngameStatsWindow(out totalYesterday, new Vector2(centralWindow.x + spacing, StatsHeight), maximumStatssHeight, maximumStatsWidth, badJuju);
		int totalTodayFirstScore 		= totalYesterday;
		
		int totalThisWeek; 
		// Right column starts half the window width plus half a spacing further right, e.g. x + 20
		// + 500 + 10 for a 1000-wide window; totalThisWeek receives the check-in total.
		createBSStatsWindow(out totalThisWeek, new Vector2(centralWindow.x + spacing + ((centralWindow.maxWidth / 2) + (spacing / 2)), StatsHeight), maximumStatssHeight, maximumStatsWidth, badJuju);
        int totalTodaySecondScore       = totalThisWeek;
		
        // The summary line spans the window width minus spacing on both sides and shows the sum of
        // the two column totals.
        createTotalWindow(new Vector2(centralWindow.x + spacing, centralWindow.y + spacing), centralWindow.maxWidth - (spacing * 2), totalTodayFirstScore, totalTodaySecondScore);

		base.createScreen(withAnimation, paramsForScreen);
	}

	/// <summary>
	/// Renders the localized overview text followed by the sum, puts an xp icon after it and an
	/// explanation paragraph below, all wrapped to wrapsSize.
	/// </summary>
	void createTotalWindow(Vector2 pos, float wrapsSize, int firsScore, int secondScore) {
		int totalScore                  = firsScore + secondScore;
		int scoreWidth, scoreHeight;
		Texture2D totalScoreText        = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("ScoreOverview") + totalScore, out scoreWidth, out scoreHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._32, LCFont.Noa, (int)wrapsSize);
		Element2D totalElement          = new Element2D();
		// Raised 5 pixels above pos, while the explanation goes at pos.y + scoreHeight + 5,
		// leaving 10 pixels between the two texts.
		totalElement.InitElement2D(new Vector2(pos.x, pos.y - 5), totalScoreText);
		addChild(totalElement);

		Element2D xpIcon                = new Element2D();
		xpIcon.InitElement2D(new Vector2(totalElement.x + scoreWidth + 10, 0), GRPCore.Instance.textureLoader["xp_icon"]);
		// Scaling happens before centring so the centring uses the final size: with score height
		// 40 and icon width 50 the icon becomes 40 square at y = text y + 20 - 20, level with the
		// text.
		xpIcon.height = xpIcon.width    = xpIcon.width * xpSizeMod;
		xpIcon.y                        = totalElement.y + (scoreHeight / 2) - (xpIcon.height / 2);
		addChild(xpIcon);

		Texture2D explainText           = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("ScoreExplainMsg"), ColorHelper.HexToColor("#ffffff"), LCFontSize._22, LCFont.Noa, (int)wrapsSize);
		Element2D explainElement        = new Element2D();
		explainElement.InitElement2D(new Vector2(pos.x, pos.y + scoreHeight + 5), explainText);
		addChild(explainElement);
	}
	
	/// <summary>
	/// Returns until isCreated is true, because the showers are only assigned during createScreen
	/// and calling UpdateContent on them earlier would hit null fields.
	/// </summary>
	public override void update() {
		base.update();
		if (isCreated == false) return;
		
		bleusquareStats.UpdateContent();
		aviationStats.UpdateContent();
	}
	
	public override void OnGui() {

		if (!isCreated) 
			return;
		
		bleusquareStats.OnGui();
		aviationStats.OnGui();
	}
	
	/// <summary>
	/// Builds the check-in list: one row per landmark, sorted by landmarkKey and each worth the
	/// same check-in score, plus a header with check icon, title, xp icon and total.
	/// </summary>
	void createBSStatsWindow(out int totalScore, Vector2 startPos, float showerHeight, float showerWidth, int spacing) {
		List<Element2D> gridElements        = new List<Element2D>();
		
		totalScore                          = 0;
		
		int counter                         = 1;
		
        var airports                        = GRPCore.Instance.blueSquareManager.GetLandmarksByCheckins();

        // A null or empty result leaves the row list empty and the total at 0.
        if(airports != null && airports.Length > 0) {
            var scoreData                   = ScoreContent.GetScoreContentDataByBoundAction(ScoreContent.SCORES_CHECKIN);
            // Sorting a copy leaves the array returned by GetLandmarksByCheckins in its own order.
            airports                        = (BlueSquareLandmark[])airports.Clone();
            Array.Sort(airports, delegate(BlueSquareLandmark sd1, BlueSquareLandmark sd2) {
                return sd1.landmarkKey.CompareTo(sd2.landmarkKey);
            });
            foreach(var airport in airports) {
                // Every landmark adds the same scoreOnServer, so 3 landmarks at 50 points give a
                // total of 150.
                totalScore                  = totalScore + scoreData.scoreOnServer;
                
                // City names come from localized keys built from each landmark key.
                var cityName                = DictionaryDeserializer.GetText("AirportCityName_" + airport.landmarkKey);

                // counter starts at 1 and rises per row, which drives the stripe pattern in
                // createSlideElement.
                gridElements.Add(createSlideElement(showerWidth, counter, cityName, scoreData.scoreOnServer));
                
                counter++;
            }
        }

		bleusquareStats					    = new PictureShower();
		bleusquareStats.InitShower<Element2D>(startPos, true, showerHeight, gridElements, spacing, BLUESQUARE); 
		addChild(bleusquareStats);
		
		Element2D blueBackground	        = new Element2D();
		// The header icon sits above the list by its own height plus 5 pixels.
		blueBackground.InitElement2D(new Vector2(bleusquareStats.x, bleusquareStats.y - GRPCore.Instance.textureLoader["check_icon"].height - 5), GRPCore.Instance.textureLoader["check_icon"]);
		addChild(blueBackground);
		
		int width, height;
		Texture2D totalCheckinsText         = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("CheckinsBadgesButton"), out width, out height, ColorHelper.HexToColor("#ffffff"), LCFontSize._32, LCFont.Noa, Screen.width - 100);
		Element2D checkinsElement           = new Element2D();
		// The title sits 10 pixels right of the icon, vertically centred on it.
		checkinsElement.InitElement2D(new Vector2(blueBackground.x + blueBackground.width + 10, blueBackground.y + (blueBackground.height / 2) - (height / 2)), totalCheckinsText);
		addChild(checkinsElement);

		Element2D xpIcon                    = new Element2D();
		// xPos subtracts the unscaled icon width, and scaling keeps x, so the icon's right edge
		// ends at list x + showerWidth + 10 - 0.2 × icon width.
		float xPos                          = (bleusquareStats.x + showerWidth + 10) - GRPCore.Instance.textureLoader["xp_icon"].width;
		xpIcon.InitElement2D(new Vector2(xPos, 0), GRPCore.Instance.textureLoader["xp_icon"]);
		xpIcon.height = xpIcon.width        = xpIcon.width * xpSizeMod;
		xpIcon.y                            = checkinsElement.y + (checkinsElement.height / 2) - (xpIcon.height / 2);
		addChild(xpIcon);
		
		Texture2D totalScoreText            = GRPCore.Instance.textureUtility.TextToTexture2D(totalScore.ToString(), out width, out height, ColorHelper.HexToColor("#ffffff"), LCFontSize._32, LCFont.Noa, Screen.width - 100);
		Element2D totalElement              = new Element2D();
		// The total is placed 10 pixels left of the xp icon, top-aligned with the title text.
		totalElement.InitElement2D(new Vector2(xpIcon.x - width - 10, checkinsElement.y), totalScoreText);
		addChild(totalElement);
	} 
	
	/// <summary>
	/// Builds the high score list from ScoreContent.scoresDataTable in its key enumeration order
	/// and adds a header that mirrors the check-in column but uses the aviation icon and title.
	/// </summary>
	void createdIngameStatsWindow(out int totalScore, Vector2 startPos, float showerHeight, float showerWidth, int spacing) {
		List<Element2D> gridElements        = new List<Element2D>();
		
		totalScore                          = 0;
		
		int counter                         = 1;
		
        var sskeys                          = ScoreContent.scoresDataTable.Keys;
        foreach(var sskey in sskeys) {
            // Entries with a null titleOnServer get no row and add nothing, so the header total
            // equals the sum of the visible rows.
            if(ScoreContent.scoresDataTable[sskey].titleOnServer != null) {
                totalScore                  = totalScore + scoreManager.getHighscoreByType(ScoreContent.scoresDataTable[sskey].boundToAction);
                
                gridElements.Add(createSlideElement(showerWidth, counter, ScoreContent.scoresDataTable[sskey].titleOnServer, scoreManager.getHighscoreByType(ScoreContent.scoresDataTable[sskey].boundToAction)));
                
                counter++;
            }
        }
		
		aviationStats					    = new PictureShower();
		aviationStats.InitShower<Element2D>(startPos, true, showerHeight, gridElements, spacing, AVIATION); 
		addChild(aviationStats);
		
		Element2D airplaneBackground        = new Element2D();
		// The icon's texture key depends on the image suffix from DictionaryDeserializer.
		Texture2D airplaneTexture	        = GRPCore.Instance.textureLoader["AE_icon" + DictionaryDeserializer.GetImageSuffix()];
		airplaneBackground.InitElement2D(new Vector2(aviationStats.x, aviationStats.y - airplaneTexture.height - 5), airplaneTexture);
		addChild(airplaneBackground);
		
		int width, height;
		Texture2D totalAviationText         = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("AviationEmpire"), out width, out height, ColorHelper.HexToColor("#ffffff"), LCFontSize._32, LCFont.Noa, Screen.width - 100);
		Element2D aviationElement           = new Element2D();
		aviationElement.InitElement2D(new Vector2(airplaneBackground.x + airplaneBackground.width + 10, airplaneBackground.y + (airplaneBackground.height / 2) - (height / 2)), totalAviationText);
		addChild(aviationElement);

		Element2D xpIcon                    = new Element2D();
		float xPos                          = (aviationStats.x + showerWidth + 10) - GRPCore.Instance.textureLoader["xp_icon"].width;
		xpIcon.InitElement2D(new Vector2(xPos, 0), GRPCore.Instance.textureLoader["xp_icon"]);
		xpIcon.height = xpIcon.width        = xpIcon.width * xpSizeMod;
		xpIcon.y                            = aviationElement.y + (aviationElement.height / 2) - (xpIcon.height / 2);
		addChild(xpIcon);
		
		Texture2D totalScoreText            = GRPCore.Instance.textureUtility.TextToTexture2D(totalScore.ToString(), out width, out height, ColorHelper.HexToColor("#ffffff"), LCFontSize._32, LCFont.Noa, Screen.width - 100);
		Element2D totalElement              = new Element2D();
		totalElement.InitElement2D(new Vector2(xpIcon.x - width - 10, aviationElement.y), totalScoreText);
		addChild(totalElement);
	}
	
	/// <summary>
	/// Builds one row: title at the left padding, an xp icon right-aligned within sliderWidth, and
	/// the points just left of the icon; rows with an even counter also get a faint background
	/// stripe.
	/// </summary>
	private Element2D createSlideElement(float sliderWidth, int counter, string titleOnServer, int points) {
		int stackSpacing                    = 5;
		int leftPadding                     = 10;
		int topPadding                      = 4;
		
		Element2D gridElement               = new Element2D();
		
		Element2D numberElement	            = new Element2D();
		Element2D descriptionElement        = new Element2D();
		Element2D scoreElement              = new Element2D();
		
		int width, height;
		
		string description                  = titleOnServer;
		
		Texture2D descriptionTexture        = GRPCore.Instance.textureUtility.TextToTexture2D(description, out width, out height, ColorHelper.HexToColor("#ffffff"), LCFontSize._24, LCFont.Noa, Screen.width - 100);
		descriptionElement.InitElement2D(new Vector2(leftPadding, topPadding), descriptionTexture);
		
		Element2D xpIcon                    = new Element2D();
		// Placed from the unscaled width, then shrunk: with sliderWidth 440 and icon width 50, x
		// is 380 and the icon becomes 40 wide.
		xpIcon.InitElement2D(new Vector2(sliderWidth - leftPadding - GRPCore.Instance.textureLoader["xp_icon"].width, 0), GRPCore.Instance.textureLoader["xp_icon"]);
		xpIcon.width = xpIcon.height        = xpIcon.width * xpSizeMod;

		string score                        = "" + points;
		
		Texture2D scoreTexture              = GRPCore.Instance.textureUtility.TextToTexture2D(score, out width, out height, ColorHelper.HexToColor("#ffffff"), LCFontSize._24, LCFont.Noa, Screen.width - 100);
		// With a 30-wide score text, x = 380 - 30 - 5 = 345; from here height holds the score text
		// height, which is used for centring and for the stripe.
		scoreElement.InitElement2D(new Vector2(xpIcon.x - width - stackSpacing, topPadding), scoreTexture);
		
		// Centres the scaled icon on the score text line.
		xpIcon.y                            = scoreElement.y + (height / 2) - xpIcon.height / 2;
		
		// Since counters start at 1, rows 2, 4, 6 and so on get a 0.1-alpha stripe that is
		// sliderWidth wide and as tall as the score text.
		if (counter % 2 == 0) {
			Element2D gridElementBackground	= NineSliceHelper.nineSliceWindow(Vector2.zero, (int)sliderWidth, height, 0.1f);	
			// The stripe is added ahead of the text children, so it is the row's first child.
			gridElement.addChild(gridElementBackground);
		}
		
		gridElement.addChild(descriptionElement);
		gridElement.addChild(xpIcon);
		gridElement.addChild(scoreElement);
		
		return gridElement;
	}
	
	/// <summary>
	/// Base disposal runs first; then each shower is cleaned up and its field cleared.
	/// </summary>
	public override void disposeScreen() {	
		base.disposeScreen();	
		aviationStats.Cleanup();
		aviationStats                       = null;
		bleusquareStats.Cleanup();
		bleusquareStats                     = null;
	}
	
	public override void handleButtons(string tappedElementName) {
		if (isCreated == false) {
			return;
		}
	}
	
	/// <summary>
	/// Undoes showScore: empties windowContainer, detaches it from the screen, clears the field and
	/// plays the button sound; windowContainer is only assigned in showScore, so that call has to
	/// come first.
	/// </summary>
	private void handlePopupClicked() {
		windowContainer.removeAllChildren(false);
		removeChild(windowContainer, false);
		windowContainer                     = null;
		
		GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton");
	}
	
	/// <summary>
	/// Builds a full-screen popup: a dimmed backdrop plus a window holding the score's title and
	/// explanation, with every part tagged SCOREPOPUP.
	/// </summary>
	private void showScore(ScoreContentData clickedScore) {
		windowContainer                     = new Element2D();
		windowContainer.InitElement2D(Vector2.zero, null);
		windowContainer.nameID              = SCOREPOPUP;

		// The container and its clickable area cover the whole screen.
		windowContainer.clickableArea.width = windowContainer.width             = Screen.width;
		windowContainer.clickableArea.height= windowContainer.height            = Screen.height;
		Element2D backgroundElement         = new Element2D();
		backgroundElement.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2-copy"]);
		backgroundElement.clickableArea.width = backgroundElement.width         = Screen.width;
		backgroundElement.clickableArea.height= backgroundElement.height        = Screen.height;
		// The black texture at 0.8 alpha dims everything behind the popup.
		backgroundElement.alpha             = 0.8f;
		backgroundElement.nameID            = SCOREPOPUP;
		windowContainer.addChild(backgroundElement);

		// The window fills the lower half of the screen: on a screen 1080 high it starts at y 540
		// and is 490 high, inset 50 pixels at each side.
		Element2D window                    = NineSliceHelper.nineSliceWindow(new Vector2(50, Screen.height / 2), Screen.width - 100, Screen.height / 2 - 50, 1.0f);
		int titleWidth, titleHeight;
		Texture2D titleText                 = GRPCore.Instance.textureUtility.TextToTexture2D(clickedScore.titleOnServer, out titleWidth, out titleHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._32, LCFont.Noa, Screen.width - 100);
		Element2D title                     = new Element2D();
		title.InitElement2D(new Vector2(10 , 10), titleText);
		title.nameID                        = SCOREPOPUP;
		window.addChild(title);

		// The explanation starts half a title height below the title, e.g. 10 + 40 + 20 = 70 for a
		// 40-pixel title.
		int explanationYPos                 = (int) title.y + titleHeight + (titleHeight / 2);
		int explanationWidth, explanationHeight;
		Texture2D explanationText           = GRPCore.Instance.textureUtility.TextToTexture2D(clickedScore.explaination, out explanationWidth, out explanationHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._18, LCFont.Noa, Screen.width - 100);
		Element2D explanation               = new Element2D();
		explanation.InitElement2D(new Vector2(10 , explanationYPos), explanationText);
		explanation.nameID                  = SCOREPOPUP;
		window.addChild(explanation);

		window.nameID                       = SCOREPOPUP;
		windowContainer.addChild(window);

		// Sizes are recomputed after every child is in place and before the container is attached
		// to the screen.
		windowContainer.updateMaxSizes();
		addChild(windowContainer);
	}
	
}
