/*
 * Shows a full-screen login reminder to a player who is still not logged in after ten minutes. The
 * constructor starts a countdown coroutine on the HUD manager. When the countdown ends,
 * ShowLoginPopup builds this element's children: a dimmed backdrop, a centred nine-sliced box,
 * artwork, a login button, a flattened text-and-icons texture and a close icon. Taps are reported
 * by name to HandleClick, and both handled names lead to Close, which tears the popup down and
 * disposes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class IngameLoginPopup : Element2D
{
	/// <summary>
	/// Set true when the popup is built and false in Close.
	/// </summary>
	public bool showing;

	string title = DictionaryDeserializer.GetText("DidYouKnow", true);
	string messageAtStart = DictionaryDeserializer.GetText("DYKLoggingInStart", true);
	string messageInGame = DictionaryDeserializer.GetText("DYKLoggingInInGame", true);

	/// <summary>
	/// 600 seconds, measured by summing Time.deltaTime. Time spent with Time.timeScale at zero adds
	/// nothing.
	/// </summary>
	float showAfterSeconds = (60 * 10); /*Seconds */
	int popupWidth = 600;
	int popupHeight = 200;

	public IngameLoginPopup()
	{
		// If either reference is null, no countdown runs, and the popup appears only if
		// ShowLoginPopup is called directly.
		if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
			AMCore.Instance.hudManager.StartCoroutine(StartCountDown());
	}

	IEnumerator StartCountDown()
	{
		float secondTimer = 0f;

		while (secondTimer < showAfterSeconds)
		{
			secondTimer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		// Login state is checked once, when the timer ends, so a player who is logged in by then
		// never sees the popup.
		if (!GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
			ShowLoginPopup();
	}

	public void ShowLoginPopup()
	{
		showing = true;
		AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "Login popup shows");
		
		//Background
		Element2D overlay = new Element2D();
		overlay.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2"]);
		overlay.width = Screen.width;
		overlay.height = Screen.height;
		overlay.alpha = 0.5f;
		addChild(overlay);

		// The whole screen is tappable under the same name as the close icon, so a tap on the
		// backdrop is handled as a close.
		clickableArea = new Rect(0, 0, Screen.width, Screen.height);
		isTappable = true;
		nameID = "Login_Popup_Close";

		// Centres the box; for example, a 1280x720 screen gives (640-300, 360-100) = (340, 260).
		Element2D nineSlicedBox = NineSliceHelper.nineSliceWindow(new Vector2(Screen.width / 2 - popupWidth / 2, Screen.height / 2 - popupHeight / 2), popupWidth, popupHeight, 1f, string.Empty);
        addChild(nineSlicedBox);

		//Window
		Element2D window = new Element2D();
		window.InitElement2D(new Vector2(295, -105), GRPCore.Instance.textureLoader["login_reminder"+ DictionaryDeserializer.GetImageSuffix()]);
          		window.clickableArea = new Rect();
		nineSlicedBox.addChild(window);

		//Button
		Button loginButton = new Button(DictionaryDeserializer.GetText("LoginButton", true), false, Vector2.zero, "GigyaLogin", -1, 0, false);
		loginButton.x = 100;
		// Sets y to the window height minus half the button's max height.
		loginButton.y = window.height - loginButton.maxHeight/2;
		window.addChild(loginButton);


		//Window text
		string text;
		// The main menu gets the start message; every other scene gets the in-game one.
		if (GRPCore.Instance.sceneTransitionManager.currentScene == SceneTransitionManager.GameScene.mainMenu)
			text = messageAtStart;
		else
			text = messageInGame;


		List<FlattenTextureData> windowElements = new List<FlattenTextureData>();
		windowElements.Add(new FlattenTextureData(0, 30, text, ColorHelper.HexToColor ("0x00a1de"), LCFont.Verdana, LCFontSize._18, TextAnchor.UpperLeft, 300 , false));

		// Only the icon order depends on language. Each row has five icons 37 px apart at y =
		// 200-70 = 130.
		if (DictionaryDeserializer.dictionary.Language == "Chinese")
		{
			windowElements.Add(new FlattenTextureData(0        , popupHeight - 70, GRPCore.Instance.textureLoader["renren_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   +  37, popupHeight - 70, GRPCore.Instance.textureLoader["sina_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   +  74, popupHeight - 70, GRPCore.Instance.textureLoader["facebook_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   + 111, popupHeight - 70, GRPCore.Instance.textureLoader["google_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   + 148, popupHeight - 70, GRPCore.Instance.textureLoader["twitter_icon"],1.0f));
		}
		else
		{
			windowElements.Add(new FlattenTextureData(0        , popupHeight - 70, GRPCore.Instance.textureLoader["facebook_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   +  37, popupHeight - 70, GRPCore.Instance.textureLoader["google_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   +  74, popupHeight - 70, GRPCore.Instance.textureLoader["twitter_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   + 111, popupHeight - 70, GRPCore.Instance.textureLoader["renren_icon"],1.0f));
			windowElements.Add(new FlattenTextureData(0   + 148, popupHeight - 70, GRPCore.Instance.textureLoader["sina_icon"],1.0f));
		}


		Texture2D flattenedTexture = GRPCore.Instance.textureUtility.FlattenTexture(popupWidth, popupWidth, windowElements.ToArray() , true, false , true);

		Element2D windowTextElement = new Element2D();
		windowTextElement.InitElement2D(new Vector2(20, 20), flattenedTexture);
		windowTextElement.clickableArea = new Rect();
		nineSlicedBox.addChild(windowTextElement);

		//Close
		Texture2D closeButtonTexture = GRPCore.Instance.textureLoader["RankingWindow_closeWindow"];
		Element2D closeAds = new Element2D();
		// Centres the close icon on the box's top-right corner.
		closeAds.InitElement2D(new Vector2(popupWidth - closeButtonTexture.width / 2, -closeButtonTexture.height / 2), closeButtonTexture);
		closeAds.nameID = "Login_Popup_Close";
		nineSlicedBox.addChild(closeAds);
	}

	public void Close()
	{
		showing = false;
		// Clears the children built in ShowLoginPopup.
		this.removeAllChildren(false);

		// World input is re-enabled only in the game scene.
		if (GRPCore.Instance.sceneTransitionManager.currentScene == SceneTransitionManager.GameScene.gameScene)
			AMCore.Instance.worldInputManager.EnableInput();

		// Detaches from the parent before Dispose so the parent keeps no reference to a disposed
		// element.
		if (parent != null)
		  parent.removeChild(this, false);

		Dispose(false);
	}

	/// <summary>
	/// Returns true when the tapped name belongs to this popup, otherwise false.
	/// </summary>
	public bool HandleClick(string tappedElementName)
	{
		if (tappedElementName == "GigyaLogin")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Login", "Popup");
			// Closes the popup before sending the login event.
			this.Close();
			GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.Login, new string[] { Gigya.PROVIDERS, DictionaryDeserializer.GetText("SocialLoginTitle", true) });

			return true;
		}
		else if (tappedElementName == "Login_Popup_Close")
		{
			this.Close();

			return true;
		}

		return false;
	}

	/// <summary>
	/// At log level 3 or above, writes the element and then each of its ancestors, climbing parent
	/// links until one is null.
	/// </summary>
	private void LogRecursive(Element2D element)
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log(element.nameID + ": " + element.x + ", " + element.y + ", group: " + element.isGroup);

        if (element.parent != null)
            LogRecursive(element.parent);
    }
}
