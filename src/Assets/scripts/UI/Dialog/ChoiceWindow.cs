/*
 * Builds a modal dialog from Element2D children: a translucent full-screen overlay, a three-part
 * background sized to the body text, the rendered body text, and up to two buttons. createChoice
 * rebuilds everything each time and opens the window centred on screen, and
 * setNormalButtonsWithIcon can then replace the buttons with icon buttons. The host passes clicked
 * element names to ButtonPressed, which maps btnRight and btnLeft to the static OnChoiceMade
 * callback, and while visible any other name except the background's to UNDECIDED. Because
 * createChoice and close both clear that shared callback, it must be assigned after createChoice.
 */
using UnityEngine;

public class ChoiceWindow : Element2D
{
	//the delegate
	public static ChoiceEvent OnChoiceMade = null;
	/// <summary>
	/// Kept equal to visible by open and close.
	/// </summary>
	public bool isOpen;
	private Element2D overlay;

    private Element2D btnRight;
    private Element2D btnLeft;

    /// <summary>
    /// Counts the buttons made in the current createChoice call; the layout branches on it.
    /// </summary>
    private int numOfChoices = 0;

    /// <summary>
    /// With no callback assigned, any click closes the window; the flag is cleared on that close.
    /// </summary>
    public bool justAMessage;

