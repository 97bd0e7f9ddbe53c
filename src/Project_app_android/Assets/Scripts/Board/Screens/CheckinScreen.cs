/*
 * Runs the check-in screen: the player scans their GPS position for a nearby landmark, checks in
 * there, sees a reward popup and can share the check-in. createScreen builds the scan button and
 * title area on top and a world map with a position marker below. A scan tap calls
 * blueSquareManager.FindLandmarks with OnLandmarksFound as the callback and spins a loader. The
 * callback stores the status and location, moves the map marker and either swaps in a check-in
 * button or shows an explanatory title. Every animation is a coroutine run on mainMenu, and
 * disposeScreen clears the stored scan state and stops the manager.
 */
using System.Collections;
using UnityEngine;
using RALTAVEL.BlueSquare;

public class CheckinScreen : BaseScreen
{
	/// <summary>
	/// Static initializers run once, when the type is initialized, so these texts are looked up
	/// from the dictionary only at that point; the LandmarkFound, ExistingCheckin and Congrats
	/// texts carry a [CITYNAME] placeholder that is replaced later.
	/// </summary>
	public static string titleText_Default = DictionaryDeserializer.GetText("TitleCheckinDefault");
	public static string titleText_NothingFound = DictionaryDeserializer.GetText("TitleCheckinNothingFound");
	public static string titleText_ExistingCheckin = DictionaryDeserializer.GetText("TitleCheckinExisting");
	public static string titleText_Fail = DictionaryDeserializer.GetText("TitleCheckinFail");
	public static string titleText_Spoof = DictionaryDeserializer.GetText("TitleCheckinSpoof");
	public static string titleText_TimeOut = DictionaryDeserializer.GetText("TitleCheckinTimeout");
	public static string popupText_Congratulations = DictionaryDeserializer.GetText("TitleCheckinCongrats");
	public static string titleText_LandmarkFound = DictionaryDeserializer.GetText("TitleCheckinLandmark");

	/// <summary>
	/// Result of the last scan; the landmark is non-null only when the last scan found one
	/// available for check-in, and the check-in and share handlers read it.
	/// </summary>
	BlueSquareLandmark currentClosestLandmark = null;
	GpsLocation currentLocation = GpsLocation.zero;
	BlueSquareLocationStatus checkinStatus = BlueSquareLocationStatus.idle;

	Element2D popupWindow = null;
	Element2D titleTextBG = null;
	Element2D titleTextLabel = null;
	Element2D checkinHolder = null;
	Button checkinFoundLandmarkBtn = null;

	Button findClosestLandmarkBtn = null;
	Element2D loadingIndicatorLevelLoad = null;

	Element2D mapMarker = null;
	Texture2D worldMapTex = null;
	/// <summary>
	/// Pixel offset and axis scale applied to the latitude/longitude projection in
	/// startMapMarkerAnimation.
	/// </summary>
	Vector2 mapMarkerOfset = new Vector2(-18, 25);
	Vector2 mapMarkerPosScale = new Vector2(1, 0.975f);

	/// <summary>
	/// Given as nameID to the popup root, its window and its dark background, so a tap on any of
	/// them matches the hide branch in handleButtons.
	/// </summary>
	string popupWindowID = "BlueSquarePopupWindow";

    public CheckinScreen(Vector2 position) : base(position)
    {
        screenId = DictionaryDeserializer.GetText("CheckinScreenId");
    }

    public override void createScreen(bool withAnimation = true, object[] paramsForScreen = null)
    {
        // Guards against building the element tree twice.
        if (isCreated == true) return;

        AnalyticsBinding.doPageVisit("/Home/Check-in");

		// get content data
		createToppart ();
        createBottomMenu();

		// done
        base.createScreen(withAnimation,paramsForScreen);
    }

	public override void disposeScreen ()
	{
		// Resets the scan state so a re-created screen does not reuse an old landmark or location.
		currentClosestLandmark = null;
		currentLocation = GpsLocation.zero;
		checkinStatus = BlueSquareLocationStatus.idle;

		// stop listening for checkin location updates
		GRPCore.Instance.blueSquareManager.Stop();

		base.disposeScreen ();
	}

