/*
 * Grants a one-time apology gift on game scene load and then shows a popup presenting it once the
 * HUD is free. Awake hooks the HUD tap event and the scene-load event. On load, the stored gift
 * marker is compared with nameReward: a match destroys this object, and anything else runs
 * givePresentForSufferingPlayers, which adds the item picked by the current era, records the
 * marker and starts BestMomentToShowPopup. That coroutine polls HUD panels until none is in the
 * way, then ShowWindow builds the popup, pauses game time and starts PopupAnimation, which enables
 * taps only at its end. HandleClick then leads to Close, which undoes the pause and input changes
 * and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// rewardKeys is indexed by the era value cast to int, so entry 0 is the reward for era 0, and so
/// on.
/// </summary>
public class SufferingRewardManager : MonoBehaviour {
    // Inventory Item Keys
	[SerializeField]
	private string[] rewardKeys = new string[]{"DC3","L1049_Eagle","L1049_Eagle","B777_Blue"};
	
	/// <summary>
	/// Set when the gift is granted and reused by HandleClick to open the inventory on that same
	/// item.
	/// </summary>
	private string rewardID = string.Empty;
	private AEStoreItem rewardItem;
    /// <summary>
    /// Root of the whole popup (shadow, background, content), so Close can detach everything with
    /// one removeChild.
    /// </summary>
    private Element2D popupContainer;
    private Element2D popup;
    /// <summary>
    /// The background is animated on its own while popup, holding the content, stays hidden until
    /// the animation ends.
    /// </summary>
    private Element2D popupBg;
    /// <summary>
    /// These sizes drive the centering, the nine-slice size, the close button and picture offsets,
    /// and the animation pivot.
    /// </summary>
    private int popupWidth = 750;
    private int popupHeight = 450;
	
    /// <summary>
    /// Gates HandleClick; it is false while the popup is built and animated, so taps in that time
    /// are ignored.
    /// </summary>
    private bool touchEnabled = false; 
	
	private TextureViewerElement viewPort;

    private int viewportWidth = 300;
    private int viewportHeight = 230;
    private int leftMargin = 30;
    private int verticalMargin = 10;
	/// <summary>
	/// Seconds waited once after the inventory bar reappears, before the HUD is checked again.
	/// </summary>
	private int waitForPopupTime = 2;
	
    /// <summary>
    /// Marker written to inventoryData after granting; finding it again on a later scene load is
    /// what keeps the gift to one time.
    /// </summary>
    public static string nameReward = "2014-04_bug";
	
    void Awake()
    {
        // OnDestroy removes freshly built delegates, which works because C# delegates compare
        // equal by target and method.
        AMCore.Instance.hudManager.OnElementTapped += new Element2DEvent(HandleClick);
        GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded += new SceneTransitionManager.GameSceneLoadEvent(OnGameSceneLoaded);
    }

    void OnDestroy()
    {
        AMCore.Instance.hudManager.OnElementTapped -= new Element2DEvent(HandleClick);
        GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded -= new SceneTransitionManager.GameSceneLoadEvent(OnGameSceneLoaded);
    }
    private void OnGameSceneLoaded(SceneTransitionManager.GameStartMode startMode)
    {
        //show if...it doesn't exist or it exists and it's not equal to the current one!.
        string reward = AMCore.Instance.inventoryData.sufferingPlayerGiftReceived;
      // Only an exact match skips the gift; a null, empty or different stored marker leads to
      // granting it and overwriting the marker.
      if (!string.IsNullOrEmpty(reward) && reward == nameReward)
      {
          // Destroy takes effect at the end of the frame, so the log below still runs.
          Destroy(gameObject);
          if (DebugMaster.LOGS_LEVEL >= 3)
              Debug.Log("No present for you, sorry!");
      }
      else
      {
          if (DebugMaster.LOGS_LEVEL >= 3)
              Debug.Log("Here we should give away the present");
          givePresentForSufferingPlayers();
      }
    }
    [ContextMenu("Give Present For Suffering Players")]
    void givePresentForSufferingPlayers()
    {
        // Defaults to 0 when there is no gameLayerManager, so the first key is used; an era value
        // at or past the array length throws IndexOutOfRangeException.
        int yearIndex = 0;

        if (AMCore.Instance.gameLayerManager != null)
            yearIndex = (int)AMCore.Instance.gameLayerManager.currentEra;

        //reward based on the era
        rewardID = rewardKeys[yearIndex];
        rewardItem = AMCore.Instance.store.library[rewardID];

        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("Placing reward in inventory: " + rewardItem.Title + "(" + rewardID + ", " + rewardItem.Itemtype + ")");

        // Item types other than these four fall to default: nothing is added, yet the marker is
        // still recorded and the popup still shown.
        switch (rewardItem.Itemtype)
        {
            case AEStoreItemType.Airplanes:
                if (DebugMaster.LOGS_LEVEL >= 3)
                    Debug.Log("Added to planes");
                AMCore.Instance.inventoryData.AddAirplane(rewardID);
                break;
            case AEStoreItemType.Airports:
                if (DebugMaster.LOGS_LEVEL >= 3)
                    Debug.Log("Added to airports");
                AMCore.Instance.inventoryData.AddAirport(rewardID);
                break;
            case AEStoreItemType.Buildings:
                if (DebugMaster.LOGS_LEVEL >= 3)
                    Debug.Log("Added to buildings");
                AMCore.Instance.inventoryData.AddBuilding(rewardID);
                break;
            case AEStoreItemType.Miscellaneous:
                if (DebugMaster.LOGS_LEVEL >= 3)
                    Debug.Log("Added to misc");
                AMCore.Instance.inventoryData.AddMiscellaneous(rewardID);
                break;
            default:
                break;
        }
        AMCore.Instance.inventoryData.sufferingPlayerGiftReceived = nameReward;

        // The popup is deferred to a coroutine rather than shown at once, so it can wait for other
        // HUD windows.
        StartCoroutine(BestMomentToShowPopup());
    }
    //this ones control, if in the game, the best moment to show the "sorry popup".
    IEnumerator BestMomentToShowPopup()
    {
        HudManager hud = AMCore.Instance.hudManager;
        if (hud != null)
        {
            // Each pass resets isBestMoment and checks every panel; any blocking one makes the
            // pass wait a frame and repeat.
            bool isBestMoment = true;
            bool hurricaneAtStart = false;
            do
            {
                isBestMoment = true;
				
                if (hud.blueSquareRewardScreen != null && hud.blueSquareRewardScreen.visible)
                {
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("Reward checkin popup is visible");
                    isBestMoment = false;
                }
					
                // A badge popup blocks only while animating; one that is visible and still does
                // not.
                if (hud.achievementPopup != null && hud.achievementPopup.visible  && hud.achievementPopup.animating)
                {
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("Badges popup is animating");
                    isBestMoment = false;
                }
					
				// A hidden bar both blocks and sets hurricaneAtStart; a null bar blocks nothing.
				if(hud.inventoryBar != null && !hud.inventoryBar.visible)
				{
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("No inventory bar!!");
                    isBestMoment = false;
                    hurricaneAtStart = true;
				}
				
				if (hud.statsWindow != null && hud.statsWindow.visible)
                {
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("Stats window is visible!!");
                    isBestMoment = false;
                }
				
                if (hud.helpScreen != null && hud.helpScreen.visible)
                {
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("help Screen is visible!!");
                    isBestMoment = false;
                }
					
				if (hud.timelineScreen != null && hud.timelineScreen.visible)
                {
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("timeline Screen is visible!!");
                    isBestMoment = false;
                }
					
                if (hud.settingsPanel != null && hud.settingsPanel.visible && hud.settingsPanel.isExpanded)
                {
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("settings Panel is visible!!");
                    isBestMoment = false;
                }
			
			    if (hud.loginPopup != null && hud.loginPopup.visible && hud.loginPopup.showing)
                {
                	if (DebugMaster.LOGS_LEVEL >= 3)
                    	Debug.Log("login Popup is visible!!");
                    isBestMoment = false;
                }
			
                // Trace: bar hidden, so wait a frame; next pass all clear with the flag set, so
                // clear it and wait waitForPopupTime seconds; the pass after that exits if still
                // clear.
                if (!isBestMoment)
                    yield return new WaitForEndOfFrame();
                else if(hurricaneAtStart)
                {
                    isBestMoment = false;
                    hurricaneAtStart = false;
                    yield return new WaitForSeconds(waitForPopupTime);
                }
            }
            while (!isBestMoment);
        }
        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("Now is the best moment to show the popup");

		// Closes the checklist and inventory bar before the popup is built.
		hud.checklist.close(false);
		hud.inventoryBar.Close();
        ShowWindow();
    }
    private void ShowWindow()
    {
        touchEnabled = false;
        popupContainer = new Element2D();

        // Without a popups layer it returns before pausing time, so no popup appears and this
        // object stays alive.
        if(AMCore.Instance.hudManager != null && AMCore.Instance.hudManager.popupsLayer != null)
            AMCore.Instance.hudManager.popupsLayer.addChild(popupContainer);
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning("Why are you trying to instance hudmanager? Maybe you are not in the game view?");
            return;
        }
        // Game time stays paused until Close resumes it.
        GameTime.Pause();

        // Full-screen half-transparent black layer; it shares the close button's nameID, so a tap
        // outside the window closes the popup.
        ColoredElement2D shadow = new ColoredElement2D();
        shadow.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["White_2X2"]);
        shadow.width = Screen.width;
        shadow.height = Screen.height;
        shadow.color = Color.black;
        shadow.alpha = 0.5f;
        shadow.clickableArea = new Rect(0, 0, Screen.width, Screen.height);
        shadow.isTappable = true;
        shadow.nameID = "RwP_Close";
        popupContainer.addChild(shadow);

		// Centers the window, e.g. on 1920x1080 its origin is (960-375, 540-225) = (585, 315).
		popupBg = NineSliceHelper.nineSliceWindow(new Vector2(Screen.width/2 - popupWidth / 2, Screen.height/2 - popupHeight / 2), popupWidth, popupHeight);
        popupContainer.addChild(popupBg);

        popup = new Element2D();
        // Content is placed at the background's origin, so children below use window-local
        // coordinates.
        popup.InitElement2D(popupBg.originalPosition);
        popupContainer.addChild(popup);

		// CLOSE BUTTON
		Element2D closeBtn = new Element2D();
		// x = 750-30 = 720 and y = -10, so the button sits slightly above the top edge near the
		// right corner.
		closeBtn.InitElement2D(new Vector2(popupWidth - leftMargin, -10), GRPCore.Instance.textureLoader["RankingWindow_closeWindow"]);
		closeBtn.nameID = "RwP_Close";
		popup.addChild(closeBtn);
		
		// IMAGE
		Element2D picture = new Element2D();
		// Places a 512-px image so its far corner is 6 px inside the window: x = 750-518 = 232, y
		// = 450-518 = -68. It is given an empty clickable Rect.
		picture.InitElement2D(new Vector2(popupWidth-512-6,popupHeight-512-6),GRPCore.Instance.textureLoader["suffering_popup_sorry_flowers"]);	
		picture.clickableArea = new Rect();
		popup.addChild(picture);
		

        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("Showing popup. Reward is: " + rewardItem.Title + "(" + rewardItem.VisualIdentifier + ", " + rewardItem.Itemtype + ")");

		// TITLE
		string titleCopy =   DictionaryDeserializer.GetText("SorryPopupTitle", true);
		
		int titleWidth, titleHeight;
		Element2D title = new Element2D();
		// The title's measured size is returned via out; titleWidth is later reused as a throwaway
		// for the info text.
		Texture2D titleTexture = GRPCore.Instance.textureUtility.TextToTexture2D(titleCopy, out titleWidth, out titleHeight, ColorHelper.HexToColor("#00A1DE"), LCFontSize._40, LCFont.Noa);
		title.InitElement2D(new Vector2(leftMargin, 2*verticalMargin), titleTexture);
		popup.addChild(title);
		
		// INFO
		string airplaneName =   DictionaryDeserializer.GetText("AirplaneName_" + rewardItem.Storeid, true);
		DictionaryTextVariable[] variables = new DictionaryTextVariable[1];
        variables[0] = new DictionaryTextVariable("Airplane", airplaneName);
		string infoCopy = DictionaryDeserializer.GetDynamicText("SorryPopupText", variables);
		
		int infoHeight;
		Element2D info = new Element2D();
		Texture2D infoTexture = GRPCore.Instance.textureUtility.TextToTexture2D(infoCopy, out titleWidth, out infoHeight, ColorHelper.HexToColor("#003145"), LCFontSize._22, LCFont.Noa);
		// Stacked below the title: y = 20 + 5 + titleHeight.
		info.InitElement2D(new Vector2(leftMargin, title.y+verticalMargin/2+titleHeight), infoTexture);
		popup.addChild(info);
		
		// VIEWPORT
		viewPort = new TextureViewerElement();
		// Stacked below the info text, with the capture size set to the same 300x230 as the
		// viewport.
		viewPort.InitElement2D(new Vector2(leftMargin, info.y+verticalMargin+infoHeight), null);
        AMCore.Instance.store.renderToTextureViewer.captureWidth = viewportWidth;
        AMCore.Instance.store.renderToTextureViewer.captureHeight = viewportHeight;
		viewPort.width = viewportWidth;
		viewPort.height = viewportHeight;
		
		popup.addChild (viewPort);
		AddRoundCorners(viewPort);
		
        // Renders the reward into the viewport; Close disables this renderer.
        AMCore.Instance.store.renderToTextureViewer.ActivateStoreItem(rewardItem.Itemtype, rewardItem.VisualIdentifier, RequiresSpecialDecor(rewardItem));
		
		// VIEW BUTTON
		Button viewButton = new Button(DictionaryDeserializer.GetText("View", true), false, new Vector2(leftMargin+viewportWidth/2, viewPort.y+viewportHeight), "RwP_SeeReward");
		viewButton.x -= viewButton.maxWidth/2;
		viewButton.y -= viewButton.maxHeight/2;
		popup.addChild(viewButton);
		
		
		// Hidden so PopupAnimation can reveal the background and then the content.
		popup.visible = false;
		popupBg.visible = false;
		
        StartCoroutine("PopupAnimation");
    }
    /// <summary>
    /// True for buildings or airplanes unlocked in the current objective's year, and for airports
    /// the player owns at least one of.
    /// </summary>
    bool RequiresSpecialDecor(AEStoreItem item)
    {
        if (item.Itemtype == AEStoreItemType.Buildings || item.Itemtype == AEStoreItemType.Airplanes)
        {
            if (AMCore.Instance.objectiveManager.getCurrentObjective().year == item.YearUnlocked)
            {
                return true;
            }
        }
        // also show airports in the store/inventory which are decorated with special decor (otherwise
        // the airport would be rendered but only the airport layout)
        if (item.Itemtype == AEStoreItemType.Airports && AMCore.Instance.inventoryData.GetInventoryCount(item) > 0)
        {
            return true;
        }
        return false;
    }
	public void AddRoundCorners(Element2D elem)
	{
		
		// rotation stays 0, so every corner uses its own texture unrotated.
		int rotation = 0;
		
		if(DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("Viewport size is " + elem.width + ", " + elem.height);
		
		// Corners
		for(int i=0; i<4; i++)
		{
			Texture2D corner = GRPCore.Instance.textureLoader["picture_corner_lefttop"];
			if(i == 1) corner = GRPCore.Instance.textureLoader["picture_corner_righttop"];
			if(i == 2) corner = GRPCore.Instance.textureLoader["picture_corner_rightbottom"];
			if(i == 3) corner = GRPCore.Instance.textureLoader["picture_corner_leftbottom"];
			
			ColoredElement2D imgCorner = new ColoredElement2D();
			imgCorner.InitElement2D(Vector2.zero, corner);
			imgCorner.color = ColorHelper.HexToColor("0xffffff");
		
			imgCorner.rotation = rotation;
			if(i == 1)
			{
				// Right-aligns the corner, e.g. a 20-px corner on the 300-px viewport gets x =
				// 280.
				imgCorner.x = elem.width - corner.width;
				imgCorner.y = 0;
			}
			if(i == 2)
			{
				imgCorner.x = elem.width - corner.width;
				imgCorner.y = elem.height - corner.height;
			}
			if(i == 3)
			{
				imgCorner.x = 0;			
				imgCorner.y = elem.height - corner.height;
			}
			
			elem.addChild(imgCorner);
		}
	}
    IEnumerator PopupAnimation()
    {
        // Fade 0.1 s, widen 0.8 s, then heighten 0.8 s, each step advanced by smoothDeltaTime,
        // about 1.7 s in all.
        float timeAnimFadeIn = 0.1f;
        float timeAnimExpandWidth = 0.8f;
        float timeAnimExpandHeight = 0.8f;

        Vector2 sizeOfPopup = new Vector2(popupWidth, popupHeight);
        // Scaling about the center makes the window grow outward from the middle.
        popupBg.scalingPivot = new Vector2(popupWidth / 2, popupHeight / 2);
        popupBg.visible = true;
			
		Vector2 scaleStep1 = new Vector2(0.1f, 0.1f);
    	Vector2 scaleStep2 = new Vector2(1,0.1f);
    	Vector2 scaleStep3 = new Vector2(1,1f);
		
        popupBg.scale = scaleStep1;

        float lerpT = 0f;
        while (lerpT < 1f)
        {
            popupBg.alpha = Mathf.Clamp01(lerpT);
            lerpT += Time.smoothDeltaTime / timeAnimFadeIn;
            yield return new WaitForEndOfFrame();
        }
        // Each loop exits once lerpT reaches 1, before applying that value, so the final alpha and
        // scale are set explicitly.
        popupBg.alpha = 1f;

        lerpT = 0f;
        while (lerpT < 1f)
        {
            Vector2 currentScale = Vector2.Lerp(scaleStep1,scaleStep2, lerpT);
			popupBg.scale = currentScale;
			
            lerpT += Time.smoothDeltaTime / timeAnimExpandWidth;
            yield return new WaitForEndOfFrame();
        }

		lerpT = 0f;
        while (lerpT < 1f)
        {
            Vector2 currentScale = Vector2.Lerp(scaleStep2,scaleStep3, lerpT);
			popupBg.scale = currentScale;
			
            lerpT += Time.smoothDeltaTime / timeAnimExpandHeight;
			
			yield return new WaitForEndOfFrame();
        }
		
        popupBg.scale = Vector2.one;
        // Content appears and taps count only once the background is full size.
        popup.visible = true;
        touchEnabled = true;
    }

    #region player-input
    public void HandleClick(Element2D element)
    {
        // The tap event fires for HUD elements in general, so taps are filtered here by nameID.
        if (!touchEnabled)
            return;

		if(element.nameID == "RwP_SeeReward")
        {
            if (DebugMaster.LOGS_LEVEL >= 3)
                Debug.Log("Going to inventory");
			// Always opens the Airplanes tab focused on rewardID, whatever the item type.
			AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Airplanes, -1, rewardID, false);
			Close();
            return;
        }
		else if(element.nameID == "RwP_Close")
        {
            if (DebugMaster.LOGS_LEVEL >= 3)
                Debug.Log("Closing sorry popup");
			Close();
            return;
		}

    }
    #endregion
    
	
    /// <summary>
    /// Expects popupContainer from ShowWindow. It removes the popup, re-enables world input, stops
    /// the reward render, resumes time, and destroys this object, whose OnDestroy unsubscribes the
    /// handlers.
    /// </summary>
    public void Close()
    {
        popupContainer.removeAllChildren(false);
        AMCore.Instance.worldInputManager.EnableInput();
        AMCore.Instance.hudManager.popupsLayer.removeChild(popupContainer, false);
        AMCore.Instance.store.renderToTextureViewer.Disable();
        GameTime.Resume();
        Destroy(gameObject);
    }
}
