/*
 * Builds the in-game top bar: background strips, the credit balance drawn as a texture, a
 * login/avatar button, a game speed toggle, a checklist expander and an objective bar, all created
 * and attached in the constructor. The constructor also subscribes to credit, game time, game
 * layer and social login events, and Dispose removes the handlers for all but the world-populated
 * one. Credit changes arrive through OnCreditsChanged, which either shows an indicator at once or
 * merges amounts per change type into a pending stack. The public update method, called from
 * outside, flushes expired stacks into indicators, plays a sound, advances the visible indicators
 * and retires finished ones. Clicks reach this class through handleClick, which looks only at the
 * button name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Topbar : Element2D
{
    private Element2D _background;
    private Element2D _backgroundMoney;
    private Element2D _backgroundProgress;
    private Element2D _backgroundAdvisor;
    public Element2D _butExpand;
    private Element2D _moneyIcon;
    private Element2D _raltavelLogo;

    /// <summary>
    /// Parent of every MoneyChangeIndicator; it is added first in the constructor, and removing an
    /// indicator means detaching it here as well as from moneyIndicators.
    /// </summary>
    private Element2D _moneyChangeHolder;

    /// <summary>
    /// This contains the credit amount
    /// </summary>
    private Element2D _moneyHolder;

    private Element2D _changedMoney;


    private Element2D _changedMoneyContainer;


    private Element2D _loginButton;
    private Element2D _gameSpeedButton;
    private Element2D _settingsButton;

    private bool _playing;
    private float _currentTime;
    private float _durationMessage;
    private bool _blink;
    private bool _showChangeMoney;
    private float _moneyTimer;

    private const int SPEED_STOP = 0;
    private const int SPEED_PLAY = 2;
    private const int SPEED_FASTFORWARD = 5;
    private int _normalSpeed = 25;
    private int _playSpeed = SPEED_PLAY;

    public ObjectiveBar objectiveBar;

    /// <summary>
    /// Lowest y the expander button may take; update clamps to it.
    /// </summary>
    private float expanderPos = 38;

    /// <summary>
    /// Only the first this-many entries of moneyIndicators are advanced in each
    /// UpdateCreditsIndicators pass.
    /// </summary>
    public int maxMoneyBadges = 5;

    /// <summary>
    /// In seconds before the money balance will start stacking.
    /// </summary>
    private float waitForStartStacking = 1.25f;

    /// <summary>
    /// The amount of seconds to wait before the toplabel gets created, while the player keeps collecting credits (actual gameplay)
    /// </summary>
    private float waitWhileStacking = 5f;

    /// <summary>
    ///The max time for the top label to show when there is a stack.
    /// </summary>
    private float maxStackLifetime = 7f;

    /// <summary>
    /// A collection for collecting ChangeCredits calls per time period. The money to add will be stacked, as to avoid having lots of 
    /// changecredit indicators at the same time.
    /// </summary>
    private Dictionary<ChangeCreditsType, ChangeCreditsStack> changeCreditsStacks = new Dictionary<ChangeCreditsType, ChangeCreditsStack>();

    /// <summary>
    /// Material for the avatar image on the login button, loaded once in the constructor and reused
    /// for every thumbnail.
    /// </summary>
    private Material maskMaterial;

    /// <summary>
    /// Indicators in creation order. Index i is passed to indicator.update, and an entry is removed
    /// once it stops animating.
    /// </summary>
    public List<MoneyChangeIndicator> moneyIndicators = new List<MoneyChangeIndicator>();

    public Topbar() : base()
    {
        maskMaterial = Resources.Load<Material>( "Materials/GuiLoginMaskIngame" );

        InitElement2D(Vector2.zero, null);

        _moneyChangeHolder = new Element2D();
        _moneyChangeHolder.InitElement2D(new Vector2( 0, 0 ), null);
       
        //setup background image
        _background = new Element2D();
        // The full-width strip is sized to Screen.width once, at construction, so later resolution
        // changes do not resize it.
        _background.InitElement2D( new Vector2( 0, 0 ), GRPCore.Instance.textureLoader[ "top_body" ]);
        _background.width = (int)Screen.width;
        _background.nameID = "topBackground";

        _backgroundMoney = new Element2D();
        _backgroundMoney.InitElement2D( new Vector2( 0, 0 ), GRPCore.Instance.textureLoader[ "top_geld" ] );
        _backgroundMoney.nameID = "topBackgroundMoney";

        _moneyIcon = new Element2D();
        _moneyIcon.InitElement2D( new Vector2( 85, 8 ), GRPCore.Instance.textureLoader[ "RALTAVEL_credits" ] );
        _moneyIcon.nameID = "topMoneyIcon";

        _backgroundAdvisor = new Element2D();
        // Right-aligned: x is the screen width minus the advisor texture width, so its right edge
        // meets the screen edge.
        _backgroundAdvisor.InitElement2D(
           new Vector2( Screen.width - GRPCore.Instance.textureLoader[ "top_advisor" ].width, 0 ),
           GRPCore.Instance.textureLoader[ "top_advisor" ]
       );
        _backgroundAdvisor.nameID = "topBackground";

        _backgroundProgress = new Element2D();
        // Sits directly left of the advisor block, 77 by 47 px, using a small white texture
        // stretched to that size; the objective bar is built on this element.
        _backgroundProgress.InitElement2D(
                new Vector2( Screen.width - GRPCore.Instance.textureLoader[ "top_advisor" ].width - 77, 0 ),
                GRPCore.Instance.textureLoader[ "White_2X2" ]
            );
        _backgroundProgress.width = 77;
        _backgroundProgress.height = 47;
        _backgroundProgress.nameID = "topBackground";

        _gameSpeedButton = new Element2D();
        // Placed 25 px left of the progress block, with its clickable area enlarged so the small
        // button is easier to hit.
        _gameSpeedButton.InitElement2D( new Vector2( _backgroundProgress.x - 25, 0 ), GRPCore.Instance.textureLoader[ "btn_toggle_play" ] );
        _gameSpeedButton.nameID = "topbar_gameSpeed";
        _gameSpeedButton.EnlargeClickableArea(30, 30);

        var cog = new Element2D();
        cog.InitElement2D(new Vector2(0, 0), GRPCore.Instance.textureLoader["main_advisor"]);
        cog.nameID = "SP_cog";
        _backgroundAdvisor.addChild(cog);

        var gear = GRPCore.Instance.textureLoader[ "btn_menu_gear" ];
        Element2D gearChild = new Element2D();
        gearChild.InitElement2D(new Vector2(50, 80 - gear.height / 2 ), gear);
        // The gear reuses the cog's nameID, so a click on either one reports the same name.
        gearChild.nameID = cog.nameID;
        _backgroundAdvisor.addChild(gearChild);

        _moneyHolder = new Element2D();
        _moneyHolder.nameID = "topLabelMoney";

        _raltavelLogo = new Element2D();
        _raltavelLogo.InitElement2D( new Vector2( 220, 0 ), AMCore.Instance.libraries.interfaceGUI.top_btn_logo_dark );

        _butExpand = new Element2D();
        Texture2D expTex = GRPCore.Instance.textureLoader[ "btn_menu_uitklap" ];
        _butExpand.InitElement2D( new Vector2( 0, 0 + expanderPos ), expTex );
        _butExpand.x = Screen.width / 2;
        // The clickable rect extends 15 px past every edge of the expander texture.
        _butExpand.clickableArea = new Rect( -15, -15, _butExpand.width + 30, _butExpand.height + 30);
        _butExpand.nameID = "openCloseChecklist";

        _loginButton = new Element2D();
        List<FlattenTextureData> newData = new List<FlattenTextureData>();

        Texture2D bgTex = GRPCore.Instance.textureLoader[ "interface_login_avatar" ];
        newData.Add( new FlattenTextureData( 0, 0, bgTex ) );
        // Localized login text is drawn over the avatar background, 9 px left of and 6 px below
        // the centre, and flattened into one texture in the next step.
        newData.Add( new FlattenTextureData( 
                bgTex.width / 2 - 9, 
                bgTex.height / 2 + 6,
                DictionaryDeserializer.GetText("LoginButton", true),
                Color.white,
                LCFont.Noa,
                LCFontSize._20,
                TextAnchor.MiddleCenter
            ) 
        );

        Texture2D loginTexture = GRPCore.Instance.textureUtility.FlattenTexture(bgTex.width, bgTex.height, newData.ToArray());

        _loginButton.InitElement2D( new Vector2( 0, 0), loginTexture);
        _loginButton.nameID = "topbar_login";

        objectiveBar = new ObjectiveBar( _backgroundProgress );

		// Add elements to see them
        addChild( _moneyChangeHolder );
        addChild( _background );
        _backgroundMoney.addChild( _moneyIcon );

        // The first balance drawing waits until the world is populated. If it is not yet,
        // OnWorldPopulated draws it and unsubscribes itself.
        if ( AMCore.Instance.worldPopulator.IsComplete )
        {
            showCurrentMoney();
        }
        else
        {
            AMCore.Instance.worldPopulator.OnWorldPopulated += OnWorldPopulated;
        }
        
        addChild( _raltavelLogo );
        addChild( _backgroundMoney );
        addChild( _backgroundAdvisor );
        addChild( _backgroundProgress );
        _background.addChild( objectiveBar );
        addChild( _butExpand );
        addChild( _loginButton );
        addChild( _gameSpeedButton );

        AMCore.Instance.inventoryData.OnCreditsChanged += OnCreditsChanged;
        GameTime.OnGameTimeChange += onGameTimeChange;
        AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnGameLayerCompleet;

        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += OnGigyaResponse;

        // Covers a session that is already logged in before this bar exists; later logins arrive
        // through OnGigyaResponse.
        if ( GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn )
        {
            LoadThumbnail();
        }
    }

    public override void Dispose(bool unloadAllResources = false)
    {
        // Removes the handlers added in the constructor. Inventory data and the layer manager are
        // checked for null first, and their handlers are left alone when they are null.
        base.Dispose( unloadAllResources );

        if ( AMCore.Instance.inventoryData != null )
        {
            AMCore.Instance.inventoryData.OnCreditsChanged -= OnCreditsChanged;
        }

        GameTime.OnGameTimeChange -= onGameTimeChange;

        if ( AMCore.Instance.gameLayerManager != null )
        {
            AMCore.Instance.gameLayerManager.OnChangeLayerComplete -= OnGameLayerCompleet;
        }

        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= OnGigyaResponse;
    }

    private void OnGigyaResponse( GigyaEventTypes type, string status, object result )
    {
        // A failed response is ignored for every event type, so the avatar stays as it was.
        if ( status == Gigya.FAILED_STATUS)
        {
            return;
        }

        if ( type == GigyaEventTypes.AutoLogin || type == GigyaEventTypes.Login )
        {
            LoadThumbnail();
        }
        else if ( type == GigyaEventTypes.Logout )
        {
            RemoveThumbnail();
        }
    }

    /// <summary>
    /// Shows the default avatar and then attempts to load the player's profile picture.
    /// </summary>
    private void LoadThumbnail()
    {
        // The default avatar is added synchronously before the profile picture is requested. Each
        // call to OnThumbnailLoaded adds another child, so both stay under the login button until
        // RemoveThumbnail clears them.
        OnThumbnailLoaded( GRPCore.Instance.textureLoader[ "Ava_inlog" ], string.Empty ); // Set basic background for avatar.

        string thumbUrl = GRPCore.Instance.socialNetworkingManager.gigya.user["photoURL"].ToString();

        GRPCore.Instance.socialNetworkingManager.gigya.LoadProfilePicture(
            thumbUrl,
            OnThumbnailLoaded,
            string.Empty
            );
    }

    private void RemoveThumbnail()
    {
        // Clears every avatar child added by OnThumbnailLoaded, leaving the flattened login
        // texture on the button itself.
        _loginButton.removeAllChildren( false );
    }


    private void OnThumbnailLoaded(Texture2D texture, string uid)
    {
        // The profile picture can finish loading after this bar has been disposed, so that late
        // callback is dropped here.
        if (isDisposed)
        {
            return;
        }

        if ( texture == null || _loginButton == null || AMCore.Instance.hudManager == null )
        {
            return;
        }

        Element2D ava = new Element2D();
        ava.InitElement2D(
            new Vector2( _loginButton.x, _loginButton.y ),
            texture
            );
        // The avatar is made square, using the larger of the button's width and height.
        ava.width = ava.height = Mathf.Max( _loginButton.width, _loginButton.height );
        // An empty rect gives the avatar no clickable area of its own.
        ava.clickableArea = new Rect();
        ava.material = maskMaterial;

        _loginButton.addChild( ava );
    }

    private void OnGameLayerCompleet(GameLayerType currentGameLayer)
    {
        if (_gameSpeedButton != null) 
        {
            // In the twoD and airport layers the toggle is always greyed. Otherwise its icon
            // follows the current speed, and any other time status leaves the texture unchanged.
            if (currentGameLayer == GameLayerType.twoD || currentGameLayer == GameLayerType.airport)
            {
                _gameSpeedButton.texture = GRPCore.Instance.textureLoader["btn_toggle_play_grey"];
            }
            else if(GameTime.CurrentTimeStatus == GameTimeStatus.speedNormal)
            {
                _gameSpeedButton.texture = GRPCore.Instance.textureLoader["btn_toggle_play"];
            }
            else if (GameTime.CurrentTimeStatus == GameTimeStatus.speedFast)
            {
                _gameSpeedButton.texture = GRPCore.Instance.textureLoader["btn_toggle_fastforward"];
            }
        }
    }
    private void OnWorldPopulated(object sender)
    {
        AMCore.Instance.worldPopulator.OnWorldPopulated -= OnWorldPopulated;
        showCurrentMoney();
    }

    public void ShowOnlyMoney(bool val)
    {        
        // The money background is set visible for both values of val. The login button and the
        // indicator holder are not touched here.
        _backgroundMoney.visible = true;
        _background.visible = !val;
        _backgroundProgress.visible = !val;
        _backgroundAdvisor.visible = !val;
        _raltavelLogo.visible = !val;
        _butExpand.visible = !val;
        objectiveBar.visible = !val;
        _gameSpeedButton.visible = !val;
    }

    /// <summary>
    /// Adds a comma every three digits, working from the right. For 1234567 the digits are walked
    /// 7,6,5 then a comma, 4,3,2 then a comma, 1, giving "1,234,567". For -1234 the leading '-'
    /// char is skipped by beginOffset, "1,234" is built, and the sign is added back.
    /// </summary>
    private string moneyToString(int money) 
    {
        string result = string.Empty;

        const int SEPARATE_EVERY = 3;
        int currentNum = 0;

        int beginOffset = 0;
        char[] chars = money.ToString().ToCharArray();
            
        if(money < 0)
        {
            beginOffset = 1;
        }

        for(int i = chars.Length - 1; i >= beginOffset; i--)
        {
            // A comma goes in only before a fourth, seventh, ... digit, so no leading comma
            // appears. For 123456, the counter reaches 3 only when digit '3' is reached, never
            // after the last '1'.
            if(currentNum == SEPARATE_EVERY) 
            {
                result =  "," + result;
                currentNum = 0;
            }

            result =  chars[i] + result;
            currentNum++;
        }

        if(money < 0)
        {
            result = "-" + result;
        }

        return result;
    }

    /// <summary>
    /// Parses the player credit amount in the topmenu to a texture.
    /// </summary>
    private void showCurrentMoney()
    {
        int textureWidth = 0;
        int textureHeight = 0;

        string txt = moneyToString(AMCore.Instance.inventoryData.Credits);
        Texture2D tex = GRPCore.Instance.textureUtility.TextToTexture2D
            (txt, out textureWidth, out textureHeight, ColorHelper.HexToColor("#e37222"), LCFontSize._24, LCFont.Noa, -1, true, true);

        // The balance texture is rebuilt from the current credits on every call, so the element is
        // re-initialised with the new image.
        _moneyHolder.InitElement2D( Vector2.zero, tex );
   
        _moneyHolder.clickableArea = new Rect( _moneyHolder.clickableArea.x, _moneyHolder.clickableArea.y, textureWidth, _moneyHolder.clickableArea.height );

        _moneyHolder.y = 10f;        
        // Right-aligns the text so it ends at x = 235 inside the money background; an 80 px wide
        // balance is placed at x = 155.
        _moneyHolder.x = 235 - textureWidth;

        // Detaching first keeps the holder from being added to the money background twice when the
        // balance is redrawn.
        if (_backgroundMoney.contains(_moneyHolder))
        {
            _backgroundMoney.removeChild(_moneyHolder, false);
        }

        _backgroundMoney.addChild( _moneyHolder );
    }

    public bool handleClick(string buttonName)
    {
        var clickHandled = false;

        if ( buttonName == "topbar_login" )
        {
            clickHandled = true;

            // When logged out, a click starts a login. In the editor only a warning is shown, and
            // when offline a warning is shown and the method returns false even though the click
            // was recognised.
            if (!GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
            {
                if (Application.isEditor)
                {
                    AMCore.Instance.hudManager.createWarningPopup("You can't log in when in the editor.");
                }
                else
                {
                    if (!InternetConnectivityChecker.InternetReachable)
                    {
                        AMCore.Instance.hudManager.createWarningPopup(DictionaryDeserializer.GetText("NotConnectedMainMenu", true));
                        return false;
                    }

                    AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Login", "Game UI");
                    GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(
                        GigyaEventTypes.Login,
                        new[] { Gigya.PROVIDERS, DictionaryDeserializer.GetText("SocialLoginTitle", true) }
                        );
                }
            }
            else
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Logout", "Game UI");

                AMCore.Instance.hudManager.choiceWindow.createChoice(
                    DictionaryDeserializer.GetText("LogoutChoiceMsg", true),
                    DictionaryDeserializer.GetText("Yes", true),
                    DictionaryDeserializer.GetText("No", true)
                    );

                // Subscribes to the static choice event for each click that opens the logout
                // dialog. logoutChoice unsubscribes only for choices 1 and 2.
                ChoiceWindow.OnChoiceMade += logoutChoice;
            }
        }
        else if ( buttonName == "topbar_gameSpeed" )
        {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Change game speed");
            clickHandled = true;
            ChangeGamespeed();
        }

        return clickHandled;
    }

    private void logoutChoice(int choice)
    {
        switch (choice)
        {
            // Choice 1 sends the logout event and then closes the dialog; choice 2 only closes it.
            // Any other value leaves the window open and the handler subscribed.
            case 1:
                GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(
                     GigyaEventTypes.Logout,
                     false, 60f, new string[0]);
                AMCore.Instance.hudManager.choiceWindow.close();
                ChoiceWindow.OnChoiceMade -= logoutChoice;
                break;
            case 2:
                AMCore.Instance.hudManager.choiceWindow.close();
                ChoiceWindow.OnChoiceMade -= logoutChoice;
                break;
        }
    }

    private void ChangeGamespeed()
    {
        // Speed changes are ignored only in the airport layer. In twoD the button is greyed by
        // OnGameLayerCompleet but still reaches the code below.
        if ( AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport )
        {
            return;
        }

        // Normal and play both switch to fast forward, and fast switches back to normal, so the
        // button alternates between two states. Any other status does nothing.
        if ( GameTime.CurrentTimeStatus == GameTimeStatus.speedNormal || GameTime.CurrentTimeStatus == GameTimeStatus.play )
        {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Change game speed", "Fast forward");
            GameTime.SetFastForward();
            _gameSpeedButton.texture = GRPCore.Instance.textureLoader[ "btn_toggle_fastforward" ];
            GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "FastForwardButton", 0.3f);
        }
        else if ( GameTime.CurrentTimeStatus == GameTimeStatus.speedFast )
        {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Change game speed", "Normal");
            GameTime.SetNormal();
            _gameSpeedButton.texture = GRPCore.Instance.textureLoader[ "btn_toggle_play" ];
            GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "PlayButton", 0.3f);
        }
    }

    public void update()
    {
        // The expander follows the checklist's bottom edge plus 20 px. For a checklist at y = -200
        // with height 100 this gives -80, which the next check raises to 38.
        _butExpand.y = AMCore.Instance.hudManager.checklist.y + AMCore.Instance.hudManager.checklist._height + 20;

        if ( _butExpand.y < expanderPos )
        {
            _butExpand.y = expanderPos;
        }

        UpdateCreditsIndicators();       
    }

    private void UpdateCreditsIndicators()
    {
        // Real time since startup, so the stacking windows below are measured in real seconds
        // rather than game time.
        float timeStamp = Time.realtimeSinceStartup;

        List<ChangeCreditsType> removeStacks = new List<ChangeCreditsType>();

        foreach ( KeyValuePair<ChangeCreditsType, ChangeCreditsStack> pair in changeCreditsStacks )
        {
            ChangeCreditsStack stack = pair.Value;
            // A single pending change (isStack false) is flushed 1.25 s after it arrived. Once a
            // second change of the same type has merged into it, the window becomes 5 s after the
            // latest change. With changes at t = 0 and t = 1, the stack flushes just after t = 6.
            bool hasStoppedStacking = ( timeStamp - stack.sessionTimeStamp > ( stack.isStack ? waitWhileStacking : waitForStartStacking ) );
            // This caps a stack's life whatever its activity. Changes arriving every second would
            // keep resetting the 5 s window, but the stack is still flushed just after 7 s from
            // its first change.
            bool hasOverstayed = ( timeStamp - stack.startTimeStamp > maxStackLifetime );

            if ( !hasOverstayed && !hasStoppedStacking )
            {
                continue;
            }
             
            // The indicator is created even when merged amounts cancelled out to zero, for example
            // +5 then -5; in that case only the sound below is skipped.
            CreateMoneyIndicator( stack.value, pair.Key, stack.isStack );
          
            // Stack done, play prompt
            if ( stack.value != 0 )
            {
                if ( stack.value > 0 )
                {
                    GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "MoneyAdded", 0.4f);
                }
                else if ( AMCore.Instance.inventoryData.Credits <= 0 )
                {
                    GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "NoMoney", 0.4f);
                }
                else
                {
                    GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "MoneyRemoved", 0.4f);
                }
            }

            // Keys are collected and removed after the loop, because removing entries from a
            // Dictionary while enumerating it throws.
            removeStacks.Add( pair.Key );
        }

        if ( removeStacks.Count > 0 )
        {
            foreach ( ChangeCreditsType type in removeStacks )
            {
                changeCreditsStacks.Remove( type );
            }
        }

        if ( moneyIndicators.Count > 0 )
        {
            // Caps the pass at maxMoneyBadges: with 8 indicators and the default 5, only indices 0
            // to 4 are advanced this frame.
            int totalCredits = maxMoneyBadges;

            if ( moneyIndicators.Count < totalCredits )
            {
                totalCredits = moneyIndicators.Count;
            }

            for ( int i = 0; i < totalCredits; i++ )
            {
                MoneyChangeIndicator indicator = moneyIndicators[ i ];

                if ( indicator.animating )
                {
                    indicator.update( i );
                }
                else
                {
                    // At most one finished indicator is retired per call; the break also stops the
                    // loop from reading indices shifted by the removal, and the remaining entries
                    // continue on the next call.
                    moneyIndicators.Remove( indicator );
                    _moneyChangeHolder.removeChild( indicator, false );
                    indicator.Destroy();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Collects calls for ChangeCredits in the Topbar's stack collection.
    /// </summary>
    private void OnCreditsChanged( InventoryData sender, int amount, ChangeCreditsType type )
    {
        if ( amount == 0 )
        {
            return;
        }

        // Query and reward changes skip stacking and show an indicator at once, with isStack
        // false. Every other type keeps at most one pending stack per type.
        if ( type == ChangeCreditsType.query || type == ChangeCreditsType.reward )
        {
            CreateMoneyIndicator( amount, type, false );
        }
        else
        {
            if ( !changeCreditsStacks.ContainsKey( type ) )
            {
                changeCreditsStacks.Add( type, new ChangeCreditsStack( Time.realtimeSinceStartup, amount ) );
            }
            else
            {
                // ChangeCreditsStack is a class, so the instance read from the dictionary is
                // updated in place and no write-back is needed.
                ChangeCreditsStack stack = changeCreditsStacks[ type ];
                stack.isStack = true;
                stack.sessionTimeStamp = Time.realtimeSinceStartup;

                // If adding two positive ints gives zero or less, the sum has wrapped past
                // int.MaxValue, so this amount is dropped and the stack keeps its old value. For
                // example, a stack of 2147483000 plus 1000 wraps negative.
                if ( stack.value > 0 && amount > 0 && stack.value + amount <= 0 )
                {
                    if ( DebugMaster.LOGS_LEVEL >= 2 )
                    {
                        Debug.LogWarning( "Overflowon stack (stack: " + stack.value + ", amount: " + amount + ", total: " + ( amount + stack.value).ToString() + ") Not adding " + amount );
                    }
                }
                else if ( stack.value < 0 && amount < 0 && stack.value + amount >= 0 )
                {
                    if ( DebugMaster.LOGS_LEVEL >= 2 )
                    {
                        Debug.LogWarning( "Underflow on stack (stack: " + stack.value + ", amount: " + amount + ", total: " + ( amount + stack.value ).ToString() + ") Not adding " + amount );
                    }
                }
                else
                {
                    stack.value += amount;
                }
            }
        }
    }

    private void CreateMoneyIndicator(int amount, ChangeCreditsType type, bool isStack)
    {
        // The integer division happens before the float cast, so the multiplier is max(1, Count /
        // 8): 0 to 15 existing indicators give 1, 16 to 23 give 2, and 24 give 3.
        var indicatorSpeedMultiplier = Mathf.Max(1, (int) Math.Ceiling((float)(moneyIndicators.Count / 8)));
        var indicator = new MoneyChangeIndicator(amount, type, isStack, indicatorSpeedMultiplier);

        moneyIndicators.Add(indicator);

        _moneyChangeHolder.addChild(indicator);

        // The balance texture is redrawn each time an indicator appears, so the displayed total
        // catches up when the change is shown.
        showCurrentMoney();
    }

    /// <summary>
    /// Returns the backgroundMoney and moneychange holder elements together in an array to be used by THUDManager to
    /// determine whether these elements were clicked.
    /// </summary>
    public Element2D[] moneyContainer
        {
            get
            {
                // A new array is allocated on every read.
                return new Element2D[] { _backgroundMoney, _moneyChangeHolder };
            }
        }

    public void onGameTimeChange( GameTimeStatus status )
    {
    }

    /// <summary>
    /// Destroys every indicator and empties both the holder and the list. Pending entries in
    /// changeCreditsStacks are kept, so they can still produce indicators on a later update.
    /// </summary>
    internal void clearAllMoneyIndicators()
    {
        foreach (MoneyChangeIndicator item in moneyIndicators)
        {
            item.Destroy();
        }
        _moneyChangeHolder.removeAllChildren(false);
        moneyIndicators.Clear();
    }

    /// <summary>
    /// One pending batch of credit changes for a single change type. startTimeStamp is fixed at
    /// creation for the lifetime cap, while sessionTimeStamp moves with each merged change.
    /// </summary>
    private class ChangeCreditsStack
    {
        public float startTimeStamp;
        public float sessionTimeStamp;
        public bool isStack = false;

        public int value;

        public ChangeCreditsStack( float startTimeStamp, int startValue )
        {
            // Both timestamps start equal; OnCreditsChanged later advances only sessionTimeStamp
            // and sets isStack.
            this.sessionTimeStamp = this.startTimeStamp = startTimeStamp;
            this.value = startValue;
        }
    }
}
