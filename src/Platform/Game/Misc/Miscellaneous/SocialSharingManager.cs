/*
 * Runs a modal popup that shares a title, description, picture and the player's typed message to
 * the player's social network account, through the gigya object on GRPCore's social networking
 * manager. CreateSharingPopup pauses game time and stores the content in dataToShare. Then,
 * depending on connectivity and login state, it draws the popup at once, starts a login, or asks a
 * Google+ or QQ user to log out first. OnGigyaResponse moves the flow forward using the
 * waitingForLogin, waitingForLogout and waitingForPost flags. HandleTap handles the share and
 * close buttons, sends the wall post and shows a spinner until the response arrives. Close and the
 * failure paths resume game time and tear the popup down through resetEveryThing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Subscribes to gigya responses in Init and unsubscribes in OnDestroy; the popup's state lives in
/// instance fields that are rebuilt on each CreateSharingPopup call.
/// </summary>
public class SocialSharingManager: UniqueMonoBehaviour
{
    #region Const Variables
    /// <summary>
    /// Prefix joined to the urlPicture argument in CreateSharingPopup to form
    /// dataToShare.pictureUrl, which HandleTap later sends as the media source of the wall post.
    /// </summary>
    private const string RALTAVEL_PICTURES_URL = "https://pictures.example/Distributions/?o=";
	/// <summary>
	/// Base tweet limit; createSharePopup derives maxCharsTw from it by subtracting the title
	/// length and blankSpaces, leaving room for the title and link that addLink appends.
	/// </summary>
	private const int maxTweetSize = 140;
    private const int maxURLSize = 20;
    //Blank spaces between title and link
    private const int blankSpaces = 4;
    //Name the popup element
    public const string SHAREPOPUP = "SharePopup";
    #endregion Const Variables


    #region Variables
    //Inner margin of the sharing popup
    private int innerBorder = 20;
    //Size of the Profile picture in the Sharing Popup
    private int widthProfPic = 80;
    //Size of the taskbar type icon (facebook or twitter bird)
    private int iconHeight = 16;
    //Size of title, description and information picture in the Sharing Popup
    private int sharingImgHeight = 128;
    //Spacing between left & right borders and the Sharing popup
    int borderSpacing;
    //Maximal size of the input textbox allowed
    int maxInputWidth;
    //Limit to fB text
    private int maxCharsFb = 255;
    //Limit for twitter text limit
    private int maxCharsTw = 140;
    //Height of Sharing popup
    int popUpHeight;
    //Width of sharing popup (The same as the task bar)
    int windowWidth;
    //Speed of loading icon
    private int rotationSpeed = 200;
    //Parent container of all popup elements
    Element2D windowContainer;
    //Background window of the sharing popup
    Element2D window;
    //Inputfield for the usermessage
	InputTextElement inputField;

    /// <summary>
    /// Content captured by CreateSharingPopup and read by popup, createSharePopup and HandleTap;
    /// resetEveryThing clears it, so HandleTap expects a popup to have been opened first.
    /// </summary>
    private ShareData dataToShare;

    /// <summary>
    /// When true, popup skips the fade-in, so the container appears without the alpha animation.
    /// </summary>
    private bool isInstant;

    //Last OpenedScreen 
    Element2D lastStage;

    //GuiStyte - WORKAROUND - THIS IS JUST TO BETTER CALCULATE THE INPUT FIELD PREFERRED SIZE
    public GUIStyle defaultGuiStyle;

    /// <summary>
    /// Game time status recorded just before CreateSharingPopup pauses the game; resumeGameState
    /// uses it to resume only a game that was running.
    /// </summary>
    private GameTimeStatus timerStatus;

    //If the popuop is active. 
    private bool isActive;

    /// <summary>
    /// Each flag marks which gigya response OnGigyaResponse should act on. It is set just before
    /// the matching request and cleared when that response is handled, so unrelated or repeated
    /// responses are ignored.
    /// </summary>
    private bool waitingForLogin;
    private bool waitingForLogout;
    private bool waitingForPost;

    /// <summary>
    /// Spinner created by CreateWaitingPopup; rotateLoading keeps turning it while this field is
    /// non-null, so onPostResponse setting it to null ends the animation.
    /// </summary>
    private Element2D loadingIndicator;
    #endregion Variables




    #region Initialize and Reset
    protected override void Init()
    {
        base.Init();
        // Layout is computed once here from Screen.width. For a 1280-wide screen, borderSpacing =
        // 640 - 460 = 180.
        borderSpacing = Screen.width / 2 - 460;

        // With the field defaults: 20*4 + 10 + 16 + 80 + 128 = 314, covering the icon row, the
        // profile-picture/input row, the preview box and the margins.
        popUpHeight = innerBorder * 4 + innerBorder / 2 + iconHeight + widthProfPic + sharingImgHeight;

        // Continuing the 1280 example: 1280 - 2*180 = 920, so the popup is about 920 wide and
        // centred horizontally.
        windowWidth = Screen.width - 2 * borderSpacing;

        isActive = false;
        waitingForLogin = false;
        waitingForLogout = false;
        waitingForPost = false;

        // Every gigya response reaches OnGigyaResponse, which filters by isActive and the waiting
        // flags; OnDestroy removes this subscription.
        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += OnGigyaResponse;
    }

    /// <summary>
    /// Resets completely the sharing manager
    /// </summary>
    private void resetEveryThing()
    {
        // windowContainer itself is kept here; createSharePopup empties and replaces it when the
        // next popup is built.
        if (windowContainer != null && lastStage != null)
        {
            lastStage.removeChild(windowContainer, true);
            lastStage = null;
        }

        if (window != null)
        {
            window = null;
        }

        if (inputField != null)
        {
            // The input field is disposed explicitly, while the other elements are only
            // dereferenced.
            inputField.Dispose(true);
            inputField = null;
        }

        if (dataToShare != null)
        {
            dataToShare = null;
        }

        // Clearing isActive and the flags makes OnGigyaResponse ignore any response that arrives
        // after the popup is gone.
        isActive = false;

        waitingForLogin = false;
        waitingForLogout = false;
        waitingForPost = false;
    }
    #endregion Initialize and Reset

    #region Public Interface
    /// <summary>
    /// This method updates the UI of the popup based in the provider user is loged with and post the message provider  by the user in the user wall.
    /// </summary>
    public void CreateSharingPopup(string title, string subtitle, string description, string message, string pictureLocalPath, string urlPicture, Element2D stage, bool isInstant = false)
    {
        //ANALYTICS
        AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Open share window", subtitle, 0);

        //Reset all we are not sure in wich state is the manager  (From last time)
        resetEveryThing();

        //Activate popup 
        isActive = true;
        waitingForLogin = false;
        waitingForLogout = false;
        waitingForPost = false;

        //Store the timer state and stop it
        timerStatus = GameTime.CurrentTimeStatus;
        // The status is read before pausing so resumeGameState can tell whether the game was
        // running; the close and failure paths call resumeGameState to undo this pause.
        GameTime.Pause();

        //Alter message to have empty message instead of default message
        message = string.Empty;

        // The caller's message was just replaced with an empty string, so the input field starts
        // empty and writeSomething's placeholder shows.
        dataToShare = new ShareData(title, subtitle, description, RALTAVEL_PICTURES_URL + urlPicture, message, pictureLocalPath);

        lastStage = stage;
        // lastStage lets createSharePopup attach the popup to this stage and lets resetEveryThing
        // detach it later.
        this.isInstant = isInstant;

        //do we have internet???
        if (InternetConnectivityChecker.InternetReachable)
        {
            //Is already logged in?
            if (GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
            {
                loginPlatform provider = GRPCore.Instance.socialNetworkingManager.gigya.loginProvider;

                // Google+ and QQ sessions do not go straight to the popup. The user is asked to
                // log out, and then logs in again with one of the providers that loginWithFbOrTw
                // passes.
                if (provider != loginPlatform.GooglePlus && provider != loginPlatform.QQ)
                {
                    popup();
                }
                else
                //if Google+ logout, re-log
                {
                    ChoiceWindow choiceWindow;

                    // The HUD's choice window is used when AMCore and its hudManager exist,
                    // otherwise the main menu's; several methods below repeat this same choice.
                    if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
                    {
                        choiceWindow = AMCore.Instance.hudManager.choiceWindow;
                    }

                    else
                    {
                        choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
                    }

                    if (DebugMaster.LOGS_LEVEL >= 3)
                    {
                        Debug.Log("Detect Google+");
                    }

                    choiceWindow.createChoice(DictionaryDeserializer.GetText("MustLogoutGPlusSharing"),
                        DictionaryDeserializer.GetText("CancelButton"), DictionaryDeserializer.GetText("LogoutButton"),
                        null, null, true);
                    // choiceLogOut receives the user's answer and starts the logout only for
                    // choice 2.
                    ChoiceWindow.OnChoiceMade += choiceLogOut;
                }
            }
                else
                {
                    // Not logged in, so start a login; OnGigyaResponse opens the popup once that
                    // login succeeds.
                    loginWithFbOrTw();
                }
            }
        else
        {
            ChoiceWindow choiceWindow;

            if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
            {
                choiceWindow = AMCore.Instance.hudManager.choiceWindow;
            }

            else
            {
                choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
            }

            // Only an OK button is offered; the share state is dropped and the game resumed right
            // away.
            choiceWindow.createChoice(DictionaryDeserializer.GetText("NoInternetButton"),
                                                                    DictionaryDeserializer.GetText("Ok"), null, null, null,
                                                                    true);

            resumeGameState();
            resetEveryThing(); 
        }
    }

    private void choiceLogOut(int choice)
    {
        // Choice 2 sends a logout and sets waitingForLogout, so OnGigyaResponse continues with a
        // fresh login. Any other choice, or no connection, resumes the game and resets.
        if (choice == 2)
        {
            if (InternetConnectivityChecker.InternetReachable)
            {
                if (DebugMaster.LOGS_LEVEL >= 3)
                {
                    Debug.Log("Accept logout");
                }
                waitingForLogout = true;

                GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.Logout, false, 60f);
            }
            else
            {
                resumeGameState();
                resetEveryThing();
            }
        }
        else
        {
            //Resume the game
            resumeGameState();

            resetEveryThing();
        }

        // Any nonzero choice closes the choice window; choice 0 leaves it open.
        if (choice != 0)
        {
            ChoiceWindow choiceWindow;

            if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
            {
                choiceWindow = AMCore.Instance.hudManager.choiceWindow;
            }

            else
            {
                choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
            }

            choiceWindow.close();
        }
    }

    /// <summary>
    /// Just do the gigya login with Fb and tw
    /// </summary>
    private void loginWithFbOrTw()
    {
        if (InternetConnectivityChecker.InternetReachable)
        {
            if (DebugMaster.LOGS_LEVEL >= 3)
            {
                Debug.Log("Login with Fb or Tw");
            }
            //Change the flag values when we login
            waitingForLogin = true;

            // Passes a comma-separated provider list with a localized header; the result comes
            // back as a Login event in OnGigyaResponse.
            GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.Login, "facebook,twitter,renren,sina",
                DictionaryDeserializer.GetText("LoginHeaderGigya"));
        }
        else
        {
            // Without a connection the share is abandoned instead of waiting for a login that
            // cannot happen.
            resumeGameState();
            resetEveryThing();
        }
    }

    /// <summary>
    /// Show the popup
    /// </summary>
    private void popup()
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("Show share popup");
        }
        //Just want this to draw a new popup and pop it
        createSharePopup(dataToShare.title, dataToShare.description, dataToShare.userInput, dataToShare.pictureUrl, dataToShare.localPathPicture, lastStage);

        // Instant popups show at once, without the fade-in.
        if (!isInstant)
        {
            fadePicture(true, windowContainer, null);
        }
    }

    /// <summary>
    /// Create the description url when twitter is active
    /// </summary>
    /// <returns></returns>
    private string remainingChars(string oldText)
    {
        // Counter text for the Twitter input, computed as maxCharsTw minus the typed length. For
        // example, with maxCharsTw 106 and 10 characters typed it returns "96"; it goes negative
        // past the limit, a case HandleTap rejects.
        return (maxCharsTw - oldText.Length).ToString();
    }

    private string addLink(string oldText)
    {
        // Twitter preview text: the typed message, a space, the title, a colon and the fixed share
        // link. For example, "Hi" with title "Level 3" gives "Hi Level 3: " followed by the link.
        return oldText + " " + dataToShare.title + ": http://link.example/share"; 
    }

    private string writeSomething(string oldText)
    {
        // Placeholder source: returns the localized prompt only while the input is empty, and an
        // empty string once the user types.
        if (oldText == string.Empty)
        {
            return DictionaryDeserializer.GetText("DefaultTextTextBoxSharing");
        }
        return string.Empty;
    }
    #endregion Public Interface
    #region Popup Methods
    /// <summary>
    /// Creates the sharing popup.
    /// </summary>
	private void createSharePopup(string title, string description, string usermessage, string pictureUrl, string localPathPic, Element2D stage)
    {
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            Debug.Log("Create share popup");
        }
        //Clean last graphics
        if (windowContainer != null)
        {
            // A container left from a previous build is emptied and detached before a new one is
            // made, so repeated calls do not stack popups on the stage.
            windowContainer.removeAllChildren();
            //This creates a wierd state
            stage.removeChild(windowContainer, false);
            windowContainer = null;
            inputField = null;
        }

        window = null;
        //Create the black background that fades out. Create window as well
        Element2D background = createSharingBackgroud(out window, popUpHeight);

        windowContainer = new Element2D();
        windowContainer.InitElement2D();

        windowContainer.addChild(background);
        windowContainer.addChild(window);

        // The stage is forced visible so the popup shows even if the caller's stage was hidden.
        stage.visible = true;
        stage.addChild(windowContainer);

        //Create close Button
        Element2D closeButton = new Element2D();
        // The close button sits near the window's top right, 40 units left of its right edge and
        // 10 above its top, in container coordinates.
        closeButton.InitElement2D(new Vector2(window.x + windowWidth - 40, window.y - 10), GRPCore.Instance.textureLoader["RankingWindow_closeWindow"]);
        closeButton.nameID = "Social_Close";
        windowContainer.addChild(closeButton);

        //Create Task bar Icons
        Element2D taskBarIcon = new Element2D();
        // The Facebook icon is the fallback for any provider not listed in the switch.
        string iconStringID = "facebook_icon_16x16";
        switch (GRPCore.Instance.socialNetworkingManager.gigya.loginProvider)
        {
            case loginPlatform.Facebook:
                iconStringID = "facebook_icon_16x16";
                break;
            case loginPlatform.Twitter:
                iconStringID = "twitter_icon_16x16";
            break;
            case loginPlatform.RenRen:
                iconStringID = "renren_icon_16x16";
                break;
            case loginPlatform.Sina:
                iconStringID = "sina_icon_16x16";
                break;
            case loginPlatform.QQ:
                iconStringID = "qq_icon_16x16";
                break;
            default:
                break;
        }
        Texture2D tbIcon = GRPCore.Instance.textureLoader[iconStringID];
        taskBarIcon.InitElement2D(Vector2.zero, tbIcon);
        // The icon is scaled to an iconHeight square and placed one margin in from the window's
        // top left, at (20, 20).
        taskBarIcon.width = taskBarIcon.height = iconHeight;
        taskBarIcon.x = innerBorder;
        taskBarIcon.y = innerBorder;
        window.addChild(taskBarIcon);

        //Create "Post to ...:" post
        int targetTextDimension = windowWidth - innerBorder * 2 - (int)tbIcon.width;
        loginPlatform provider = GRPCore.Instance.socialNetworkingManager.gigya.loginProvider;
        // Providers not matched below keep an empty heading.
        string postText = string.Empty;

        if (provider == loginPlatform.Facebook || provider == loginPlatform.RenRen)
        {
            postText = DictionaryDeserializer.GetText("HeadingSharingPopupFb");
        }

        else
            if (provider == loginPlatform.Twitter)
        {
            postText = DictionaryDeserializer.GetText("HeadingSharingPopupTw");
        }

        else
            if (provider == loginPlatform.Sina)
        {
            postText = DictionaryDeserializer.GetText("HeadingSharingPopupSina");
        }

        Texture2D postToTextTxt = GRPCore.Instance.textureUtility.TextToTexture2D(postText,
                                    ColorHelper.HexToColor("#00A1DE"), LCFontSize._24,
                                    LCFont.Noa, targetTextDimension, false, true);

        Element2D postToTxt = new Element2D();
        postToTxt.InitElement2D(Vector2.zero, postToTextTxt);
        // The heading starts half a margin right of the icon and is vertically centred on it: y =
        // 20 - h/2 + 8.
        postToTxt.x = 1.5f * innerBorder + tbIcon.width;
        postToTxt.y = innerBorder - postToTextTxt.height / 2 + iconHeight / 2;
        window.addChild(postToTxt);

        //Create textbox for wall;
        profilePicture();

        // Upper-left corner of the input box, right of the profile-picture slot and below the icon
        // row: (30 + 80, 30 + 16) = (110, 46).
        Vector2 upperlefVectorEditTxt = new Vector2(innerBorder * 1.5f + widthProfPic, innerBorder * 1.5f + iconHeight);
        int heightInput = widthProfPic;


        //Width of input text box
        maxInputWidth = (int)(windowWidth - 2.5f * innerBorder - widthProfPic); 
        // Recomputed on each build from the title. For example, a 30-character title gives 140 -
        // 30 - 4 = 106.
        maxCharsTw = maxTweetSize - title.Length - blankSpaces;
        // Only Facebook gets maxCharsFb; RenRen, Twitter and Sina all use maxCharsTw.
        int maxChars = (GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.Facebook)? maxCharsFb : maxCharsTw;

		if (DebugMaster.LOGS_LEVEL >= 3)
		{
			Debug.Log("User message is " + usermessage);
		}
        // The editable field is narrower than its bordered box. With windowWidth 920,
        // maxInputWidth = 920 - 50 - 80 = 790, the field is 790 - 10 - 20 = 760 wide, and it is
        // placed half a margin inside the box.
        inputField = new InputTextElement(defaultGuiStyle, maxInputWidth - 10 - innerBorder, heightInput, maxChars, usermessage);
        inputField.x = upperlefVectorEditTxt.x + innerBorder / 2;
        inputField.y = upperlefVectorEditTxt.y + innerBorder / 2;

        ColoredElement2D myBorderedElement = BorderedElementHelper.BorderedElement(upperlefVectorEditTxt, maxInputWidth, heightInput, 0.3f,
                                                                                    ColorHelper.HexToColor("C2DEEA"), ColorHelper.HexToColor("#00A1DE"));
        window.addChild(myBorderedElement);

        window.addChild(inputField);

        Vector2 preferredContainerSize = new Vector2(inputField.x, inputField.y);
        // An overlay tied to inputField that shows writeSomething's placeholder at the field's
        // position.
        TextElementLinkedWithInputField statusText = new TextElementLinkedWithInputField(preferredContainerSize, inputField, new StringReturner(writeSomething), ColorHelper.HexToColor("#00A1DE"), LCFontSize._24, LCFont.Noa);
        window.addChild(statusText);

        float heightFB = (float)innerBorder + sharingImgHeight;
        // The preview box starts half a margin below the input box and is one margin plus the
        // image height tall: 20 + 128 = 148.
        Vector2 upperleftFBPreview = new Vector2(upperlefVectorEditTxt.x, upperlefVectorEditTxt.y + heightInput + innerBorder / 2);
        ColoredElement2D fbPreview = BorderedElementHelper.BorderedElement(upperleftFBPreview, maxInputWidth, (int)heightFB, 0.1f,
                                    Color.white, ColorHelper.HexToColor("b7b7b7"), BorderElementType.dashed);
        window.addChild(fbPreview);

        // Facebook and RenRen get an image preview; every other provider gets the text preview
        // with a character counter.
        if (provider == loginPlatform.Facebook || provider == loginPlatform.RenRen)
        {
            setupFacebook(title, description, usermessage, localPathPic, upperleftFBPreview, heightFB);
        }
        else
        {
            setupTwitter(title, usermessage, upperleftFBPreview);
        }

        createShareButton(window);
    }

    /// <summary>
    /// Creates the content for the posting through Facebook
    /// </summary>
    private void setupFacebook(string title, string description, string usermessage, string localPathPic, Vector2 refPoint, float fbPreviewHeight)
    {
        // A picture missing from the texture loader falls back to the placeholder texture.
        Texture2D picture = GRPCore.Instance.textureLoader[localPathPic];
        if (picture == null)
        {
            picture = GRPCore.Instance.textureLoader["placeholder"];
        }

        Element2D shareImage = new Element2D();
        shareImage.InitElement2D(Vector2.zero, picture);
        shareImage.height = shareImage.width = sharingImgHeight;

        // The image is capped at the window's maxHeight so it cannot be taller than the window.
        if (shareImage.height > window.maxHeight)
        {
            shareImage.width = shareImage.height = window.maxHeight;
        }

        shareImage.x = refPoint.x + innerBorder * 0.5f;
        shareImage.y = refPoint.y + innerBorder * 0.5f;

        window.addChild(shareImage);

        //Reference point for the title (y) and the description (n.h)
        Vector2 postContentRefPoint = new Vector2(refPoint.x + innerBorder * 2 + shareImage.width, refPoint.y + innerBorder / 2);

        // Text width left beside the image. For example, 920 - (100 + 80 + 128) = 612.
        int postContentDimension = (int)(windowWidth - (innerBorder * 5 + widthProfPic + shareImage.width));

        //Title
        Texture2D titlePicture = GRPCore.Instance.textureUtility.TextToTexture2D(title,
                                    ColorHelper.HexToColor("#003145"), LCFontSize._24,
                                    LCFont.Noa, postContentDimension, false, true);
        Element2D titleElement = new Element2D();
        titleElement.InitElement2D(postContentRefPoint, titlePicture);
        window.addChild(titleElement);

        //Description
        Texture2D descriptionPicture = GRPCore.Instance.textureUtility.TextToTexture2D(description,
                                                    ColorHelper.HexToColor("#003145"), LCFontSize._20,
                                                    LCFont.Noa, postContentDimension, false, true);
        Element2D descriptionElement = new Element2D();
        // The description sits directly below the rendered title, offset by the title texture's
        // height.
        descriptionElement.InitElement2D(new Vector2(postContentRefPoint.x, postContentRefPoint.y + titlePicture.height), descriptionPicture);
        window.addChild(descriptionElement);
    }

    /// <summary>
    /// Creates the content for the posting through Twitter
    /// </summary>
    private void setupTwitter(string title, string usermessage, Vector2 refPoint)
    {
        //Draw remaining chars....
        Vector2 postContentRefPoint = new Vector2(inputField.x + maxInputWidth - innerBorder * 2 - 10, inputField.y + widthProfPic - innerBorder * 2);

        // Live counter placed near the input field's lower right, showing remainingChars for the
        // current text.
        TextElementLinkedWithInputField descriptionText = new TextElementLinkedWithInputField(postContentRefPoint, inputField, new StringReturner(remainingChars), ColorHelper.HexToColor("#00A1DE"), LCFontSize._24, LCFont.Noa);
        window.addChild(descriptionText);

        int postContentDimension = (int)(windowWidth - (innerBorder * 5 + widthProfPic));

        //Title
        Texture2D titlePicture = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("PreviewTextSharingTw"),
                                    ColorHelper.HexToColor("#003145"), LCFontSize._24,
                                    LCFont.Noa, postContentDimension, false, true);
        Element2D titleElement = new Element2D();
        titleElement.InitElement2D(new Vector2(refPoint.x + innerBorder / 2, refPoint.y + innerBorder / 2), titlePicture);
        window.addChild(titleElement);


        // The tweet preview starts below the heading, reusing postContentRefPoint for the new
        // position.
        postContentRefPoint = new Vector2(refPoint.x + innerBorder / 2, refPoint.y + titlePicture.height + innerBorder / 2);

        // Shows the final tweet as addLink builds it from the typed text, wrapped to
        // postContentDimension.
        TextElementLinkedWithInputField usermessageText = new TextElementLinkedWithInputField(postContentRefPoint, inputField, new StringReturner(addLink), ColorHelper.HexToColor("#003145"), LCFontSize._22, LCFont.Noa, postContentDimension);
        window.addChild(usermessageText);
    }

    /// <summary>
    /// Simple
    /// </summary>
    private void profilePicture()
    {
        // Without a session nothing is requested, and the profile-picture slot stays empty.
        if (!GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
        {
            return;
        }

        string url = string.Empty;

        Hashtable user = GRPCore.Instance.socialNetworkingManager.gigya.user;

        // The picture is requested only when the user data holds a photoURL; the load is
        // asynchronous and onLoadedProfilePicture adds the result later.
        if (user.ContainsKey("photoURL"))
        {
            url = user["photoURL"].ToString();
            GRPCore.Instance.socialNetworkingManager.gigya.LoadProfilePicture(url, onLoadedProfilePicture, string.Empty);
        }
    }

    private void onLoadedProfilePicture(Texture2D texture, string uid)
    {
        if (texture == null)
        {
            // A failed load falls back to the default picture from MainMenuGigyaHelper.
            texture = MainMenuGigyaHelper.Instance.defaultFacebook;
        }

        // window is null after resetEveryThing, so a picture arriving after the popup has gone is
        // dropped.
        if (texture != null && window != null)
        {
            Element2D fbProfPic = new Element2D();
            fbProfPic.InitElement2D(new Vector2(innerBorder, innerBorder * 1.5f + iconHeight), texture);
            fbProfPic.width = fbProfPic.height = widthProfPic;

            window.addChild(fbProfPic);
        }
    }

    /// <summary>
    /// The popup gui
    /// </summary>
    /// <returns>
    /// Returns completely constructed window object without the title, just the pictures.
    /// </returns>
    public Element2D createSharingBackgroud(out Element2D window, int height)
    {
        Element2D background = new Element2D();
        // A 2x2 black texture stretched over the whole screen at 80% opacity, with its clickable
        // area also covering the screen.
        background.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2"]);
        background.clickableArea.width = background.width = Screen.width;
        background.clickableArea.height = background.height = Screen.height;
        background.alpha = 0.8f;
        // Both the background and the window carry SHAREPOPUP as their nameID.
        background.nameID = SHAREPOPUP;

        // The window is placed at borderSpacing horizontally and centred vertically. For example,
        // a 720-high screen with height 314 gives y = 203.
        window = NineSliceHelper.nineSliceWindow(new Vector2(borderSpacing, (Screen.height - height) / 2), windowWidth, height, 1.0f, string.Empty, NineSliceCornerSize.Automatic, true);

        window.nameID = SHAREPOPUP;
        window.updateMaxSizes(false);

        //Finally, return titleless (it was made titleless because we wanted to play around the size of the window).
        return background;
    }

    /// <summary>
    /// Creates the share button.
    /// </summary>
    private void createShareButton(Element2D window)
    {
        loginPlatform provider = GRPCore.Instance.socialNetworkingManager.gigya.loginProvider;

        string buttonText = string.Empty;

        if (provider == loginPlatform.Facebook || provider == loginPlatform.RenRen)
        {
            buttonText = DictionaryDeserializer.GetText("SharingButtonFb");
        }

        else
            if (provider == loginPlatform.Twitter)
        {
            buttonText = DictionaryDeserializer.GetText("SharingButtonTw");
        }

        else
            if (provider == loginPlatform.Sina)
        {
            buttonText = DictionaryDeserializer.GetText("SharingButtonSina");
        }

        Button shareButton = new Button(buttonText, false, Vector2.zero, "Social_Share");
        // Right-aligned 30 units inside the window and centred on its bottom edge, so the button
        // straddles the border.
        shareButton.x = window.x + windowWidth - shareButton.maxWidth - 30;
        shareButton.y = window.y + window.maxHeight - shareButton.maxHeight / 2;
        // Added to windowContainer, like the close button, so its position is built from window.x
        // and window.y.
        windowContainer.addChild(shareButton);
    }

    #endregion Popup Methods

    #region HANDLERS    
    /// <summary>
    /// This method handles the tap on the share button. It first checks for internet connection, and tries to connect to the cloud.
    /// </summary>
    public bool HandleTap(string elementName)
    {
        // Share rejects the post with a notice and Close when the user is not logged in or is
        // offline. An over-long Twitter message keeps the popup open and returns false.
        if (elementName == "Social_Share")
        {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Share", dataToShare.subtitle, 0);

            GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton", 1.0f, false);

            // Reads inputField and dataToShare, so this branch expects an open popup.
            string usermessage = inputField.text;

            ChoiceWindow choiceWindow;

            if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
            {
                choiceWindow = AMCore.Instance.hudManager.choiceWindow;
            }

            else
            {
                choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
            }

                if (!GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
                {
                if (DebugMaster.LOGS_LEVEL >= 2)
                {
                    Debug.LogWarning("Try to share and it is not logged in");
                }
                    choiceWindow.createChoice(DictionaryDeserializer.GetText("ErrorMsgShareNotLogged"),
                                                DictionaryDeserializer.GetText("Ok"), null, null, null,
                                        true);
                    Close();
                }

            else if (!InternetConnectivityChecker.InternetReachable)
                {
                if (DebugMaster.LOGS_LEVEL >= 2)
                {
                    Debug.LogWarning("Try to share and it there is no internet connection");
                }
                    choiceWindow.createChoice(DictionaryDeserializer.GetText("NoInternetButton"),
                                                DictionaryDeserializer.GetText("Ok"), null, null, null,
                                        true);
                    Close();
                }

                else
                {
                // Only Twitter is length-checked here; other providers rely on the limit given to
                // the input field.
                if (GRPCore.Instance.socialNetworkingManager.gigya.loginProvider == loginPlatform.Twitter &&
                    usermessage.Length > maxCharsTw)
                {
                    choiceWindow.createChoice("Max characters reached. Make your message shorter.",
                                                DictionaryDeserializer.GetText("Ok"), null, null, null,
                                        true);
                    return false;
                }

                // Set before sending so OnGigyaResponse handles the PostToWall response.
                waitingForPost = true;
                //Must do the post to wall
                makeWallPost(dataToShare.title, usermessage, dataToShare.description, dataToShare.subtitle, null, null, dataToShare.pictureUrl, null, "image");

                // The input is locked while the post is pending.
                inputField.enabled = false;

               // The spinner popup stays up until onPostResponse closes it.
               CreateWaitingPopup(DictionaryDeserializer.GetText("LoadingMsgSharing"));
            }

            // True is returned for the share button on every branch except the over-long Twitter
            // message.
            return true;      
        }

        else
        if (elementName == "Social_Close")
        {
            GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton", 1.0f, false);

            // Close runs only after the fade-out finishes, so the popup stays attached during the
            // animation.
            fadePicture(false, this.windowContainer, Close);

            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Close", "Share", 0);
        }

        return false;
    }

    /// <summary>
    /// Creates posts the facebook.
    /// </summary>
    /// <param name='title'>
    /// Title of the post. Is a required parameter  
    /// </param>
    /// <param name='description'>
    /// Description of the post. Is a required parameter on Facebook, Twitters Twitter API allows not to submit the description, 
    /// but then the post looks like a reshared one, not a new post.
    /// </param>
    /// <param name='mediaSource'>
    /// Media source URL. The URL you specify should point to a web page that contains dynamic OpenGraph META tags (Like source URL)
    /// </param>
    /// <param name='linkback'>
    /// URL where this post should link to. The URL you specify here will be shortened by Gigya using Bit.Ly
    /// </param>
    /// <param name='userMessage'>
    /// Message to post to the wall
    /// </param>
    /// <param name='actionLink'>
    /// URL to an external link that will appear as a user action. For example, "Get Tickets", labeled as "Get Tickets".
    /// </param>
    /// <param name='mediaRef'>
    /// Specifies an external image URL to display in the newsfeed.
    /// gigyaAttachment_image_source
    /// </param>
    public void makeWallPost(string title, string usermessage, string description = null, string subtitle = null, string linkback = null, string actionLink = null, string mediaSource = null, string mediaRef = null, string mediaType = null)
    {
        //Default parameter for all equal so all same message.
        if (title == null || title == string.Empty)
        {
            // A null or empty title falls back to the default. Description and subtitle fall back
            // only on null, so an empty string is posted as is.
            title = DictionaryDeserializer.GetText("DefaultSharingTitle");
        }

        if (description == null)
        {
            description = DictionaryDeserializer.GetText("DefaultSharingDescr");
        }

        if (subtitle == null)
        {
            subtitle = DictionaryDeserializer.GetText("DefaultSharingSubtitle");
        }

        if (linkback == null)
        {
            // The linkback and action link are chosen by dictionary language: one target for
            // Chinese and another for every other language.
            if (DictionaryDeserializer.dictionary.Language == "Chinese")
            {
                linkback = "http://social.example/airline-china";
            }
            else
            {
                linkback = "https://social.example/game-page";
            }
            
        }

        if (actionLink == null)
        {
            if (DictionaryDeserializer.dictionary.Language == "Chinese")
            {
                actionLink = "http://social.example/airline-china";
            }
            else
            {
                actionLink = "https://social.example/game-page";
            }
        }

        if (mediaRef == null)
        {
            mediaRef = "https://social.example/game-page";
        }

        // The result arrives later as a PostToWall event in OnGigyaResponse.
        GRPCore.Instance.socialNetworkingManager.gigya.makeWallPost(title, usermessage, description, subtitle, linkback, actionLink, mediaSource, mediaRef, mediaType);
    }

    private void OnGigyaResponse(GigyaEventTypes type, string status, object result)
    {
        // Responses while no popup is active are ignored.
        if (!isActive)
        {
            return;
        }

        if (waitingForLogin && type == GigyaEventTypes.Login)
        {
            waitingForLogin = false;
            // A login counts only if it succeeded and did not come back as Google+; any other
            // result abandons the share and resumes the game.
            if (status == Gigya.SUCCES_STATUS && GRPCore.Instance.socialNetworkingManager.gigya.loginProvider != loginPlatform.GooglePlus)
            {
                if (DebugMaster.LOGS_LEVEL >= 3)
                {
                    Debug.Log("Login succeed");
                }
                popup();
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= 3)
                {
                    Debug.LogWarning("Login failed");
                }
                //Reset everything to original state
                isActive = false;
                resumeGameState();
                resetEveryThing();
            }
        }

        else if (waitingForLogout && type == GigyaEventTypes.Logout)
            {
                waitingForLogout = false;

                // After a successful logout the flow restarts with a fresh login; a failed logout
                // abandons the share.
                if (status == Gigya.SUCCES_STATUS)
                {
                if (DebugMaster.LOGS_LEVEL >= 3)
                {
                    Debug.Log("Logout success");
                }
                    loginWithFbOrTw();
                }
                else
                {
                    isActive = false;
                    resumeGameState();
                    resetEveryThing();
                }
            }

        else if (waitingForPost && type == GigyaEventTypes.PostToWall)
            {
                waitingForPost = false;

            // Success is decided only by the status string; result carries the error details used
            // by onPostResponse.
            onPostResponse(status == Gigya.SUCCES_STATUS, result);
        }
    }

    private void onPostResponse(bool succesfull, object result)
    {
        ChoiceWindow choiceWindow;

        if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
        {
            choiceWindow = AMCore.Instance.hudManager.choiceWindow;
        }

        else
        {
            choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
        }


        // Nulling the indicator ends rotateLoading's loop. The spinner window is then closed and
        // the popup fades out before Close.
        loadingIndicator = null;
        choiceWindow.close();
        fadePicture(false, windowContainer, Close);


        if (succesfull)
        {
            choiceWindow.createChoice(DictionaryDeserializer.GetText("SharingSuccesfull"), 
                DictionaryDeserializer.GetText("Ok"), null, null, null, true);
        }
        else
        {
            // The error code is the first '|'-separated field of the result text; for example,
            // "A|B" gives "A".
            string[] sResult = result.ToString().Split('|');

            string errorCode = string.Empty;

            if (sResult.Length > 0)
            {
                errorCode = sResult[0];
            }
            
            string errorHeader = DictionaryDeserializer.GetText("SharingErrorHeader");

            // Each recognised code picks a localized message prefixed by errorHeader; any other
            // code gets the default message without the header.
            if (errorCode == "403023")
            {
                // No permission.
                DictionaryTextVariable[] replacements = new DictionaryTextVariable[] 
                {
                    new DictionaryTextVariable("provider", GRPCore.Instance.socialNetworkingManager.gigya.loginProvider),
                };
                // The current login provider is substituted into the localized permission message.
                choiceWindow.createChoice(errorHeader + "\n" +  DictionaryDeserializer.GetDynamicText("SharingErrorPermision", replacements), 
                                                                    DictionaryDeserializer.GetText("Ok"), null, null, null,
                                                                    true);
            }

            else
                if (errorCode == "400096")
                {
                if (DebugMaster.LOGS_LEVEL >= 2)
                {
                    Debug.LogWarning("Sharing failed because provider does not support sharing... what?." + "Reasons:\n" + result.ToString());
                }

                // Post Failed: Link Aggregation or link shortening is not supported.
                DictionaryTextVariable[] replacements = new DictionaryTextVariable[] 
                {
                    new DictionaryTextVariable("provider", GRPCore.Instance.socialNetworkingManager.gigya.loginProvider),
                };
                    
                    choiceWindow.createChoice(errorHeader  + "\n" + DictionaryDeserializer.GetDynamicText("SharingErrorProvider", replacements), 
                                                                        DictionaryDeserializer.GetText("Ok"), null, null, null,
                                                                        true);
                }

            else
                    if (errorCode == "400106")
                    {
                        // Network error trying to register post
                    choiceWindow.createChoice(errorHeader + "\n" + DictionaryDeserializer.GetText("SharingErrorNetwork"),
                                                                        DictionaryDeserializer.GetText("Ok"), null, null, null,
                                                                        true);
                    }

                else
                        if (errorCode == "504001" || errorCode == "504002" ||
                            errorCode == "0")
                        {
                        // Timeout.
                    choiceWindow.createChoice(errorHeader + "\n" + DictionaryDeserializer.GetText("SharingErrorTimeout"),
                                                                        DictionaryDeserializer.GetText("Ok"), null, null, null,
                                                                        true); 
                    }

                else
                            if (errorCode == "403024")
                            {
                                // Status update is a duplicate.
                    choiceWindow.createChoice(errorHeader + "\n" + DictionaryDeserializer.GetText("SharingErrorDuplicated"),
                                                                    DictionaryDeserializer.GetText("Ok"), null, null, null,
                                                                    true);
                            }

                            else
                                {
                    choiceWindow.createChoice(DictionaryDeserializer.GetText("SharingErrorDefaultMsg"),
                                        DictionaryDeserializer.GetText("Ok"), null, null, null,
                                        true);
                }
            }
    }

    private void CreateWaitingPopup(string text)
    {
        ChoiceWindow choiceWindow;

        if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
        {
            choiceWindow = AMCore.Instance.hudManager.choiceWindow;
        }

        else
        {
            choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
        }

        // Created with no button texts, so the user cannot dismiss it; onPostResponse closes it.
        choiceWindow.createChoice(text, null, null, null, null, true);

        // The spinner sits 50 units left of the choice window's right edge and slightly above its
        // vertical centre.
        Vector2 postion = new Vector2(choiceWindow.dimensions.x - 50, choiceWindow.dimensions.y / 2 - 20);
        Texture2D tex2d = GRPCore.Instance.textureLoader["raltavel_loader_circle"];

        loadingIndicator = new Element2D();
        loadingIndicator.InitElement2D(postion, tex2d);

        loadingIndicator.width = loadingIndicator.height = 40;

        // The pivot is the centre (20, 20), so the spinner turns in place.
        loadingIndicator.rotationPivot = new Vector2(loadingIndicator.width / 2, loadingIndicator.height / 2);
        choiceWindow.addChild(loadingIndicator);

        StartCoroutine(rotateLoading());
    }

    private IEnumerator rotateLoading()
    {
        while (loadingIndicator != null)
        {  
            // Each frame subtracts rotationSpeed times the frame time, for example about 3.3 at 60
            // fps.
            loadingIndicator.rotation -= Time.deltaTime * rotationSpeed;
            //Now wait till next frame before rotating again.

            yield return new WaitForEndOfFrame();
        }

        StopCoroutine("rotateLoading");
    }

    private void acceptReward(int choice)
    {
        ChoiceWindow choiceWindow;

        if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
        {
            choiceWindow = AMCore.Instance.hudManager.choiceWindow;
        }

        else
        {
            choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
        }

        // Closes whichever choice window is active, regardless of the choice value.
        choiceWindow.close();
    }
    #endregion HANDLERS

    #region Utilities
    /// <summary>
    /// Performs actions when closed
    /// (Frees memory, resets flags, etc.)
    /// </summary>
    private void Close()
    {
        // Runs after the fade-out or on a refused share: clears the flags, resumes game time if it
        // was running, then removes the popup.
        isActive = false;

        waitingForLogin = false;
        waitingForLogout = false;
        waitingForPost = false;

        resumeGameState();
        resetEveryThing();
    }

    /// <summary>
    /// Resumes the game to the state is left at this popup (Paused or started)
    /// </summary>
    private void resumeGameState()
    {
        // A game that was running when the popup opened is resumed; one that was already paused or
        // stopped stays as it is.
        if (timerStatus != GameTimeStatus.pause && timerStatus != GameTimeStatus.stop)
        {
            GameTime.Resume();
        }
    }

    /// <summary>
    /// Delegete massage
    /// </summary>
    public delegate void SimpleHandler();

    /// <summary>
    /// Fades the picture.
    /// </summary>
    public void fadePicture(bool show, Element2D pictureToFade, SimpleHandler CallbackAfterFade = null)
    {
        // Runs as a coroutine on this component, so the callback fires on a later frame, not
        // before this method returns.
        StartCoroutine(showPopupAnimated(show, pictureToFade, CallbackAfterFade));
    }

    /// <summary>
    /// Fades the element in or out that was given as parameter
    /// </summary>
    private IEnumerator showPopupAnimated(bool show, Element2D pictureToFade, SimpleHandler CallbackAfterFade)
    {
        // The fade lasts about half a second. Each frame changes alpha by deltaTime / 0.5, for
        // example about 0.033 at 60 fps, or roughly 30 frames.
        float time = 0.5f;
        pictureToFade.visible = true;

        if (show)
        {
            // Alpha is reset first so the fade starts from transparent; Mathf.Min clamps it so the
            // loop ends exactly at 1.
            pictureToFade.alpha = 0;
            while (pictureToFade.alpha < 1)
            {
                pictureToFade.alpha = Mathf.Min(1, pictureToFade.alpha + Time.deltaTime / time);
                yield return new WaitForEndOfFrame();
            }
        }

        else
        {
            pictureToFade.alpha = 1;
            while (pictureToFade.alpha > 0)
            {
                pictureToFade.alpha = Mathf.Max(0, pictureToFade.alpha - Time.deltaTime / time);
                yield return new WaitForEndOfFrame();
            }

            // The element is hidden once fully transparent, before the callback runs.
            pictureToFade.visible = false;
        }

        if (CallbackAfterFade != null)
        {
            CallbackAfterFade();
        }
    }
    #endregion Utilities

    public void OnDestroy()
    {
        // Matches the subscription in Init, so a destroyed manager stops receiving gigya
        // responses.
        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= OnGigyaResponse;
    }
}
