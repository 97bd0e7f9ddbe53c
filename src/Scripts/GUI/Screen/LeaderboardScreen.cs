/*
 * Builds a scrollable leaderboard screen with a friends tab and a world tab, fed by highscore
 * replies from the Gigya social layer. LeaderboardScreen subscribes to Gigya responses and asks
 * for the friend list. When that reply arrives, it opens the tab named by the screen parameter.
 * openTab shows a cached list or sends a GetHighscores request and queues which tab it was for, so
 * each reply can be routed to the right cache. fillLeaderboard turns reply rows into
 * LeaderboardItem rows, and update builds each row's textures only once the row scrolls into view.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One leaderboard row holding rank, name, score and avatar. Its visuals are built lazily by
/// createContent and released by deleteContent.
/// </summary>
public class LeaderboardItem : Element2D
{
		
	private Element2D container;
	
	private Element2D userAvatar;
	
	/// <summary>
	/// Set by showAvatar once a downloaded texture replaces the placeholder; deleteContent only
	/// destroys the avatar texture when this is true.
	/// </summary>
	public bool loadedAvatar;
	private bool isMe;
	
	private float containerWidth;
	
	private string userName;
	
	private int rank;
	private int score;
	
	/// <summary>
	/// Guards createContent so the textures are built at most once, even though update calls it
	/// every frame while the row is visible.
	/// </summary>
	private bool iscreated = false;
	
	private string _ID = string.Empty;
	
	private string _avatarURL = string.Empty;
	
	/// <summary>
	/// Only measures the row and stores its data; no text textures are made here. Height is the
	/// placeholder avatar height plus 10 pixels, so every row has the same height.
	/// </summary>
	public LeaderboardItem (Vector2 position, string id, string name, int rank, int score, string userimage, float containerWidth, Element2D backgroundImage = null, bool isMe = false)
	{
		_ID = id;
		_avatarURL = userimage;
		container = new Element2D ();
		container.InitElement2D (Vector2.zero, null);
		container.height = GRPCore.Instance.textureLoader["Ava_inlog"].height + 10;

		container.x = position.x;
		container.y = position.y;
		
		updateMaxSizes(false);
		
		height = container.height;
		width = Screen.width;
		
		// The local player's row shows the localized "You" text instead of the reported name.
		if (isMe) {
			name = DictionaryDeserializer.GetText("You", true);
		}
		
		// The background is added to the container before any content, so later children sit on
		// top of it.
		if (backgroundImage != null) {
			container.addChild(backgroundImage);
		}
		
		this.isMe = isMe;
		this.containerWidth = containerWidth;
		userName = name;
		
		this.rank = rank;
		this.score = score;
	}
	
	/// <summary>
	/// Shortens large ranks to fit the rank column: 9999 gives "9999", 12345 gives "10K+", 2000000
	/// gives "1M+". The default rank of -1 falls into the first branch and prints as "-1".
	/// </summary>
	private string changeToString(int rank)
	{
		string tempRank = string.Empty;
		
		if (rank < 10000) {
			tempRank = rank.ToString();
		} else if (rank >= 10000 && rank < 1000000) {
			tempRank = "10K+";
		} else {
			tempRank = "1M+";
		}
		
		return tempRank;
	}
	
	/// <summary>
	/// Renders the rank at x 20, the name at x 220 (wrapped at 440), the score 100 pixels from the
	/// right edge and the placeholder avatar at x 120. Each text is centred vertically against the
	/// placeholder avatar height using the height returned by TextToTexture2D.
	/// </summary>
	public void createContent ()
	{
		if (iscreated) {
			return;
		}
		
		Element2D tempEl;
		
		Color col = ColorHelper.HexToColor("ffffff");
		int w = 0;
		int h = 0;
		
		
		
		Texture2D tempRankTexture = GRPCore.Instance.textureUtility.TextToTexture2D(changeToString(rank),out w,out h,col, LCFontSize._32, LCFont.Noa, 100, true, true, false);
		
		tempEl = new Element2D();
		tempEl.InitElement2D(new Vector2(20,((GRPCore.Instance.textureLoader["Ava_inlog"].height/2)-(h/2))), tempRankTexture);
		container.addChild(tempEl);
		
		w = 0;
		h = 0;
		Texture2D tempUserNameTexture = GRPCore.Instance.textureUtility.TextToTexture2D(userName,out w,out h,col, LCFontSize._22, LCFont.Noa, 440, true, true, false);
		
		// A width of 0 means nothing could be rendered for the name, so a bracketed localized
		// placeholder is drawn instead.
		if (w == 0) {
			tempUserNameTexture = GRPCore.Instance.textureUtility.TextToTexture2D("[" + DictionaryDeserializer.GetText("UnableDisplayName", true) + "]", out w, out h, col, LCFontSize._22, LCFont.Noa, 440, true, true, false);
		}
		
		tempEl = new Element2D();
		tempEl.InitElement2D(new Vector2(220,((GRPCore.Instance.textureLoader["Ava_inlog"].height/2)-(h/2))), tempUserNameTexture);
		container.addChild(tempEl);
		
		w = 0;
		h = 0;
		Texture2D tempScoreTexture = GRPCore.Instance.textureUtility.TextToTexture2D(score.ToString(),out w,out h,col, LCFontSize._32, LCFont.Noa, 100, true, true, false);
		
		tempEl = new Element2D();
		tempEl.InitElement2D(new Vector2(containerWidth - 100,((GRPCore.Instance.textureLoader["Ava_inlog"].height/2)-(h/2))), tempScoreTexture);
		container.addChild(tempEl);

		
		// The avatar element must exist before the picture is requested below, because the loaded
		// picture comes back through showAvatar, which reinitialises this element.
		userAvatar = new Element2D();
		userAvatar.InitElement2D(new Vector2(120,5),GRPCore.Instance.textureLoader["Ava_inlog"]);
		container.addChild(userAvatar);
		
		
		addChild(container);
		MainMenu m = GRPCore.Instance.mainMenu;
		// Asks the main menu to fetch this row's picture; the result is routed back by user ID
		// through LeaderboardScreen.loadedUserPicture.
		m.loadLeaderboardPicture(this.avatarURL, this.userID);
		
		iscreated = true;
	}
	
	/// <summary>
	/// Removes the row's children and destroys a downloaded avatar texture. The shared default
	/// picture is left alone, because other rows may still use it.
	/// </summary>
	public void deleteContent() 
	{
		removeAllChildren(false);
		if (loadedAvatar && userAvatar != null && userAvatar.texture != null) 
		{
			if (userAvatar.texture != MainMenuGigyaHelper.Instance.defaultFacebook) GameObject.Destroy(userAvatar.texture);
			else if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("LEADERBOARDITEM: Didnt remove defaultfacebook on destroy");
		}
	}
	
	
	/// <summary>
	/// A null texture is ignored and the placeholder stays. A real one is forced to a square the
	/// size of the placeholder avatar.
	/// </summary>
	internal void showAvatar(Texture2D texture)
	{
		if (texture != null) 
		{
			userAvatar.InitElement2D(new Vector2(120,5), texture);
			
			userAvatar.width = userAvatar.height = GRPCore.Instance.textureLoader["Ava_inlog"].height;
			
			loadedAvatar = true;
		}
	}
	

	
	public string userID
	{
		get
		{
			return _ID;
		}
	}
	
	public string avatarURL
	{
		get
		{
			return _avatarURL;
		}
	}
}
		
/// <summary>
/// Screen that switches between the friends and world leaderboards and keeps one cached reply list
/// for each.
/// </summary>
public class LeaderboardScreen : BaseScreen
{
	
	
	/// <summary>
	/// Values accepted as the first screen parameter; INIT_WORLD opens the world tab first,
	/// anything else opens the friends tab.
	/// </summary>
	public static string INIT_WORLD = "leaderboard world";
	public static string INIT_FRIENDS = "leaderboard friends";
	
	public static string TAB_WORLD = "tab world";
	public static string TAB_FRIENDS = "tab friends";
	
	private bool noLastName = false;

	MainMenu mainScreen;

	Element2D loadingIndicatorLevelLoad;
	
	Element2D errorLoadingWorldRank;
	
	Button filterButtonFriends;
	Button filterButtonWorld;
	
	PictureShower leaderboardContainer;
	
	bool onlyFirstName = true;
	
	List<LeaderboardItem> showAbleList = new List<LeaderboardItem>();
	
	
	int numFriends;

	
	/// <summary>
	/// Number of entries requested per highscore call.
	/// </summary>
	int totalSize = 100;
	
	/// <summary>
	/// Sent as the string "True" or "False" in the highscore request.
	/// </summary>
	bool includeSelf = true;
	
	
	/// <summary>
	/// First element of paramsForScreen, compared against INIT_WORLD once the friend list has
	/// arrived.
	/// </summary>
	string INIT_PARAM;
	
	/// <summary>
	/// The currently open tab; null means none. openTab ignores a request for the tab already open,
	/// so clearing this forces a reload.
	/// </summary>
	string OPEN_TAB;
	
	public int globalRank;
	
	
	public LeaderboardScreen (Vector2 position) : base (position)
	{

		mainScreen = GRPCore.Instance.mainMenu;
	}
	
	Element2D sliderContainer;

	/// <summary>
	/// Builds the tab buttons, the spinning loader and a hidden error label, then requests the
	/// friend list. No tab is opened here; that happens when the GetFriends reply reaches
	/// onGigyaResponse.
	/// </summary>
	public override void createScreen (bool withAnimation = true, object[] paramsForScreen = null)
	{
		
		if (isCreated) {
			return;
		}

		
		sliderContainer = new Element2D();
		sliderContainer.InitElement2D(Vector2.zero, null);
		addChild(sliderContainer);

		
		filterButtonFriends = new Button (DictionaryDeserializer.GetText("Friends", true), true, new Vector2(mainMenu.borderSpacingSide, mainMenu.borderSpacingTop), "LeaderboardGetFriends", -1,0,false);
		filterButtonWorld = new Button (DictionaryDeserializer.GetText("WorldLeague", true), true, new Vector2(filterButtonFriends.x+filterButtonFriends.maxWidth, filterButtonFriends.y), "LeaderboardGetWorld", -1,0,false);
		addChild (filterButtonFriends);
		addChild (filterButtonWorld);

		
		

		float posX, posY;
		Texture2D loadingWhirlepoolleft = GRPCore.Instance.textureLoader["raltavel_loader_circle"];
		



		posX = (Screen.width / 2) - (loadingWhirlepoolleft.width / 2);
		posY = (Screen.height / 2) - (loadingWhirlepoolleft.height / 2);
		
		loadingIndicatorLevelLoad = new Element2D();
		loadingIndicatorLevelLoad.InitElement2D(new Vector2(posX, posY), loadingWhirlepoolleft);
		addChild(loadingIndicatorLevelLoad);

		friendNameList = new List<string>();

		errorLoadingWorldRank = new Element2D();
		int tw=0; int th=0; 
		Texture2D noNetworkIcon = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("UnableToRetreiveRank", true), out tw, out th , Color.white, LCFontSize._24, LCFont.Noa);
		errorLoadingWorldRank.InitElement2D(new Vector2(Screen.width / 2 - tw / 2, Screen.height /2 - th /2),noNetworkIcon);
		errorLoadingWorldRank.visible = false;
		addChild(errorLoadingWorldRank);


		
		
		
		// The handler is attached before GetFriends is sent so that the reply is delivered to this
		// screen.
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += new GigyaGeneralEventHandler (this.onGigyaResponse);
		
		screenId = "my friends";
		
		GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent (GigyaEventTypes.GetFriends, new string[]{"true"});

		if(paramsForScreen != null && paramsForScreen.Length > 0)
		{
			
			this.INIT_PARAM = (string)paramsForScreen[0];
			
			if (INIT_PARAM == INIT_WORLD) {
				screenId = DictionaryDeserializer.GetText("WorldLeague", true);
			}

		}

		// On a Sina login the friends tab is hidden and the world button takes its place at the
		// left border.
		if (GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.Sina) {
			
			if (this.filterButtonFriends != null) filterButtonFriends.visible = false;
			
			
			if(this.filterButtonWorld != null) filterButtonWorld.x = mainMenu.borderSpacingSide;
			
			
			
		} else {
			
			if (this.filterButtonFriends != null) filterButtonFriends.visible = true;
			
			if(this.filterButtonWorld != null && filterButtonFriends != null) filterButtonWorld.x = filterButtonFriends.x + filterButtonFriends.maxWidth;

		}

		base.createScreen (true);

		// Runs one update right away so the loader starts rotating.
		this.update ();
	}

	/// <summary>
	/// Dispatches Gigya replies. Logout returns to the home screen, GetFriends opens the first tab,
	/// and GetHighscores fills a cache and possibly the list. On failure the error label replaces
	/// the loader.
	/// </summary>
	void onGigyaResponse (GigyaEventTypes type, string status, object result)
	{
		if (DebugMaster.LOGS_LEVEL >= 3) 
			Debug.Log ("onGigyaResponse: " + type + ", " + status);

		if (status == Gigya.SUCCES_STATUS) {
			if(type == GigyaEventTypes.Logout)
			{
				
				GRPCore.Instance.mainMenu.switchToScreen(typeof(HomeScreen));
				
			}
			else if (type == GigyaEventTypes.GetHighscores) {
				
				// Each sent highscore request queued its tab (true for world), so dequeuing tells
				// which tab this reply belongs to. If the queue is empty, the tab of the most
				// recent request is assumed.
				bool replyIsGlobal = pendingHighscoreRequests.Count > 0 ? pendingHighscoreRequests.Dequeue() : incommingEventIsGlobal;
				
				if(replyIsGlobal)
				{
					if (DebugMaster.LOGS_LEVEL >= 3)
						Debug.Log("onGigyaResponse: incommingEventIsGlobal");
						
					SavedGlobalList = (List<Hashtable>)result;
				}
				else
				{
					if (DebugMaster.LOGS_LEVEL >= 3)
						Debug.Log("onGigyaResponse: NOT incommingEventIsGlobal");
						
					SavedFriendList = (List<Hashtable>)result;
				}
				
				
				// The reply is only drawn if it matches the tab now open. Example: world is
				// requested, the user switches to friends and a second request is queued; the
				// world reply then only fills SavedGlobalList and waits for the friends reply.
				if (replyIsGlobal == incommingEventIsGlobal)
				{
					clearLeaderBoardContainer();
					fillLeaderboard((List<Hashtable>)result);
				}
				else if (pendingHighscoreRequests.Count == 0)
				{
					string openedTab = OPEN_TAB;
					OPEN_TAB = null;
					openTab(openedTab);
				}
				
			} else if (type == GigyaEventTypes.GetFriends ) {
				// The friend count is used as a parameter of the friends highscore request.
				this.numFriends = countFriends (result);

				if (INIT_PARAM == INIT_WORLD) {
					
					AnalyticsBinding.doPageVisit("/Home/Leaderboards/World");
					
					this.openTab(TAB_WORLD);
				} else {
					
					AnalyticsBinding.doPageVisit("/Home/Leaderboards/Friends");
					
					this.openTab(TAB_FRIENDS);
				}
			}

		} else {
			if (type == GigyaEventTypes.GetHighscores) {
				// Dequeued even on failure, so the queue stays aligned with the replies still to
				// come.
				if (pendingHighscoreRequests.Count > 0) pendingHighscoreRequests.Dequeue();
				if (DebugMaster.LOGS_LEVEL >= 1)
					Debug.LogError("Highscores GET no succes. Result is " + result);
				
				errorLoadingWorldRank.visible = true;
				loadingIndicatorLevelLoad.visible = false;
			} else if (type == GigyaEventTypes.GetFriends) {
				if (DebugMaster.LOGS_LEVEL >= 1)
					Debug.LogError("Friends GET no succes.");
				
				errorLoadingWorldRank.visible = true;
				loadingIndicatorLevelLoad.visible = false;
				
			}
		}
	}
	
	List<String> friendNameList;
	
	/// <summary>
	/// Counts every entry of the GetFriends result and collects the nicknames that fillLeaderboard
	/// later uses to filter the friends tab. A null result yields 0 and an empty name list.
	/// </summary>
	int countFriends (object result)
	{
		friendNameList.Clear();
		
		int counter = 0;

		if (result != null) {
			foreach (Hashtable h in (List<Hashtable>)result) {
				counter++;
				
				if(h.Contains("nickname"))
					friendNameList.Add((String)h["nickname"]);
			}
		}
		
		string temp = string.Empty;
		
		foreach(string name in friendNameList)
		{
			temp += ( name + ",\n");
		}
		
		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("Total number of friends: " + counter);

		return counter;
	}

	/// <summary>
	/// Frees every row's avatar texture, drops both caches and the pending queue, and detaches from
	/// Gigya. Removing a freshly created delegate works because delegates compare equal by target
	/// and method.
	/// </summary>
	public override void disposeScreen ()
	{
		if (this.showAbleList != null) {
			int i = showAbleList.Count;

			while (--i > -1) {

				showAbleList[i].deleteContent();
			}
		}
		SavedFriendList = null;
		SavedGlobalList = null;
		pendingHighscoreRequests.Clear();

		base.disposeScreen ();

		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= new GigyaGeneralEventHandler (this.onGigyaResponse);

		leaderboardContainer = null;
		
		filterButtonFriends = null;
		filterButtonWorld = null;

		
		loadingIndicatorLevelLoad = null;
		
		OPEN_TAB = null;

		INIT_PARAM = null;
	}
	
	public override void handleButtons (string tappedElementName)
	{
		if (!isCreated) {
			return;
		}

		// Both tab buttons are ignored while the choice window is open.
		if (tappedElementName == "LeaderboardGetFriends" && !mainMenu.choiceWindow.isOpen) {
			
			bool sendEvent = true;
			
			// Without login or network, the tab still switches and shows a cached list if one
			// exists, but no request is sent and the error label is shown.
			if (GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn && Application.internetReachability != NetworkReachability.NotReachable) {
				if (TAB_FRIENDS != OPEN_TAB) loadingIndicatorLevelLoad.visible = true;
				
				errorLoadingWorldRank.visible = false;
			} else {
				sendEvent = false;
				errorLoadingWorldRank.visible = true;
			}
			
			openTab(TAB_FRIENDS, sendEvent);

			mainMenu.playButtonClicked();
			
		} else if (tappedElementName == "LeaderboardGetWorld" && !mainMenu.choiceWindow.isOpen) {
			
			bool sendEvent = true;
			
			if (GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn && Application.internetReachability != NetworkReachability.NotReachable) {
				
				if (TAB_WORLD != OPEN_TAB) loadingIndicatorLevelLoad.visible = true;
				errorLoadingWorldRank.visible = false;
			} else {
				sendEvent = false;
				errorLoadingWorldRank.visible = true;
			}
			
			
			
			
			openTab(TAB_WORLD, sendEvent);
			
			
			
			mainMenu.playButtonClicked();
			
		} 
	}
	
	
	/// <summary>
	/// Switches tabs, clearing the current list first. A non-empty cache is shown at once and
	/// suppresses the request. Otherwise a GetHighscores request is sent and queued only when
	/// sendGigyaEvent reports it was sent.
	/// </summary>
	void openTab(string tab, bool sendEvent = true)
	{
		if (!isCreated || tab == OPEN_TAB) return;

		OPEN_TAB = tab;

		this.clearLeaderBoardContainer();

		if (tab == TAB_WORLD) {
			filterButtonFriends.selected = true;

			filterButtonWorld.selected = false;

			createNavigation (DictionaryDeserializer.GetText("WorldLeague", true));

			if(SavedGlobalList != null && SavedGlobalList.Count > 0)
			{
				sendEvent = false;
				
				fillLeaderboard(SavedGlobalList);
			}

			// Set before sending so that onGigyaResponse can tell which tab is current when the
			// reply arrives.
			incommingEventIsGlobal = true;
			
			if(sendEvent && GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent (GigyaEventTypes.GetHighscores, new string[] { "world", totalSize + "", "0" ,includeSelf + ""})) pendingHighscoreRequests.Enqueue(true);
			

		} else if (tab == TAB_FRIENDS) {

			filterButtonFriends.selected = false;

			filterButtonWorld.selected = true;
			
			createNavigation (DictionaryDeserializer.GetText("Friends", true));
			
			if(SavedFriendList != null && SavedFriendList.Count > 0)
			{
				sendEvent = false;
				
				fillLeaderboard(SavedFriendList);
			}
			

			incommingEventIsGlobal = false;

			if(sendEvent && GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.GetHighscores, new string[]{"friends",totalSize+"",numFriends+"",includeSelf+""}))
			{
				pendingHighscoreRequests.Enqueue(false);
			}
		}
	}

	/// <summary>
	/// Tears down the scroller and every row's textures. showAbleList is set to null, so the null
	/// checks elsewhere protect the gap before fillLeaderboard builds a new one.
	/// </summary>
	void clearLeaderBoardContainer ()
	{
		if(leaderboardContainer != null)
		{
			this.sliderContainer.removeAllChildren(false);
			
			this.leaderboardContainer.Cleanup();
			this.leaderboardContainer = null;
		}

		
		if(this.showAbleList != null)
		{
			int i = showAbleList.Count;
			
			while (--i > -1) {
				
				showAbleList[i].deleteContent();
			}

			showAbleList.Clear();
			showAbleList = null;
		}

	}
	
	/// <summary>
	/// Turns one reply row into a LeaderboardItem. Rows without a UID are skipped. Missing fields
	/// fall back to an empty name, rank -1, an empty avatar URL and a score of 0.
	/// </summary>
	private void parseResult (Hashtable hash, int counter)
	{
		if (hash.Contains ("UID")) {
			String id = (String)hash ["UID"];
			
			string name = string.Empty;
			
			if(hash.Contains("name"))
				name = (String)hash ["name"];

			
			
			int rank = -1;
			
			if (hash.Contains("rank"))
				rank = Convert.ToInt32(hash ["rank"]);
			
			string avatarURL = string.Empty;
			
			if(hash.Contains("photoURL"))
				avatarURL = (String)hash ["photoURL"];
			
			string type = string.Empty;
			
			if(hash.Contains("type"))
				type = (String)hash ["type"];
			
			
			int score = 0;
				
			
			// With the default flags only the first word is kept: "Ann Marie Smith" becomes "Ann".
			// The noLastName branch cuts off only the last word's characters, so it gives "Ann
			// Marie " with the trailing space.
			if (noLastName) {
				
				string[] name_array = name.Split (' ');
				
				name = name.Substring(0, name.Length - name_array[name_array.Length-1].Length);
				
			} else if (onlyFirstName) {
				
				string[] name_array = name.Split (' ');
				
				name = name_array[0];
			}				
			
			if (hash.Contains("achievements"))
			{
				ArrayList achievements = (ArrayList)hash["achievements"];
				
				if(achievements != null)
				{
					ArrayList achievementsList = (ArrayList)achievements;
					
					// The score is pointsTotal from the "_default" challenge entry; if several
					// match, the last one wins.
					foreach (Hashtable data in achievementsList) {
						
						if(data.Contains("challengeID"))
						{
							if(((string)data["challengeID"]) == "_default" && data.Contains("pointsTotal"))
								score = Convert.ToInt32(data["pointsTotal"]);
						}
					}
				}
			}
			
			bool isMe = false;
			
			if(type == "self")
				isMe = true;

			// The player's world rank is published to MainMenuGigyaHelper, but not from the
			// friends tab, where the rank is replaced below.
			if(isMe && this.OPEN_TAB != TAB_FRIENDS)
			
			{
				MainMenuGigyaHelper.Instance.currentRank = rank;
			}
				
			
			Element2D customBackgroundImage = null;
			if(isMe)
			{
				customBackgroundImage = new Element2D();
				
				customBackgroundImage.InitElement2D(Vector2.zero, null);
				
				Element2D t_oppBackgroundImageLeft = new Element2D();
				t_oppBackgroundImageLeft.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["selectie_links"]);
				customBackgroundImage.addChild(t_oppBackgroundImageLeft);
				
				Element2D t_oppBackgroundImageRight = new Element2D();
				// The highlight is built from a left cap, a right cap placed at the row's right
				// edge, and a centre stretched to fill the space between them.
				t_oppBackgroundImageRight.InitElement2D(new Vector2(Screen.width - mainMenu.borderSpacingSide*2 - GRPCore.Instance.textureLoader["selectie_rechts"].width, 0), GRPCore.Instance.textureLoader["selectie_rechts"]);
				customBackgroundImage.addChild(t_oppBackgroundImageRight);
				
				Element2D t_oppBackgroundImageCenter = new Element2D();
				t_oppBackgroundImageCenter.InitElement2D(new Vector2(t_oppBackgroundImageLeft.width, 0), GRPCore.Instance.textureLoader["selectie_midden"]);
				t_oppBackgroundImageCenter.width = t_oppBackgroundImageRight.x - t_oppBackgroundImageLeft.width;
				customBackgroundImage.addChild(t_oppBackgroundImageCenter);
				
				t_oppBackgroundImageLeft.alpha = t_oppBackgroundImageCenter.alpha = t_oppBackgroundImageRight.alpha = 1.0f;
				
			}
			
			// Other rows at even positions get a faint nine-slice stripe, giving alternating row
			// shading.
			if ((counter % 2 == 0) && !isMe) {
				customBackgroundImage = NineSliceHelper.nineSliceWindow(Vector2.zero, (Screen.width - mainMenu.borderSpacingSide*2), GRPCore.Instance.textureLoader["Ava_inlog"].height + 10,0.1f, string.Empty, NineSliceCornerSize.Automatic,false);
			}

			// On the friends tab, rank becomes the row's position in the filtered list, since the
			// world rank does not apply there.
			if(this.OPEN_TAB == TAB_FRIENDS)
				rank = counter;

			LeaderboardItem contentToAdd = new LeaderboardItem (Vector2.zero, id, name, rank, score, avatarURL, Screen.width - mainMenu.borderSpacingSide*2, customBackgroundImage, isMe);
			
			if(isMe)
			{
				// The player's row is always put first.
				showAbleList.Insert(0,contentToAdd);
			}
			
			else
			{
				showAbleList.Add(contentToAdd);
			}
		}
	}
	
	bool incommingEventIsGlobal;
	
	/// <summary>
	/// One entry per sent GetHighscores request, in send order: true for world, false for friends.
	/// </summary>
	Queue<bool> pendingHighscoreRequests = new Queue<bool>();
	
	List<Hashtable> SavedGlobalList;
	List<Hashtable> SavedFriendList;

	/// <summary>
	/// Rebuilds showAbleList from a reply and wraps it in a new PictureShower placed below the tab
	/// buttons. counter only advances for kept rows, so striping and friends ranks follow the
	/// filtered order.
	/// </summary>
	void fillLeaderboard (List<Hashtable> incommingData = null)
	{
		loadingIndicatorLevelLoad.visible = false;
		
		showAbleList = new List<LeaderboardItem>();
		
		List<Hashtable> carpet = new List<Hashtable>();
		carpet.AddRange(incommingData);
		
		if (carpet != null) {
			
			int counter = 1;
			foreach (Hashtable hash in carpet) {
				
				if(this.OPEN_TAB == TAB_WORLD)
				{
					parseResult (hash, counter);
					counter ++;
				}
				
				else if((hash.Contains("type") && (string)hash ["type"] == "self") || (this.OPEN_TAB == TAB_FRIENDS && ( hash.Contains("name") && friendNameList.Contains((String)hash ["name"]))))
				{
					parseResult (hash, counter);
					counter ++;
				}
			}
			
		} else {
			if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError ("Result == NULL");
		}
		
		leaderboardContainer = new PictureShower();
		this.leaderboardContainer.InitShower<LeaderboardItem>(new Vector2(mainMenu.borderSpacingSide, mainMenu.borderSpacingTop + filterButtonFriends.maxHeight + 10), true, mainMenu.borderSpacingBottom - (mainMenu.borderSpacingTop + filterButtonFriends.maxHeight + 10), showAbleList,5,"leaderboardItem");
		sliderContainer.addChild(leaderboardContainer);
	}
	
	//called when userpicture is loaded
	public void loadedUserPicture (Texture2D texture, string uid)
	{
		// Every row with the matching user ID gets the texture; it is ignored if the list is being
		// rebuilt.
		if (this.showAbleList != null && texture != null) {
			foreach (LeaderboardItem item in this.showAbleList) {
				if (item.userID == uid) {
					item.showAvatar (texture);
				}
			}
		}
	}
	
	public override void update ()
	{
		base.update ();
		
		// The loader spins at 180 degrees per second, even before the screen is created.
		if (loadingIndicatorLevelLoad != null) 
			loadingIndicatorLevelLoad.rotation -= Time.deltaTime * 180f;

		if (!isCreated || isDisposed)
			return;

		
		if (leaderboardContainer != null) {
			leaderboardContainer.UpdateContent();
			if(this.showAbleList != null)
			{
				for(int i = 0; i < showAbleList.Count; i ++)
				{
					// A row is built once its offset plus the slider position falls within the
					// visible mask. Rows that never scroll into view never create textures.
					if(leaderboardContainer.sliderPos + showAbleList[i].y >= 0 && leaderboardContainer.sliderPos + showAbleList[i].y <= leaderboardContainer.maskSize)
					{
						showAbleList[i].createContent();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Draws only the scroller; it does nothing before creation or while the list is being rebuilt.
	/// </summary>
	public override void OnGui ()
	{
		if (!isCreated) {
			return;
		}
		
		if (leaderboardContainer != null) {
			leaderboardContainer.OnGui ();
		}
	}
}
