/*
 * A clickable Element2D built in one of two ways. The first way uses a single background texture
 * supplied by the caller, with a wrapped white text label centred on it. The second way builds a
 * three-slice blue background and a three-slice orange background at the same origin, stretches
 * both middle slices to fit the label, and adds one shared label on top of them. The second kind
 * shows its selected state by hiding or showing the orange slices. The string constants are ids a
 * caller can pass in, and each constructor copies the given id onto the button and all its
 * children, so every part reports the same nameID.
 */
using UnityEngine;

public class Button : Element2D
{
	public enum ButtonColor {
		Orange,
		Blue
	}

	/// <summary>
	/// Buttons
	/// </summary>
		public const string BUTTON_PLAY = "buttonPlay";
		public const string BUTTON_PAUSE = "buttonPause";
		public const string BUTTON_FAST = "buttonFastForward";
		public const string BUTTON_CONFIG = "buttonConfig";
		public const string BUTTON_SHOP = "buttonsShop";
		public const string BUTTON_EXPAND = "buttonsExpand";
		// New button system
		public const string TOP_BACKGROUND = "topBackground";
		public const string TOP_BACKGROUND_MONEY = "topBackgroundMoney";
		public const string TOP_LABEL_MONEY = "topLabelMoney";
		public const string TOP_MONEY_ICON = "topMoneyIcon";
		public const string TO_TIMELINE = "toTimeline";
		public const string OPEN_CLOSE_CHECKLIST = "openCloseChecklist";
		public const string CHECK_TO_TIMELINE = "checkToTimeline";
		public const string CHECK_CONTINUE = "checkContinue";
		public const string CHECK_BUY = "checkBuy";
		public const string TOPBAR_LOGIN = "topbar_login";
		public const string TOPBAR_GAMESPEED = "topbar_gameSpeed";
		// Advisor button
		public const string BUTTON_ADVISOR_CONTAINER = "advisorButtonContainer";
		public const string BUTTON_ADVISOR_BUILDING = "advisorButton1";
		public const string BUTTON_ADVISOR_PLANE = "advisorButton2";
		// Airport Navigation
		public const string BUTTON_SHOW_AIRPORTS = "buttonShowAirports";
		public const string BUTTON_SHOW_AIRPLANES = "buttonShowAirplanes";
		public const string BUTTON_SHOW_BUILDINGS = "buttonShowBuildings";
		public const string BUTTON_SHOW_WORLD = "LCP_world";
		public const string BUTTON_NEXT_AIRPORT = "nextAirport";
		public const string BUTTON_PREV_AIRPORT = "prevAirport";
		// Login Screen
		public const string BUTTON_GIGYA_LOGIN = "GigyaLogin";
		public const string BUTTON_GIGYA_LOGOUT = "GigyaLogout";
		public const string BUTTON_PRIVACY_POLICY = "PrivacyPolicy";
		public const string BUTTON_TOGGLE_CONDITIONS = "toggleConditions";
		public const string BUTTON_ACCEPTED_CONDITIONS = "AcceptConditions";
		// Start Screen
		public const string BUTTON_START_GAME = "StartGame";
		public const string BUTTON_CONTINUE_GAME = "ContinueGame";
		public const string BUTTON_REPORT_BUG = "ReportBug";
		public const string BUTTON_PLAY_MOVIE = "PlayeMovie";
		public const string BUTTON_MORE_GAMES = "MoreGames";
	/// <summary>
	/// Main Menu.
	/// </summary>
	// 			Main menu buttons.
		public const string MAIN_MENU_HOME = "mainHome";
		public const string HOME_SYNC_CLOUD = "homeSyncGame";
		public const string HOME_MY_PLANES = "homeMyAirplanes";
		public const string HOME_MY_SCORE = "homeMyProfile";
		public const string HOME_FRIENDS = "homeFriends";
		public const string HOME_WORLD_LEAGUE = "homeWorldLeague";
		public const string HOME_BADGES = "homeBadges";
		public const string HOME_CHECKIN = "homeCheckin";
		
			// Facebook Login Panel
				public const string FACEBOOK_LOGO = "fb_logo";
		// Credits button
		public const string HOME_CREDITS = "CreditsBtn";
		public const string HOME_CREDITS_BACK = "CreditsBackBtn";

		// Weibo Login Panel
				public const string WEIBO_LOGO = "weibo_logo";
				public const string WECHAT_LOGO = "wechat_logo";

	// Score Statistics
				public const string SCORE_STATISTICS = "scoreStatistics";
				public const string SCORE_XPPOINTS = "scoreXPPoints";
			
				public const string LEADERBOARD_FRIENDS = "LeaderboardGetFriends";
				public const string LEADERBOARD_WORLD = "LeaderboardGetWorld";

