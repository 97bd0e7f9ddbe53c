using System;
using UnityEngine;

public class MainMenuAdPopup : Element2D
{
    private bool debug;

    public bool showing = false;

    private int popupWidth = 750;

    private int popupHeight = 430;

    //button labels:
    string buttonLabelGotoAdLink = "GO_TO_ACTION_LINK";
    string buttonLabelCloseAd = "CLOSE_AD";

	public int showWhenVisitAmountIs = 3;

	public MainMenuAdPopup(){}

    /// <summary>
    /// Shows the ad popup.
    /// </summary>
    /// <param name="force">When true, ignores visits_amount counter and just shows</param>
	public void ShowAdPopup (bool force = false) 
	{
		if(!force)
		{
			int isFirstVisit = PlayerPrefs.GetInt("firstVisitSinceAEP",1);
			int visitCount = PlayerPrefs.GetInt("numberOfVisitsSinceAEP",0);
			
			PlayerPrefs.SetInt("numberOfVisitsSinceAEP",visitCount+1);
        
	        if(visitCount != showWhenVisitAmountIs && isFirstVisit == 0)
	        {
	            return;
	        }
	        
	        PlayerPrefs.SetInt("numberOfVisitsSinceAEP",0);
			PlayerPrefs.SetInt("firstVisitSinceAEP",0);
		}
        showing = true;

        //Analytics
		AnalyticsBinding.doEvent(AnalyticsEventTypes.GameAction, "AEP ad shows", null);

        //Dark background overlay that fills the entire screen:
        Element2D darkBackgroundOverlay = new Element2D();
        darkBackgroundOverlay.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2"]);
        darkBackgroundOverlay.width = Screen.width;
        darkBackgroundOverlay.height = Screen.height;
        darkBackgroundOverlay.alpha = 0.5f;
        addChild(darkBackgroundOverlay);
        clickableArea = new Rect(0, 0, Screen.width, Screen.height);
        isTappable = true;

        //To avoid any tap responder issues, we just set the elements nameID directly. Which might be a bit bloaty, but the reliable.
        nameID = "Login_Popup_Close";

        //Popup background:
        Element2D popupBackground = NineSliceHelper.nineSliceWindow(new Vector2(Screen.width / 2 - popupWidth / 2, Screen.height / 2 - popupHeight / 2), popupWidth, popupHeight);
        addChild(popupBackground);

        //UI layout constants:
        float closeBtnAndElementsOffset = 10f;

        //Content:
		Element2D ad = new Element2D();
		
		Texture2D adTexture = GRPCore.Instance.textureLoader["Ad_AEP"];
		ad.InitElement2D(Vector2.zero, adTexture);

        popupBackground.addChild(ad);
        
        
        //Button:
        Texture2D closeButtonTexture = GRPCore.Instance.textureLoader["RankingWindow_closeWindow"];
        Element2D closeButton = new Element2D();
        closeButton.InitElement2D(new Vector2(popupWidth - closeButtonTexture.width / 2 - closeBtnAndElementsOffset, -(closeButtonTexture.height / 2) + closeBtnAndElementsOffset), closeButtonTexture);
        popupBackground.addChild(closeButton);

        //Positonning:

        Vector2 paddingOffset = new Vector2((popupBackground.maxWidth - ad.maxWidth) / 2, (popupBackground.maxHeight - ad.maxHeight) / 2);
		
		ad.x = 10f;
		ad.y = 10f;
		
		Color textColor = ColorHelper.HexToColor("#ffffff");


        //Tap responders:
        darkBackgroundOverlay.nameID = closeButton.nameID = buttonLabelCloseAd; //background overlay is also just a close button
        popupBackground.nameID = ad.nameID = buttonLabelGotoAdLink;
	}

    public void Close()
    {
        showing = false;

        removeAllChildren();
        
        if (GRPCore.Instance.sceneTransitionManager.currentScene == SceneTransitionManager.GameScene.gameScene)
            AMCore.Instance.worldInputManager.EnableInput();

        //Remove itself from the scene:
        if (parent != null)
            parent.removeChild(this);

        Dispose();
    }

    /// <summary>
    /// Tap handler for the buttons of this popup.
    /// </summary>
    /// <returns><c>true</c>, if click was handled, <c>false</c> otherwise.</returns>
    /// <param name="tappedElementName">Tapped element's name id.</param>
    public bool HandleClick(string tappedElementName)
    {
        //Action link:
        if (tappedElementName == buttonLabelGotoAdLink)
        {
            //Analytics
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "AEP ad click - action", null);
            
            //Destroy the window:
            Close();
			
			PlayerPrefs.SetInt("HasVisitedShop", 1);
			Application.OpenURL(DictionaryDeserializer.GetText("AEPAdActionLinkAndroid", true));

            return true;
        }
        else 
        if (tappedElementName == buttonLabelCloseAd) 
        {
            //Analytics
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "AEP ad click - close", null);
            
            //Destroy the window:
            Close();
            
            return true;
        }

        return false;
    }
}
