using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : MonoBehaviour {

	private const string combinedNotSuportedMessage = "NotSupportedDeviceMsg";

#region Screens
	
	public bool DebugDrawElement2DCount = false;
	private bool DebugDrawClickableAreas = false;

	private int element2DDrawCount = 0;
	public static bool isMouseOver = false;

	// Store tapped, draggable and scrollable Element2D's
	private Element2D tappedElement = null;
	
	public Element2D stage = null;
	public Element2D blackStage = null;

	private Element2D raltavel_logo;

	//This array will hold all the lightbeams in order to rotate them
	private List<LightBeam> lightBeams;

	//This holds the elements for credits part of our app
	public Element2D creditsContainer = null;
	private Element2D logoLC = null;
	private Element2D logoMV = null;
	private Element2D logoWLYW = null;
	private Element2D creditsBackBtn = null;
	private Element2D creditsBtn = null;

	private Element2D screenNavigationDot;
	private List<BaseScreen> navigationScreens;
	public Element2D screenNavigationContainer;

	public HomeScreen homeScreen;
	public BadgeScreen badgeScreen;
	public PlanesScreen planesScreen;
	public CheckinScreen checkinScreen;
	public LeaderboardScreen leaderboardScreen;
	public ScoreScreen scoreScreen;

	public MainMenuAdPopup adPopup;
	public IngameLoginPopup loginPopup;
	
	[HideInInspector]
	public ChoiceWindow choiceWindow;
	
	public int GUIDepth = -2000;
	
	private Element2D logoutWindow;
	
	// Default picture, will be placed where the facebook picture is 
	private Element2D defaultPicture;
	
	// Loading indicator shown while the profile picture loads
	private Element2D loadingIndicatorProfilePictureLoad;
	
	//Texts for game
	private Element2D playMovieElement;
	private Element2D showMoreGamesPopup;
	
	// Stores reference to the profile picture
	private Texture2D profilePicture;
	
	// Masking for thumbnails
	private Material maskMaterial;
	
	// Data thats passed on to the next screen after it switches
	private object[] dataForNextScreen;
	
#endregion

	public Element2D mainMenu = null;

	private bool lockinput = true;
	private string bugVersionLog = string.Empty;

	private int nextScreen = -1;

	private bool screenBuild = false;

	public int borderSpacingSide = 0;
	public int borderSpacingTop = 0;
	public int borderSpacingBottom = 0;

	private void Awake() {
		name = GetType().ToString();
		maskMaterial = Resources.Load<Material>("Materials/GuiLoginMaskMenu");
		
		borderSpacingSide = (Screen.width / 2) - 460;
		borderSpacingBottom = Screen.height - ((Screen.height - 495) / 2);
		borderSpacingTop = borderSpacingBottom - 440;
		
		GRPCore.SetDirty();
	}

	Vector3 mainCameraRestorePoint = Vector3.zero;

	private static bool isFirstLoad = true;

	private void Start (){
		MainMenuGigyaHelper.Instance.Start();

		//Skip all init stuff since its already created after the first time
		if(isFirstLoad) { 
			InitSocialAndNetworking();
			InitScreens();
			isFirstLoad = false;

			if(GRPCore.Instance.saveGameManager.isFirstTime) {
#if sln_package
				PlatformPerformanceIndex performance = GRPCore.Instance.platformWatchdog.performanceIndex; 
				if (performance != PlatformPerformanceIndex.insufficientHardware && performance != PlatformPerformanceIndex.insufficientScreenRes ) {
					PlayMovie();
					
					ShowAd(true);
				}
#endif
			}
			
			#region Gigya Loggin
			if(InternetConnectivityChecker.InternetReachable){
				GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.AutoLogin, false, 60f);
			}
			#endregion
		} else {
			InitScreens();

			#region Gigya Loggin
			if(GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn && GRPCore.Instance.socialNetworkingManager.gigya.user.Contains("photoURL") ){
				handleLogin(false, GRPCore.Instance.socialNetworkingManager.gigya.user["photoURL"].ToString());
				realignNavigationButtons();
			}
			#endregion
		}
		
		PlayMainMenuAmbience();
	} 

	private void OnDestroy() {

		MainMenuGigyaHelper.Instance.Stop();

	}

	private void InitSocialAndNetworking(){
		AnalyticsBinding.init();
		ScoreManager.Instance.Start();
		ScoreManager.Instance.loadData(null);
		QRDownloadBinding.Init();
	}

	private void InitScreens() {
		
		choiceWindow = new ChoiceWindow();
		
		navigationScreens = new List<BaseScreen>();
		lightBeams = new List<LightBeam>();

		int textHeight = 0;
		int textWidth = 0;
		
		stage = new Element2D();
		stage.InitElement2D(Vector2.zero, GRPCore.Instance.mainMenuGuiLib.loginscreen_background);
		stage.nameID = "stageMainMenu";
			
		stage.width = Screen.width;
		stage.height = Screen.height;

		blackStage = new Element2D();
		blackStage.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2"]);
		blackStage.clickableArea.width = blackStage.width = Screen.width;
		blackStage.clickableArea.height = blackStage.height = Screen.height;


		Texture2D errorMessage = null;
		PlatformPerformanceIndex performance = GRPCore.Instance.platformWatchdog.performanceIndex; 
		if (performance == PlatformPerformanceIndex.insufficientHardware || performance == PlatformPerformanceIndex.insufficientScreenRes) {
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("!!!!!!!!!!!!!!!!! --> Not supported device because of " + performance + " <-- !!!!!!!!!!!!!!!!!");
			errorMessage = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText(combinedNotSuportedMessage), out textWidth, out textHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._24, LCFont.Noa, Screen.width, true, true);
		}
		
		if(errorMessage != null) {
			Element2D errorText = new Element2D();
			errorText.InitElement2D(new Vector2(Screen.width/2 - textWidth/2, Screen.height/2 - textHeight/2), errorMessage );
			stage.addChild(errorText);
			return;
		}
		
		//Home
		homeScreen = new HomeScreen (Vector2.zero);
		navigationScreens.Add(homeScreen);
		
		//Achievements
		badgeScreen = new BadgeScreen (Vector2.zero);
		navigationScreens.Add(badgeScreen);
		
		//Check-in
		checkinScreen = new CheckinScreen (Vector2.zero);
		navigationScreens.Add(checkinScreen);
		
		//Planes
		planesScreen = new PlanesScreen (Vector2.zero);
		navigationScreens.Add(planesScreen);
		
		//Leaderboard
		leaderboardScreen = new LeaderboardScreen (Vector2.zero);
		navigationScreens.Add(leaderboardScreen);
		
		//Score
		scoreScreen = new ScoreScreen (Vector2.zero);
		navigationScreens.Add(scoreScreen);

		//Lightbeams
		addLightBeams();
			
		//Add the screens to the stage
		foreach(BaseScreen screen in navigationScreens) {
			stage.addChild(screen);
		}

			
			mainMenu = new Element2D();
			mainMenu.InitElement2D(new Vector2(0, Screen.height * 0.03f), GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Home"), out textWidth, out textHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._40, LCFont.Noa,-1, false, true));
			mainMenu.nameID = "mainHome";
			stage.addChild(mainMenu);
			
			creditsBtn = new Element2D();
			Texture2D creditsBtn_image = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Credits"), Color.white, LCFontSize._20, LCFont.Noa, -1, true, true);
			
			float buttonPadding = 15;
			creditsBtn.InitElement2D( new Vector2(Screen.width - 80, Screen.height - 30), creditsBtn_image);
			creditsBtn.nameID = "CreditsBtn";
			
			stage.addChild(creditsBtn);

			if(DictionaryDeserializer.dictionary.Language == "Chinese") {
				Texture2D louLogo = GRPCore.Instance.textureLoader["weibo_logo"];
				Element2D louLogoElement = new Element2D();
				louLogoElement.InitElement2D(new Vector2(Screen.width - borderSpacingSide - louLogo.width, mainMenu.y + 5), louLogo);
				louLogoElement.nameID = "weibo_logo";
				stage.addChild(louLogoElement);

				Texture2D wechatLogo = GRPCore.Instance.textureLoader["wechat_qr"];
				Element2D wechatLogoElement = new Element2D();
				wechatLogoElement.InitElement2D(new Vector2(Screen.width - borderSpacingSide - 20 -wechatLogo.width - louLogo.width, mainMenu.y + 5), wechatLogo);
				wechatLogoElement.nameID = "wechat_logo";
				stage.addChild(wechatLogoElement);
			} else {
				Texture2D fbLogo = GRPCore.Instance.textureLoader["fb_logo"];
				Element2D louLogoElement = new Element2D();
				louLogoElement.InitElement2D(new Vector2(Screen.width - borderSpacingSide - fbLogo.width, mainMenu.y + 5), fbLogo);
				louLogoElement.nameID = "fb_logo";
				stage.addChild(louLogoElement);
			}
			
			loadingIndicatorProfilePictureLoad = new Element2D();
			
			logoutWindow = new Element2D();
			logoutWindow.InitElement2D(new Vector2(borderSpacingSide, textHeight/2-(GRPCore.Instance.textureLoader["social_label_facebook"].height/2)+mainMenu.y), null);
			logoutWindow.nameID = "GigyaLogout";
			stage.addChild(logoutWindow);
			
			defaultPicture = new Element2D();
			defaultPicture.InitElement2D(new Vector2(borderSpacingSide, textHeight/2-(GRPCore.Instance.mainMenuGuiLib.facebookDefaultPicture.height/2)+mainMenu.y), GRPCore.Instance.mainMenuGuiLib.facebookDefaultPicture);
			stage.addChild(defaultPicture);
			
			mainMenu.x = defaultPicture.x + defaultPicture.width + 20;
			
			// Credits screen
			creditsContainer = new Element2D();
			creditsContainer.InitElement2D(Vector2.zero, null);
			stage.addChild(creditsContainer);
			creditsContainer.visible = false;
			createCreditScreen();
			
			playMovieElement = new Element2D();
			int playMovieElementHeight = 0;
			int playMovieElementWidth = 0;
			Texture2D playMovieElement_image = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("PlayIntro"), out playMovieElementWidth, out playMovieElementHeight, Color.white, LCFontSize._20, LCFont.Noa, -1, true, true);
			
			playMovieElement.InitElement2D( new Vector2(creditsBtn.x - playMovieElementWidth - buttonPadding, creditsBtn.y), playMovieElement_image);
			playMovieElement.nameID = "PlayeMovie";
			
			stage.addChild(playMovieElement);
		bool showMoreGames = true;