    public float margin = 30.0f;
	public Vector2 dimensions = new Vector2(400, 300);
    /// <summary>
    /// The background pieces carry this name, so ButtonPressed does not treat clicks on them as
    /// UNDECIDED.
    /// </summary>
    private string wrapperName = "wrapper";
	/// <summary>
	/// Stored so setNormalButtonsWithIcon can rebuild the buttons with the same labels.
	/// </summary>
	private string leftText = string.Empty;
	private string rightText = string.Empty;
	public ChoiceWindow()
	{
		// A new window starts hidden with no callback.
		InitElement2D(Vector2.zero, null);
        close();
    }
	public void createChoice(string body, string txtBtnLeft = null, string txtBtnRight = null,
							Texture2D btnLeftTexture = null, Texture2D btnRightTexture = null,
							bool yesNoChoice = true, bool centerH = false, bool centerV = false)
	{
        ResetChoiceWindow();

		leftText = txtBtnLeft;
		rightText = txtBtnRight;
		
        // Dialog width comes from the body background, and the text wraps to that width minus both
        // margins, e.g. 500 - 60 = 440.
        dimensions.x = GRPCore.Instance.mainMenuGuiLib.choice_background_body.width;
        int w; int h;

		Texture2D bodyText = GRPCore.Instance.textureUtility.TextToTexture2D(body, out w, out h, ColorHelper.HexToColor("#ffffff"),
			LCFontSize._24, LCFont.Verdana, (int)(dimensions.x - margin * 2), true, true);

		Texture2D btnRightText = null; Texture2D btnLeftText = null;

		overlay = new Element2D();
		overlay.InitElement2D(new Vector2(0, 0), GRPCore.Instance.textureLoader["Black_2X2"]);
		overlay.clickableArea = new Rect(0, 0, Screen.width, Screen.height);
		overlay.width = Screen.width;
		overlay.height = Screen.height;
		overlay.alpha = 0.65f;
		overlay.nameID = "overlay_bg";
		addChild(overlay);

        Element2D wrapper = new Element2D();
		wrapper.InitElement2D(Vector2.zero, null);

        Element2D bgTop = new Element2D();
        bgTop.InitElement2D(Vector2.zero, GRPCore.Instance.mainMenuGuiLib.choice_background_top);

        Element2D bgBody = new Element2D();
		bgBody.InitElement2D(new Vector2(0, GRPCore.Instance.mainMenuGuiLib.choice_background_top.height),
            GRPCore.Instance.mainMenuGuiLib.choice_background_body);
        // Body height is the text height plus one margin, with 80 more when there is a left button
        // label to make room for the buttons.
        bgBody.height = h + margin;
        if (txtBtnLeft != null)
        {
            bgBody.height += 80;
        }
        Element2D bgBottom = new Element2D();
        bgBottom.InitElement2D(new Vector2(0, bgBody.height + bgBody.y),
            GRPCore.Instance.mainMenuGuiLib.choice_background_bottom);
        dimensions.y = bgTop.height + bgBody.height + bgBottom.height;
        addChild(wrapper);
		wrapper.addChild(bgTop);
		wrapper.addChild(bgBody);
		wrapper.addChild(bgBottom);

		Element2D bodyElement = new Element2D();
		bodyElement.InitElement2D(Vector2.zero, bodyText);

        // Each background piece gets the wrapper name.
        foreach (Element2D child in wrapper.children)
		{
            child.nameID = wrapperName;
		}

        // With neither flag the text sits at margin, margin; each centring flag centres on its own
        // axis, e.g. width 500 and text 300 give x 100.
        if (!centerH && !centerV)
		{
			bodyElement.x = bodyElement.y = margin;
		}

		if (centerH)
		{
			bodyElement.x = (dimensions.x - w) / 2;
			if (!centerV)
			{
				bodyElement.y = margin;
			}
		}

		if (centerV)
		{
			bodyElement.y = (dimensions.y - h) / 2;
			if (!centerH)
			{
				bodyElement.x = margin;
			}
		}

		// button right
		if (txtBtnRight != null)
		{
            // Text wraps to the confirm button width and is centred on it; the text child shares
            // the button's name, so a click on the text reports the button.
            btnRightText = GRPCore.Instance.textureUtility.TextToTexture2D(txtBtnRight, out w, out h, ColorHelper.HexToColor("#ffffff"),
				LCFontSize._24, LCFont.Verdana, GRPCore.Instance.mainMenuGuiLib.choice_btn_confirm.width, true, true);
            
			btnRight = new Element2D();
            btnRight.InitElement2D(Vector2.zero, GRPCore.Instance.mainMenuGuiLib.choice_btn_confirm);
            btnRight.nameID = "btnRight";
			Element2D btnRightTextElement = new Element2D();
			btnRightTextElement.InitElement2D(Vector2.zero, btnRightText);
			btnRightTextElement.x = (btnRight.width - w) / 2;
            btnRightTextElement.y = (btnRight.height - h) / 2;
			btnRightTextElement.nameID = btnRight.nameID;
			btnRight.addChild(btnRightTextElement);
            numOfChoices++;
		}

		// button left
		if (txtBtnLeft != null)
		{
            Texture2D bgTexture;
            // The left background depends on yesNoChoice, but the text always wraps to the deny
            // button width.
            if (yesNoChoice)
            {
                bgTexture = GRPCore.Instance.mainMenuGuiLib.choice_btn_deny;
            }
            else
            {
                bgTexture = GRPCore.Instance.mainMenuGuiLib.choice_btn_confirm;
            }
			btnLeftText = GRPCore.Instance.textureUtility.TextToTexture2D(txtBtnLeft, out w, out h, ColorHelper.HexToColor("#ffffff"),
				LCFontSize._24, LCFont.Verdana, GRPCore.Instance.mainMenuGuiLib.choice_btn_deny.width, true, true);
			btnLeft = new Element2D();
			btnLeft.InitElement2D(Vector2.zero, bgTexture);
			btnLeft.nameID = "btnLeft";
			Element2D btnLeftTextElement = new Element2D();
			btnLeftTextElement.InitElement2D(Vector2.zero, btnLeftText);
			btnLeftTextElement.x = (btnLeft.width - w) / 2;
			btnLeftTextElement.y = (btnLeft.height - h) / 2;
			btnLeftTextElement.nameID = btnLeft.nameID;
			btnLeft.addChild(btnLeftTextElement);
            numOfChoices++;
		}

        bool doubleTupleBtn = false;
        // Texture-only buttons are built only when no button label was given.
        if (numOfChoices == 0)
        {
            if (btnRightTexture != null)
            {
                btnRight = new Element2D();
                btnRight.InitElement2D(Vector2.zero, btnRightTexture);
                btnRight.nameID = "btnRight";
                numOfChoices++;
            }
            if (btnLeftTexture != null)
            {
                btnLeft = new Element2D();
                btnLeft.InitElement2D(Vector2.zero, btnLeftTexture);
                btnLeft.nameID = "btnLeft";
                numOfChoices++;
            }

            if(numOfChoices > 0 && btnRightTexture != null)
            {
                doubleTupleBtn = true;
            }
        }

		addChild(bodyElement);

		if (btnRight != null)
		{
			addChild(btnRight);
		}

		if (btnLeft != null)
		{
			addChild(btnLeft);
		}

			// A single left button is centred at the bottom; two buttons go to the bottom corners.
			if (numOfChoices == 1 && btnLeft != null)
			{
				btnLeft.x = (dimensions.x - btnLeft.width) / 2;
				btnLeft.y = dimensions.y - btnLeft.height - margin;
			}

            if (numOfChoices > 1 && btnLeft != null && btnRight != null)
			{
				btnLeft.x = margin;
				btnLeft.y = dimensions.y - btnLeft.height - margin;

				btnRight.x = dimensions.x - btnRight.width - margin;
				btnRight.y = dimensions.y - btnRight.height - margin;

                if (doubleTupleBtn)
	            {
	                // Here h is the height of the body text, because no button text was measured;
	                // the body grows by 210 and the buttons move to fixed positions x 0 and 255, y
	                // 40.
	                bgBody.height = h + margin + 210;
	                bgBottom.y = bgBody.height + bgBody.y;
	                dimensions.y = bgTop.height + bgBody.height + bgBottom.height;
	                
	                btnLeft.x = 0;
	                btnRight.x = 250 + 5;
	                btnLeft.y = btnRight.y = 40;
	            }
                
			}
        x = (Screen.width - dimensions.x) / 2;
		y = (Screen.height - dimensions.y) / 2;
		// The overlay is a child of this window, so offsetting it by minus the window position
		// places it at screen 0,0.
		overlay.x = -x;
		overlay.y = -y;
		open();
	}