	// Badges
				public const string BADGE_ALL = "BadgeAll";
				public const string BADGE_AVIATION = "BadgeAviation";
				public const string BADGE_BLUESQUARE = "BadgeBluesquare";
				public const string BADGE_SHARE = "BadgeShare";
				public const string BADGE_CLOSE = "BadgeClose";

	// Checkin
				public const string CHECK_IN_ALLBADGES = "goto_seeBadges";
				public const string CHECK_IN_MYTRAVELS = "goto_mytravels";
				public const string CHECK_IN_FIND_LANDMARK = "find_landmark";
				public const string CHECK_IN_CHECKIN_LANDMARK = "checkin_landmark";
				public const string CHECK_IN_SHARE_SOCIAL = "checkin_share";

	/// <summary>
	/// Statistics screen buttons
	/// </summary>
		public const string STATS_BACK = "Stats_Back";
		public const string STATS_ROUTES = "Stats_Routes";
		public const string STATS_FLEET = "Stats_Fleet";
		public const string STATS_AIRPORTS = "Stats_Airports";
		public const string STATS_ARROW_UP = "Stats_Arrow_Up";
		public const string STATS_ARROW_DOWN = "Stats_Arrow_Down";
		public const string ACHIEVEMENT_POPUP = "Achievement_Popup";


	/// <summary>
	/// Store buttons
	/// </summary>
		public const string STORE_SELL = "Store_Sell";
		public const string STORE_BUY_REAL = "Store_Buy_Real";
		public const string STORE_BUY_INGAME = "Store_Buy_Ingame";
		public const string STORE_BUY_MULTIPLE = "Store_Buy_Multiple";
		public const string STORE_CLOSE = "Store_Close";
		public const string STORE_BUY_TEMPLATE = "Store_Buy_Template";
		public const string STORE_BACK = "Store_Back";
		public const string STORE_USE = "Store_Use";
		public const string STORE_TEMPLATE_ = "Store_Template_";
		public const string STORE_SELL_CANCEL = "Store_Sell_Cancel";
		public const string STORE_SELL_CONFIRM = "Store_Sell_Confirm";
		public const string STORE_BUY_CANCEL = "Store_Buy_Cancel";
		public const string STORE_BUY_CONFIRM = "Store_Buy_Confirm";
		public const string STORE_INFO = "Store_Info";
		public const string STORE_BUILDING_PACK_ID = "Store_Buildin_Pack_";
		public const string STORE_UP = "Store_Up";
		public const string STORE_DOWN = "Store_Down";

	// News Feed
		public const string GIFT_POPUP = "Gift_Popup";
		public const string REQUEST_POPUP = "Request_Popup";
		public const string STORE_GIFT_ACCEPT = "Store_Gift_Accept";
		public const string STORE_GIFT_CLOSE = "Store_Gift_Close";
		public const string STORE_GIFT_REQUEST = "Store_Gift_Request";
		public const string STORE_GIFT_REQUEST_All = "Store_Gift_Request_All";
		public const string STORE_GIFT_GIFT = "Store_Gift_Gift";
		public const string STORE_GIFT = "Store_Gift";
		public const string STORE_REQUEST = "Store_Request";
		public const string STORE_GIFT_USER_ID = "Store_Gift_User_";
		public const string STORE_SHARE_GIFT_RECEIVED = "Store_Share_Gift_Received";


	/// <summary>
	/// Inventory buttons
	/// </summary>
		public const string INVENTORY_ROOT_ID = "Inventory_Root_";
		public const string INVENTORY_ITEM_ID = "Inventory_Item_";
		public const string INVENTORY_FILTER_ID = "Inventory_Filter_";
		public const string INVENTORY_FILTER_SPECIAL = "Inventory_Special_Filter";
		public const string INVENTORY_LEFT_BACK = "Inventory_Left_Back";
		public const string INVENTORY_LEFT_CLOSE = "Inventory_Left_Close";
		public const string INVENTORY_LEFT_OPEN = "Inventory_Left_Open";

	/// <summary>
	/// LoginPopup buttons
	/// </summary>
	public const string LOGIN_POPUP_CLOSE = "Login_Popup_Close";

	/// <summary>
	/// Social Sharing Window
	/// </summary>
		public const string SOCIALSHARING_SHARE = "Social_Share";
		public const string SOCIALSHARING_CLOSE = "Social_Close";