#if !UNITY_EDITOR && UNITY_ANDROID
		showMoreGames = Application.systemLanguage != SystemLanguage.Chinese;
#endif
		if(showMoreGames) {
			showMoreGamesPopup = new Element2D();
			Texture2D showMoreGamesPopup_text = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("JetAdLinkText", true), out playMovieElementWidth, out playMovieElementHeight, Color.white, LCFontSize._20, LCFont.Noa, -1, true, true);

			showMoreGamesPopup.InitElement2D( new Vector2(playMovieElement.x - playMovieElementWidth - buttonPadding, creditsBtn.y), showMoreGamesPopup_text);
			showMoreGamesPopup.nameID = "MoreGames";
			
			stage.addChild(showMoreGamesPopup);
		}
			stage.addChild(blackStage);
			blackStage.visible = false;
		
		stage.addChild(choiceWindow);
		
		switchToScreen(typeof(HomeScreen));
		ShowAd();
		
		screenBuild = true;
	}
	
	private void PlayMovie(){
		StartCoroutine(PlayMovieCoroutine());
	}
	
	private IEnumerator PlayMovieCoroutine(){
		AnalyticsBinding.doPageVisit("/Home/Intro");
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){
			blackStage.visible = true;
		}
		Handheld.PlayFullScreenMovie("raltavel_intro_1280_720.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		yield return new WaitForSeconds(1);
		AnalyticsBinding.doPageVisit("/Home");
	}
	
	private void createScreenIndicator() {
		screenNavigationContainer = new Element2D();
		screenNavigationContainer.InitElement2D(new Vector2(Screen.width/2-GRPCore.Instance.textureLoader["raltavel_gigya_menu"].width/2, 10), null);
		stage.addChild(screenNavigationContainer);
		
		screenNavigationDot = new Element2D();
		screenNavigationDot.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["raltavel_gigya_menu_selectie"]);
		screenNavigationContainer.addChild(screenNavigationDot);
		
		float offsetX = 0;
		Element2D tmpNavigationButton = new Element2D();
		for(int i = 0; i < navigationScreens.Count; ++i){
			tmpNavigationButton = navigationScreens[i].getNavigationButton();
			tmpNavigationButton.x = offsetX;
			screenNavigationContainer.addChild(tmpNavigationButton);
			offsetX += tmpNavigationButton.width;
		}
	}
	
	private void createCreditScreen(){
		float sidePadding = 50;
		float logoSize = 256;
		
		int creditsIntroTextHeight = 0;
		int creditsIntroTextWidth = 0;
		
		string creditsIntroText = DictionaryDeserializer.GetText("CreditsIntroText");
		Texture2D creditsIntroText_image = GRPCore.Instance.textureUtility.TextToTexture2D(creditsIntroText, out creditsIntroTextWidth, out creditsIntroTextHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._40, LCFont.Noa, Screen.width - 100, true, true);
		
		Element2D creditsIntroTextElement = new Element2D();
		creditsIntroTextElement.InitElement2D(new Vector2(Screen.width/2 - creditsIntroTextWidth/2, Screen.height * 0.25f), creditsIntroText_image);
		creditsContainer.addChild(creditsIntroTextElement);
		
		logoMV = new Element2D();
		logoMV.InitElement2D(new Vector2(sidePadding, Screen.height/2 - logoSize/2), GRPCore.Instance.mainMenuGuiLib.creditsLogoMV);
		logoLC = new Element2D();
		logoLC.InitElement2D(new Vector2(Screen.width/2 - logoSize/2, Screen.height/2 - logoSize/2), GRPCore.Instance.mainMenuGuiLib.creditsLogoLC);
		logoWLYW = new Element2D();
		logoWLYW.InitElement2D(new Vector2(Screen.width - logoSize - sidePadding, Screen.height/2 - logoSize/2), GRPCore.Instance.mainMenuGuiLib.creditsLogoWLYW);
		
		creditsBackBtn = new Element2D();
		creditsBackBtn.InitElement2D(new Vector2(Screen.width - 110, 10), GRPCore.Instance.mainMenuGuiLib.creditsBackBtn);
		creditsBackBtn.nameID = "CreditsBackBtn";
		
		creditsContainer.addChild(logoLC);
		creditsContainer.addChild(logoMV);
		creditsContainer.addChild(logoWLYW);
	}
	
	private void OnApplicationPause(bool pause) {
		
		//If we are restarting, stop the blackstage from showing
		if(!pause) {
			if(blackStage != null) {
				blackStage.visible = false;
			}
		}
	}

	private void simulateLogin() {
		GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.Login, new String[]{Gigya.PROVIDERS, DictionaryDeserializer.GetText("SocialLoginTitle")});
		
		string loginData = "{\"UID\":\"_gid_PLACEHOLDER_UID\",\"isSiteUser\":true,\"isConnected\":true,\"isLoggedIn\":true,\"isTempUser\":false,\"loginProvider\":\"facebook\",\"loginProviderUID\":\"100000000000001\",\"isSiteUID\":false,\"identities\":[{\"provider\":\"facebook\",\"providerUID\":\"100000000000001\",\"isLoginIdentity\":true,\"nickname\":\"Jane Sample\",\"photoURL\":\"http://graph.facebook.com/100000000000001/picture?type=large\",\"thumbnailURL\":\"http://graph.facebook.com/100000000000001/picture?type=square\",\"firstName\":\"Jane\",\"lastName\":\"Sample\",\"gender\":\"f\",\"age\":\"34\",\"birthDay\":\"7\",\"birthMonth\":\"7\",\"birthYear\":\"1977\",\"email\":\"jane.sample@mail.example\",\"city\":\"New York, New York\",\"profileURL\":\"http://www.facebook.com/profile.php?id=100000000000001\",\"proxiedEmail\":\"\",\"allowsLogin\":true,\"isExpiredSession\":false,\"bio\":\"My About Me\",\"education\":[{\"school\":\"Stanford University\",\"schoolType\":\"College\",\"startYear\":\"2000\"}],\"favorites\":{\"interests\":[{\"name\":\"C++\",\"category\":\"Community\"}],\"activities\":[{\"name\":\"sex box and jazz\",\"category\":\"Interest\"}],\"books\":[],\"music\":[{\"name\":\"Rock music\",\"category\":\"Musical genre\"}],\"movies\":[{\"name\":\"Scarface®\",\"category\":\"Movie\"}],\"television\":[{\"name\":\"ABC Family’s 25 Days of Christmas\",\"category\":\"Tv show\"}]},\"hometown\":{\"id\":\"106566059380422\",\"name\":\"New Orleans, Louisiana\"},\"languages\":\"English\",\"likes\":[{\"name\":\"FIFA 11\",\"category\":\"Games/toys\"},{\"name\":\"ABC Family’s 25 Days of Christmas\",\"category\":\"Tv show\"},{\"name\":\"Scarface®\",\"category\":\"Movie\"},{\"name\":\"Rock music\",\"category\":\"Musical genre\"},{\"name\":\"C++\",\"category\":\"Community\"},{\"name\":\"Mahatma Ghandi\",\"category\":\"Author\"},{\"name\":\"sex box and jazz\",\"category\":\"Interest\"}],\"locale\":\"en_US\",\"religion\":\"Cristiano (sdfsfdsd)\",\"timezone\":2,\"work\":[{\"company\":\"HP\",\"companyID\":\"191187460289\"}]},{\"provider\":\"linkedin\",\"providerUID\":\"0000000000\",\"isLoginIdentity\":false,\"nickname\":\"John Example\",\"photoURL\":\"http://media.linkedin.com/mpr/mprx/0_PLACEHOLDER\",\"firstName\":\"John\",\"lastName\":\"Example\",\"gender\":\"\",\"age\":\"25\",\"birthDay\":\"5\",\"birthMonth\":\"3\",\"birthYear\":\"1986\",\"country\":\"Israel\",\"state\":\"Israel\",\"profileURL\":\"http://www.linkedin.com/pub/john-example/00/00/000\",\"proxiedEmail\":\"\",\"allowsLogin\":false,\"isExpiredSession\":false,\"address\":\"1 Sample Street, Sampletown\",\"bio\":\"server architecture, mergers and acquisition\",\"certifications\":[{\"name\":\"My Certification\"}],\"education\":[{\"school\":\"Mykolajiv State Pedagogical University\",\"fieldOfStudy\":\"English,Physics,Economics\",\"degree\":\"MSc\",\"startYear\":\"1995\",\"endYear\":\"2000\"}],\"favorites\":{\"interests\":[{\"name\":\"C++\"},{\"name\":\" Java\"}]},\"honors\":\"My Honors and Awards:\",\"industry\":\"Automotive\",\"languages\":\"English,French\",\"patents\":[{\"title\":\"My Patent\",\"date\":{\"day\":14,\"month\":3,\"year\":2005}}],\"publications\":[{\"title\":\"My full title\",\"date\":{\"day\":6,\"month\":6,\"year\":2006}}],\"skills\":[{\"skill\":\"C++, Java\"},{\"skill\":\"123\"},{\"skill\":\"FAS 123R\"}],\"specialties\":\"Union negotiation, purchasing, government liaison, branding and identity\",\"work\":[{\"company\":\"Dell\",\"companyID\":\"1093\",\"title\":\"Software Engineer\",\"startDate\":\"2000-06\",\"industry\":\"Information Technology and Services\",\"isCurrent\":true}]}],\"nickname\":\"Jane Sample\",\"photoURL\":\"http://graph.facebook.com/100000000000001/picture?type=large\",\"thumbnailURL\":\"http://graph.facebook.com/100000000000001/picture?type=square\",\"firstName\":\"Jane\",\"lastName\":\"Sample\",\"gender\":\"f\",\"age\":\"34\",\"birthDay\":\"7\",\"birthMonth\":\"7\",\"birthYear\":\"1977\",\"email\":\"jane.sample@mail.example\",\"country\":\"Israel\",\"state\":\"Israel\",\"profileURL\":\"http://www.facebook.com/profile.php?id=100000000000001\",\"proxiedEmail\":\"\",\"capabilities\":\"Login, Friends, Notifications, Actions, Status, Photos, Places, Checkins\",\"providers\":\"facebook,linkedin\",\"statusCode\":200,\"errorCode\":0,\"statusReason\":\"OK\",\"bio\":\"My About Me\",\"education\":[{\"school\":\"Stanford University\",\"schoolType\":\"College\",\"startYear\":\"2000\"}],\"favorites\":{\"interests\":[{\"name\":\"C++\",\"category\":\"Community\"}],\"activities\":[{\"name\":\"sex box and jazz\",\"category\":\"Interest\"}],\"books\":[],\"music\":[{\"name\":\"Rock music\",\"category\":\"Musical genre\"}],\"movies\":[{\"name\":\"Scarface®\",\"category\":\"Movie\"}],\"television\":[{\"name\":\"ABC Family’s 25 Days of Christmas\",\"category\":\"Tv show\"}]},\"hometown\":{\"id\":\"106566059380422\",\"name\":\"New Orleans, Louisiana\"},\"languages\":\"English\",\"likes\":[{\"name\":\"FIFA 11\",\"category\":\"Games/toys\"},{\"name\":\"ABC Family’s 25 Days of Christmas\",\"category\":\"Tv show\"},{\"name\":\"Scarface®\",\"category\":\"Movie\"},{\"name\":\"Rock music\",\"category\":\"Musical genre\"},{\"name\":\"C++\",\"category\":\"Community\"},{\"name\":\"Mahatma Ghandi\",\"category\":\"Author\"},{\"name\":\"sex box and jazz\",\"category\":\"Interest\"}],\"locale\":\"en_US\",\"religion\":\"Cristiano (sdfsfdsd)\",\"timezone\":2,\"work\":[{\"company\":\"HP\",\"companyID\":\"191187460289\"}],\"address\":\"1 Sample Street, Sampletown\",\"certifications\":[{\"name\":\"My Certification\"}],\"honors\":\"My Honors and Awards:\",\"industry\":\"Automotive\",\"patents\":[{\"title\":\"My Patent\",\"date\":{\"day\":14,\"month\":3,\"year\":2005}}],\"publications\":[{\"title\":\"My full title\",\"date\":{\"day\":6,\"month\":6,\"year\":2006}}],\"skills\":[{\"skill\":\"C++, Java\"},{\"skill\":\"123\"},{\"skill\":\"FAS 123R\"}],\"specialties\":\"Union negotiation, purchasing, government liaison, branding and identity\"}";
		
		GRPCore.Instance.socialNetworkingManager.facebookLoginSucceeded(loginData);
	}

	void Update () {

		if(!screenBuild) { return; }
		
		#region Simulate Login
#if UNITY_EDITOR
		if(UnityEngine.Input.GetKeyUp(".")) {
			simulateLogin();
		}
#endif
		#endregion
		
		
		//Manage synching stuff
		if(!lockinput && ScoreManager.Instance.syncBusy) {
			lockinput = true;
			blackStage.alpha = 0.3f;
			blackStage.visible = true;
			choiceWindow.createChoice(DictionaryDeserializer.GetText("SyncGameMsg"), null, null, null, null, true);
		} else if(lockinput && !ScoreManager.Instance.syncBusy) {
			lockinput = false;
			blackStage.visible = false;
			blackStage.alpha = 1;
			choiceWindow.close();
		}

		/**********************************/
		//Execute Screen Update
		/**********************************/
		foreach(BaseScreen screen in navigationScreens) {
			screen.update();
		}
		
		foreach( LightBeam beam in lightBeams) { 
			beam.updateMovement();
		}

		if(loadingIndicatorProfilePictureLoad != null) { 
			loadingIndicatorProfilePictureLoad.rotation -= 200.0f * Time.deltaTime;
		}

	}
	
	private void PlayMainMenuAmbience() {
		GRPCore.Instance.simpleAudioManager.Play(1, "MainMenuAmbient", 0.25f, true, 1.0f, 1.0f, false);
	}
	
	private void OnGUI ( ){
		GUI.depth = GUIDepth;
		element2DDrawCount = 0;
		
		bool isTouchEvent = false;
		
		// Draw the stage
		Element2DRenderer.StartRendering(stage, !GRPCore.Instance.socialNetworkingManager.gigya.lockedInput, out isTouchEvent, ref tappedElement );
		
		/**********************************/
		//Execute Screen OnGui
		/**********************************/
		foreach(BaseScreen screen in navigationScreens){
			screen.OnGui();
		}
		
		if(DebugDrawElement2DCount){
			GUI.Label(new Rect(50, 150, 300, 150), "MainMenu: E-count: " + element2DDrawCount);
		}
		
		if(Event.current.type == EventType.MouseUp){
			handleButtons();
			tappedElement = null;
		}
	}
	
	private void addLightBeams() {
		int beamCount = 8;
		
		float degreesPerSegment = 0.5f;
		float offset = ((float)(Screen.width / beamCount)+1) * degreesPerSegment;
		LightBeam beam;
		
		for(int i = 0; i <= beamCount; ++i ){
			float scaleBarFactor = 2.0f; //NOTE: Scale the lightbeams bar 
			beam = new LightBeam((int)(Screen.width * (degreesPerSegment/2f)) + (int)(offset * i + 1f), GRPCore.Instance.textureLoader["start_lightbeams"]);
			if(i == 0 || i == beamCount) { 
				scaleBarFactor *= 0.5f;
			} else if(i == 1 || i == beamCount - 1) {
				scaleBarFactor *= 0.6f;
			} else if(i == 2 || i == beamCount - 2) {
				scaleBarFactor *= 0.8f;
			}
			
			beam.width = beam.width * scaleBarFactor;
			beam.height = beam.height * scaleBarFactor;
			
			beam.updateInitialPos();
			stage.addChild(beam);
			
			lightBeams.Add(beam);
		}
	}

	public void calculateScreenPos(Element2D e, float parentRecursiveX, float parentRecursiveY) {
		
		float recursiveX = (parentRecursiveX + e.x);
		float recursiveY = (parentRecursiveY + e.y);
		
		e.screenCoordinates = new Vector2(recursiveX, recursiveY);
		
		foreach(Element2D child in e.children){
			if(child != null){
				calculateScreenPos(child, recursiveX, recursiveY);
			}
		}
	}
	
	private void handleButtons(){
		if(tappedElement != null && GRPCore.Instance.sceneTransitionManager.isBusy == false) {
			string nametag = tappedElement.nameID;

			if(nametag == "mainHome"){
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Home", null);
				switchToScreen(typeof(HomeScreen));
			}

			if(loginPopup != null){
				loginPopup.HandleClick(nametag);
			}
			
			if(adPopup != null){
				adPopup.HandleClick(nametag);
			}

			// Handle popup
			choiceWindow.ButtonPressed(nametag);

			// Handle screens
			foreach(BaseScreen screen in navigationScreens) {
				screen.handleButtons(nametag);
			}
		
			GRPCore.Instance.socialSharingManager.HandleTap(nametag);

			if(nametag == "GigyaLogin" && !choiceWindow.isOpen) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Login", "Homescreen");
				
				MainMenuGigyaHelper.Instance.loginToGigya();
			} else if(nametag == "GigyaLogout" && !choiceWindow.isOpen) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Logout", "Homescreen");
				
				playButtonClicked();
				choiceWindow.createChoice(DictionaryDeserializer.GetText("LogoutChoiceMsg"), DictionaryDeserializer.GetText("Yes"), DictionaryDeserializer.GetText("No"), null, null, true);
				ChoiceWindow.OnChoiceMade += new ChoiceEvent(logoutChoice);
			} else if(nametag == "fb_logo") {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Find us on Facebook", null);
				
				playButtonClicked();
				if(!InternetConnectivityChecker.InternetReachable){
					if(choiceWindow != null) {
						choiceWindow.createChoice(DictionaryDeserializer.GetText("NotConnectedMainMenu"), DictionaryDeserializer.GetText("Ok"), null, null, null, true);
					}
					return;
				}
				GRPCore.Instance.socialNetworkingManager.facebookUrlOpener.openUrl("https://www.facebook.com/"+GRPCore.Instance.debugMaster.facebookURLId);
			} else if(nametag == "weibo_logo") {
				playButtonClicked();
				if(!InternetConnectivityChecker.InternetReachable){
					if(choiceWindow != null) {
						choiceWindow.createChoice(DictionaryDeserializer.GetText("NotConnectedMainMenu"), DictionaryDeserializer.GetText("Ok"), null, null, null, true);
					}
					return;
				}
				if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("[IMPORTANT!!!] REPLACE WITH THE WEIBO OFFICIAL RALTAVEL AE SITE!");
				#if UNITY_EDITOR
				Application.OpenURL("http://weibo.com/examplebrand");
				#else
				try
				{
						Application.OpenURL("http://weibo.com/examplebrand");
				} catch {
					if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Problem opening Sina Weibo URL");
				}
				#endif
			} else if(nametag == "wechat_logo") {
				playButtonClicked();
				if(!InternetConnectivityChecker.InternetReachable){
					if(choiceWindow != null) {
						choiceWindow.createChoice(DictionaryDeserializer.GetText("NotConnectedMainMenu"), DictionaryDeserializer.GetText("Ok"), null, null, null, true);
					}
					return;
				}
				QRDownloadBinding.DownloadQR();
			} else if(nametag == "CreditsBtn") {
				playButtonClicked();
				toggleCredits();
			} else if(nametag == "PlayeMovie") {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Play intro", null);
				
				playButtonClicked();
				
				PlayMovie();
			} else if(nametag == "MoreGames") {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Show Jets ad click", null);
				ShowAd(true);
			} else if(nametag == "logo") {
			} else {
				if(creditsContainer.visible) {
					playButtonClicked();
					toggleCredits();
				}
			}
		} else { 
			choiceWindow.ButtonPressed("nothing");
		}
	}
	
	public void screenFadeCompleet(bool fadeIn) {
		if(fadeIn && lockinput) {
			//fadeIn happened
			lockinput = false;
		}
		
		//we want to switch to a new screen
		if( nextScreen != -1) {
			navigationScreens[nextScreen].createScreen(true, dataForNextScreen);
			dataForNextScreen = null; //after we done, clear the dataForNextScreen
			nextScreen = -1;
		}
	}
	
	public void switchToScreen(Type screen, params object[] dataForScreen) {
		for(int i = 0; i < navigationScreens.Count; i++){
			if(navigationScreens[i].GetType() == screen){
				switchToScreen(i, dataForScreen);
				if(screen == typeof(HomeScreen)) {
					SetTextLinkVisibility(true);
				} else {
					SetTextLinkVisibility(false);
				}
				break;
			}
		}
	}

	private void SetTextLinkVisibility (bool visible) {
		playMovieElement.visible = visible;
		creditsBtn.visible = visible;
		if(showMoreGamesPopup != null) {
			showMoreGamesPopup.visible = visible;
		}
	}
	
	public void playButtonClicked() {
		GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton");
	}
	
	private void switchToScreen(int screenIndex, params object[] dataForScreen ){
		BaseScreen activeScreen = GetActiveScreen();
		if(activeScreen != null && activeScreen != navigationScreens[screenIndex]){
			GRPCore.Instance.simpleAudioManager.Play(1, "TransitionSound");
			
			dataForNextScreen = dataForScreen; //we store the data we want to pass in to the newly created screen into something
			nextScreen = screenIndex;
			
			//fade out old screen
			activeScreen.fadeOutScreen();
			lockinput = true;
		} else {
			navigationScreens[screenIndex].createScreen(true, dataForScreen);
		}
	}
	
	public BaseScreen GetActiveScreen(){
		return navigationScreens.Find (delegate(BaseScreen item){
				return item.created;
			});
	}
	
	private void logoutChoice(int choice) {
		if(choice == 1) { //yes
			MainMenuGigyaHelper.Instance.logoutFromGigya();
		}
		choiceWindow.close();
		ChoiceWindow.OnChoiceMade -= new ChoiceEvent(logoutChoice);
	}
	
