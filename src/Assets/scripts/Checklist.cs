/*
 * Builds and drives the slide-down checklist panel that shows the current objective's
 * subobjectives with tick marks. In free-to-play mode without an active bankruptcy, it shows a
 * button to buy the next year instead. The constructor builds the nested Element2D layers once.
 * initSubobjectives rebuilds the rows and buttons for each new Objective, and setBackgroundHeight
 * stretches the background and click overlay to the resulting _height. Clicks arrive as nameID
 * strings in handleClick, which toggles the panel or calls into the objective manager. open and
 * close only set a target y, and update moves the panel one step toward it per call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalteVex.Garvavik;

public class Checklist : Element2D{

	/// <summary>
	/// Holds the buy button or the reward and timeline buttons. It is a direct child of this
	/// element, not of _checklist, so setContainerNames never renames it.
	/// </summary>
	private Element2D _container;
	private Element2D _header;
	/// <summary>
	/// Parent of the background slices, item rows, click overlay and, when shown, the advisor
	/// buttons; setContainerNames renames its children.
	/// </summary>
	private Element2D _checklist;
	private Element2D _itemContainer;

	/// <summary>
	/// Holds only the tick images, one per subobjective in the same order as _subs, so
	/// updateCheckboxes can toggle checkboxes[i] for _subs[i].
	/// </summary>
	private List<Element2D> checkboxes = new List<Element2D>();
	private Element2D buyButton;

	private Element2D _checklist_bg_middle;
	private Element2D _checklist_bg_bottom;
	private Element2D _overlay;
	private Element2D advisorButtons;

	private List<SubObjective> _subs;

	private int _objectiveID;
	/// <summary>
	/// Copied from the objective in makeBuyButtons and compared with the player's credits in
	/// handleClick.
	/// </summary>
	private int priceToBuyThisYear;

	public bool isOpen = false;

	/// <summary>
	/// The y the panel slides toward: 40 when open, and minus the overlay height when closed, which
	/// moves the panel up by its full height.
	/// </summary>
	private float targetPosY;
	private float prevPosX;
	/// <summary>
	/// The y after the previous step; update snaps to the target when a step leaves y unchanged.
	/// </summary>
	private float prevPosY;

	/// <summary>
	/// _width is the full background width, set once in the constructor. _height is the content
	/// height, rebuilt by initSubobjectives and extended by makeBuyButtons or setObjectiveDone.
	/// </summary>
	public float _width;
	public float _height;

	/// <summary>
	/// Reset to false for each new objective and set to true by setObjectiveDone.
	/// </summary>
	public bool objectiveDone = false;
	public bool endIsReached = false;	//nieuwe objective kan niet meer komen omdat het einde bereikt is.

	private Objective relatedObjective;
	/// <summary>
	/// Lets initSubobjectives skip the new-objective sound on its first call only.
	/// </summary>
	private bool firstTimeDone = false;

	/// <summary>
	/// Builds the fixed layer tree once; the rows and buttons are added later by initSubobjectives.
	/// </summary>
	public Checklist()
	{
		//Load all assets and add them as child.
		InitElement2D (Vector2.zero, null);

		// add Header
		_header = new Element2D ();
		_header.InitElement2D(Vector2.zero, null);
		addChild (_header);

		//make checklist element
		_checklist = new Element2D ();
		_checklist.InitElement2D(Vector2.zero, null);
		addChild (_checklist);

		//Add background middle checklist
		_checklist_bg_middle = new Element2D ();
		_checklist_bg_middle.InitElement2D (Vector2.zero, null);
		_checklist.addChild (_checklist_bg_middle);

		Element2D checklist_bg_middle_left = new Element2D();
		checklist_bg_middle_left.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["main_menu_uitklap_body_left"]);
		_checklist_bg_middle.addChild(checklist_bg_middle_left);

		Element2D checklist_bg_middle_middle = new Element2D();
		checklist_bg_middle_middle.InitElement2D(new Vector2(checklist_bg_middle_left.width, 0), GRPCore.Instance.textureLoader["main_menu_uitklap_body_middle"]);
		// The middle slice fills 65% of the screen width minus both edge slices. For example, a
		// 1280 px screen with 20 px edges gives 832 - 40 = 792 px.
		checklist_bg_middle_middle.width =  Screen.width * 0.65f - checklist_bg_middle_left.width * 2;
		_checklist_bg_middle.addChild(checklist_bg_middle_middle);

		Element2D checklist_bg_middle_right = new Element2D();
		checklist_bg_middle_right.InitElement2D(new Vector2(checklist_bg_middle_middle.x + checklist_bg_middle_middle.width, 0), GRPCore.Instance.textureLoader["main_menu_uitklap_body_right"]);
		_checklist_bg_middle.addChild(checklist_bg_middle_right);

		//Add background bottom checklist
		_checklist_bg_bottom= new Element2D ();
		_checklist_bg_bottom.InitElement2D (Vector2.zero, null);
		// _width is the sum of the three middle slices, so the bottom strip matches the body.
		// Later code reuses it to centre the expand button and to place the advisor buttons.
		_checklist_bg_bottom.width = _width = checklist_bg_middle_middle.width + checklist_bg_middle_left.width + checklist_bg_middle_right.width;
		_checklist_bg_bottom.height = checklist_bg_middle_middle.height;

		Element2D checklist_bg_bottom_left = new Element2D();
		checklist_bg_bottom_left.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["main_menu_uitklap_bottom_left"]);
		_checklist_bg_bottom.addChild(checklist_bg_bottom_left);

		Element2D checklist_bg_bottom_middle = new Element2D();
		checklist_bg_bottom_middle.InitElement2D(new Vector2(checklist_bg_bottom_left.width, 0), GRPCore.Instance.textureLoader["main_menu_uitklap_bottom_middle"]);
		checklist_bg_bottom_middle.width = checklist_bg_middle_middle.width;
		_checklist_bg_bottom.addChild(checklist_bg_bottom_middle);

		Element2D checklist_bg_bottom_right = new Element2D();
		checklist_bg_bottom_right.InitElement2D(new Vector2(checklist_bg_bottom_middle.x + checklist_bg_bottom_middle.width, 0), GRPCore.Instance.textureLoader["main_menu_uitklap_bottom_right"]);
		_checklist_bg_bottom.addChild(checklist_bg_bottom_right);

		_checklist.addChild(_checklist_bg_bottom);

		//make holder for containers at 20,20
		_itemContainer = new Element2D();
		// Rows are laid out inside this holder, so every row offset is relative to the 20,20
		// inset.
		_itemContainer.InitElement2D(new Vector2(20,20), null);	
		_checklist.addChild(_itemContainer);

		_overlay = new Element2D();
		_overlay.InitElement2D(Vector2.zero, AMCore.Instance.libraries.interfaceGUI.transparent);
		// The overlay takes its width from the checklist bottom texture; its height and click
		// rectangle are set in setBackgroundHeight.
		_overlay.width = ((Texture2D)AMCore.Instance.libraries.interfaceGUI.checklist_background_bottom).width;
		_checklist.addChild(_overlay);

		// All three get a placeholder id first, then the overlay is given the toggle id, so a
		// click on the overlay opens or closes the panel in handleClick.
		_checklist_bg_middle.nameID= _checklist_bg_bottom.nameID= _overlay.nameID = "no id or action"; 
		_overlay.nameID = "openCloseChecklist";		
	
		_container = new Element2D();
		_container.InitElement2D(Vector2.zero, null);
		addChild(_container);

        // Narrow screens centre the panel using the width of the checklist middle texture; wider
        // screens place it at a fixed x.
        if (Screen.width < 1000)
        {
            x = (Screen.width - ((Texture2D)AMCore.Instance.libraries.interfaceGUI.checklist_background_middle).width) / 2;
        }
        else
        {
            x = 255;
        }
        // Centres the topbar expand button over the panel: panel x plus half of _width, minus half
        // the button width.
        AMCore.Instance.hudManager.topbar._butExpand.x = x + _width / 2 - AMCore.Instance.hudManager.topbar._butExpand.maxWidth / 2;
	}

	/// <summary>
	/// Called for every new objective. It clears the previous rows and buttons, rebuilds them for
	/// obj, resizes the background and then opens or closes the panel.
	/// </summary>
	public void initSubobjectives(Objective obj)
	{
		relatedObjective = obj;

        // The sound is skipped on the first call only, because firstTimeDone starts false.
        if (firstTimeDone)
        {
            GRPCore.Instance.simpleAudioManager.Play(2, "NewObjective");
        }
        else
        {
            firstTimeDone = true;
        }

		objectiveDone = false;
		_objectiveID = obj.ID;
		_subs = obj.subobjectives;
		
		// All three collections are cleared together, so checkboxes stays index-aligned with the
		// freshly built rows.
		_itemContainer.removeAllChildren();
		_container.removeAllChildren();
		checkboxes.Clear();
		
		_height = 0;

		advisorButtons = (Element2D)AdvisorManager.Instance.advisorInterface().advisorHolder;

		// Free-to-play without an active bankruptcy shows only the buy button; any other case
		// lists the subobjectives with tick boxes.
		if (AMCore.Instance.objectiveManager.freeToPlay && !AMCore.Instance.objectiveManager.objectiveContent.bankruptcy.active)
		{
			setContainerNames();
			makeBuyButtons();

			// Removed only if present, since the previous objective's listing may have attached
			// it.
			if(_checklist.contains(advisorButtons))
			{
				_checklist.removeChild(advisorButtons);
			}
		}
        else
        {
            for (int i = 0; i < _subs.Count; i++)
            {
                // Each row has an empty box, a tick drawn over it at the same position, and the
                // title text 40 px to the right. The tick's visibility is set afterwards by
                // updateCheckboxes.
                Element2D checkbox = new Element2D();
                checkbox.InitElement2D(Vector2.zero, AMCore.Instance.libraries.interfaceGUI.checkbox);

                Element2D textCheck = new Element2D();
                textCheck.InitElement2D(Vector2.zero, AMCore.Instance.libraries.interfaceGUI.checkbox_check);

                textCheck.visible = true;

                checkboxes.Add(textCheck);

                int outWidth, outHeight;
                // The text key is built from the year and a 1-based index, e.g. year 1950 and the
                // second subobjective give Objective1950Sub2Title. Two IDs use their own key
                // prefixes instead.
                string tempDescription = "Objective" + obj.year + "Sub" + (i + 1) + "Title";
                if (obj.ID == 19190)
                {
                    tempDescription = "Objective1919_1Sub" + (i + 1) + "Title";
                }
                else if (obj.ID == 19191)
                {
                    tempDescription = "Objective1919_2Sub" + (i + 1) + "Title";
                }
                Element2D text = makeText(DictionaryDeserializer.GetText(tempDescription), LCFontSize._24, LCFont.Verdana, "#ffffff", 0, 0, 480, 100, out outWidth, out outHeight);

                textCheck.y = checkbox.y = _height;
                text.y = _height + 3;
                text.x = 40;


                _itemContainer.addChild(text);
                _itemContainer.addChild(checkbox);
                _itemContainer.addChild(textCheck);

                // Each row advances the running height by the rendered text height plus 5 px
                // spacing.
                _height += (outHeight + 5);
            }

            // Names are set before the advisor buttons are attached, and the advisor container
            // gets an id containing advisor, so later renaming passes skip it.
            setContainerNames();

            updateCheckboxes();

            _checklist.addChild(advisorButtons);
            advisorButtons.visible = true;
            advisorButtons.nameID = "advisorButtonContainer";

            _height += 20;		//add some extra space height.
        }

		setBackgroundHeight();

		// An objective that unlocks nothing marks the end: the expand button is hidden and the
		// panel closes instantly. The open call below then does nothing because endIsReached is
		// set.
		if(obj.unlocksObjective.Length == 0)
		{
			endIsReached = true;	//nieuwe objective kan niet meer komen omdat het einde bereikt is.
			AMCore.Instance.hudManager.topbar._butExpand.visible = false;
			close(false);	//close window.
		}

		// A non-direct open moves y only one step; finishing the slide takes further update calls.
		open(false);	//open window.
	}

	/// <summary>
	/// Gives every child of _checklist, and each of their direct children, the toggle id, except
	/// elements whose id contains advisor. This makes clicks anywhere on the panel body toggle it.
	/// Only these two levels are renamed.
	/// </summary>
	private void setContainerNames()
	{
		foreach(Element2D ch in _checklist.children)
		{
			if(ch.nameID.IndexOf("advisor") < 0)
			{
                ch.nameID = "openCloseChecklist";
                foreach(Element2D ch2 in ch.children)
                {
                    if (ch2.nameID.IndexOf("advisor") < 0)
                    {
                        ch2.nameID = "openCloseChecklist";
                    }
                }
			}
	
		}
	}

	/// <summary>
	/// Renders the string to a texture and wraps it in a new element at x, y. The rendered size
	/// comes back through outWidth and outHeight, which callers use to stack rows.
	/// </summary>
	private Element2D makeText(string text, LCFontSize size, LCFont font, string colorString, float x, float y, int w, int h, out int outWidth, out int outHeight)
	{
		Texture2D textureText = GRPCore.Instance.textureUtility.TextToTexture2D(text, out outWidth, out outHeight, ColorHelper.HexToColor(colorString), size, font, 500);
		
		Element2D textElem = new Element2D();
		textElem.InitElement2D(new Vector2(x, y), textureText);
		
		return textElem;
	}

	/// <summary>
	/// Builds the single buy button for the next year, priced from the related objective. The gray
	/// graphic is used when enoughMoneyToUnlockYear reports false.
	/// </summary>
	private void makeBuyButtons()
	{
		_container.removeAllChildren();

		//if bankrupt dont show buy button
		if (AMCore.Instance.objectiveManager.freeToPlay && !AMCore.Instance.objectiveManager.objectiveContent.bankruptcy.active)
		{
			priceToBuyThisYear = relatedObjective.priceForThisObjective;

			DictionaryTextVariable[] vars = new DictionaryTextVariable[1];
			vars[0] = new DictionaryTextVariable("credits", priceToBuyThisYear);
			string btnText = DictionaryDeserializer.GetDynamicText("UnlockNextYear", vars);

			Texture2D buttonGraphic;
			if (AMCore.Instance.objectiveManager.enoughMoneyToUnlockYear(-1))
			{
				buttonGraphic = GRPCore.Instance.textureLoader["btn_default_bg_360"];
			}
			else
			{
				buttonGraphic = GRPCore.Instance.textureLoader["btn_default_bg_gray_360"];
			}
			
			buyButton = new Button(btnText, Vector2.zero, buttonGraphic, "checkBuy");
			// Centred on the middle background width and placed 25 px below the current content
			// height.
			buyButton.x = _checklist_bg_middle.maxWidth / 2 - buyButton.width/2;
			buyButton.y = _height+25;
			buyButton.updateMaxSizes();
			// The clickable area grows by 15 px above and below the button image.
			buyButton.clickableArea.y -= 15;
			buyButton.clickableArea.height += 30;

			_container.addChild(buyButton);

			// Fixed content height for the button layout. In this mode _height is 0 before the
			// call, so the button sits at y 25.
			_height = 75;
		}
	}
	
	/// <summary>
	/// Replaces the buy button with the end buttons, hides the advisor buttons and grows the panel
	/// by 60 px.
	/// </summary>
	public void setObjectiveDone()
	{
		_container.removeAllChildren();

		if(advisorButtons != null)
		{
			advisorButtons.visible = false;
		}

        GRPCore.Instance.simpleAudioManager.Play(2, "ObjectiveCompleted", 0.3f);

		objectiveDone = true;
		
		// amount becomes 2 when a continue or reward button is shown, which shifts the two buttons
		// 140 px left and right of centre. With amount 1, only the timeline button is shown,
		// centred.
		int amount = 1;
		if(AMCore.Instance.objectiveManager.checkRewardType() == RewardType.credits || AMCore.Instance.objectiveManager.checkRewardType() == RewardType.none)
		{
			amount++;
		
			// The label reads GetReward for credit rewards and Continue when there is no reward;
			// both use the checkContinue id.
			string text = DictionaryDeserializer.GetText("GetReward");
			
			if(AMCore.Instance.objectiveManager.checkRewardType() == RewardType.none)
			{
				text = DictionaryDeserializer.GetText("Continue");
			}
			Element2D button = new Element2D();
            button = new Button(text, Vector2.zero, GRPCore.Instance.textureLoader["btn_default_bg_253"], "checkContinue");
			
			button.x =  (_checklist_bg_middle.maxWidth - button.width) /2 - (amount-1)*140;
			button.y = _height + 15;
			_container.addChild(button);
		}
		
		Element2D button2 = new Element2D();
        button2 = new Button(DictionaryDeserializer.GetText("ShowOnTimeline"), Vector2.zero, GRPCore.Instance.textureLoader["btn_default_bg_253"], "checkToTimeline");
		
		button2.x =  (_checklist_bg_middle.maxWidth - button2.width) /2 + (amount-1)*140;
		button2.y = _height + 15;
		_container.addChild(button2);

		_height += 60;
		
		setBackgroundHeight();
	}
	
	/// <summary>
	/// Stretches every background layer to _height: the middle body and its slices, the bottom
	/// strip right below it, and the overlay over both with a matching click rectangle.
	/// </summary>
	private void setBackgroundHeight()
	{
		// minHeight applies only while the advisor buttons exist and are visible, so the done
		// layout with hidden advisors may be shorter than 90.
		if( advisorButtons != null && _height < minHeight && advisorButtons.visible)
		{
			_height = minHeight;
		}
		
		_checklist_bg_middle.height = _itemContainer.height = _height;
		
		foreach(Element2D h in _checklist_bg_middle.children)
		{
			h.height = _height;
		}		
		_checklist_bg_bottom.y = _height + _checklist_bg_middle.y;
		
		_overlay.height = _height + _checklist_bg_bottom.height;
		_overlay.clickableArea = new Rect(0,0, _overlay.width, _overlay.height);

		if(advisorButtons != null)
		{
			// The advisor buttons straddle the right edge, with half their width past _width, and
			// are centred vertically with 10 px extra. For example, _height 90 and buttons 60 high
			// give y = 45 - 30 + 10 = 25.
			advisorButtons.x = _width - advisorButtons.width/2;
			advisorButtons.y = _height/2 - advisorButtons.height/2 + 10;	//10 extra because of border
		}
	}

	/// <summary>
	/// Each update divides the remaining gap by this value, so about 83% of the distance remains
	/// after a step.
	/// </summary>
	private float moveSpeed =1.2f;
	private float minHeight = 90;

	/// <summary>
	/// Shows the tick for each done subobjective and hides the rest. checkboxes must hold one entry
	/// per item in _subs, as built in the listing branch of initSubobjectives.
	/// </summary>
	public void updateCheckboxes()
	{
		if(_subs != null)
		{
			for (int i = 0; i < _subs.Count; i++)
			{
				if(_subs[i].done)
				{
					checkboxes[i].visible = true;
				}
				else
				{
					checkboxes[i].visible = false;
				}
			}

		}
		else
		{
		
		}
	}

	/// <summary>
	/// Returns true only for the four ids handled here. The name is offered to the advisor panel
	/// first, and the button sound plays for any non-null name, matched or not.
	/// </summary>
	internal bool handleClick(string buttonName)
	{
		bool handled = false;

        if(AdvisorManager.Instance.makeButtonpanel().handleAdvisorClick(buttonName))
        {
        }

		if (buttonName != null)
		{
            GRPCore.Instance.simpleAudioManager.Play(2, "GenericButton");

			switch(buttonName)
			{
			case "openCloseChecklist":
	            toggleShowSubobjectives();
				handled = true;

	            // Logged after toggling, so isOpen already holds the new state.
	            if (isOpen)
	            {
	                AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Checklist", "Open");
	            }
	            else
	            {
	                AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Checklist", "Close");
	            }
				break;
			case "checkContinue":
				AMCore.Instance.hudManager.checkShowReward();
	            AMCore.Instance.objectiveManager.completeAndGotoNext(false);
				handled = true;

	            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Receive reward and continue");
	            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Complete objective", "Receive reward and continue");
				break;
			case "checkBuy":
				// Credits are deducted before advancing. Analytics reads whatever
				// getCurrentObjective returns after completeAndGotoNext has run.
				if (AMCore.Instance.inventoryData.Credits >= priceToBuyThisYear)
	            {
	                AMCore.Instance.inventoryData.changeCredits(-priceToBuyThisYear, true, ChangeCreditsType.generic, 2014);

	                AMCore.Instance.objectiveManager.completeAndGotoNext(true);
	                AMCore.Instance.hudManager.checkShowReward();

	                Objective currentObjective = AMCore.Instance.objectiveManager.getCurrentObjective();
	                if (currentObjective != null)
	                {
	                    AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Unlock next year (advanced mode)", currentObjective.year.ToString());
	                    AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Unlocked next year (advanced mode)", currentObjective.year.ToString());
	                }
	            }
				else	//not enough money
				{
					// Not enough credits leaves state unchanged and only logs at log level 2 or
					// above; the click still counts as handled.
					if(DebugMaster.LOGS_LEVEL >= 2){Debug.LogWarning("You have no money (" + AMCore.Instance.inventoryData.Credits + "<" + priceToBuyThisYear + ") to buy this year.");}
				}
				handled = true;
				break;
			case "checkToTimeline":
	            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Go to timeline");
	            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Complete objective", "Go to timeline");
	            AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Open timeline", "Checklist");

				AMCore.Instance.hudManager.switchToTimeline();
				handled = true;
				break;
			}
		}
		
		return handled;
	}
	
	private void toggleShowSubobjectives()
	{
		if(isOpen)
		{
            GRPCore.Instance.simpleAudioManager.Play(2, "UitklapSchermBackwardSound", 0.2f);
            close();
		}
		else
		{
            GRPCore.Instance.simpleAudioManager.Play(2, "UitklapSchermForwardSound", 0.2f);
            open();
		}
	}

	/// <summary>
	/// Does nothing once endIsReached is set. With direct true, the panel jumps straight to the
	/// open position.
	/// </summary>
	public void open(bool direct = false)
	{
		if (!endIsReached)
		{
			isOpen = true;
			prevPosY = y;
			targetPosY = 40;
			AMCore.Instance.hudManager.topbar._butExpand.rotation = 180;
			update (direct);
			AMCore.Instance.hudManager.showArrow(true);
		}
		else
		{
		}
	}

	public void close(bool direct = false)
	{
		isOpen = false;
		prevPosY = y;
		// The target is minus the overlay height, which spans the body and the bottom strip, so
		// the panel moves up by its full height.
		targetPosY = -_overlay.height;
		AMCore.Instance.hudManager.topbar._butExpand.rotation = 0;
		update(direct);
		AMCore.Instance.hudManager.showArrow(false);
	}

	/// <summary>
	/// Eases y toward targetPosY. For example, going from y 0 to 40, one step gives 40 - 40/1.2 ≈
	/// 6.67, the next ≈ 12.22, and so on.
	/// </summary>
	public void update(bool direct = false)
	{
		if(direct)
		{
			// With direct, the gap becomes zero, so the step below leaves y at the target.
			y = targetPosY;
		}

		y = targetPosY- (targetPosY - y)/moveSpeed;

		// When a step no longer changes y, y snaps to the target to finish the slide.
		if(y == prevPosY )
		{
			y = targetPosY;
		}

		prevPosY = y;
	}

    /// <summary>
    /// Refreshes only the buy button graphic, gray when enoughMoneyToUnlockYear reports false. Does
    /// nothing before makeBuyButtons has created the button.
    /// </summary>
    public void updateUnlockButton()
    {
        if (buyButton != null)
        {
            Texture2D buttonGraphic;
            if (AMCore.Instance.objectiveManager.enoughMoneyToUnlockYear(-1))
            {
                buttonGraphic = GRPCore.Instance.textureLoader["btn_default_bg_360"];
            }
            else
            {
                buttonGraphic = GRPCore.Instance.textureLoader["btn_default_bg_gray_360"];
            }
            buyButton.texture = buttonGraphic;
        }
    }
}