	/// <summary>
	/// Settings Panel
	/// </summary>
	// Settings Menu
		public const string SETTINGSPANEL_COG = "SP_cog";
		public const string SETTINGSPANEL_TIMELINE = "SP_time";
		public const string SETTINGSPANEL_USERGUIDE = "SP_help";
		public const string SETTINGSPANEL_QUESTIONS = "SP_fb";
		public const string SETTINGSPANEL_GAMEMODE = "SP_Switch";
		public const string SETTINGSPANEL_SETTINGS = "SP_setting";
		public const string SETTINGSPANEL_SAVE = "SP_save";
		public const string SETTINGSPANEL_SAVEEXIT = "SP_menu";
		public const string SETTINGSPANEL_BACK = "SP_back";
		public const string SETTINGSPANEL_STATS = "SP_stats";
			//login screen
		public const string SETTINGSPANEL_LOGIN = "SP_login";


			// Weibo Login Panel
					public const string WEIBO_LOGO_SETTINGS = "weibo_logo_settings";
					public const string WECHAT_LOGO_SETTINGS = "wechat_logo_settings";




		public const string EVENT_SKIP_TURN = "btn_SkipTurn";

		public const string NEWSPAPER_SHARE = "Newspaper_Share";
		public const string NEWSPAPER_BG = "Newspaper_Background";

		public const string REWARDPOPUP_SEEREWARD = "RwP_SeeReward";
		public const string REWARDPOPUP_CLOSE = "RwP_Close";

// End of button types

	private bool 		texturesSelfSet;
	/// <summary>
	/// Six slices: indices 0-2 are the blue left, middle and right parts, and 3-5 are the orange
	/// ones. This is only set by the sliced constructor.
	/// </summary>
	private Element2D[] backgroundElements;

	/// <summary>
	/// Builds a button from one texture, whose size sets width and height before the label is
	/// measured against them.
	/// </summary>
	public Button(string label, Vector2 position, Texture2D background, string id = null)
	{
		InitElement2D (position, background);

		texturesSelfSet = true;

		int labelWidth = 0;
		int labelHeight = 0;

		// The text is laid out at 0,0 with a wrap width of the button width minus 5. It can only
		// be centred after it has been rendered and its real size is known.
		Element2D labelElement = makeText (label, LCFontSize._24, LCFont.Noa, "#ffffff", 0f, 0f, (int)width, (int)height, out labelWidth, out labelHeight);
		addChild (labelElement);

		// The cast applies to the difference before the halving, so this is integer division. For
		// example, width 201 and labelWidth 120 gives 81 / 2 = 40.
		labelElement.x = (int)(width - labelWidth) / 2;
		labelElement.y = (int)(height - labelHeight) / 2;

		// These two ids get a fixed 255x55 hit area starting 15 above the top edge, whatever size
		// the texture is.
		if (id == CHECK_TO_TIMELINE || id == CHECK_CONTINUE) {
			clickableArea = new Rect(0, -15, 255, 55);
		}

		// This runs after the label is added, so the label child also takes the id. With a null
		// id, the names are left as InitElement2D set them.
		if (id != null)
		{
			this.nameID = id;

			foreach (Element2D element in getAllChildren ())
			{
				element.nameID = id;
			}
		}
	}