#region UserInterface handler interfaces
	public void handleLogin(bool firstTime, string pictureUrl) {
		#region Gigya login done
		if(loginPopup != null) {
			loginPopup.Close();
			loginPopup = null;
		}

		createLogoutButton(MainMenuGigyaHelper.Instance.defaultFacebook);

		if(pictureUrl != string.Empty)
			loadUserPicture(pictureUrl);

		defaultPicture.visible = false;

		realignNavigationButtons();
		#endregion

		if(firstTime){
			askOptinQuestion();
		}
	}

	private void realignNavigationButtons() {
		if(mainMenu != null && logoutWindow != null && navigationScreens != null) {
			//realign the home label 
			mainMenu.x = logoutWindow.x + logoutWindow.maxWidth + 20;

			//realign the navigation button
			BaseScreen activeNavigation = navigationScreens.Find (delegate(BaseScreen item){
				return item.created;
			});

			//Move how the active screen stands
			if(activeNavigation != null) {
				if(activeNavigation.navigationButton != null ) {
					activeNavigation.navigationButton.x = mainMenu.x+mainMenu.width + 10;
				}
			}
		}
	}

	public void askOptinQuestion() {
		AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Opt-in RALTAVEL newsletter", null);

		choiceWindow.createChoice(DictionaryDeserializer.GetText("SubscribeTorbetraMsg"), DictionaryDeserializer.GetText("No"), DictionaryDeserializer.GetText("Yes"), null, null, true);
		ChoiceWindow.OnChoiceMade += new ChoiceEvent(clickOptinPopup); 

	}

	private void clickOptinPopup(int choice) {
		if(choice == 1) { //options 1 (no)
			GigyaBinding.setOptIn(false);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Opt-in RALTAVEL newsletter", "Yes");
		} else if(choice == 2){ //options 2 (yes)
			GigyaBinding.setOptIn(true);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Opt-in RALTAVEL newsletter", "No");
		}


		if(choice > 0) {
			choiceWindow.close();
			ChoiceWindow.OnChoiceMade -= new ChoiceEvent(clickOptinPopup);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Opt-in RALTAVEL newsletter", "Close");
		}

	}

	public void handleLogout() {
		#region remove facebook picture and replace with guy on the couch icon
		if(logoutWindow != null) {
			logoutWindow.removeAllChildren(false);
			
			if(MainMenuGigyaHelper.Instance.defaultFacebook != profilePicture) {
				Destroy(profilePicture);
			} else if(DebugMaster.LOGS_LEVEL >= 2) {
				Debug.LogWarning("MAINMENU: Didnt remove defaultfacebook profile picture");
			}

			profilePicture = null;
		}
		
		defaultPicture.visible = true;
		mainMenu.x = defaultPicture.x + defaultPicture.width + 20;
		#endregion
	}

	public void saveGameToServer() {
		StartCoroutine(startSavingGameOnServer());
	}

	public void loadGameFromServer() {
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.LogWarning("MAINMENU: loadGameFromServer");
		choiceWindow.close();
		GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.LoadGame, true, 60f);
		choiceWindow.createChoice(DictionaryDeserializer.GetText("LoadingGame"), null, null, null, null, true);
	}

	public void loadUserPicture(string url) {
		GRPCore.Instance.socialNetworkingManager.gigya.LoadProfilePicture(url, createLogoutButton);
	}

	public void loadLeaderboardPicture(string url, string userId) {
        GRPCore.Instance.socialNetworkingManager.gigya.LoadProfilePicture(url, leaderboardScreen.loadedUserPicture, userId);
	}

	public void createLogoutButton(Texture2D profilePic=null, string uid="") {
		if(defaultPicture != null) { 
			defaultPicture.visible = false;
		}

		logoutWindow.removeAllChildren(false);

		Texture2D logoutBtn_image = GRPCore.Instance.textureLoader["social_label_facebook"];
		if(GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.GooglePlus){
			logoutBtn_image = GRPCore.Instance.textureLoader["social_label_google"];
		} else if(GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.Twitter){
			logoutBtn_image = GRPCore.Instance.textureLoader["social_label_twitter"];
		} else if(GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.RenRen){
			logoutBtn_image = GRPCore.Instance.textureLoader["social_label_renren"];
		} else if(GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.QQ){
			logoutBtn_image = GRPCore.Instance.textureLoader["social_label_qq"];
		} else if(GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.Sina){
			logoutBtn_image = GRPCore.Instance.textureLoader["social_label_sina"];
		}

		Element2D logoutButton = new Element2D();

		// Init logout btn
		logoutButton.InitElement2D(new Vector2(0, 0), logoutBtn_image);
		logoutButton.nameID = logoutWindow.nameID;
		
		
		// Init loader asset
		loadingIndicatorProfilePictureLoad.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["raltavel_loader_circle"]);
		loadingIndicatorProfilePictureLoad.x = (logoutButton.x + logoutButton.width/2) - loadingIndicatorProfilePictureLoad.width/2;
		loadingIndicatorProfilePictureLoad.y = (logoutButton.y + logoutButton.height/2) - loadingIndicatorProfilePictureLoad.height/2;
		
		logoutWindow.addChild(loadingIndicatorProfilePictureLoad);
		
		if(profilePic != null) {
			profilePicture = profilePic;
			
			Element2D pictureElement = new Element2D();
			pictureElement.InitElement2D(new Vector2(5, 5), profilePicture);			
			pictureElement.clickableArea.width = pictureElement.width = pictureElement.clickableArea.height = pictureElement.height = 70;
			
			pictureElement.nameID = logoutWindow.nameID;
			
			pictureElement.material = maskMaterial;
			logoutWindow.addChild(pictureElement);
		
			loadingIndicatorProfilePictureLoad.visible = false;
		}

		logoutWindow.addChild(logoutButton);
	}
