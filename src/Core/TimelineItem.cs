/*
 * Shows one objective as an item on a timeline. The constructor builds the parts that are always
 * visible: a selector marker, a reward icon and, for rewards that are not credits, a connector
 * line. open() builds a detail panel that starts hidden. Each update() call then widens the panel
 * through ResizeBackground until it reaches full width, and after that its contents fade in.
 * close() disposes the panel. A null backgroundHolder means the item is closed, isCompleted
 * chooses between tip content and objective content, and opendId picks the highlighted sub-button.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimelineItem : Element2D
{
	/// <summary>
	/// Marker on the timeline whose position anchors the reward icon, the connector line and the
	/// year label.
	/// </summary>
	public Element2D backgroundSelector;

	public Objective originalObjective;
	public string itemName;

	private bool _isOpen = false;

	private int titleOffset = 100;
	/// <summary>
	/// Vertical position of the reward holder and the reward text inside the panel.
	/// </summary>
	private int yPosRewardScreen = 230;

	/// <summary>
	/// Text wraps at maxTextWidth - textOffset = 520 px, and the panel's full width is maxTextWidth
	/// + 34 = 584 px.
	/// </summary>
	private int maxTextWidth = 550;
	private int textOffset = 30;

	private	int spacing = 10;
	private	Element2D titleHolder;
	private	Element2D	yearHolder;

	private List<Element2D> subObjButtons = new List<Element2D>();
	public float xOffset;
    public int id;
    /// <summary>
    /// Index of the selected sub-button; updateContent attaches selectionPic to the button at this
    /// index.
    /// </summary>
    public int opendId;

	#region animation
	/// <summary>
	/// The panel grows by (target - current) * deltaTime * 20 on each call, so it eases out and
	/// slows as it nears full width.
	/// </summary>
	private int openSpeedModifier = 20;
	/// <summary>
	/// Content alpha rises by 3 per second, so a fade from 0 to 1 takes about a third of a second.
	/// </summary>
	private int alphaSpeedModifier = 3;

	private bool animationWithAlpha = true;

	private bool subObjectivesVisible = true;
		
	//animation holders
	private	Element2D	backgroundHolder;
	private	Element2D	backgroundLeft;
	private	Element2D	backgroundRight;
	private	Element2D	backgroundMid;
	private	Element2D	backgroundPointer;
	private Element2D	rewardText;
	private Element2D	percentageHolder;
	private Element2D	textHolder;
	private Element2D	pictureHolder;
	private Element2D	rewardHolder;
	private Element2D	selectionPic;
	private Element2D	questionHolder;
	private Element2D	rewardIconHolder;

	#endregion

	//holders
	private Element2D	lineHolder;
	private	Element2D	doneStamp;

	private	bool		isCompleted	= false;
	/// <summary>
	/// Timeline height from the constructor; the selector is centred vertically on this value.
	/// </summary>
	private	int		yOffset;
	private bool		vertical;
	private	int 	totalWidth;

	private	string	rewardTextContent = string.Empty;

	private bool		playingAnimation = false;
	
	/// <summary>
	/// Current width of the middle background piece during the opening animation; open() resets it
	/// to 0.
	/// </summary>
	private float 	currentWidth = 0f;
	/// <summary>
	/// Fixed at 1; it scales the reward's y position and the connector line's height.
	/// </summary>
	private float 	verticalScaleDown = 1f;

	private bool fadein = false;


	/// <summary>
	/// InitElement2D must run before createItem because createItem adds children. The nameIDs are
	/// assigned afterwards because those elements only exist once createItem has run, and all of
	/// them share the item's own nameID.
	/// </summary>
	public TimelineItem(Objective obj, int identifier, int timeLineHeight)
	{
		originalObjective = obj;
		itemName = "timelineItem" + identifier;
        id = identifier;

		InitElement2D(Vector2.zero, null);
		nameID = "timelineItem" + identifier;
		
		yOffset = timeLineHeight;
		createItem();

		backgroundSelector.nameID = "timelineItem" + identifier;
		rewardIconHolder.nameID = "timelineItem" + identifier;
		lineHolder.nameID = "timelineItem" + identifier;
        opendId = 0;
	}

	private void createItem()
	{
        // totalWidth = 550 + 34 = 584, so xOffset = 146.
        totalWidth = maxTextWidth + 34;

        xOffset = totalWidth * 0.25f;

		backgroundSelector = new Element2D();
		backgroundSelector.InitElement2D(new Vector2(xOffset, yOffset - (AMCore.Instance.libraries.airportGUI.timelineItemPartSelector.height / 2)), AMCore.Instance.libraries.airportGUI.timelineItemPartSelector);
		addChild(backgroundSelector);

		lineHolder = new Element2D();
		rewardIconHolder = new Element2D();

		// Indexes rewards[0] without a check, so the objective needs rewardData with at least one
		// reward. For credits, the line and icon are still created and set up but never added as
		// children.
		if (originalObjective.rewardData.rewards[0].type != RewardType.credits)
		{
			lineHolder.InitElement2D(Vector2.zero, AMCore.Instance.libraries.airportGUI.timelineConnector);
			addChild(lineHolder);
			addChild(rewardIconHolder);
		}

        // Must run before resizeLine, because the line's y is taken from the icon's y and height.
        setPictureToHolder();
		resizeLine();
	}	

	private void createContent()
	{
		//holder for the background
		backgroundHolder = new Element2D();
		// The panel sits 20 px below the item's origin and stays hidden until open() shows it.
		backgroundHolder.InitElement2D(new Vector2(0, 20), null);
		backgroundHolder.visible = false;
		addChild(backgroundHolder);
		backgroundHolder.nameID= "TL holder";

		backgroundLeft = new Element2D();
		backgroundLeft.InitElement2D(new Vector2(0, 0), AMCore.Instance.libraries.airportGUI.timelineItemPartLeft);
		backgroundLeft.nameID= "TL left";

		backgroundHolder.addChild(backgroundLeft);

		backgroundRight = new Element2D();
		// The right piece starts just after the left one; ResizeBackground later moves it to
		// follow the growing middle piece.
		backgroundRight.InitElement2D(new Vector2(backgroundLeft.x + backgroundLeft.width, 0), AMCore.Instance.libraries.airportGUI.timelineItemPartRight);
		backgroundRight.nameID= "TL right";
		backgroundHolder.addChild(backgroundRight);
		
		backgroundMid = new Element2D();
		backgroundMid.InitElement2D(new Vector2(backgroundLeft.width, 0), AMCore.Instance.libraries.airportGUI.timelineItemPartMid);
		backgroundMid.nameID= "TL mid";
		backgroundHolder.addChild(backgroundMid);


        backgroundPointer = new Element2D();
        // The pointer overlaps the bottom of the middle piece by 3 px.
        backgroundPointer.InitElement2D(new Vector2(150, backgroundMid.height - 3), AMCore.Instance.libraries.airportGUI.timelineItemPointer);
		backgroundPointer.nameID= "TL pointer";
		backgroundHolder.addChild(backgroundPointer);
		
		titleHolder = new Element2D();
		backgroundHolder.addChild(titleHolder);
		titleHolder.nameID= "TL title";


		questionHolder = new Element2D();
		// Centres the question mark horizontally at (30 + 550 + right width) / 2 and vertically
		// within the middle piece's height.
		questionHolder.InitElement2D(new Vector2((textOffset + maxTextWidth + AMCore.Instance.libraries.airportGUI.timelineItemPartRight.width) / 2 - AMCore.Instance.libraries.airportGUI.timelineItemQuestionmark.width / 2, (AMCore.Instance.libraries.airportGUI.timelineItemPartMid.height / 2 - AMCore.Instance.libraries.airportGUI.timelineItemQuestionmark.height / 2)), AMCore.Instance.libraries.airportGUI.timelineItemQuestionmark);
		questionHolder.visible = false;
		questionHolder.nameID= "TL quest";
		backgroundHolder.addChild(questionHolder);


			int textWidth, textHeight;

			//maak reward
			rewardHolder = new Element2D();
			rewardHolder.InitElement2D(new Vector2(textOffset - 6, yPosRewardScreen * verticalScaleDown), null);
			rewardHolder.nameID= "TL reward";
			backgroundHolder.addChild(rewardHolder);
			
			textHolder = new Element2D();
			textHolder.nameID= "TL text";
			backgroundHolder.addChild(textHolder);
				
			rewardText = new Element2D();
			pictureHolder = new Element2D();

		// Uses the rewardTextContent that setPictureToHolder filled in; y = 230 - textHeight + 10
		// puts the text's bottom edge at 240.
		Texture2D tempTexture = GRPCore.Instance.textureUtility.TextToTexture2D(rewardTextContent, out textWidth, out textHeight, ColorHelper.HexToColor("17a0db"), LCFontSize._32, LCFont.Noa);
		rewardText.InitElement2D(new Vector2(textOffset, yPosRewardScreen - textHeight + 10), tempTexture);
			rewardText.visible = false;
			rewardText.nameID= "TL rewText";
			backgroundHolder.addChild(rewardText);

			pictureHolder.nameID= "TL pic";
			// Added to the item itself rather than to the panel, so only its own visible flag
			// controls whether it shows.
			addChild(pictureHolder);
			
		pictureHolder.visible = false;

		percentageHolder = new Element2D();
		percentageHolder.nameID= "TL perc";
		backgroundHolder.addChild(percentageHolder);
		
		selectionPic = new Element2D();
		selectionPic.nameID= "TL selec";
		selectionPic.InitElement2D(Vector2.zero, AMCore.Instance.libraries.airportGUI.timelineItemButtonSelected);
		
		//only create buttons if NOT done
		if (!isCompleted)
		{
			if (originalObjective.subobjectives != null)
			{
				// The first button is placed 15 px further in than the text margin from the inner
				// edge of the right background piece.
				Vector2 pos = new Vector2(totalWidth - AMCore.Instance.libraries.airportGUI.timelineItemPartRight.width - textOffset - 15, 20);
				int count = originalObjective.subobjectives.Count;
				createButton(ref pos, ref count);

				for (int i = 0; i < originalObjective.subobjectives.Count; i++)
				{	
					SubObjective subObj = originalObjective.subobjectives[i];
					createButton(ref pos, ref count);
				}
			}
		}
		else
		{
			tipButtons();
		}
		// The list is reversed before showTabInfo, so updateContent's index-based texture and
		// selection choices work on the reversed order.
		subObjButtons.Reverse();
        // Fills in the title, text and percentage while everything is still hidden; the steps
        // below hide it all and set alpha to 0.
        showTabInfo(opendId);

		doneStamp = new Element2D();
		// The stamp is scaled to 60% after its texture sets its size.
		doneStamp.InitElement2D(new Vector2(270, 340), GRPCore.Instance.textureLoader[AMCore.Instance.libraries.interfaceGUI.done_stamp]);
		addChild(doneStamp);
		doneStamp.visible = isCompleted;
		doneStamp.width *= 0.6f;
		doneStamp.height *= 0.6f;
		
		rewardHolder.visible = false;
		// -2 is the sentinel for no alpha change; passing false also resets each button's alpha to
		// 0.
		showSubButtons(false, -2);
		
		pictureHolder.visible = false;
		textHolder.visible = false;
		titleHolder.visible = false;
		percentageHolder.visible = false;
		rewardText.visible = false;
		
		// Every content alpha starts at 0 so that ResizeBackground can fade them in together.
		rewardHolder.alpha = 0;
		pictureHolder.alpha = 0;
		textHolder.alpha = 0;
		titleHolder.alpha = 0;
		percentageHolder.alpha = 0;
		rewardText.alpha = 0;
		doneStamp.alpha = 0;
	}

	//nog data updaten die niet in creatie kan worden aangepast.
	//dient ook voor updaten als de gebruiker nog bezig is, omdat dan het pad onveranderd blijft.
	private void updateContent(string newTitle, string newText, Texture2D picture = null, RewardData rewardData = null)
	{
        // The icon is refreshed here because completion can change which icon colour is chosen.
        setPictureToHolder();
        percentageHolder.visible = false;
		questionHolder.visible = false;
		rewardText.visible = false;
		pictureHolder.visible = false;

		int textWidth, textHeight;

		Texture2D labelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(newTitle, out textWidth, out textHeight, ColorHelper.HexToColor("17a0db"), LCFontSize._40, LCFont.Noa, maxTextWidth - textOffset, true, true, false);
		// The title sits at (30, 30), and on screens shorter than 700 px it moves up to y 10.
		titleHolder.InitElement2D(new Vector2(textOffset, 30), labelTexture);

        if (Screen.height < 700) titleHolder.y = 10;

		labelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(newText, ColorHelper.HexToColor("17a0db"), LCFontSize._16, LCFont.Verdana, maxTextWidth - textOffset, true, true, false);
		// The body text starts 10 px below the title, using the title's measured height.
		textHolder.InitElement2D(new Vector2(textOffset, titleHolder.y + textHeight + 10), labelTexture);

		int percentWidth, percentHeight;
		labelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(originalObjective.percentageDone + " %", out percentWidth, out percentHeight, ColorHelper.HexToColor("17a0db"), LCFontSize._48, LCFont.Verdana);
		// Right-aligns the percentage against the right background piece: x = 584 - percentWidth -
		// right width.
		percentageHolder.InitElement2D(new Vector2(totalWidth - percentWidth - backgroundRight.width, backgroundRight.height - percentHeight - 20), labelTexture);

		rewardHolder.removeAllChildren(false);
		//als er een afbeelding is, update hem
		if (picture != null)
		{
			pictureHolder.visible = true;
			pictureHolder.InitElement2D(new Vector2(textOffset, backgroundMid.height - 20 - picture.height), picture);
		}
		//anders toon reward
		else if (rewardData != null && rewardData.rewards != null && rewardData.rewards.Length > 0)
		{
			// The reward image is created and added only when it does not exist yet.
			if (rewardData.rewards[0].rewardImage == null)
			{
				rewardData.rewards[0].createImage();
				rewardHolder.addChild(rewardData.rewards[0].rewardImage);
			}
			
			// Era rewards show no reward text.
			if (rewardData.rewards[0].type != RewardType.era)
			{
				rewardText.visible = true;
			}
		}
		
		if (!isCompleted)
		{
			for (int i = 0; i < subObjButtons.Count; i++)
			{
				if (subObjButtons[i].contains(selectionPic))
				{
					subObjButtons[i].removeChild(selectionPic, false);
				}
				
				Texture2D temp = AMCore.Instance.libraries.airportGUI.timelineItemButton;
				
				// Button 0 reflects whether the objective is done, and button i reflects
				// subobjectives[i - 1]; unfinished ones get the uncompleted texture. This needs at
				// least Count - 1 sub-objectives.
				if (i != 0)
				{
					if (originalObjective.subobjectives[i - 1].done == false)
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineItemButtonUncompleet;
					}
				}
				else
				{
					if (originalObjective.done == false)
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineItemButtonUncompleet;
					}
				}
				
				
				// The highlight is attached before InitElement2D reapplies the texture at the same
				// position.
				if (i == opendId)
				{
					subObjButtons[i].addChild(selectionPic);
				}
				subObjButtons[i].InitElement2D(new Vector2(subObjButtons[i].x, subObjButtons[i].y), temp);
			}
		}
		else
		{
			// When completed, every button uses the plain texture and only the highlight moves.
			for (int i = 0; i < subObjButtons.Count; i++)
			{
				if (subObjButtons[i].contains(selectionPic))
				{
					subObjButtons[i].removeChild(selectionPic, false);
				}

				Texture2D temp = AMCore.Instance.libraries.airportGUI.timelineItemButton;

				if (i == opendId)
				{
					subObjButtons[i].addChild(selectionPic);
				}
				subObjButtons[i].InitElement2D(new Vector2(subObjButtons[i].x, subObjButtons[i].y), temp);
			}
		}
	}
	
	/// <summary>
	/// Called by update() while playingAnimation is true. With deltaTime 0.016 the first call goes
	/// 0 → 584 * 0.32 ≈ 187 px. Because the target, totalWidth, is larger than the cap (totalWidth
	/// minus the left and right widths), the cap is reached in finite time.
	/// </summary>
	private	void	ResizeBackground()
	{
		backgroundHolder.visible = true;

		float step = (totalWidth - currentWidth);

		currentWidth += step * Time.deltaTime * openSpeedModifier;

		// The right piece follows the middle piece and overlaps it by 2 px.
		backgroundRight.x = backgroundMid.x + backgroundMid.width - 2;
		
		// Once the cap is reached, the width is clamped and the contents fade in by the same step
		// on each call.
		if (currentWidth >= totalWidth - backgroundLeft.width - backgroundRight.width)
		{
			pictureHolder.visible = true;
			currentWidth = (totalWidth - backgroundLeft.width - backgroundRight.width);

			backgroundRight.x = backgroundMid.x + currentWidth;

			float alphaStep = Time.deltaTime * alphaSpeedModifier;
			
			showSubButtons(subObjectivesVisible, alphaStep);
			
			textHolder.visible = true;
			titleHolder.visible = true;
			doneStamp.visible = isCompleted;
			rewardHolder.visible = true; 

			rewardHolder.alpha += alphaStep;
			textHolder.alpha += alphaStep;
			titleHolder.alpha += alphaStep;
			percentageHolder.alpha += alphaStep;
			rewardText.alpha += alphaStep;
			pictureHolder.alpha += alphaStep;
			doneStamp.alpha += alphaStep;

			// Every content alpha started at 0 and rises by the same step, so rewardHolder passing
			// 1 marks the end of the fade.
			if (rewardHolder.alpha > 1f)
			{
				
				playingAnimation = false;
			}
			resizeLine();	   
		}

		if (animationWithAlpha)
		{
			// While opening, the background alpha is the fraction of final width reached, e.g.
			// half width gives 0.5.
			backgroundLeft.alpha = (currentWidth / (totalWidth - backgroundLeft.width - backgroundRight.width));
			backgroundRight.alpha = (currentWidth / (totalWidth - backgroundLeft.width - backgroundRight.width));
			backgroundMid.alpha = (currentWidth / (totalWidth - backgroundLeft.width - backgroundRight.width));
		}
		backgroundMid.width = currentWidth;

		percentageHolder.visible = false;
		// Completion is copied from the objective on every call.
		if (originalObjective.done)
		{
			isCompleted = true;
		}
		if (originalObjective.percentageDone != 100 && isCompleted == false)
		{
			percentageHolder.visible = true;
		}
		// Reward parts are hidden for era rewards or completed items, and also for credit rewards
		// in free-to-play mode.
		if (AMCore.Instance.objectiveManager.checkRewardType(originalObjective) == RewardType.era || isCompleted)
		{
			rewardText.visible = false;
			rewardHolder.visible = false;
		}
		else
		{
			rewardText.visible = true;
			rewardHolder.visible = true;
		}

		if (AMCore.Instance.objectiveManager.checkRewardType(originalObjective) == RewardType.credits && AMCore.Instance.objectiveManager.freeToPlay)
		{
			rewardHolder.visible = rewardText.visible = false;
		}
	}
	
	private void createButton(ref Vector2 pos, ref int count)
	{
	}



	public void update()
	{
		// The panel only animates after open() has created it.
		if (playingAnimation == true)
		{
			if (backgroundHolder != null)
            {
                ResizeBackground();
            }
        }
		if (fadein == true && yearHolder != null)
		{
			yearHolder.alpha += Time.deltaTime * 2;
			
			if (alpha > 1)
			{
				alpha = 1;
				fadein = false;					
			}
		}
	}

	//open
	public void	open()
	{
        // Does nothing in free-to-play mode; an existing panel means the item is already open.
        if (AMCore.Instance.objectiveManager.freeToPlay == false)
		{
		    if (backgroundHolder != null) return;
		    createContent();
		
		    if (backgroundHolder != null) backgroundHolder.visible = true;
		
		    // The width restarts at 0 and the first resize step runs straight away.
		    currentWidth = 0;
		
		    playingAnimation = true;
		
		    ResizeBackground();
		    _isOpen = true;
		}
	}
	
	private void removeContent()
	{
		if (backgroundHolder != null)
		{
			// The reward image is destroyed only if it was attached to the reward holder.
			if (rewardHolder.children.Count > 0)
			{
				originalObjective.rewardData.rewards[0].destroyImage();
			}

			backgroundHolder.Dispose(false);
			backgroundLeft.Dispose(false);
			backgroundRight.Dispose(false);
			backgroundMid.Dispose(false);
			backgroundPointer.Dispose(false);
			titleHolder.Dispose(false);
			questionHolder.Dispose(false);
			rewardHolder.Dispose(false);
			textHolder.Dispose(false);
			rewardText.Dispose(false);
			pictureHolder.Dispose(false);
			percentageHolder.Dispose(false);
			selectionPic.Dispose(false);
			doneStamp.Dispose(false);
			
			// Nulling backgroundHolder marks the item as closed, so open() can build the panel
			// again.
			backgroundHolder = null;
			backgroundLeft = null;
			backgroundRight = null;
			backgroundMid = null;
			backgroundPointer = null;
			titleHolder = null;
			questionHolder = null;
			rewardHolder = null;
			textHolder = null;
			rewardText = null;
			pictureHolder = null;
			percentageHolder = null;
			selectionPic = null;
			doneStamp = null;
		}
		
		if (subObjButtons != null)
		{
			foreach (Element2D sub in subObjButtons)
			{
				sub.Dispose(false);
			}
			// Clearing the list makes the next createContent start with no buttons.
			subObjButtons.Clear();
		}
	}
	
	//close
	public void	close()
	{
		removeContent();

		// With the panel gone, resizeLine anchors the line under the icon again.
		resizeLine();
		
		playingAnimation = false;
		
		_isOpen = false;
	}
	
	//clear timelineitem (ttz overzichtsscherm uitkomt)
	public void	clearItem()
	{
		// Disposes the parts that are always visible; afterwards setPictureToHolder and resizeLine
		// would dereference the null fields.
		if (yearHolder != null)
		{
			yearHolder.Dispose(false);
		}
		lineHolder.Dispose(false);
		rewardIconHolder.Dispose(false);
		backgroundSelector.Dispose(false);

		yearHolder = null;
		lineHolder = null;
		rewardIconHolder = null;
		backgroundSelector = null;
	}
	
	public void updatePicture()
    {
    }
	
	//create kleine versie van yearholder
	public	void createYearholder()
	{
		// Creating it a second time does nothing. The year is centred under the selector, 10 px
		// below it, and starts transparent so update() can fade it in.
		if (yearHolder == null)
		{
			int textWidth, textHeight;
			yearHolder = new Element2D();
			Texture2D temp = GRPCore.Instance.textureUtility.TextToTexture2D(originalObjective.year.ToString(), out textWidth, out textHeight, ColorHelper.HexToColor("FFFFFF"), LCFontSize._32, LCFont.Verdana);
			yearHolder.InitElement2D(new Vector2(backgroundSelector.x + (backgroundSelector.width / 2) - textWidth / 2, backgroundSelector.y + backgroundSelector.height + 10), temp);
			addChild(yearHolder);
			yearHolder.nameID = backgroundSelector.nameID;
			yearHolder.alpha = 0;
			
			//ease in datum
			fadein = true;
		}
	}
	
	//kleine versie van yearholder leeg maken
	public	void disposeYearholder()
	{
		if (yearHolder != null)
		{
			removeChild(yearHolder, true);
			yearHolder = null;
		}
	}
	
	public void setPictureToHolder()
	{
		// The money icon is the default. With a reward, the icon moves up by the money icon's
		// height + 10, airplane and era rewards move up a further full icon height, and airport
		// rewards a further half. E.g. selector y 300 and icon height 40 give 210 for an airplane.
		Texture2D temp = AMCore.Instance.libraries.airportGUI.timelineIconMoneyWhite;
		
		//NP: y holder doen op timeline
        int yHolder = (int)backgroundSelector.y;
        int extra = 10;

		if (originalObjective.rewardData != null && originalObjective.rewardData.rewards != null && originalObjective.rewardData.rewards.Length > 0)
        {
            yHolder -= temp.height + extra;
			// The amount comes from the first reward's identifier and is used only in the credits
			// text.
			DictionaryTextVariable[] rewardVariables = new DictionaryTextVariable[] { new DictionaryTextVariable("amount", originalObjective.rewardData.rewards[0].identifier)};
			switch (originalObjective.rewardData.rewards[0].type)
			{
				case RewardType.airplane:
					rewardTextContent = DictionaryDeserializer.GetText("RewardTextContent1");
                    yHolder -= temp.height;
					
                    if (originalObjective.done)
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconAirplaneOrange;
					}
					else
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconAirplaneWhite;
					}
					break;
				
				case RewardType.airport:
					rewardTextContent = DictionaryDeserializer.GetText("RewardTextContent2");
                    yHolder -= temp.height/2;
					
                    if (originalObjective.done)
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconAirportOrange;
					}
					else
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconAirportWhite;
					}
					break;
					
				case RewardType.credits:
					rewardTextContent = DictionaryDeserializer.GetDynamicText("RewardTextContent3", rewardVariables);
					if (originalObjective.done)
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconMoneyOrange;
					}
					else
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconMoneyWhite;
					}
					break;
				
					
				case RewardType.era:
                    yHolder -= temp.height;
					if (originalObjective.done)
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconCrownOrange;
					}
					else
					{
						temp = AMCore.Instance.libraries.airportGUI.timelineIconCrownWhite;
					}
					break;
					
			}
		}
        // The icon is centred horizontally on the selector and drops 50 px on screens shorter than
        // 700 px. Its clickable area is as wide as the icon and Screen.height - yHolder tall.
        Vector2 pos = new Vector2(backgroundSelector.x + backgroundSelector.width / 2 - temp.width / 2, yHolder);

        if (Screen.height < 700) pos.y += 50;

        rewardIconHolder.InitElement2D(pos, temp);
        rewardIconHolder.clickableArea = new Rect(0, 0, temp.width, Screen.height - yHolder);
    }
	
	public	void setAsCompleted()
	{
		// The icon's colour depends on originalObjective.done, not on isCompleted.
		isCompleted	= true;
		setPictureToHolder();
		originalObjective.unlockedInTimeline = true;
	}
	
	public	bool isOpen
	{
		get
		{
			return _isOpen;
		}
	}
	
	public	float getWidth()
	{

		// A fixed width, independent of any texture size.
		return 117f;
	}
	
     
	public	void showTabInfo(int tabNum)
	{
		if (originalObjective.done)
		{
			setAsCompleted();
		}
		
		//set variables
		string target = "";
		string title = "";
		string content = "";
		string sidebartitle = "";
		string sidebarcontent = "";
		
		// Dictionary keys are built from the year, e.g. 1950 gives "Objective1950Title". IDs 19190
		// and 19191 get their own keys, and a finished 19460 gets the "End" title.
		target = "Objective" + originalObjective.year;
        if (originalObjective.ID == 19190)
        {
            target = "Objective1919_1";
        }
        else if (originalObjective.ID == 19191)
        {
            target = "Objective1919_2";
        }
		title =  target + "Title";
		
		if (originalObjective.ID == 19460 && originalObjective.done)
		{
			title += "End";
		}

		content = target + "Description";
		
		sidebartitle = target + "TimelineTitle";
		sidebarcontent = target + "TimelineDescription";
		
		// For an unfinished item only tab 0 updates the content. A completed item shows the
		// timeline tip text and picture when tip_title exists, and the objective text with rewards
		// otherwise.
		if (isCompleted == false)
		{
			//description objective
			if (tabNum == 0)
            {
				opendId = 0;
				updateContent(DictionaryDeserializer.GetText(title), DictionaryDeserializer.GetText(content), null, originalObjective.rewardData);
			}
		}
		//completed
		else
		{
			//sidebar
			if (originalObjective.tip_title != null)
			{
				updateContent(DictionaryDeserializer.GetText(sidebartitle), DictionaryDeserializer.GetText(sidebarcontent), originalObjective.tip_picture, null);
			}
			//rewards
			else
			{
				updateContent(DictionaryDeserializer.GetText(title), DictionaryDeserializer.GetText(content), null, originalObjective.rewardData);
			}
		}
	}

    //sub buttons!!!
    private	void	tipButtons()
	{
		// Removes and clears any existing buttons, then adds a tip button. A second button is
		// added and selected only when tip_description exists.
		opendId = 0;
		for (int i = 0; i < subObjButtons.Count; i++)
		{
			if (backgroundHolder.contains(subObjButtons[i]))
			{
				backgroundHolder.removeChild(subObjButtons[i], false);
			}
		}
		subObjButtons.Clear();

		Vector2 pos = new Vector2(totalWidth - AMCore.Instance.libraries.airportGUI.timelineItemPartRight.width - textOffset - 15, 20);

		int count = 1;
		
		//NP: tip
		createButton(ref pos, ref count);

		if (originalObjective.tip_description != null)
		{
			createButton(ref pos, ref count);
			opendId = 1;
		}
	}
	
	/// <summary>
	/// Hiding a button also resets its alpha to 0; showing it with -2 leaves its alpha unchanged.
	/// </summary>
	private	void	showSubButtons(bool showing, float alphaAdj = -2)
	{
		foreach (Element2D sub in subObjButtons)
		{
			sub.visible = showing;
			if (showing == false) sub.alpha = 0;
			else if (showing == true && alphaAdj != -2) sub.alpha += alphaAdj;
		}
	}


    void resizeLine()
    {
        // While the panel is visible, the line keeps its y; otherwise it starts 3 px inside the
        // bottom of the reward icon.
        if (backgroundHolder != null && backgroundHolder.visible == true)
        {

        }
        else
        {
			lineHolder.y = rewardIconHolder.y + rewardIconHolder.height - 3;
		}
        lineHolder.x = backgroundSelector.x + (backgroundSelector.width / 2) - lineHolder.width / 2;
        // The line reaches 6 px past the selector's top, e.g. selector y 300 and line y 247 give a
        // height of 59.
        lineHolder.height = (backgroundSelector.y - lineHolder.y + 6) * verticalScaleDown;
    }
}