    /// <summary>
    /// Needs createChoice to have run first, because it uses the stored texts and dimensions; the
    /// icons sit spacing px from each button's left edge and are vertically centred.
    /// </summary>
    public void setNormalButtonsWithIcon(Texture2D leftIcon, Texture2D rightIcon, int spacing)
    {
        // remove allready added buttons
        if (btnLeft != null && contains(btnLeft))
		    removeChild(btnLeft, false);
        if (btnRight != null && contains(btnRight))
            removeChild(btnRight, false);

		// create new buttons to replace the old ones
        btnLeft = new Button(leftText, false, Vector2.zero, "btnLeft", -1, spacing);
        btnRight = new Button(rightText, false, Vector2.zero, "btnRight", -1, spacing);
        
        // add icons on buttons left and right in the choice window
        Element2D btnLeftIcon = new Element2D();
        btnLeftIcon.InitElement2D(new Vector2(spacing, btnLeft.maxHeight / 2 - leftIcon.height / 2), leftIcon);
        btnLeft.addChild(btnLeftIcon);

        Element2D btnRightIcon = new Element2D();
        btnRightIcon.InitElement2D(new Vector2(spacing, btnRight.maxHeight / 2 - rightIcon.height / 2), rightIcon);
        btnRight.addChild(btnRightIcon);

        float y = dimensions.y - spacing;
        
        // align buttons left and right in the choice window
        btnLeft.x = margin / 2;
		btnRight.x = dimensions.x - btnRight.maxWidth - margin / 2;
		btnLeft.y = btnRight.y = y;
        
        // add buttons to stage
        addChild(btnLeft);
        addChild(btnRight);

        // sleight trick for 1.5 release - button pressed won't work otherwise if one of the
        // buttons is pressed (it will be registered as the overlay layer which causes ButtonPressed()
        // to fire with the name/nameID param as overlay_bg which is not what this class is listener for)
        btnLeftIcon.nameID = btnLeft.nameID = "btnLeft";
        btnRightIcon.nameID = btnRight.nameID = "btnRight";
    }
	/// <summary>
	/// Clears the callback too, which is why it must be assigned after createChoice.
	/// </summary>
	private void ResetChoiceWindow()
	{
		removeAllChildren(false);
		OnChoiceMade = null;
		numOfChoices = 0;
		btnLeft = null;
		btnRight = null;
	}
    public void open()
    {
        visible = isOpen = true;
    }
    public void close()
    {
        visible = isOpen = false;
        OnChoiceMade = null;
    }
    /// <summary>
    /// With a callback, names map to RIGHT, LEFT or UNDECIDED; without one, only a button name or
    /// justAMessage closes the window.
    /// </summary>
    public void ButtonPressed(string btnName)
    {
		if (OnChoiceMade != null )
		{
			if (btnName == "btnRight")
			{
				OnChoiceMade(ButtonIndex.RIGHT);
			}
			else if (btnName == "btnLeft")
			{
				OnChoiceMade(ButtonIndex.LEFT);
			}
			else if (visible && btnName != wrapperName)
			{
				OnChoiceMade(ButtonIndex.UNDECIDED);
			}
        }
        else if (btnName == "btnRight" || btnName == "btnLeft" || justAMessage)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning("No delegate added to choiceWindow invoking auto close on button press");

            justAMessage = false;
            close();
        }
    }
}