#endregion

#region Public ButtonHandlers
	public void startNewGame(bool freeToPlay) {
		#region coding
		choiceWindow.close();
		GRPCore.Instance.sceneTransitionManager.StartNewGame(freeToPlay, null);
		ScoreManager.Instance.resetCurrentScores();
		BaseScreen activeScreen = GRPCore.Instance.mainMenu.GetActiveScreen();
		if(activeScreen != null) {
			activeScreen.disposeScreen();
		}
		#endregion
		if(!GRPCore.Instance.saveGameManager.isFirstTime) {
			if(freeToPlay){
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Start game", "New");
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Started new game", "Advanced mode");
			}else{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Start game", "New");
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Started new game - type", "Story mode");
			}
		} else {
			if(freeToPlay){
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Start game", "First");
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Started new game", "Advanced mode");
			}else{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Start game", "First");
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Started new game - type", "Story mode");
			}
		}
	}
	public void startResumeGame(bool isCloudGame) {
		#region Start game
		
		choiceWindow.close();
		GRPCore.Instance.sceneTransitionManager.ResumeGame(isCloudGame, null);

		BaseScreen activeScreen = GRPCore.Instance.mainMenu.GetActiveScreen();
		if(activeScreen != null) {
			activeScreen.disposeScreen();
		}
		#endregion
		
		if(isCloudGame) {
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Start game", "Continue from Cloud");
		} else {
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Start game", "Continue from Device");
		}
	}

	private IEnumerator startSavingGameOnServer() {
		choiceWindow.close();
		yield return new WaitForEndOfFrame();
		choiceWindow.createChoice(DictionaryDeserializer.GetText("SaveGameToCloud"), null, null, null, null, true);
		yield return new WaitForEndOfFrame();
		GRPCore.Instance.saveGameManager.SaveGameToCloud();
	}
	
	public void toggleCredits() {
		if(creditsContainer.visible) {
			AnalyticsBinding.doPageVisit("/Home");
			creditsContainer.visible = false;
			BaseScreen activeScreen = navigationScreens.Find (delegate(BaseScreen item){
				return item.created;
			});

			if(activeScreen != null) {
				activeScreen.visible = true;
			}

			SetTextLinkVisibility(true);
		} else {
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Credits", null);
			AnalyticsBinding.doPageVisit("/Home/Credits");
			
			creditsContainer.visible = true;
			
			BaseScreen activeScreen = navigationScreens.Find (delegate(BaseScreen item){
				return item.created;
			});
			
			if(activeScreen != null) {
				activeScreen.visible = false;
			}
			
			SetTextLinkVisibility(false);
		}
	}


	public bool isActive
	{
		get
		{
			foreach(BaseScreen screen in navigationScreens)
			{
				if(screen.created)
				{
					return true;
				}
			}
			return false;
		}
	}