	void createToppart()
	{
		Element2D checkinElement = new Element2D();
		checkinElement.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["checkin_small"]);

		findClosestLandmarkBtn = new Button(DictionaryDeserializer.GetText("ScanLocationButton"), false, Vector2.zero, "find_landmark", -1, 0);

		checkinHolder = new Element2D();
		checkinHolder.x = mainMenu.borderSpacingSide;
		checkinHolder.y = mainMenu.borderSpacingTop;
		checkinHolder.width = checkinElement.width;
		// The extra 50 pixels leave room for the scan button, which sits 25 pixels above the
		// image's bottom edge and so hangs below it.
		checkinHolder.height = checkinElement.height + 50;

		// Centres the button under the image; an image 200 wide and a button 120 wide give x = 100
		// - 60 = 40.
		findClosestLandmarkBtn.x = ((checkinElement.width / 2)-(findClosestLandmarkBtn.maxWidth/2));
		findClosestLandmarkBtn.y = checkinElement.height - 25;
		checkinHolder.addChild(checkinElement);
		checkinHolder.addChild(findClosestLandmarkBtn);
		this.addChild (checkinHolder);

		Element2D titleElement = new Element2D ();
		// The title block sits 40 pixels right of the check-in image and 15 pixels below its top.
		titleElement.x = checkinHolder.x + checkinElement.width + 40;
		titleElement.y = checkinHolder.y + 15;
		this.addChild (titleElement);

		titleTextBG = new Element2D ();
		titleTextBG.InitElement2D (new Vector2(0,0), GRPCore.Instance.textureLoader["checkin_titletext_bg"]);
		// The background stays transparent until pulseTitleTextBG fades it in.
		titleTextBG.alpha = 0f;
		titleElement.addChild (titleTextBG);
		titleTextLabel = new Element2D ();
		titleElement.addChild (titleTextLabel);