	/// <summary>
	/// Builds a sliced button whose width follows the label, or fixedWidth if one is given. The
	/// selected argument chooses blue (true) or orange (false).
	/// </summary>
	public Button(string label, 
	              bool selected, 
	              Vector2 position, 
	              string id = null, 
	              int fixedWidth = -1,
	              int labelOffset = 0,
	              bool centreMid = false)
	{
		InitElement2D(position, null);

		texturesSelfSet = false;
	
		// Slots 0-5 match the six background slices in order, and slot 6 holds the rendered label,
		// so the loop below can index this array with the same i.
		Texture2D[] backgroundTextures = new Texture2D[7];
		
		backgroundTextures[0] = GRPCore.Instance.textureLoader["Bluebutton_big_left"];
		backgroundTextures[1] = GRPCore.Instance.textureLoader["Bluebutton_big_middle"];
		backgroundTextures[2] = GRPCore.Instance.textureLoader["Bluebutton_big_right"];

		backgroundTextures[3] = GRPCore.Instance.textureLoader["Orangebutton_big_left"];
		backgroundTextures[4] = GRPCore.Instance.textureLoader["Orangebutton_big_middle"];
		backgroundTextures[5] = GRPCore.Instance.textureLoader["Orangebutton_big_right"];
		
		int labelWidth	= 0;
		int labelHeight	= 0;
		
		Color colour = ColorHelper.HexToColor("#ffffff");
		// A wrap width of -1 renders the label on one line, so labelWidth is its full natural
		// width.
		backgroundTextures[6] = GRPCore.Instance.textureUtility.TextToTexture2D(label, out labelWidth, out labelHeight, colour, LCFontSize._24, LCFont.Noa, -1, false, true, false);
		// The natural width is kept because labelWidth may be replaced by fixedWidth. The label is
		// centred by its real width, while the background is sized by the fixed one.
		int originalWidth = labelWidth;

		if(fixedWidth != -1)
		{
			labelWidth = fixedWidth;
		}
		
		backgroundElements = new Element2D[6];
		float position1 = 0;

		// Adds 30 units of extra middle width on each side of the label.
		int expandPadding = 30;
		
		for(int i = 0; i < backgroundElements.Length; ++i) 
		{
			backgroundElements [i] = new Element2D();
			backgroundElements [i].InitElement2D(new Vector2(position1, 0.0f), backgroundTextures[i]);

			// Only the middle slices (blue 1, orange 4) stretch, and the end caps keep their
			// texture widths.
			if (i == 1 || i == 4) {

				// At this point position1 is the width of the left cap of the same colour. For
				// example, labelOffset 0, labelWidth 100 and a left cap of 20 give 100 - 40 + 60 =
				// 120. The clamp keeps the slice at least 1 wide when a short label or wide caps
				// would make it zero or negative.
				float w = (float) labelOffset + labelWidth - (position1 * 2) + expandPadding * 2;
				if (w < 1) w = 1;

				// The hit area is widened along with the stretched slice, so clicks on the whole
				// middle register and not only on its original texture width.
				backgroundElements [i].width = 
				backgroundElements [i].clickableArea.width = w;
			}

			// Moves the next slice to start where this one ends, so left, middle and right sit
			// edge to edge.
			position1 += backgroundElements[i].width;
			addChild(backgroundElements[i]);

			// if we are half way through the two lists (orange and blue) reset the position (this will overlap the previously added elements
			// but (at the moment) the colour toggle is done with visbility so not a problem (visible = false does not draw + does raise any code
			// that requires action)
			if (i == 2) position1 = 0; 
		}
		
		// One label serves both colours. After the loop, position1 holds the width of the orange
		// row alone, because it was reset after the blue right cap. For example, a 180-wide row
		// and originalWidth 100 gives 90 - 50 = 40 before labelOffset is added. The vertical
		// position uses the blue left cap's height and integer halves of the label height.
		Element2D blueLabel = new Element2D ();
		blueLabel.InitElement2D(new Vector2( 
			                        // centred label
									((position1 / 2) - (originalWidth / 2) + labelOffset), 
			                        (backgroundElements[0].height / 2) - labelHeight / 2), 
			                        backgroundTextures[6]);
		
		addChild (blueLabel);
		
		// The id is set after every slice and the label have been added, so all seven children
		// carry it.
		if(id != null)
		{
			nameID = id;

			foreach (Element2D element in getAllChildren())
			{
				element.nameID = id;
			}
		}

		// Applies the starting colour only now, because backgroundElements must be fully built
		// before its orange slices can be hidden.
		colorSelected(selected);
		updateMaxSizes(false);
	}

	/// <summary>
	/// Selected hides orange slices 3-5 so only the blue slices at the same positions show, and
	/// unselected makes them visible again. The blue slices are never toggled here. For a
	/// single-texture button this does nothing.
	/// </summary>
	private void colorSelected(bool selected)
	{
		if (!texturesSelfSet) {

			if (selected) {
				backgroundElements[5].visible = false;
				backgroundElements[4].visible = false;
				backgroundElements[3].visible = false;
				
			} else {
				backgroundElements[5].visible = true;
				backgroundElements[4].visible = true;
				backgroundElements[3].visible = true;
			}
		}
	}

	/// <summary>
	/// Renders the text wrapped to w - 5 and returns it as an element at (x, y). The rendered size
	/// comes back through endWidth and endHeight, so the caller can position the element
	/// afterwards.
	/// </summary>
	private Element2D makeText(string text, LCFontSize size, LCFont font, string colorString, float x, float y, int w, int h, out int endWidth, out int endHeight)
	{
		Color colour = ColorHelper.HexToColor(colorString);
		
		int textWidth	= 0;
		int textHeight	= 0;

		Texture2D textTexture = GRPCore.Instance.textureUtility.TextToTexture2D(text, out textWidth, out textHeight, colour, size, font, w - 5, true, true, false);
		
		endWidth = textWidth;
		endHeight = textHeight;
		
		Element2D textElement = new Element2D();
		textElement.InitElement2D(new Vector2(x, y), textTexture);
		
		return textElement;
	}

	/// <summary>
	/// The setter only takes effect on sliced buttons. The getter reads the state back from the
	/// orange left cap's visibility, so for single-texture buttons it is always false.
	/// </summary>
	public bool selected
	{
		set
		{
			colorSelected(value);
		}
		get
		{
			if (texturesSelfSet) return false;

			return !backgroundElements[3].visible; // if orange (not blue) are not visible its selected...
		}
	}
}