#endregion

	//Adnetwork
#region Advertisement
	
	public void ShowCallToAction(){
		loginPopup = new IngameLoginPopup();
		loginPopup.ShowLoginPopup();

		stage.addChild(loginPopup);
	}

	public void ShowAd(bool force = false)
	{
		if(adPopup != null && adPopup.showing){
			Debug.Log("Already showing");
			return;
		}
		
		if (!force && GRPCore.Instance.saveGameManager.isFirstTime)
		{
			return;
		}
		
#if UNITY_IOS
		if (Application.systemLanguage != SystemLanguage.Japanese || GRPCore.Instance.debugMaster.forceAdNetworkOnJapanDevices)
		{
			adPopup = new MainMenuAdPopup();
			adPopup.ShowAdPopup(force);
			stage.addChild(adPopup);
			#if TAPFORTAP_LIVE
			AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Adnetwork", "Show");
			#endif
		}
#elif UNITY_ANDROID && !UNITY_EDITOR
		Debug.Log("Android, not editor");
		
		if(Application.systemLanguage == SystemLanguage.Chinese){
			return;
		}
		
		if(GetSDKLevel() < 21){
			return;
		}
		
		adPopup = new MainMenuAdPopup();
		adPopup.ShowAdPopup(force);
		
		stage.addChild(adPopup);
		
		#if TAPFORTAP_LIVE
		AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Adnetwork", "Show");
		#endif
#endif
	}

	public int GetSDKLevel(){
		IntPtr clazz = AndroidJNI.FindClass("android.os.Build$VERSION");
		IntPtr fieldId = AndroidJNI.GetStaticFieldID(clazz, "SDK_INT", "I");
		int sdk = AndroidJNI.GetStaticIntField(clazz, fieldId);
		
		return sdk;
	}
	
#endregion
}