		// Must run after titleTextBG exists, because initTitleText wraps text to the background's
		// width.
		initTitleText (titleText_Default);
	}

	void createBottomMenu()
	{
		worldMapTex = GRPCore.Instance.textureLoader["checkin_world"];

		// The map window spans the screen width minus both side borders and the lower half of the
		// screen minus 50 pixels, starting 15 pixels below the middle.
		int mapOuterWindowWidth = Screen.width-(mainMenu.borderSpacingSide*2);
		int mapOuterWindowHeight = (Screen.height/2)-50;

		Element2D earthMapOuterWindow = NineSliceHelper.nineSliceWindow(new Vector2(mainMenu.borderSpacingSide,(Screen.height/2)+15),mapOuterWindowWidth,mapOuterWindowHeight,0.1f);
		Element2D mapHolder = new Element2D();
		// Centres the map texture in the window; a 1000x500 window and an 800x400 map give an
		// offset of (100, 50).
		mapHolder.InitElement2D(new Vector2((mapOuterWindowWidth/2)-(worldMapTex.width/2),(mapOuterWindowHeight/2)-(worldMapTex.height/2)),worldMapTex);
		earthMapOuterWindow.addChild(mapHolder);

		Button seeBadgesButton = new Button(DictionaryDeserializer.GetText("SeeBadgesButton"),true, Vector2.zero, "goto_seeBadges", -1, 0);
		Button seeTravelsButton = new Button(DictionaryDeserializer.GetText("MyScore"),true, Vector2.zero, "goto_mytravels", -1, 0);

		// position buttons
		earthMapOuterWindow.updateMaxSizes (false);
		// Both buttons sit 23 pixels above the window's bottom edge.
		seeBadgesButton.y = seeTravelsButton.y = mapOuterWindowHeight-23;
		// Right-aligns the score button 10 pixels from the window edge and puts the badges button
		// directly to its left; this needs the maxWidth refreshed just above.
		seeTravelsButton.x = earthMapOuterWindow.maxWidth - 10 - seeTravelsButton.maxWidth;
		seeBadgesButton.x = seeTravelsButton.x - seeBadgesButton.maxWidth;

		// init map marker
		mapMarker = new Element2D ();
		mapMarker.InitElement2D (Vector2.zero, GRPCore.Instance.textureLoader ["checkin_locationpoint"]);
		mapMarker.visible = false;
		// Places the marker at once if a last known location exists; worldMapTex has to be
		// assigned before this, otherwise updateMapMarker does nothing.
		updateMapMarker (GRPCore.Instance.blueSquareManager.GetLastKnownLocation ());
		mapHolder.addChild (mapMarker);

		// loading indicator
		loadingIndicatorLevelLoad = new Element2D();
		Texture2D loaderTex = GRPCore.Instance.textureLoader["raltavel_loader_circle"];
        // Puts the loader near the top right corner of the map window.
        loadingIndicatorLevelLoad.InitElement2D(new Vector2(mapOuterWindowWidth-60,15), loaderTex);
		loadingIndicatorLevelLoad.visible = false;
		earthMapOuterWindow.addChild(loadingIndicatorLevelLoad);

		// add buttons
		earthMapOuterWindow.addChild(seeBadgesButton);
		earthMapOuterWindow.addChild(seeTravelsButton);

		// add and done
		this.addChild(earthMapOuterWindow);
	}

	/// <summary>
	/// Buttons are told apart by substring match on the tapped name, tested in this order, and only
	/// the first matching branch runs.
	/// </summary>
	public override void handleButtons(string tappedElementName)
	{
		// is current screen created yet?
		if (isCreated == false) return;

		// check which button has been pressed
		if (tappedElementName.Contains("goto_seeBadges"))
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My Badges");
			mainMenu.switchToScreen(typeof(BadgeScreen));
		}
		else if (tappedElementName.Contains("goto_mytravels"))
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My Score");
			mainMenu.switchToScreen(typeof(ScoreScreen),new object[]{ScoreScreen.SCREENPARAMTRAVELSTATS});
		}
		else if(tappedElementName.Contains("find_landmark"))
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Scan location");
			// The scan result arrives through OnLandmarksFound, which also re-enables the scan
			// button.
			GRPCore.Instance.blueSquareManager.FindLandmarks(OnLandmarksFound);

			// The scan button is dimmed and made untappable so a second scan cannot start while
			// one is pending.
			findClosestLandmarkBtn.visible = true;
			findClosestLandmarkBtn.alpha = 0.5f;
			findClosestLandmarkBtn.isTappable = false;

			// The loader keeps spinning until OnLandmarksFound hides it.
			GRPCore.Instance.mainMenu.StartCoroutine(showLoader());
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.mainMenu, "GenericButton", 1, false, 0, 1);
		}
		else if (tappedElementName.Contains("checkin_landmark"))
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Check in now!");
			// Removes the check-in button so the same check-in cannot be tapped twice.
			disposeLandmarkFoundBtn();
			// Uses the landmark and location stored by the last OnLandmarksFound call.
			GRPCore.Instance.blueSquareManager.Checkin (currentClosestLandmark, currentLocation);
			// The check-in data string is read only after Checkin has been called.
			GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent (GigyaEventTypes.SaveBluesquareData, new string[]{ GRPCore.Instance.blueSquareManager.ReceiveCheckinsDataString () });
			showPopup (true);
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.mainMenu, "GenericButton", 1, false, 0, 1);
		}
		else if (tappedElementName.Contains(popupWindowID))
		{
			showPopup(false);

			// Restores the scan button, which was hidden when a landmark was found.
			findClosestLandmarkBtn.visible = true;
			findClosestLandmarkBtn.alpha = 1f;
			findClosestLandmarkBtn.isTappable = true;
		}
		else if (tappedElementName.Contains("checkin_share"))
		{
			showPopup(false);

			findClosestLandmarkBtn.visible = true;
			findClosestLandmarkBtn.alpha = 1f;
			findClosestLandmarkBtn.isTappable = true;

			// Relies on currentClosestLandmark still being set; the check-in branch does not clear
			// it.
			string checkinLocationText = DictionaryDeserializer.GetText("AirportCityName_"+currentClosestLandmark.landmarkKey);
			DictionaryTextVariable[] variables = new DictionaryTextVariable[]{new DictionaryTextVariable("Landmark",checkinLocationText)};
			string[] randomTextOptions = new string[]{DictionaryDeserializer.GetDynamicText("UserMsgSharingCheckin1",variables),DictionaryDeserializer.GetDynamicText("UserMsgSharingCheckin2",variables)};

			CountryCodeImages countryImageManager = new CountryCodeImages();
			string imageLink = countryImageManager.getOnlineImage(currentClosestLandmark.landmarkKey);

			// The integer overload of Random.Range excludes the upper bound, so this picks index 0
			// or 1.
			int randomVariation = Random.Range(0, randomTextOptions.Length);
			string descriptionRawText = DictionaryDeserializer.GetText("DefaultSharingDescr");
			string badgeID = "Badge_City_"+currentClosestLandmark.landmarkKey;
			GRPCore.Instance.socialSharingManager.CreateSharingPopup(DictionaryDeserializer.GetText("AviationEmpire"),checkinLocationText,descriptionRawText,randomTextOptions[randomVariation],badgeID,imageLink,this);
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.mainMenu, "GenericButton", 1, false, 0, 1);
		}
	}

	/// <summary>
	/// Callback from FindLandmarks; it records the status and location before branching, whatever
	/// the outcome.
	/// </summary>
	void OnLandmarksFound(BlueSquareLocationStatus status, GpsLocation location, BlueSquareLandmark closestLandmark, bool isAvailable, string errorMessage)
	{
		checkinStatus = status;
		currentLocation = location;

		if (status == BlueSquareLocationStatus.complete)
		{
			updateMapMarker(location);
			// Hiding the loader also ends the showLoader coroutine, which loops while the loader
			// is visible.
			loadingIndicatorLevelLoad.visible = false;

			// is there a landmark found?
			if (closestLandmark != null)
			{
				// is this landmark available for checkin?
				if (isAvailable)
				{
					currentClosestLandmark = closestLandmark;
					findClosestLandmarkBtn.visible = false;

					// Removing any earlier check-in button first keeps repeated scans from
					// stacking buttons.
					disposeLandmarkFoundBtn();
					initLandmarkFoundBtn();
					initTitleText(titleText_LandmarkFound.Replace ("[CITYNAME]", DictionaryDeserializer.GetText("AirportCityName_" + closestLandmark.landmarkKey)));
					pulseTitleTextBG ();
				}
				else
				{
					// The landmark is known but not available for check-in, so it is cleared and
					// the scan button is re-enabled instead.
					currentClosestLandmark = null;
					findClosestLandmarkBtn.visible = true;
					findClosestLandmarkBtn.alpha = 1f;
					findClosestLandmarkBtn.isTappable = true;
					initTitleText(titleText_ExistingCheckin.Replace ("[CITYNAME]", DictionaryDeserializer.GetText("AirportCityName_" + closestLandmark.landmarkKey)));
					pulseTitleTextBG ();
				}
			}
			// none found
			else
			{
				findClosestLandmarkBtn.visible = true;
				findClosestLandmarkBtn.alpha = 1f;
				findClosestLandmarkBtn.isTappable = true;
				initTitleText(titleText_NothingFound);
				pulseTitleTextBG ();
			}
            return;
		}

		// service failed
		if (status == BlueSquareLocationStatus.failed || status == BlueSquareLocationStatus.spoofed || status == BlueSquareLocationStatus.timeout)
		{
			loadingIndicatorLevelLoad.visible = false;

			findClosestLandmarkBtn.visible = true;
			findClosestLandmarkBtn.alpha = 1f;
			findClosestLandmarkBtn.isTappable = true;

			switch(status)
			{
				case BlueSquareLocationStatus.failed: initTitleText (titleText_Fail); pulseTitleTextBG (); break;
				case BlueSquareLocationStatus.spoofed: initTitleText (titleText_Spoof + errorMessage); pulseTitleTextBG (); break;
				case BlueSquareLocationStatus.timeout: initTitleText (titleText_TimeOut); pulseTitleTextBG (); break;
			}
		}		
		// service idle
		else if (status == BlueSquareLocationStatus.idle)
		{
			loadingIndicatorLevelLoad.visible = false;
		}
	}

	void initTitleText(string text)
	{
		// Renders the text into a texture that wraps 20 pixels narrower than the background and
		// sits 10 pixels inside it; each call replaces the label's previous texture.
		titleTextLabel.InitElement2D (new Vector2 (10, 10), GRPCore.Instance.textureUtility.TextToTexture2D(text, ColorHelper.HexToColor ("#ffffff"), LCFontSize._20, LCFont.Noa, (int)titleTextBG.maxWidth - 20));
	}

	void initLandmarkFoundBtn()
	{
		// The check-in button takes the scan button's position, so it appears in the same spot
		// once the scan button is hidden.
		checkinFoundLandmarkBtn = new Button(DictionaryDeserializer.GetText("CheckinNowButton"), true, new Vector2(findClosestLandmarkBtn.x, findClosestLandmarkBtn.y), "checkin_landmark", -1, 0);
		checkinFoundLandmarkBtn.x = findClosestLandmarkBtn.x;
		checkinFoundLandmarkBtn.y = findClosestLandmarkBtn.y;
		checkinHolder.addChild(checkinFoundLandmarkBtn);
	}

	void disposeLandmarkFoundBtn()
	{
		// Does nothing when no button exists, so it can run before each creation and on every
		// check-in.
		if (checkinFoundLandmarkBtn != null)
		{
			checkinHolder.removeChild(checkinFoundLandmarkBtn);
			checkinFoundLandmarkBtn.Dispose();
			checkinFoundLandmarkBtn = null;
		}
	}

	/// <summary>
	/// Rotates the loader by 200 degrees per second, scaled by frame time, for as long as it stays
	/// visible.
	/// </summary>
	IEnumerator showLoader()
	{
		loadingIndicatorLevelLoad.visible = true;
		while (loadingIndicatorLevelLoad.visible)
		{
			if(loadingIndicatorLevelLoad != null)
			{
				loadingIndicatorLevelLoad.rotation -= 200 * Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	void updateMapMarker(GpsLocation location)
	{
		// A zero location counts as no fix, and nothing is drawn until the map texture is loaded.
		if (location != GpsLocation.zero && worldMapTex != null) {
			GRPCore.Instance.mainMenu.StartCoroutine (startMapMarkerAnimation(location));
		}
	}

	IEnumerator startMapMarkerAnimation(GpsLocation location)
	{
		if (mapMarker != null && !mapMarker.isDisposed)
		{
			Vector2 halfSize = new Vector2 (worldMapTex.width / 2f, worldMapTex.height / 2f);
			mapMarker.visible = true;
			// Equirectangular projection: longitude -180..180 spans the map width and latitude
			// 90..-90 spans it top to bottom. For an 800x400 map at longitude 90, latitude 45: x =
			// -18 + 400 + 0.5*400 = 582 and y = 25 + 200 - 0.5*200*0.975 = 127.5.
			Vector2 mapMarkerPos = new Vector2 (mapMarkerOfset.x+halfSize.x + (location.longitude / 180f) * halfSize.x * mapMarkerPosScale.x, mapMarkerOfset.y+halfSize.y - (location.latitude / 90f) * halfSize.y * mapMarkerPosScale.y);
			float mapMarkerAniLerp = 0;
			// The marker drops from 150 pixels above the point and comes to rest with its bottom
			// centre on the point.
			Vector2 startPos = new Vector2 (mapMarkerPos.x - (mapMarker.width / 2), mapMarkerPos.y - 150f);
			Vector2 endPos = new Vector2 (mapMarkerPos.x - (mapMarker.width / 2), mapMarkerPos.y - (mapMarker.height));
			while (mapMarkerAniLerp < 1f)
			{
				// Advances 0.5 per second, so the drop lasts two seconds; the alpha below reaches
				// 1 after the first second.
				mapMarkerAniLerp = Mathf.Min (1f, mapMarkerAniLerp + Time.deltaTime * 0.5f);
				Vector2 currentPos = Vector2.Lerp (startPos, endPos, MathHelper.LerpBounce( mapMarkerAniLerp, 5, false, false));
				mapMarker.x = currentPos.x;
				mapMarker.y = currentPos.y;

				mapMarker.alpha = Mathf.Clamp01 (mapMarkerAniLerp*2);

				yield return new WaitForEndOfFrame ();
			}
		}
	}

	void pulseTitleTextBG()
	{
		if (titleTextBG != null) {
			GRPCore.Instance.mainMenu.StartCoroutine (startTitleBGAnimation());
		}
	}

	IEnumerator startTitleBGAnimation()
	{
		// Each pulse restarts from fully transparent.
		titleTextBG.alpha = 0f;
		float aniLerp = 0;

		// fade in
		while (aniLerp < 1f) {
			// Fades in over about one second with a bounce curve, holds for half a second, then
			// fades out over about 1.5 seconds.
			aniLerp = Mathf.Min(1f, aniLerp + Time.deltaTime);
			titleTextBG.alpha = MathHelper.LerpBounce( aniLerp, 4, true, false);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds (0.5f);

		// fade out, but slower
		while (aniLerp > 0f) {
			aniLerp = Mathf.Max(0f, aniLerp - Time.deltaTime/1.5f);
			titleTextBG.alpha = aniLerp;
			yield return new WaitForEndOfFrame();
		}
	}

	void showPopup(bool show)
	{
		// Showing always rebuilds the popup for the current landmark, disposing any popup that is
		// still present.
		if (show) {
			if (popupWindow != null) {
				popupWindow.Dispose();
				this.removeChild (popupWindow);
			}
			showCheckingAtLocation (currentClosestLandmark);
		}

		// show / hide
		if (popupWindow != null) {
			// A hide request with no popup present does nothing.
			GRPCore.Instance.mainMenu.StartCoroutine (showPopupAnimated(show));
		}
	}

	IEnumerator showPopupAnimated(bool show)
	{
		popupWindow.visible = true;
		if (show) {
			popupWindow.alpha = 0f;
			while (popupWindow.alpha < 1f) {
				// Fades in at three units per second, about a third of a second.
				popupWindow.alpha = Mathf.Min(1f, popupWindow.alpha + Time.deltaTime*3f);
				yield return new WaitForEndOfFrame();
			}
		} else {
			// The field is cleared before the fade so a new popup can be built while this one
			// fades; the old one is removed and disposed only once it is fully transparent.
			Element2D hidingWindow = popupWindow;
			popupWindow = null;
			hidingWindow.alpha = 1f;
			while (hidingWindow.alpha > 0f) {
				hidingWindow.alpha = Mathf.Max(0f, hidingWindow.alpha - Time.deltaTime*3f);
				yield return new WaitForEndOfFrame();
			}
			this.removeChild (hidingWindow);
			hidingWindow.Dispose();
		}
	}

	/// <summary>
	/// Builds the popup tree: a full-screen dark layer that takes taps, a nine-slice window holding
	/// the badge, title, congratulation text, reward rows and share button. The tree is added
	/// hidden, so showPopupAnimated can fade it in.
	/// </summary>
	void showCheckingAtLocation(BlueSquareLandmark landmark)
	{
		// init window
		popupWindow = new Element2D();
        popupWindow.InitElement2D(Vector2.zero, null);
		popupWindow.nameID = popupWindowID;
		// The window is 40% of the screen height and its top sits one third of the way down the
		// screen.
		int defaultWindowHeight = Screen.height*4/10;
		int defaultWindowWidth = Screen.width - (mainMenu.borderSpacingSide*2);
		Element2D displayNWindow = NineSliceHelper.nineSliceWindow(new Vector2(mainMenu.borderSpacingSide,Screen.height/3),defaultWindowWidth,defaultWindowHeight,1f);
		displayNWindow.nameID = popupWindowID;

		// add dark background
		Element2D blackSqr = new Element2D ();
        blackSqr.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2"]);
		blackSqr.nameID = popupWindowID;
		blackSqr.width = blackSqr.clickableArea.width = Screen.width;
		blackSqr.height = blackSqr.clickableArea.height = Screen.height;
        blackSqr.alpha = 0.8f;
		popupWindow.addChild (blackSqr);
		popupWindow.addChild (displayNWindow);

		// check in city badge
		Element2D badgeBadgeCheckInImage = new Element2D ();
        Texture2D badgeBadgeCheckInTex = GRPCore.Instance.textureLoader["Badge_City_"+landmark.landmarkKey];
        // Falls back to the locked badge texture when the city has no badge.
        if (badgeBadgeCheckInTex == null) { badgeBadgeCheckInTex = GRPCore.Instance.textureLoader["Badge_City_Locked"]; }
        badgeBadgeCheckInImage.InitElement2D(new Vector2(40, (defaultWindowHeight / 2f) - (badgeBadgeCheckInTex.height / 2f)), badgeBadgeCheckInTex);
		// The badge is forced to a 128-pixel square, shrunk to the window height if taller, and
		// then given equal left and top margins; a window 300 high gives x = y = 86. This replaces
		// the position passed to InitElement2D.
		badgeBadgeCheckInImage.width = badgeBadgeCheckInImage.height = 128;

		if (badgeBadgeCheckInImage.height > displayNWindow.maxHeight) {
			badgeBadgeCheckInImage.width = badgeBadgeCheckInImage.height = displayNWindow.maxHeight;
		}

		badgeBadgeCheckInImage.x = (displayNWindow.maxHeight - badgeBadgeCheckInImage.height) / 2;
		badgeBadgeCheckInImage.y = badgeBadgeCheckInImage.x;
		displayNWindow.addChild (badgeBadgeCheckInImage);

		// add title
		Element2D trainTotalTitle = new Element2D();
		string badgeNameText = DictionaryDeserializer.GetText("AirportCityName_"+landmark.landmarkKey);
		DictionaryTextVariable[] variables = new DictionaryTextVariable[]{new DictionaryTextVariable("Landmark",badgeNameText)};
		int titleTextWidth, titleTextHeight;
		// The title wraps within the window width minus the badge width, and its measured height
		// places the congratulation text below it.
		Texture2D titleTex = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetDynamicText("ShowCheckinLocTitle",variables),out titleTextWidth, out titleTextHeight,ColorHelper.HexToColor("x003145"),LCFontSize._32,LCFont.Noa,(int)displayNWindow.maxWidth - (int)badgeBadgeCheckInImage.maxWidth);
		trainTotalTitle.InitElement2D(new Vector2(badgeBadgeCheckInImage.x + badgeBadgeCheckInImage.maxWidth + 20,20),titleTex);
		displayNWindow.addChild (trainTotalTitle);

		// add congrats
		Element2D congratsDescription = new Element2D();
		Texture2D descriptionTexture = GRPCore.Instance.textureUtility.TextToTexture2D(popupText_Congratulations.Replace ("[CITYNAME]", badgeNameText),ColorHelper.HexToColor("x003145"),LCFontSize._24,LCFont.Noa,(int)displayNWindow.maxWidth - (int)trainTotalTitle.x - 50);
        congratsDescription.InitElement2D(new Vector2(trainTotalTitle.x,trainTotalTitle.y + titleTextHeight + 10),descriptionTexture);
		displayNWindow.addChild (congratsDescription);

		// add rewards
		CheckinReward[] rewards = GRPCore.Instance.blueSquareRewardManager.GetRewardsByKey(landmark.landmarkKey);
		// Grows by 35 pixels per reward row so rows stack downward; the score row uses the value
		// left after the last reward.
		float heightOffset = 0f;

		// got rewards at all?
		if (rewards != null && rewards.Length > 0)
		{
			foreach(CheckinReward reward in rewards)
			{
				Texture2D rewardTitle = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("RewardTitle"),ColorHelper.HexToColor("x003145"),LCFontSize._24,LCFont.Noa);
				Element2D reardTitleElem = new Element2D();
				reardTitleElem.InitElement2D(new Vector2(trainTotalTitle.x,congratsDescription.y + congratsDescription.maxHeight + heightOffset + 10), rewardTitle);
				displayNWindow.addChild(reardTitleElem);

				// City rewards show the full airport name of the reward key; other reward types
				// use the reward's own text.
				string lmString = reward.rewardType == CheckinRewardType.city ? DictionaryDeserializer.GetText("AirportFullName_"+reward.rewardKey) : reward.rewardText;
				DictionaryTextVariable[] titleVariables = new DictionaryTextVariable[]{new DictionaryTextVariable("reward",reward.rewardText),new DictionaryTextVariable("Amount",reward.amount),new DictionaryTextVariable("Landmark",lmString)};
				string fullRewardString = string.Empty;
				// A reward type outside these three cases leaves the row text empty.
				switch(reward.rewardType)
				{
					case CheckinRewardType.airplane: fullRewardString = DictionaryDeserializer.GetDynamicText("RewardText1", titleVariables); break;
					case CheckinRewardType.credits: fullRewardString = DictionaryDeserializer.GetDynamicText("RewardText2", titleVariables); break;
					case CheckinRewardType.city: fullRewardString = DictionaryDeserializer.GetDynamicText("RewardText3", titleVariables); break;
				}
				Texture2D rewardText = GRPCore.Instance.textureUtility.TextToTexture2D(fullRewardString,ColorHelper.HexToColor("#003145"),LCFontSize._22,LCFont.Noa);
				Element2D reardElem = new Element2D();
				reardElem.InitElement2D(new Vector2(reardTitleElem.x + 100,reardTitleElem.y), rewardText);
				displayNWindow.addChild(reardElem);

				heightOffset += 35f; // one extra line
			}

			// add score
			Texture2D bicoinIcon = GRPCore.Instance.textureLoader["xp_icon"];
			ScoreContentData landmarkScoreData = ScoreContent.GetScoreContentDataByBoundAction(ScoreContent.SCORES_BADGE);
			// The score row appears only if rewards exist, score data is found and the icon
			// texture loaded.
			if (landmarkScoreData != null && bicoinIcon != null) {
				Texture2D rewardTitle = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("RewardTitle"),ColorHelper.HexToColor("#003145"),LCFontSize._24,LCFont.Noa);
				Element2D reardTitleElem = new Element2D();
				reardTitleElem.InitElement2D(new Vector2(trainTotalTitle.x,congratsDescription.y + congratsDescription.maxHeight + heightOffset + 10), rewardTitle);
				displayNWindow.addChild(reardTitleElem);

				Texture2D badgeBicoinTex = GRPCore.Instance.textureUtility.TextToTexture2D(landmarkScoreData.scoreOnServer.ToString(),ColorHelper.HexToColor("#003145"),LCFontSize._22,LCFont.Noa);
				Element2D badgeBicoinElem = new Element2D();
				badgeBicoinElem.InitElement2D(new Vector2(reardTitleElem.x + 100,reardTitleElem.y), badgeBicoinTex);
				displayNWindow.addChild(badgeBicoinElem);

				Element2D rewardScore = new Element2D();
				// The icon sits directly after the score text, raised 5 pixels.
				rewardScore.InitElement2D(new Vector2(badgeBicoinElem.maxX,badgeBicoinElem.y - 5), bicoinIcon);
				displayNWindow.addChild(rewardScore);
			}
		}

		// update maxHeight & width & top
		displayNWindow.updateMaxSizes(false);

        // share button
        Button shareButton = new Button(DictionaryDeserializer.GetText("ShareButton"), false, new Vector2(defaultWindowWidth - 150, defaultWindowHeight - 25), "checkin_share", -1, 0);
		shareButton.isTappable = false;
		displayNWindow.addChild (shareButton);

		// set popup invisible, to do any animations if neeeded
        popupWindow.visible = false;

		// done
		this.addChild (popupWindow);
	}
}
