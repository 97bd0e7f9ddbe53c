/*
 * Builds and runs the main menu home screen: createScreen lays out two bottom images with their
 * game buttons, a 430x160 info panel and six 130x70 tiles, then subscribes to login responses,
 * reachability changes and score changes. createTextContent fills the tiles with icons and
 * rendered labels and rewrites the info panel for one of three states (logged out online, offline,
 * logged in), and the login and reachability handlers call it again when those states change.
 * handleButtons routes taps by element nameID to other screens or to a chain of choice-window
 * callbacks that ends in starting a game. disposeScreen destroys the rendered tile label textures
 * and removes the subscriptions made in createScreen.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomeScreen : BaseScreen
{
	private bool isFirst=false;
	private bool acceptedAgreement=false;
	private string information;
	private bool fadeOut=false, fadeIn=false;
	
	private Element2D mainContainer;
	private Element2D mainScreen;
	private Element2D termsScreen;
	private string dateToString; 
	
	private Element2D termDot;
	private Element2D startBtn;
	private Element2D continueBtn;
	private Element2D mainTextElement;
	private Element2D mainAfterLoginElement;
	private Element2D firstLoginTextElement;
	private Element2D mainLoginElement;
	[HideInInspector]
	public Element2D loadingIndicatorBadgesLoad;
	
	private bool reachedBoundaries = false;
	private float velocityX=0f;
	private float oldDeltaX=0f;
	private int totalWidth=0;
	
	private bool freeToPlay;
	
	private string appInfo=string.Empty;
	
	public float rootAlpha=1f;
	
	/// <summary>
	/// Number of children each background keeps when createTextContent clears earlier content;
	/// children from this index onward are removed.
	/// </summary>
	private int maxBagdesShown=9;
	private int badgeWidth=90;
	private int additionalOffset=50;
	
	private string bugVersionLog=string.Empty;
	private Element2D[] backgrounds;
	
	private Element2D rankin;
	private Element2D xpPoints;
	private Element2D xpIcon;
	private Button login;

    private Material loginMaterial;

    /// <summary>
    /// Textures rendered for tile labels, destroyed by destroyTextTextures on each rebuild and on
    /// dispose.
    /// </summary>
    private List<Texture2D> buttonTextures;
    public HomeScreen(Vector2 position) : base(position)
    {
       
    }

    /// <summary>
    /// Shared by every HomeScreen instance: false until the first createScreen call, so only that
    /// first creation passes false as the animation flag to the base class.
    /// </summary>
    static bool firstTimeAnimationSkipped = false;

    public override void createScreen(bool withAnimation = true, object[] paramsForScreen = null)
    {
        // Guards against a second creation, which would subscribe the event handlers twice.
        if (isCreated)
            return;

        buttonTextures = new List<Texture2D>();

		
		AnalyticsBinding.doPageVisit ("/Home");
		// These three subscriptions are removed in disposeScreen; each handler rebuilds or updates
		// elements that exist only while the screen is created.
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += gigyResponse;
		InternetConnectivityChecker.OnReachabilityChanged += reachabilityChanged;
		ScoreManager.OnTotalScoreChanged += updateScore;
		int borderSide=mainMenu.borderSpacingSide;
		Element2D img = new Element2D();
		Texture2D tex_img0= GRPCore.Instance.textureLoader["AE_image"+DictionaryDeserializer.GetImageSuffix()];

		// Bottom-aligned: the image's top is borderSpacingBottom minus its height, so its lower
		// edge sits at borderSpacingBottom.
		img.InitElement2D(new Vector2(borderSide, mainMenu.borderSpacingBottom - tex_img0.height), tex_img0);
		addChild(img);
		
		Element2D img2 = new Element2D();
	    Texture2D tex_img1= GRPCore.Instance.textureLoader["Checkin_image"];
		// Mirrors the left image on the right: x is screen width minus the side border minus the
		// texture width.
		img2.InitElement2D(new Vector2(Screen.width-borderSide-tex_img1.width, mainMenu.borderSpacingBottom-tex_img1.height), tex_img1);
		img2.nameID="homeCheckin";
		addChild(img2);
		
		bool enableNewGame=true;
		if(GRPCore.Instance.saveGameManager.isFirstTime)
			enableNewGame=false;
		startBtn=new Button(DictionaryDeserializer.GetText("NewGameButton"),enableNewGame,Vector2.zero,"StartGame",-1,0);
		continueBtn=new Button(DictionaryDeserializer.GetText("ContinueGameButton"),false,Vector2.zero,"ContinueGame",-1,0);

		// Splits the image width left over by both buttons into three gaps. Example: image 400
		// wide and both buttons 100 wide give diffDist 200 and distAB about 66.7, so start sits at
		// img.x+71.7 and continue at img.x+223.3.
		float diffDist=img.width-startBtn.maxWidth-continueBtn.maxWidth;
		float distAB=diffDist/3f;
		continueBtn.x=img.x+distAB*2f+startBtn.maxWidth-10f;
		// On first run only the start button is shown, centered under the left image.
		if(GRPCore.Instance.saveGameManager.isFirstTime)
		{
			continueBtn.visible=false;
			isFirst=true;
			startBtn.x=img.x+img.width/2f-startBtn.maxWidth/2f;
		}
		else
		{
			startBtn.x=img.x+distAB+5;
		}
		addChild(startBtn);
		addChild(continueBtn);

		Button checkIn=new Button(DictionaryDeserializer.GetText("MyCheckinsButton"),false,Vector2.zero,"homeCheckin");
		checkIn.x=img2.x+img2.width/2f-checkIn.maxWidth/2f;
		
		// All three buttons share one row, 32 pixels above the bottom edge of the left image.
		startBtn.y=continueBtn.y=checkIn.y=img.y+img.height-32;
		

		
		// The tile grid starts at the right image's x, so the tiles line up with its left edge.
		backgrounds=createBackgrounds(borderSide,(int)img2.x);
		// Content is added while the containers are not yet children of the screen; later rebuilds
		// reuse this same array.
		createTextContent(backgrounds);
		
		
		foreach(Element2D bg in backgrounds)
		{
			addChild(bg);
		}

		login = new Button (DictionaryDeserializer.GetText ("LoginButton"),false, Vector2.zero, "GigyaLogin");
		// 215 is half of the 430-pixel width of backgrounds[0], so the login button is centered in
		// that panel, 10 pixels above its bottom.
		login.x = 215f - login.maxWidth / 2f;
		login.y = backgrounds [0].maxHeight - login.maxHeight - 10f;
		
		// The returned material has its ramp color alpha animated every frame in Update.
		loginMaterial = StartBlinking (login, 0.5f);
		// Visible only when not logged in and the internet is reachable, the same condition as the
		// logged-out branch of createTextContent.
		login.visible=!GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn&&InternetConnectivityChecker.InternetReachable;
		backgrounds [0].addChild (login);

		addChild(checkIn);

		// Asks the login service for actions only when the local score changed since the last
		// sync.
		if (ScoreManager.Instance.scoreChangedSinceLastSync) 
		{
			GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.GetActions);
		}
		
		
		base.createScreen(firstTimeAnimationSkipped,paramsForScreen);
		
		firstTimeAnimationSkipped=true;
		
		update();
	}
	
	private void createTextContent(Element2D[] backgrounds)
	{
		//remove old text content in case it is a reload of updates
		foreach(Element2D bg in backgrounds)
		{
			// Walks backwards from the last child so removals do not shift indices still to be
			// visited; each container keeps its first maxBagdesShown (9) children.
			for(int i = bg.children.Count-1;i>=maxBagdesShown;i--)
			{
				bg.removeChild(bg.children[i]);
			}
		}
		
		// The three arrays are parallel: entry i gives the label, nameID and icon for tile
		// backgrounds[i+1], so they must keep the same length (six) and order.
		string[] buttonNames=new string[]{
			DictionaryDeserializer.GetText("MyScore"),
			DictionaryDeserializer.GetText("MyBadgesButton"),
			DictionaryDeserializer.GetText("MyAirplanesButton"),
			DictionaryDeserializer.GetText("MyFriendsButton"),
			DictionaryDeserializer.GetText("WorldLeagueButton"),
		    DictionaryDeserializer.GetText("SyncGameButton")
		};
		
		string[] identifiers=new string[]{
			"homeMyProfile",
			"homeBadges",
			"homeMyAirplanes",
			"homeFriends",
			"homeWorldLeague",
		        "homeSyncGame"

		};

		
		string[] iconNames=new string[]{
			"icon_profile",
			"icon_badges",
			"icon_airplains",
			"icon_friends",
			"icon_league",
		    "icon_sync"
		};

        //clean up old buttons; 
        destroyTextTextures();
		for(int i=0;i<buttonNames.Length;i++)
		{
			Element2D container = backgrounds[i+1];
			Element2D textContainer = new Element2D();
			int w=0;
			int h=0;

			// w and h receive the rendered text size, used to center the label horizontally and
			// place it 10 pixels above the tile's bottom; the icon sits 10 pixels from the top.
			Texture2D textTex =GRPCore.Instance.textureUtility.TextToTexture2D(buttonNames[i],
			                                                                  out w, out h,
																			  ColorHelper.HexToColor("#ffffff"),LCFontSize._18,
			                                                                  LCFont.Verdana);
            // Tracked so destroyTextTextures can free it on the next rebuild or on dispose.
            buttonTextures.Add(textTex);
			float startMarginText=container.maxWidth/2f-w/2;
			textContainer.InitElement2D(new Vector2(startMarginText, container.maxHeight-h-10),textTex);
			
			Element2D icon = new Element2D();
			Texture2D textureIcon=GRPCore.Instance.textureLoader[iconNames[i]];
			icon.InitElement2D(new Vector2(container.maxWidth/2f-textureIcon.width/2, 10),textureIcon);
			
			container.addChild(icon);
			container.addChild(textContainer);
			container.nameID=identifiers[i];
			// Every child of the tile gets the tile's nameID, so a tap on the icon or the label
			// reaches handleButtons with the same name.
			foreach(Element2D el in container.getAllChildren())
			{
				el.nameID=identifiers[i];
			}
		}


		// Three states: logged out with internet, offline, and logged in. Tiles 4, 5 and 6
		// (friends, world league, sync) are dimmed to 0.3 in the first two; handleButtons also
		// ignores those tiles when not logged in.
		if(!GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn&&InternetConnectivityChecker.InternetReachable)
		{
			Element2D textContainer1 = new Element2D();
			textContainer1.InitElement2D(new Vector2(35f, 
			                                        20),GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("MainMenuTextContent1"),
			                                                                                            ColorHelper.HexToColor("#ffffff"),LCFontSize._18,
			                                                                                            LCFont.Verdana));
			
			Element2D textContainer2 = new Element2D();
			textContainer2.InitElement2D(new Vector2(35f, 
			                                         65),GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("MainMenuTextContent2"),
			                                                                                             ColorHelper.HexToColor("#ffffff"),LCFontSize._16,
			                                                                                             LCFont.Verdana));
			
			backgrounds [0].addChild (textContainer1);
			backgrounds [0].addChild (textContainer2);
			// login can be null here because createScreen calls this method before it creates the
			// login button.
			if(login!=null)
				login.visible=true;
			
			
			
			float newAlpha=0.3f;

			backgrounds [4].alpha = newAlpha;
			backgrounds [5].alpha = newAlpha;
			backgrounds [6].alpha = newAlpha;

		}
		else if(!InternetConnectivityChecker.InternetReachable)
		{
			Element2D textContainer1 = new Element2D();
			textContainer1.InitElement2D(new Vector2(85, 
			                                         50),GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("NotConnectedMainMenu"),
			                                                                                             ColorHelper.HexToColor("#ffffff"),LCFontSize._18,
			                                                                                             LCFont.Verdana));
			backgrounds [0].addChild (textContainer1);
			if(login!=null)
				login.visible=false;
			
			
			
			float newAlpha=0.3f;
			backgrounds [4].alpha = newAlpha;
			backgrounds [5].alpha = newAlpha;
			backgrounds [6].alpha = newAlpha;
		}
		else
		{ //update xp points
			if(login!=null)
				login.visible=false;
			
			int xpWidth=0;
			int xpHeight=0;
			xpPoints = new Element2D ();
			xpPoints.InitElement2D (new Vector2 (35, 20), GRPCore.Instance.textureUtility.TextToTexture2D (
				DictionaryDeserializer.GetText ("ScoreLabel") + ScoreManager.Instance.getTotalHighScore (), 
				out	xpWidth, 
				out	xpHeight, 
				ColorHelper.HexToColor ("#ffffff"), 
				LCFontSize._48, 
				LCFont.Verdana));
			
			backgrounds [0].addChild (xpPoints);
			
			xpIcon = new Element2D ();
			xpIcon.InitElement2D (new Vector2 (xpPoints.x + xpWidth + 10, xpPoints.y + xpHeight / 2 - GRPCore.Instance.textureLoader ["xp_icon"].height / 2), GRPCore.Instance.textureLoader ["xp_icon"]);
			backgrounds [0].addChild (xpIcon);
			
			
			
			rankin = new Element2D ();
			string theRank = "?";
			if (MainMenuGigyaHelper.Instance.currentRank!= 0)
				theRank = "" + MainMenuGigyaHelper.Instance.currentRank;
			
			rankin.InitElement2D (new Vector2 (xpPoints.x, xpPoints.y + xpHeight + 5),
				GRPCore.Instance.textureUtility.TextToTexture2D (DictionaryDeserializer.GetText ("RankLabel") + theRank, 
					out xpWidth, 
					out xpHeight, 
					ColorHelper.HexToColor ("#ffffff"), 
					LCFontSize._24, 
					LCFont.Verdana));
			backgrounds [0].addChild (rankin);
			
			// Fallback is the current UTC time in seconds since 1970; server metadata takes
			// precedence over the local resume save's timestamp.
			double date = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
			if(MainMenuGigyaHelper.Instance.metaDataServer!=null)
			{
				date = MainMenuGigyaHelper.Instance.metaDataServer.UnixTime;
			}
            else
            {
                SaveGameMetaData sgmd = GRPCore.Instance.saveGameManager.GetSaveGameMetaData(SaveGameManager.SavePackageKey_Resume);
                if(sgmd!=null)
                {
                    date = sgmd.UnixTime;
                }
            }


			// Computed once per screen instance and reused on later rebuilds.
			if(dateToString==null)
			{
				
				System.DateTime unixTimestamp = new System.DateTime( 1970, 1, 1, 0, 0, 0, 0);
				unixTimestamp=unixTimestamp.AddSeconds(date);
				
				// The DateTime has unspecified kind, which ToLocalTime treats as UTC before
				// converting to local time.
				unixTimestamp=unixTimestamp.ToLocalTime();
				dateToString = convertDate(unixTimestamp);
			}
			
			
			Element2D syncDateLabel = new Element2D ();
			syncDateLabel.InitElement2D (new Vector2 (rankin.x, rankin.y + xpHeight + 5),
			                             GRPCore.Instance.textureUtility.TextToTexture2D (DictionaryDeserializer.GetText ("LastPlayedLabel") + dateToString, 
			                                                                              out xpWidth, 
			                                                                              out xpHeight, 
			                                                                              ColorHelper.HexToColor ("#ffffff"), 
			                                                                              LCFontSize._24, 
			                                                                              LCFont.Verdana));
			backgrounds [0].addChild (syncDateLabel);
			backgrounds [4].alpha = 1f;
			backgrounds [5].alpha = 1f;
			backgrounds [6].alpha = 1f;
			
			// For this login provider only the friends tile is dimmed, matching handleButtons,
			// which ignores the friends tap for it.
			if(GRPCore.Instance.socialNetworkingManager.gigya.loginProvider==loginPlatform.Sina)
			{
				float newAlpha=0.3f;
				backgrounds [4].alpha = newAlpha;
			}
		}
	}

    private void destroyTextTextures()
    {
        // Counts down from the last index, destroying each texture and removing it from the list;
        // with 3 entries it visits 2, 1, 0 and leaves the list empty.
        int btl = buttonTextures.Count;
        while((btl = btl-1)>-1) 
        {
            Object.Destroy(buttonTextures[btl]);
            buttonTextures.RemoveAt(btl);
        }
    }

	
	/// <summary>
	/// Formats as the localized month name, the unpadded day, then zero-padded 24-hour time; for 5
	/// March 09:07:03 the result is the March text followed by " 5 09:07:03".
	/// </summary>
	private string convertDate(System.DateTime dtDateTime){
		
		string month = string.Empty;
		
		string day, hour, minute, second;
		
		switch (dtDateTime.Month) {
		case 1:
			month = DictionaryDeserializer.GetText ("January");
			break;
		case 2:
			month = DictionaryDeserializer.GetText ("February");
			break;
		case 3:
			month = DictionaryDeserializer.GetText ("March");
			break;
		case 4:
			month = DictionaryDeserializer.GetText ("April");
			break;
		case 5:
			month = DictionaryDeserializer.GetText ("May");
			break;
		case 6:
			month = DictionaryDeserializer.GetText ("June");
			break;
		case 7:
			month = DictionaryDeserializer.GetText ("July");
			break;
		case 8:
			month = DictionaryDeserializer.GetText ("August");
			break;
		case 9:
			month = DictionaryDeserializer.GetText ("September");
			break;
		case 10:
			month = DictionaryDeserializer.GetText ("October");
			break;
		case 11:
			month = DictionaryDeserializer.GetText ("November");
			break;
		case 12:
			month = DictionaryDeserializer.GetText ("December");
			break;
		}
		day = "" + dtDateTime.Day;
		
		if (dtDateTime.Hour < 10) {
			hour = "0" + dtDateTime.Hour;
		} else {
			hour = "" + dtDateTime.Hour;
		}
		if (dtDateTime.Minute < 10) {
			minute = "0" + dtDateTime.Minute;
		} else {
			minute = "" + dtDateTime.Minute;
		}
		if (dtDateTime.Second < 10) {
			second = "0" + dtDateTime.Second;
		} else {
			second = "" + dtDateTime.Second;
		}
		
		
		return month + " " + day + " " + hour + ":" + minute + ":" + second;
	}
	
	/// <summary>
	/// Element 0 is the 430x160 info panel at startFirstRow; elements 1 to 6 are 130x70 tiles in
	/// two rows of three, 150 pixels apart horizontally and 90 apart vertically, starting at
	/// startSecondRow.
	/// </summary>
	private Element2D[] createBackgrounds(int startFirstRow, int startSecondRow)
	{
		Element2D[] bgContainers = new Element2D[7];
		
		float alphaBg=0.2f;
		
		bgContainers [0] = NineSliceHelper.nineSliceWindow (new Vector2 (startFirstRow, mainMenu.borderSpacingTop), 430, 160, alphaBg);;
		
		bgContainers [1] = NineSliceHelper.nineSliceWindow (new Vector2 (startSecondRow, mainMenu.borderSpacingTop), 130, 70, alphaBg);
		bgContainers [2] = NineSliceHelper.nineSliceWindow (new Vector2 (startSecondRow+150, mainMenu.borderSpacingTop), 130, 70, alphaBg);
		bgContainers [3] = NineSliceHelper.nineSliceWindow (new Vector2 (startSecondRow+300, mainMenu.borderSpacingTop), 130, 70, alphaBg);

		bgContainers [4] = NineSliceHelper.nineSliceWindow (new Vector2 (startSecondRow, mainMenu.borderSpacingTop+90), 130, 70, alphaBg);
		bgContainers [5] = NineSliceHelper.nineSliceWindow (new Vector2 (startSecondRow+150, mainMenu.borderSpacingTop+90), 130, 70, alphaBg);
		bgContainers [6] = NineSliceHelper.nineSliceWindow (new Vector2 (startSecondRow+300, mainMenu.borderSpacingTop+90), 130, 70, alphaBg);
		
		return bgContainers;
	}
	
	
	public override void disposeScreen()
	{
		base.disposeScreen();

	    destroyTextTextures();
	    buttonTextures = null;
		

		mainScreen=null;
		termsScreen=null;
		termDot=null;
		startBtn=null;
		continueBtn=null;
		mainTextElement=null;
		mainAfterLoginElement=null;
		firstLoginTextElement=null;
		mainLoginElement=null;
		loadingIndicatorBadgesLoad=null;

		backgrounds=null;
		rankin=null;
		
		// These removals matter because the handlers call createTextContent on backgrounds, which
		// is null after dispose.
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= gigyResponse;
		InternetConnectivityChecker.OnReachabilityChanged-= reachabilityChanged;
		ScoreManager.OnTotalScoreChanged -= updateScore;
		GRPCore.Instance.memoryManager.PerformCleanupOverTime_Full(false);
	}
	
	public override void update() 
	{
		//update animation
		base.update();
		if(!isCreated)
			return;
		
		
		//rotate loadingindicator
		if(loadingIndicatorBadgesLoad!=null)
			loadingIndicatorBadgesLoad.rotation-=200f*Time.deltaTime;	


	}
	
	
	/// <summary>
	/// Taps arrive as element nameIDs set in createScreen and createTextContent. World league,
	/// friends and sync act only when logged in; sync also needs tile 6 to be tappable, which
	/// checkForNewChange clears until the next score change.
	/// </summary>
	public override void handleButtons(string tappedElementName)
	{
		if(!isCreated)
			return;
		
		if(tappedElementName=="homeBadges")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My Badges");
			mainMenu.switchToScreen(typeof(BadgeScreen));
		}
		else if(tappedElementName=="homeMyAirplanes")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My Airplanes");
			mainMenu.switchToScreen(typeof(PlanesScreen));
		}
		else if(tappedElementName=="homeMyProfile")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My Score");
			mainMenu.switchToScreen(typeof(ScoreScreen));
		}
		else if(tappedElementName=="homeCheckin")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My check-ins");
			mainMenu.switchToScreen(typeof(CheckinScreen));
		}
		else if(tappedElementName=="homeWorldLeague" && GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"World League");
			mainMenu.switchToScreen(typeof(LeaderboardScreen),new object[]{LeaderboardScreen.INIT_WORLD});
		}
		else if(tappedElementName=="homeFriends" && GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
		{
			if(GRPCore.Instance.socialNetworkingManager.gigya.loginProvider!=loginPlatform.Sina)
			{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My Friends");
				mainMenu.switchToScreen(typeof(LeaderboardScreen));
			}
		}
		
		else if(tappedElementName=="homeSyncGame" && GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn && backgrounds[6].isTappable)
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Sync Game");
			MainMenuGigyaHelper.Instance.loadMetaData();
			mainMenu.playButtonClicked();
            GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton");
		}
		else if(tappedElementName=="toggleConditions" && !mainMenu.choiceWindow.isOpen)
		{
			// toggleConditions and AcceptConditions are ignored while a choice window is open.
			acceptedAgreement=!acceptedAgreement;
            GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton");
		}
		else if(tappedElementName=="AcceptConditions" && !mainMenu.choiceWindow.isOpen)
		{
			isFirst=false;
		}
		else if(tappedElementName=="StartGame")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"My new game");
			// Starts the new game flow: game type choice, then overwrite confirmation, then
			// mainMenu.startNewGame.
			createNewGameChoice();
			
            GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton");
		}
		else if(tappedElementName=="ContinueGame")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Continue game");
			showGameStartBtns(false);
			mainMenu.startResumeGame(false);
            GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton");
		}
        else if (tappedElementName == "Survey_anchor")
        {
            Application.OpenURL("http://feedback.example/survey/");
        }
	}
	
	
	/// <summary>
	/// Choice 2 selects advanced mode (freeToPlay true) and choice 1 story mode; any other value
	/// closes the window and shows the start buttons again. Once a mode is picked this handler
	/// detaches before the confirmation step subscribes its own.
	/// </summary>
	private void newGameTypeChoiceMade(int choice)
	{
		if(choice==2)//advanced
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"New game - Advanced");
			freeToPlay=true;
		}
		else if(choice==1) //storymode
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"New game - Story");
			freeToPlay=false;
		}
		else
		{	mainMenu.choiceWindow.close();
			showGameStartBtns(true);
			return;
		}
		ChoiceWindow.OnChoiceMade -=newGameTypeChoiceMade;
		createNewGameConfirm();
	}

	
	
	private void createNewGameChoice()
	{
		List<FlattenTextureData> textData = new List<FlattenTextureData>();
		Texture2D btnTexB = GRPCore.Instance.textureLoader["RALTAVEL_advancedmode_btn"];
		textData.Add( new FlattenTextureData(0,0, btnTexB));
		
	
		// Labels are drawn onto the button textures, 7 pixels left of center here and 7 right for
		// story mode, 43 pixels above the bottom, anchored lower center.
		textData.Add( new FlattenTextureData(btnTexB.width/2-7, btnTexB.height-43, DictionaryDeserializer.GetText("AdvancedMode"),Color.white,LCFont.Noa, LCFontSize._32, UnityEngine.TextAnchor.LowerCenter));	
	
		Texture2D btnAdvacedMode = GRPCore.Instance.textureUtility.FlattenTexture (btnTexB.width, btnTexB.height, textData.ToArray (),true,false,true);
		textData.Clear();  
		
		Texture2D btnTexS = GRPCore.Instance.textureLoader["RALTAVEL_storymode_btn"];
		textData.Add( new FlattenTextureData(0,0, btnTexS));
		
		
		textData.Add( new FlattenTextureData(btnTexS.width/2+7, btnTexS.height-43, DictionaryDeserializer.GetText("StoryMode"),Color.white,LCFont.Noa, LCFontSize._32, UnityEngine.TextAnchor.LowerCenter));	
		
		Texture2D btnStoryMode = GRPCore.Instance.textureUtility.FlattenTexture (btnTexS.width, btnTexS.height, textData.ToArray (),true,false,true);

		// The two flattened textures are passed as the window's button images; the player's pick
		// arrives through ChoiceWindow.OnChoiceMade.
		mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("GameTypeChoiceMsg"), null, null,btnStoryMode,btnAdvacedMode,true);
		ChoiceWindow.OnChoiceMade += newGameTypeChoiceMade;
		showGameStartBtns(false);
	}
	
	public void showGameStartBtns(bool show = true)
	{
		if(startBtn!=null)startBtn.visible=show;
		// The continue button stays hidden on first run whatever show is.
		if(continueBtn!=null&&!GRPCore.Instance.saveGameManager.isFirstTime)continueBtn.visible=show;
	}

	private void createNewGameConfirm()
	{
		
		// An existing save asks for overwrite confirmation; without one, newGameChoiceMade(2) is
		// called directly as if confirmed.
		if(!GRPCore.Instance.saveGameManager.isFirstTime)
		{
			mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("StartGameChoiceMsg"), DictionaryDeserializer.GetText("CancelButton"), DictionaryDeserializer.GetText("NewGameButton"));
			ChoiceWindow.OnChoiceMade += newGameChoiceMade;
		}
		else
		{//start new game..
			newGameChoiceMade(2);
		}
		showGameStartBtns(false);
	}
	
	private void newGameChoiceMade(int choice)
	{
		if(choice==2)
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Overwrite savegame","Confirm");
			mainMenu.startNewGame(freeToPlay);
		}
		else
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Overwrite savegame","Cancel");
			showGameStartBtns(true);
			mainMenu.choiceWindow.close();
		}
		// Removing a handler that was never added, as on the direct call path, has no effect in
		// C#.
		ChoiceWindow.OnChoiceMade -= newGameChoiceMade;
	}

	
	
	private void gigyResponse(GigyaEventTypes type, string status, object result)
	{
		// Login success rebuilds the info panel for the logged-in state; logout rebuilds it and
		// adds the login button back to the panel. A failed save shows a message only; a failed
		// load replaces any open window with an error and an OK button.
		if(status==Gigya.SUCCES_STATUS)
		{
			if(type==GigyaEventTypes.Login||type==GigyaEventTypes.AutoLogin)
			{
				createTextContent(backgrounds);
			}
			else if(type==GigyaEventTypes.Logout)
			{
				createTextContent(backgrounds);
				backgrounds [0].addChild (login);
			}
		}
		else
		{
			if(DebugMaster.LOGS_LEVEL>=2)
				Debug.LogWarning("Event failed: "+type);
			
			if(type==GigyaEventTypes.SaveGame)
			{
				if(DebugMaster.LOGS_LEVEL>=2)
					Debug.LogWarning("Saving failed");
				
				mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("FailLoadGameToCloud"));
				mainMenu.choiceWindow.justAMessage=true;
			}
			if(type==GigyaEventTypes.LoadGame)
			{
				mainMenu.choiceWindow.close();
				mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("NoCloudNorLocalMsg"), DictionaryDeserializer.GetText("Ok"));
			}
		}
	}
	

	
	private void reachabilityChanged(bool isInternetReachable, GigyaEventTypes type)
	{
		// Both overloads rebuild the panel for the new connectivity state and add the login button
		// back; their event arguments are not used.
		createTextContent(backgrounds);
		backgrounds [0].addChild (login);
	}
	
	private void reachabilityChanged(bool isInternetReachable)
	{
		createTextContent(backgrounds);
		backgrounds [0].addChild (login);
	}
	
	
	private void updateScore(int newScore)
	{
		// Skipped while not created or while the screen animation plays; the icon moves to stay 10
		// pixels right of the new text width.
		if(xpPoints!=null && created && !playingAnimation)
		{
			int w=0,h=0;
			xpPoints.texture=GRPCore.Instance.textureUtility.TextToTexture2D(
				DictionaryDeserializer.GetText("ScoreLabel")+newScore,
				out w,
				out h,
				ColorHelper.HexToColor("#ffffff"),LCFontSize._48,LCFont.Verdana);
			xpIcon.x=xpPoints.x+w+10;
		}
	}
	
	public void rankAcquired(int rank)
	{
		if(rankin!=null && created && !playingAnimation)
		{
			rankin.texture=GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("RankLabel")+rank, ColorHelper.HexToColor("#ffffff"),LCFontSize._24,LCFont.Verdana);
		}
	}
	
	internal void checkForNewChange()
	{
		// Dims the sync tile and blocks taps on it until the next total score change, when
		// totalScoreChanged restores it and unsubscribes itself so it runs once.
		ScoreManager.OnTotalScoreChanged += totalScoreChanged;
		if(backgrounds!=null&&backgrounds.Length>5)
		{
			backgrounds[6].alpha=0.3f;
			backgrounds[6].isTappable=false;
		}
	}
	
	void totalScoreChanged(int newScore)
	{
		ScoreManager.OnTotalScoreChanged -= totalScoreChanged;
		if(backgrounds!=null&&backgrounds.Length>5)
		{
			backgrounds[6].alpha=1f;
			backgrounds[6].isTappable=true;
		}
		
	}

    public Material StartBlinking(Element2D target,float blinkSpeed=0.5f)
    {

        // Instantiate makes a copy of the loaded material, so speed and color changes here do not
        // alter the shared asset; that one copy is then applied to the whole element subtree.
        target.material = (Material)Object.Instantiate(Resources.Load("Materials/GuiBlinkColorMaterial"));
        target.material.SetFloat("_Speed", blinkSpeed);
        AssignMaterialRecursive(target, target.material);
        return target.material;
    }


    public void AssignMaterialRecursive(Element2D target, Material material)
    {
        if (target != null)
        {

            target.material = material;
            foreach (Element2D e in target.children)
                AssignMaterialRecursive(e, material);
        }
    }

    
    public override void Update()
    {
        //update the rest of the GUI stuff
        base.Update();
        if (loginMaterial != null)
        {
            Color c = loginMaterial.GetColor("_RampColor");
            // Alpha follows the absolute sine of real time divided by 3, going 0 to 1 and back
            // every 3π (about 9.4) seconds, independent of the game time scale.
            c.a=Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup/3f));
            loginMaterial.SetColor("_RampColor", c);
        }
    }
	
}
