/*
 * Shows a full-screen, sideways-scrolling timeline of objectives built from Element2D nodes. Each
 * objective gets a TimelineItem card in timelineHolder and a TechtreeDecorationItem background in
 * backgroundHolder, and the two lists share an index, so timelineItems[i] and backgroundItems[i]
 * must stay paired. createTimeline builds the content over several frames after a memory cleanup,
 * and show pauses the game, plays or applies pending unlocks and centers the current objective.
 * While visible, update runs the scroll physics, card layout, background placement, progress bar
 * and HUD slide each frame. Drag gestures and handleClick feed that state, and hide tears the
 * content down again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimelineScreen:Element2D
{
	
	//the different types of clicks that a situation can have
	public const string BACK = "TimelineBack";
	/// <summary>
	/// Matched with Contains, so any element name holding this text counts as a card tap. It is
	/// also the prefix of each card's itemName, which the button and crown handlers rebuild from
	/// the split name parts.
	/// </summary>
	public const string TIMELINEITEM = "timelineItem";
	/// <summary>
	/// Button names are split on '_': part 1 picks the card and part 2 is parsed as the tab number,
	/// so "timelineButton_5_2" opens tab 2 of the card named "timelineItem5".
	/// </summary>
	public const string TIMELINEBUTTON = "timelineButton";
	public const string TIMELINECROWN = "timelineCrown";
	
	
	
	//position of the timelineLine
	private float timeLineHeigth 							= Screen.height - 85;
	
	//used to mark the first block of the timeline or the background compared to the left side of the screen
	private float xOffset;
	/// <summary>
	/// Margin in pixels beyond each screen edge inside which a background still counts as in view.
	/// It is also added on both sides of backgroundHolder's width.
	/// </summary>
	private float backgroundOffset 							= 200;
	/// <summary>
	/// Starting x of timelineHolder, and subtracted again when a card is centered absolutely, so
	/// that centering accounts for the same shift.
	/// </summary>
	private float timelineOffset 							= Screen.height/5f;
	
	//IDS of all the main elements of the timeline
	private Element2D backbutton;		
	private Element2D backbuttonText;
	private Element2D timelineHolder;	
	private Element2D backgroundHolder;
	private Element2D advisor;
	private Element2D itemSelector;
	private Element2D progressSelector;
	
	//all the main elements that move with the timeline
	private Element2D timelineLine;
	private Element2D timelineProgress;
	
	//the background of the timeline
	private Element2D lightbeamsHolder;
	private List<LightBeam> lightbeams;
	
	//the background of the timeline
	public List<TechtreeDecorationItem> backgroundItems;	
	/// <summary>
	/// While false, every in-view background keeps maxScale instead of shrinking with distance from
	/// the focus point.
	/// </summary>
	private bool scaleBackgrounds;
	/// <summary>
	/// While true, updateBackground reorders the in-view backgrounds each frame through
	/// orderAndReplaceBGitems.
	/// </summary>
	private bool sortBackgrounds;
	private bool alphaBackgrounds 							= true;
	/// <summary>
	/// While true, drags are ignored, pending unlocks aren't applied, show doesn't center a card
	/// and taps only skip the running unlock animation.
	/// </summary>
	public bool locked;
	
	//lists containing the children
	private List<TimelineItem> timelineItems; 
	/// <summary>
	/// Gap in pixels added after each card's width when cards are laid out and when the total width
	/// is summed. It is also the starting length of the progress bar animation.
	/// </summary>
	private int itemSpacingOffset 							= 150;
	
	//booleans used to determine if a transition is going on, a tap is being executed, were dragging is active or the container is to busy to do anything
	private bool transitionOn;
	private bool isDragging;
	/// <summary>
	/// Set true by update once the screen has been open for more than one second and no drag is
	/// active, and cleared by drags and by hide.
	/// </summary>
	public bool allowClick;
	public bool allowCardTapping							= true;
	/// <summary>
	/// Counts how long the timeline has stood still while card tapping is blocked. After 0.3
	/// seconds tapping is allowed again.
	/// </summary>
	private float lockedTappingTime;
	
	
	//variables to make the ease animation for the velocity up and down
	private float easeTimelineFactor 						= 10f;
	/// <summary>
	/// Seconds-based factor for the background ease: each frame backgroundHolder covers
	/// deltaTime/0.15 of its gap, so about 10% at 15 ms per frame.
	/// </summary>
	private float easeBGspeed 								= 0.15f;
	private float easeBGpos;
	
	//variables to make bump effect when boundaries have passed
	private float velocityFactor 							= 45f;
	private float velocityX;
	private float maxXToLeft 								= Screen.width * 0.8f;
	/// <summary>
	/// Share of velocity left after one second of coasting: each frame velocity is multiplied by
	/// exp(ln(0.05) * deltaTime), so a fling of 20 slows to 1 after one second.
	/// </summary>
	private float drag 										= 0.05f;
	/// <summary>
	/// Last raw drag delta, stored before any edge damping. OnDragEnd turns it into fling velocity.
	/// </summary>
	private float oldDeltaX;
	private bool reachedBoundaries;	
	/// <summary>
	/// Target x for timelineHolder while clickedOnTarget is set.
	/// </summary>
	private float destinationX;
	
	//variables used to handle taps on a TimelineItemCard
	private bool clickedOnTarget;
	/// <summary>
	/// Card that easeToTarget opens on arrival. handleClick also compares it with the next tapped
	/// card.
	/// </summary>
	private TimelineItem tappedItem;
	
	private float moveSpeed									= 80;
	
	
	private bool _forceShowAllBackgrounds;
	/// <summary>
	/// Background scale is maxScale - |focusValue| * minScale, clamped to no less than 0.65 - 0.25
	/// = 0.4.
	/// </summary>
	private float maxScale									= 0.65f;
	private float minScale									= 0.5f;
	/// <summary>
	/// Fraction of screen width where a background's focusValue is zero, so 0.7 means 70% across
	/// the screen.
	/// </summary>
	float sceenPosFocus										= 0.7f;
	/// <summary>
	/// Index of the last completed card that the progress bar reaches. -1 hides the progress
	/// selector and parks the bar.
	/// </summary>
	private int lastDoneItem 								= -1;
	
	public bool showAllBackgrounds;
	/// <summary>
	/// Makes the next easeToTarget step jump straight to destinationX instead of easing.
	/// </summary>
	private bool timelineGoDirecty;
	
	/// <summary>
	/// While true, year holders are only created for cards on screen and are removed during drags.
	/// While false, every card gets one.
	/// </summary>
	private bool removeYearContainers 						= true;
	/// <summary>
	/// Rebuilt by every updateBackground with the backgrounds marked for unlock but not yet
	/// unlocked, in list order.
	/// </summary>
	List<TechtreeDecorationItem> unlockList					= new List<TechtreeDecorationItem>();
	
	private float extraBGOffset 							= 10;

	
	/// <summary>
	/// Found by name when the timeline is created, then disabled while the timeline is shown and
	/// enabled again by hide, depending on the current game layer.
	/// </summary>
	GameObject globe;
	GameObject airportWorld;
	GameObject airportBuilding;
	
	float timeOpen;
	float timeWhenOpened;
	
	/// <summary>
	/// True while only one background is isolated for an unlock animation. It stops
	/// updateBackground from driving background alpha.
	/// </summary>
	bool showingRewardAnim = false;
	
	/// <summary>
	/// update only calls updateHUDtargets while this is true. updateHUDtargets clears it once the
	/// advisor and the holder have reached their targets.
	/// </summary>
	bool HUDisAnimating;
	public bool timelineIsCreated;
	
	public TimelineScreen():base()
	{
		initTimeline();
	}
	
	/// <summary>
	/// Builds the permanent parts of the screen: borders, light beam holder, timeline line with
	/// progress bar, empty card holder, close button and advisor. Cards and backgrounds are only
	/// added later by createTimeline.
	/// </summary>
	private void initTimeline()
	{
		InitElement2D(Vector2.zero, AMCore.Instance.libraries.airportGUI.timelineBackground);
		
		clickableArea = new Rect (0,0,Screen.width,Screen.height);
		nameID = "TLBack";
		width = Screen.width;
		height = Screen.height;
		
		backgroundHolder = new Element2D();
		// Starts 150 px in, but updateBackground eases it toward timelineHolder's x every frame,
		// so this value only holds until the first update.
		backgroundHolder.InitElement2D(new Vector2(150,0),null);
		addChild(backgroundHolder);
		float sideWidth = 100;
		
		Element2D leftborder = new Element2D();
		leftborder.InitElement2D(Vector2.zero,AMCore.Instance.libraries.interfaceGUI.timeline_border);
		leftborder.height = Screen.height;
		addChild (leftborder);
		
		Element2D rightborder = new Element2D();
		rightborder.InitElement2D(Vector2.zero,AMCore.Instance.libraries.interfaceGUI.timeline_border_cheat);
		rightborder.height = Screen.height;
		rightborder.x = Screen.width-sideWidth;
		addChild (rightborder);
		
		// Both borders end up 100 px wide, and the right one was already placed 100 px from the
		// right edge to match.
		leftborder.width = rightborder.width = sideWidth;
		
		lightbeams = new List<LightBeam>();
		
		lightbeamsHolder = new Element2D();
		lightbeamsHolder.InitElement2D(Vector2.zero,null);
		lightbeamsHolder.width = Screen.width;
		lightbeamsHolder.height = Screen.height;
		addChild(lightbeamsHolder);
				
		// On screens shorter than 700 px the line sits 70 px from the bottom instead of 85.
		if(Screen.height < 700)
		{
			timeLineHeigth = Screen.height - 70;
		}
		timelineLine = new Element2D();
		// Starts 20 px left of the screen and is 20 px wider than the screen, so it covers the
		// whole width.
		timelineLine.InitElement2D(new Vector2(-20,timeLineHeigth),AMCore.Instance.libraries.airportGUI.timelineLine);
		addChild(timelineLine);
		timelineLine.width = Screen.width+20;
		timelineLine.nameID = "TLTL";
		
		timelineProgress = new Element2D();
		timelineProgress.InitElement2D(new Vector2(0,0),AMCore.Instance.libraries.airportGUI.timelineProgress);
		// Added as a child of the line so it follows the line's vertical slide. updateProgress
		// sets its width every frame.
		timelineLine.addChild(timelineProgress);
		timelineProgress.width = 0;
		timelineProgress.nameID = "TLTL";

		
		timelineHolder = new Element2D();
		timelineHolder.InitElement2D(new Vector2(timelineOffset,0),null);
		addChild(timelineHolder);
		timelineHolder.nameID = "TLHolder";
		
		backgroundItems = new List<TechtreeDecorationItem>();
		timelineItems = new List<TimelineItem>();
		
		backbutton = new Element2D();
		backbutton.InitElement2D(new Vector2(Screen.width - AMCore.Instance.libraries.airportGUI.timelineItemClose.width - 10 , 10),AMCore.Instance.libraries.airportGUI.timelineItemClose);
		
		backbuttonText = new Element2D();
		int labelWidth = 0;
		int labelHeight = 0;
		Texture2D newTexture = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Close"),out labelWidth,out labelHeight,ColorHelper.HexToColor("FFFFFF"),LCFontSize._32,LCFont.Noa,-1, true);
		// Places the label 10 px left of the close button and centers it vertically on the button.
		backbuttonText.InitElement2D(new Vector2(backbutton.x-labelWidth-10,backbutton.y+backbutton.height/2f - newTexture.height/2), newTexture);
				
		backbutton.nameID = backbuttonText.nameID = BACK;
		addChild(backbuttonText);
		addChild(backbutton);
		// Enlarges the tap area beyond the button image so taps near the corner still hit it.
		backbutton.clickableArea = new Rect (-100,-100,300,170);
				
		advisor = new Element2D();
		advisor.InitElement2D(new Vector2(Screen.width,Screen.height - AMCore.Instance.libraries.airportGUI.timelineAdvisor.height),AMCore.Instance.libraries.airportGUI.timelineAdvisor);
		// The advisor starts just off the right edge, and setHidePositions below replaces this
		// target with the off-screen one.
		advisorTarget = Screen.width - AMCore.Instance.libraries.airportGUI.timelineAdvisor.width;
		addChild(advisor);
		advisor.nameID = "TLAdvis";
		
		visible = false;
		allowClick = false;
		
		// Sets off-screen targets for the advisor and card holder so the first show slides them
		// in.
		setHidePositions();
		
		// Subscribed for the lifetime of the screen and removed in Dispose. The drag handlers
		// check visible and locked before acting.
		FingerGestureManager.Instance.OnDrag += OnDrag;
	}
	
	
	public override void Dispose (bool unloadAllResources = false)
	{
		base.Dispose (unloadAllResources);
		
		FingerGestureManager.Instance.OnDrag -= OnDrag;
	}
	
	/// <summary>
	/// Adds amount + 1 = 9 beams. The x spacing uses integer division first: at width 1024 that is
	/// (128 + 1) * 0.5 = 64.5 px, starting at 256. Beam scale is 1.0 at the two ends, 1.2 and 1.6
	/// further in, and 2.0 for the middle three, so the row is symmetric. Calling this again adds
	/// more beams until removeLightBeams clears them.
	/// </summary>
	public void addLightBeams()
	{
		
		int amount = 8;
		float singleWidth = 0.5f;
		float spacing = (Screen.width/amount+1)*singleWidth;
		LightBeam newLightBeam;
		//horizontal
		for(int i = 0;i <= amount;i++)
		{
			float scale = 2f;
			newLightBeam = new LightBeam((int)(Screen.width*(singleWidth/2)) + (int)(spacing*i+1),GRPCore.Instance.textureLoader["start_lightbeams"]);
			if(i == 0 || i == amount)
			{
				scale *= 0.5f;
			}
			else if(i == 1 || i == amount-1)
			{
				scale *= 0.6f;
			}
			else if(i == 2 || i == amount-2)
			{
				scale *= 0.8f;
			}
			newLightBeam.width = newLightBeam.width * scale;
			newLightBeam.height = newLightBeam.height * scale;
			
			newLightBeam.updateInitialPos();
			lightbeamsHolder.addChild(newLightBeam);
			lightbeams.Add(newLightBeam);
		}
	}
	
	public void createTimeline()
	{
		if(timelineIsCreated == false)
		{
			// The coroutine runs on the HUD manager's StartCoroutine.
			AMCore.Instance.hudManager.StartCoroutine(createTimelineOverTime());
		}
	}
	
	/// <summary>
	/// Waits for the memory cleanup to finish, then creates one card and one background per
	/// objective, giving up a frame whenever i is a multiple of 40, including at i = 0. Done
	/// objectives get their background reset to locked and marked for unlock, so checkForUnlocks
	/// can apply or animate them later. latestActive ends as the index of the last done objective
	/// already unlocked in the timeline.
	/// </summary>
	private IEnumerator createTimelineOverTime()
	{
		if(timelineIsCreated == false)
		{
			GRPCore.Instance.memoryManager.PerformCleanupOverTime_OpenTimeline();
			
			while(GRPCore.Instance.memoryManager.isBusyCleaning)
			{
				yield return new WaitForEndOfFrame();
			}
			int counter = 0;
			int totalNeededWidth = 0;
			int latestActive = 0;
			int numberDone = 0;
			int numberUnlocked = 0;
			int buildupSteps = 0;
			
			for(int i = 0;i < AMCore.Instance.objectiveManager.objectiveContent.objectives.Count;i++)
			{
				Objective objective = AMCore.Instance.objectiveManager.objectiveContent.objectives[i];
				
				TechtreeDecorationItem background = new TechtreeDecorationItem(objective,counter);
				backgroundHolder.addChild(background);
				backgroundItems.Add(background);
				if(background.data != null && background.data.unlocked == false)
				{
					background.visible = false;
				}
				// Cards are given the vertical middle of the timeline line as their y.
				TimelineItem visualObjective = new TimelineItem(objective,counter,(int)(timeLineHeigth +(AMCore.Instance.libraries.airportGUI.timelineLine.height/2)));
				timelineHolder.addChild(visualObjective);
				timelineItems.Add(visualObjective);
				
				if(objective.done)
				{
					numberDone++;
					background.unlocked = false;
					if(background.data != null)
					{
						background.data.unlocked = false;
						background.data.mark_for_unlock = true;
					}
					else if (DebugMaster.LOGS_LEVEL >= 1)
					{
						Debug.LogError("Background.data == null");
					}
					if(objective.unlockedInTimeline)
					{
						latestActive = i;
						numberUnlocked++;
					}
				}
				
				counter++;
				// Uses the same width-plus-spacing step as updatePositions, so the holder width
				// matches where cards are actually placed.
				totalNeededWidth += (int)visualObjective.getWidth()+ itemSpacingOffset;
				
				if(i%40 == 0)
				{
					buildupSteps++;
					yield return new WaitForEndOfFrame();
				}
			}
			// showUnlock is true when at least one done objective is not yet unlocked in the
			// timeline, meaning an unlock animation is pending.
			if(numberDone == numberUnlocked)
			{
				showUnlock = false;
			}
			else
			{
				showUnlock = true;
			}
			itemSelector = new Element2D();
			itemSelector.InitElement2D(Vector2.zero,AMCore.Instance.libraries.airportGUI.timelineItemSelector);
			itemSelector.nameID = "TLSelectItem";
			
			progressSelector = new Element2D();
			progressSelector.InitElement2D(Vector2.zero,AMCore.Instance.libraries.airportGUI.timelineItemSelector);
			progressSelector.nameID = "TLSelectProgress";
			
			timelineHolder.addChild(itemSelector);
			timelineHolder.addChild(progressSelector);
			
			
			// Moves the progress bar only when the last unlocked objective changed and is past
			// index 0. newProgress makes updateProgress replay the fill animation.
			if(lastDoneItem != latestActive && latestActive > 0)
			{
				lastDoneItem = latestActive;
				
				 
				newProgress = true;
			}
			
			// timelineItems[0] must exist here, so the objective list can't be empty.
			xOffset = timelineItems[0].xOffset;
			// The extra screen width lets the last card scroll fully into view before the left
			// boundary applies.
			totalNeededWidth += Screen.width;
			timelineHolder.width = totalNeededWidth;
			timelineHolder.height = Screen.height;
						
			
			backgroundHolder.width = totalNeededWidth+backgroundOffset*2;
			backgroundHolder.height = Screen.height;
			
			globe = GameObject.Find ("Globe");
			airportWorld = GameObject.Find ("AirportMain");
			airportBuilding = GameObject.Find ("AirportBuildings");
			
			itemSelector.visible = true;
			// Cards need their x positions before showYearContainers tests which ones are on
			// screen.
			updatePositions();
		
			
			showYearContainers();
		}
		// Also set when the guard fails, so a second coroutine finishes without building anything.
		timelineIsCreated = true;		
	}
	
	/// <summary>
	/// Disposes every card and background and clears both holders, which also removes the two
	/// selectors, since they are children of timelineHolder. The next createTimeline creates all of
	/// them again, and the matching memory cleanup is started here.
	/// </summary>
	public void deleteTimeLine()
	{
		if(timelineIsCreated == false)
		{
			return;
		}
		timelineIsCreated = false;
		foreach(TimelineItem card in timelineItems)
		{
			card.Dispose();
		}
		foreach(TechtreeDecorationItem bgItem in backgroundItems)
		{
			bgItem.Dispose();
		}

		timelineHolder.removeAllChildren(false);
		backgroundHolder.removeAllChildren(false);
		
		timelineItems.Clear();
		backgroundItems.Clear();
		
		GRPCore.Instance.memoryManager.PerformCleanupOverTime_CloseTimeline();
	}
	
	public void removeLightBeams()
	{
		foreach(LightBeam beam in lightbeams)
		{
			lightbeamsHolder.removeChild(beam,false);
		}
		lightbeams.Clear();
	}
	
	/// <summary>
	/// A card's screen x is timelineHolder.x + card.x + its selector's x. The year holder is
	/// created only when that lies strictly between 0 and the screen width.
	/// </summary>
	private void showYearContainers()
	{
		foreach(TimelineItem card in timelineItems)
		{
			if( (card.x + card.backgroundSelector.x + timelineHolder.x >0 && card.x + card.backgroundSelector.x + timelineHolder.x< Screen.width) || removeYearContainers == false)
			{
				card.createYearholder();	
			}
		}
	}
	
	private void hideYearContainers()
	{
		foreach(TimelineItem card in timelineItems)
		{
			card.disposeYearholder();
		}
	}
	
	private void updateContent()
	{
		foreach(TimelineItem card in timelineItems)
		{
			card.updatePicture();
		}
	}
	
	/// <summary>
	/// Lays the cards left to right from x 0 after updating each one: widths 200 and 300 give x 0
	/// and 350, and the next card would go at 800.
	/// </summary>
	private void updatePositions()
	{
		int counter = 0;
		if(timelineItems != null)
		{
			foreach(TimelineItem card in timelineItems)
			{
				card.update();
				card.x = counter;
				counter+= (int)card.getWidth() + itemSpacingOffset;
			}
			
		}
	}
	
	/// <summary>
	/// Walks cards and backgrounds by shared index. relativePosition is the on-screen x of the
	/// card's selector center. It decides whether the background is in view, which also shows or
	/// hides the card, where the background sits, how far it is from focus and how large it is. At
	/// width 1000 and relativePosition 900, focusValue is 0.2 and a scaling background gets 0.65 -
	/// 0.1 = 0.55. The arrow keys scroll the holder 200 px per second.
	/// </summary>
	private void updateBackground()
	{
		int counter = 0;
		TimelineItem card;
		TechtreeDecorationItem bgItem;
		
		unlockList.Clear();
		for(int i = 0;i < timelineItems.Count;i++)
		{
			card = timelineItems[i];
			bgItem = backgroundItems[i];
			counter++;
			
			float textureCenter = card.backgroundSelector.x+(card.backgroundSelector.width/2f);
			
			float relativePosition = timelineHolder.x + card.x + textureCenter;
			
			if(relativePosition < -backgroundOffset || relativePosition > Screen.width+backgroundOffset)
			{
				bgItem.isInView = false;
			}
			else
			{
				bgItem.isInView = true;
			}
			bgItem.relativePosition = relativePosition;
			// Aligns the background's center under the card's selector center, shifted by
			// backgroundOffset, the item's own offsetX and extraBGOffset. These offsets are
			// removed again when easeBGpos is computed below.
			bgItem.xPos = (backgroundOffset + card.x + textureCenter - bgItem.getWidth()/2f - bgItem.offsetX)+extraBGOffset;
			bgItem.visible = true;
			if(bgItem.data != null)
			{
				if(bgItem.data.unlocked == false && _forceShowAllBackgrounds == false)
				{
					bgItem.visible = false;
				}
				if(bgItem.data.mark_for_unlock && !bgItem.data.unlocked)
				{
					// numberInList keeps the card index, because unlockList holds only a subset of
					// the backgrounds.
					bgItem.numberInList = i;
					unlockList.Add(bgItem);
				}
			}
			
			if(bgItem.isInView == true)
			{
				float focusedPercent = (relativePosition/Screen.width);
				float scale = maxScale;
				
				bgItem.focusValue = focusedPercent - sceenPosFocus;
				
				if(scaleBackgrounds == true)
				{
					scale = maxScale - Mathf.Abs(bgItem.focusValue*minScale);
				}
				if(scale < maxScale - 0.5f * minScale)
				{
					scale = maxScale - 0.5f * minScale;
				}
				
				bgItem.setScale(scale);
				card.visible = true;
			}
			else
			{
				card.visible = false;
			}
			
			if(alphaBackgrounds == true && showingRewardAnim == false)
			{
				bgItem.setAlpha();
			}
			
			if(bgItem.unlocked == false)
			{
				bgItem.update();
			}
		}	
		if(sortBackgrounds == true)
		{
			orderAndReplaceBGitems();
		}
		
		if(Input.GetKey(KeyCode.LeftArrow))
		{
			timelineHolder.x += 200*Time.deltaTime;
		}
		if(Input.GetKey(KeyCode.RightArrow))
		{
			timelineHolder.x -= 200*Time.deltaTime;
		}
		
		easeBGpos = timelineHolder.x-backgroundOffset-extraBGOffset;
		// Moves backgroundHolder by the share deltaTime/easeBGspeed of its gap each frame, so
		// backgrounds trail the cards slightly.
		backgroundHolder.x += ((easeBGpos-backgroundHolder.x)/(easeBGspeed/Time.deltaTime));
	}
	
	/// <summary>
	/// Toggles forced display of locked backgrounds and copies the flag to every background that
	/// currently exists. updateBackground then stops hiding locked ones.
	/// </summary>
	public void forceShowAllBackgrounds()
	{
		createTimeline();
		if(_forceShowAllBackgrounds == true)
		{
			_forceShowAllBackgrounds = false;
		}
		else
		{
			_forceShowAllBackgrounds = true;
		}
		
		foreach(TechtreeDecorationItem bgItem in backgroundItems)
		{
			bgItem.forceShow = _forceShowAllBackgrounds;
		}
	}
	
	/// <summary>
	/// Picks the unlock sound from the objective's reward type: airplane or airport, era, or
	/// anything else, each played at volume 0.3.
	/// </summary>
	private void playWinSound(int objNumber)
	{
		Objective obj = timelineItems[objNumber].originalObjective;
		
		if(obj != null)
		{
			RewardType reward = AMCore.Instance.objectiveManager.checkRewardType(obj);
			
			if(reward == RewardType.airplane || reward == RewardType.airport)
			{
				GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"TimelineRewardUnlocked",0.3f);
			}
			else if(reward == RewardType.era)
			{
				GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"TimelineEraUnlocked",0.3f);
			}
			else
			{
				GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"TimelineNormalUnlocked",0.3f);
			}
		}
	}
	
	/// <summary>
	/// Sets the progress selector on the card at lastDoneItem and stretches the bar to the
	/// selector's on-screen center. While animatingProgress is above 1, the bar stops that many
	/// pixels short and the selector stays hidden. The shortfall starts at 150 px and shrinks by
	/// 100 px per second, which takes 1.5 seconds. For card 0 it starts at half the screen width
	/// and shrinks by 320 px per second.
	/// </summary>
	private void updateProgress()
	{
		TimelineItem timelineCard = null;
		if(lastDoneItem > -1)
		{
			progressBarPos += timelineHolder.x + 10;
		}
		
		if(lastDoneItem > -1)
		{
			timelineCard = timelineItems[lastDoneItem];
			
			progressSelector.x = timelineCard.backgroundSelector.x+timelineCard.x; 
			progressSelector.y = timelineCard.backgroundSelector.y;
			progressSelector.nameID = timelineCard.nameID;
			
			progressBarPos = progressSelector.x + timelineHolder.x + progressSelector.width/2; 
			
			if(newProgress == true)
			{
				animatingProgress = itemSpacingOffset;
				newProgress = false;
				
				if(lastDoneItem == 0)
				{
					animatingProgress = Screen.width/2;
				}
			}
			progressBarPos -= animatingProgress;
			
			if(animatingProgress > 1f)
			{
				
				if(lastDoneItem == 0)
				{
					animatingProgress -= Time.deltaTime * 320;
				}
				else
				{
					animatingProgress -= Time.deltaTime * 100;
				}
				progressSelector.visible = false;
			}
			else
			{
				animatingProgress = 0;
				progressSelector.visible = true;
			}
			
			timelineProgress.width = progressBarPos;
			timelineProgress.updateMaxSizes(false);
		}
		else
		{
			progressSelector.visible = false;
			progressBarPos = -50;
		}
	}
	
	
	/// <summary>
	/// Used for unlock animations. It hides the close button and every background except index j,
	/// fully shows background j and looks up its card through the same index in timelineHolder's
	/// children. It then slides the HUD away and hides the cards, advisor and line. With the
	/// default -1 every background is hidden.
	/// </summary>
	public void hideElementsExceptThisBackground(int j = -1)
	{
		backbutton.visible = false;
		backbuttonText.visible = false;
		string selectedItemId = string.Empty;
		for(int i = 0;i < backgroundHolder.children.Count;i++)
		{
			if(i != j)
			{
				backgroundHolder.children[i].visible = false;
				backgroundHolder.children[i].alpha = 0;
			}
			else
			{
				backgroundHolder.children[i].visible = true;
				backgroundHolder.children[i].alpha = 1;
				selectedItemId = timelineHolder.children[i].nameID;
			}
		}
		
		backgroundHolder.visible = true;
		itemSelector.visible = false;
		centerItemInScreen(selectedItemId,true,false,false);
		setHidePositions();
		timelineHolder.visible = false;
		advisor.visible = false;
		timelineLine.visible = false;

		
		showingRewardAnim = true;
	}
	
	
	public void placeImageBack(int j = -1)
	{
		// Hands the background 1 - maxScale, which is 0.35, as extra scale and moves its animation
		// to step 3.
		backgroundItems[j].setExtraScale(1-maxScale);
		backgroundItems[j].setAnimStep(3);
	}
	
	/// <summary>
	/// Moves the progress bar end to card j. The animated path replays the fill only when j differs
	/// from the current end. The direct path skips the fill and plays the instant-fill sound.
	/// </summary>
	public void fillProgressBarTill(int j = -1,bool direct = false)
	{
		if(direct == false)
		{
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"FillingUpBar",0.7f);
			
			if(lastDoneItem != j)
			{
				newProgress = true;
			}
		}
		else
		{
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"FillingUpBar");
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"FilledBarInstantly",0.7f);
			newProgress = false;
			animatingProgress = 0;
		}
		lastDoneItem = j;
		
	}
	
	/// <summary>
	/// Unlocks background j and marks card j completed, so j must be a valid index in both lists.
	/// </summary>
	public void unlockItem(int j = -1)
	{
		backgroundItems[j].unlock();
		timelineItems[j].setAsCompleted();
	}
	
	/// <summary>
	/// Reverses hideElementsExceptThisBackground. Every background becomes visible but at alpha 0,
	/// except j, and updateBackground's per-frame setAlpha runs again because showingRewardAnim is
	/// cleared. It indexes timelineItems by the background count, so both lists must be the same
	/// length.
	/// </summary>
	public void showAll(int j = -1,bool alsoCloseButton = true)
	{
		backbutton.visible = alsoCloseButton;
		backbuttonText.visible = alsoCloseButton;
		
		showingRewardAnim = false;
		
		for(int i = 0;i < backgroundHolder.children.Count;i++)
		{
			backgroundHolder.children[i].visible = true;
			timelineItems[i].setPictureToHolder();
			if(i != j)
			{
				backgroundHolder.children[i].alpha = 0;
			}
		}
		
		itemSelector.visible = true;
		closeOtherItems( null );
		setShowPositions();
		timelineHolder.visible = true;
		advisor.visible = true;
		timelineLine.visible = true;
	}
	
	public void showCloseBtn(bool show = true)
	{
		backbutton.visible = show;
		backbuttonText.visible = show;
	}
	
	public void focusOnNextObjective(int j)
	{
		string selectedItemId = string.Empty;
		for(int i = 0;i < backgroundHolder.children.Count;i++)
		{
			backgroundHolder.children[i].visible = true;
			// Only picks a card when a card j + 1 exists. Counting children is enough because the
			// first children of both holders are the cards, in order.
			if(i == j && backgroundHolder.children.Count >= i+2)
			{
				selectedItemId = timelineHolder.children[i+1].nameID;
			}
		}
		closeOtherItems( null );
		// Eases without snapping and sets that card as tappedItem, so it opens when the timeline
		// arrives.
		centerItemInScreen(selectedItemId,false,true,false);
	}

	
	
	bool showUnlock;
	private void setShowPositions()
	{
		advisorTarget = Screen.width - AMCore.Instance.libraries.airportGUI.timelineAdvisor.width;
		timelineTarget = 0;
		
		updateHUDtargets();
	}
	
	/// <summary>
	/// Targets for hiding: the advisor just past the right edge and the card holder one screen
	/// height down.
	/// </summary>
	private void setHidePositions()
	{
		advisorTarget = Screen.width;
		timelineTarget = Screen.height;
		
		updateHUDtargets();
	}
	
	
	
	
	
	/// <summary>
	/// Each call moves the advisor (gap / 20) * (deltaTime * 100) and the holder (gap / 30) *
	/// (deltaTime * 100) toward their targets, snapping within 0.1 px. The line keeps its fixed
	/// height plus the holder's offset, so it slides along with the cards.
	/// </summary>
	private void updateHUDtargets()
	{
		if(advisor.x != advisorTarget)
		{
			advisor.x += (advisorTarget - advisor.x)/20 * (Time.deltaTime * 100);
		
			if(Math.Abs(advisor.x - advisorTarget) < 0.1f)
			{
				advisor.x = advisorTarget;
			}
		}
		
		if(timelineHolder.y != timelineTarget)
		{
			timelineHolder.y += (timelineTarget - timelineHolder.y)/30 * (Time.deltaTime * 100);
		
			if(Math.Abs(timelineHolder.y - timelineTarget) < 0.1f)
			{
				timelineHolder.y = timelineTarget;
			}
			
			timelineLine.y = timeLineHeigth+timelineHolder.y;
		}
		
		if(timelineHolder.y == timelineTarget && advisor.x == advisorTarget)
		{
			HUDisAnimating = false;
		}
		else
		{
			HUDisAnimating = true;
		}
	}
	
	/// <summary>
	/// Removes and re-adds each in-view background in sorted order, so they end up as the last
	/// children of backgroundHolder with the one closest to focus added last.
	/// </summary>
	private void orderAndReplaceBGitems()
	{
		List<TechtreeDecorationItem> activeItems = backgroundItems.FindAll(bgItem => bgItem.isInView);
		activeItems.Sort(TreeSort);
	
		foreach(TechtreeDecorationItem bgItem in activeItems)
		{
			backgroundHolder.removeChild(bgItem,false);
			backgroundHolder.addChild(bgItem);
		}
	}
	
	public int TreeSort(TechtreeDecorationItem a, TechtreeDecorationItem b)
	{
		// Works out to (|b.focusValue| - |a.focusValue|) * 10000 truncated, so the item farther
		// from focus sorts first. For focus values 0.3 and 0.1 the result is -2000. Differences
		// under 0.0001 truncate to 0 and count as equal.
		int amount = (int)((1 - Mathf.Abs(a.focusValue) - (1-Mathf.Abs(b.focusValue)))*10000);
		
		return amount;
	}
	
	/// <summary>
	/// Per-frame entry point. While visible it runs movement, then layout, then backgrounds, then
	/// progress, because each step reads positions set by the one before it.
	/// </summary>
	public void update()
	{
		if(lightbeamsHolder.visible == true && lightbeams.Count > 0)
		{
			foreach(LightBeam lightbeam in lightbeams)
			{
				lightbeam.updateMovement();
			}
		}
		
		if(visible == true)
		{
			HandleTimeLineMovement();
			updatePositions();
			updateBackground();
			updateProgress();			
		}
		
		if(HUDisAnimating == true)
		{
			updateHUDtargets();
		}
		
		timeOpen = Time.time-timeWhenOpened;
		if(timeOpen > 1f && isDragging == false)
		{
			allowClick = true;
		}
		
	}
	
	/// <summary>
	/// Covers dist * deltaTime * 10 of the remaining distance per frame, or jumps there when a
	/// direct move was requested. Within 5 px it opens tappedItem, ends the easing state,
	/// re-enables tapping and shows year containers, so the open happens once per centering.
	/// </summary>
	private void easeToTarget()
	{
		float dist = destinationX - timelineHolder.x;

		timelineHolder.x+=(dist)*Time.deltaTime * easeTimelineFactor;
		if(timelineGoDirecty == true)
		{
			timelineHolder.x = destinationX;
			timelineGoDirecty = false;
		}
		if(Math.Abs(dist) < 5)
		{
			if(tappedItem != null)
			{
				tappedItem.open();
			}
			clickedOnTarget = false;
			allowCardTapping = true;
			showYearContainers();
		}
	}
	
	
	/// <summary>
	/// Applies fling momentum while neither easing nor a transition is active. The right boundary
	/// is holder x above half the screen width, and the left one is -(maxWidth - screen width -
	/// xOffset). Past either one, no new momentum is applied and, when not dragging, the holder
	/// springs back by 5 * deltaTime of the overshoot per frame. A fling of 20 moves about 14 px in
	/// a 16 ms frame.
	/// </summary>
	private void HandleTimeLineMovement()
	{
		if((transitionOn == false && clickedOnTarget == false))
		{
			
			velocityX *= Mathf.Exp(Mathf.Log(drag) * Time.deltaTime);
			float targetPosX = velocityX*Time.deltaTime*velocityFactor;
		
			//gentlely break the motion if its to slow
			if(Mathf.Abs(velocityX) < 0.8f)
			{
				velocityX = 0;
			}
			
			float maxDistance = timelineHolder.maxWidth - Screen.width - xOffset;
			
			if(timelineHolder.x > Screen.width/2)
			{
				reachedBoundaries = true;
				
				
				//bounce back
				if(isDragging == false)
				{
					float diff = ((Screen.width/2)-timelineHolder.x) * (Time.deltaTime *5);
					timelineHolder.x += diff;
					if(diff > -0.2f)
					{
						velocityX = 0;
					}
				}
			}
			else if(timelineHolder.x < -maxDistance)
			{
				reachedBoundaries = true;
				
				//bounce back
				if(isDragging == false)
				{
					float diff = (-maxDistance-timelineHolder.x) * (Time.deltaTime *5);
					timelineHolder.x += diff;
					if(diff < 0.2f)
					{
						velocityX = 0;
					}
				}
			}
			else
			{
				reachedBoundaries = false;
				
				timelineHolder.x += targetPosX;
			}
			
			// A new press stops any fling at once.
			if(Input.GetMouseButtonDown(0))
			{
				velocityX = 0;
			}
		}
		
		if(clickedOnTarget == true)
		{
			easeToTarget();
		}
		
		// After movement stops, tapping stays blocked for 0.3 seconds so the end of a fling isn't
		// read as a card tap.
		if(velocityX == 0 && allowCardTapping == false && clickedOnTarget == false)
		{
			lockedTappingTime += Time.deltaTime;
			if(lockedTappingTime > 0.3f)
			{
				allowCardTapping = true;
				lockedTappingTime = 0;
				if(isDragging == false && removeYearContainers == true)
				{
					showYearContainers();
				}
			}
		}
		
		if(Mathf.Abs(velocityX) > 0)
		{
			allowedToUpdateBG = true;
		}
		if(velocityX == 0 && allowedToUpdateBG == true)
		{
			allowedToUpdateBG = false;
		}
	}
	
	
	
	private float progressBarPos;
	float animatingProgress;
	bool newProgress;
	private bool allowedToUpdateBG;
	
	
	private float advisorTarget;
	private float timelineTarget;
	
	
	private int removeThisVar;
	
	/// <summary>
	/// Opens the screen. It logs a page visit, pauses the game, fades the world and airport audio
	/// and hides everything. checkForUnlocks then either plays one unlock or calls showAll. Unless
	/// locked, it centers the current objective at once, using the previous objective in free play
	/// and the current objective's first unlocked objective during bankruptcy.
	/// </summary>
	public void show()
	{
		string pageName = "/Game/Timeline";
		AnalyticsBinding.doPageVisit(pageName);

		GameTime.Pause();
		velocityX = 0;
		
		
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.worldLayer,0f,0.5f);
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.airportLayer,0f,0.5f);
		
		hideElementsExceptThisBackground();
		visible = true;
		timeWhenOpened = Time.time;
		
		GameTime.Pause();
		closeOtherItems();
		
		updatePositions();
		checkForUnlocks();
		if(locked == false)
		{
			TimelineItem gotoItem = null;
			ObjectiveManager objMan = AMCore.Instance.objectiveManager;
			Objective currObj = objMan.getCurrentObjective ();
			int searchId = currObj.ID;
			if(AMCore.Instance.objectiveManager.freeToPlay)
			{
				searchId = objMan.getPreviousObjective ().ID;
			}
			if(objMan.objectiveContent.bankruptcy.active)
			{
				searchId = currObj.unlocksObjective[0];
			}
			
			gotoItem = timelineItems.Find(item => item.originalObjective.ID == searchId );
			if(gotoItem != null)
			{ 
				centerItemInScreen(gotoItem.nameID,true);
				gotoItem.opendId = 0;
			}
		}
		if(globe != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
		{
			AMCore.Instance.visualizers.passengerConnections.gameObject.SetActive(false);
			globe.SetActive(false);
		}
		if(airportWorld != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
		{
			airportWorld.SetActive(false);
		}

	}
	
	/// <summary>
	/// updateBackground fills unlockList first. Every pending unlock is applied directly, except
	/// the last one when showUnlock is true. That one is handed to the HUD manager to animate: mode
	/// 0 when it has a poster key, otherwise mode 1 after isolating its background. With nothing to
	/// animate, everything is shown normally.
	/// </summary>
	private void checkForUnlocks()
	{
		updateBackground ();
		
		if (locked == false) 
		{
			
			for(int i = 0;i < unlockList.Count;i++)
			{
				if(i != unlockList.Count-1 || showUnlock == false)
				{
					unlockList[i].data.unlocked = true;
					timelineItems[i].setAsCompleted();
					unlockList[i].unlockDirectly();
					if(unlockList[i].loaded == false)
					{
						unlockList[i].loadDecoration(false);
					}
				}
				else if(showUnlock == true)
				{
					unlockList[i].data.unlocked = true;
					if(unlockList[i].data.posterKey != null)
					{
						AMCore.Instance.hudManager.unlockTimelineItem(unlockList[i].numberInList,0,true);
					}
					else
					{
						hideElementsExceptThisBackground (unlockList[i].numberInList);
						AMCore.Instance.hudManager.unlockTimelineItem(unlockList[i].numberInList,1,true);
					}
					playWinSound (unlockList[i].numberInList);
					if(unlockList[i].loaded == false)
					{
						unlockList[i].loadDecoration(true);
					}
				}
			}
		}
		if(unlockList.Count == 0 || showUnlock == false)
		{
			showAll (-1,true);
		}
	}
	
	/// <summary>
	/// Closes the screen. The content is deleted and rebuilt by the next createTimeline. Audio, the
	/// hidden world objects and game time are restored, the HUD slides away and the close is
	/// logged.
	/// </summary>
	public void hide()
	{
		
		deleteTimeLine();
		if(backgroundItems != null)
		{
			foreach(TechtreeDecorationItem bgItem in backgroundItems)
			{
				
				bgItem.isInView = false;
			}
		}
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.worldLayer,1f,0.5f);
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.airportLayer,1f,0.5f);
		
		allowClick = false;
		if(globe != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
		{
			AMCore.Instance.visualizers.passengerConnections.gameObject.SetActive(true);
			globe.SetActive(true);
		}
		if(airportWorld != null && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
		{
			airportWorld.SetActive(true);
		}
		setHidePositions();
		GameTime.Resume();
		AMCore.Instance.hudManager.showArrow(true);
		visible = false;
		AMCore.Instance.hudManager.checkShowReward();
		AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Close", "Timeline", 0);
		AMCore.Instance.gameLayerManager.ReturnedToGame();
		
	}
	
	/// <summary>
	/// Sends the gesture phases to the begin, move and end handlers. Other phases are ignored.
	/// </summary>
	private void OnDrag(DragGesture gesture)
	{
		switch(gesture.Phase)
		{
			case (ContinuousGesturePhase.Started):
				OnDragBegin();
				break;
			case (ContinuousGesturePhase.Updated):
				OnDragMove(gesture.DeltaMove);
				break;
			case (ContinuousGesturePhase.Ended):
				OnDragEnd();
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Starting a drag blocks clicks and card taps, closes open cards and, when year containers are
	/// in use, removes them.
	/// </summary>
	private void OnDragBegin()
	{
		if(transitionOn == false && clickedOnTarget == false && locked == false && visible == true)
		{
			isDragging = true;
			allowClick = false;
			allowCardTapping = false;
			closeOtherItems();
			if(removeYearContainers == true)
			{
				hideYearContainers();
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Moves the holder by the finger delta directly and zeroes momentum so the two don't add up.
	/// Past a boundary, outward motion is damped to 15%, so 20 px becomes 3 px, but oldDeltaX keeps
	/// the undamped value.
	/// </summary>
	private void OnDragMove(Vector2 delta)
	{
		if(transitionOn == false && clickedOnTarget == false && locked == false && visible == true)
		{
			allowCardTapping = false;
			if (transitionOn == false && timelineHolder.children.Count>0)
			{
				oldDeltaX = delta.x;
				float maxDistance = timelineHolder.maxWidth - Screen.width - xOffset;
				
				if(timelineHolder.x > Screen.width/2)
				{
					reachedBoundaries = true;
					
					if(delta.x > 0)
					{
						delta.x *= 0.15f;
					}
				}
				else if(timelineHolder.x < -maxDistance)
				{
					reachedBoundaries = true;
					if(delta.x < 0)
					{
						delta.x *= 0.15f;
					}
				}
				else
				{
					reachedBoundaries = false;
				}
				velocityX = 0;
				timelineHolder.x+=delta.x;
			}
		}
	}
	
	/// <summary>
	/// Starts a fling from the last drag delta only when it exceeded 4 px. Unlike the other drag
	/// handlers, it doesn't check visible.
	/// </summary>
	private void OnDragEnd()
	{
		if(transitionOn == false && clickedOnTarget == false && locked == false)
		{
			allowCardTapping = false;
			if (transitionOn == false && timelineHolder.children.Count>0)
			{
				if(Mathf.Abs(oldDeltaX) > 4)
				{
					velocityX += oldDeltaX;
				}
			}
			isDragging = false;
		}
	}

	/// <summary>
	/// Returns whether the click was handled. The checks are separate ifs rather than else-ifs, so
	/// one name can trigger more than one branch. While locked, a tap made more than 0.3 seconds
	/// after opening skips the running unlock animation to mode 1.
	/// </summary>
	public bool handleClick(string elementName = "NothingClicked")
	{
		bool operationCompleted = false;
		
		if(allowClick == true && visible == true)
		{
			if(locked == false)
			{
				
				if(elementName == "NothingClicked")
				{
					closeOtherItems();
					operationCompleted = true;
				}
				if(isDragging == false || elementName == string.Empty)
				{
					GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"GenericButton");
				}
				
				
				if(elementName.Contains(TIMELINECROWN))
				{
					operationCompleted = true;
					// Crown names follow the same '_' layout as button names, with the card number
					// in part 1. Tab -1 is passed on.
					string[] idetifier = elementName.Split('_');
					
					TimelineItem currItem = timelineItems.Find(item => item.itemName == TIMELINEITEM + idetifier[1]);
					if(currItem != null)
					{
						currItem.showTabInfo(-1);
					}
				}
				
				if(elementName == BACK && locked == false)
				{
					operationCompleted = true;
					hide();
				}
				// When a different card was tapped before, open cards are closed and the cards
				// laid out again. Re-tapping a closed tappedItem opens it at once. Either way the
				// year containers go away and centerItemInScreen eases to the tapped card, which
				// then becomes tappedItem and opens on arrival.
				if(elementName.Contains(TIMELINEITEM) && allowCardTapping == true)
				{
					if(tappedItem != null)
					{
						if (elementName != tappedItem.nameID)
						{
							closeOtherItems(tappedItem);
							updatePositions();
							operationCompleted = true;
						}
						else
						{
							if(tappedItem.isOpen == false)
							{
								tappedItem.open();
								operationCompleted = true;
							}
						}
					}
					else
					{
						closeOtherItems();
						updatePositions();
						operationCompleted = true;
					}
					
					hideYearContainers();
					centerItemInScreen(elementName,false,true,true);
				}
				
				if(elementName.Contains(TIMELINEBUTTON) && allowCardTapping == true)
				{
					operationCompleted = true;
					string[] id = elementName.Split('_');
					
					TimelineItem currItem = timelineItems.Find(item => item.itemName == TIMELINEITEM + id[1]);
					if(currItem != null)
					{
						// int.Parse throws unless the third part of the name is a number.
						currItem.showTabInfo(int.Parse(id[2]));
					}
				}
				
				if(isDragging == false && elementName.Contains(TIMELINEITEM) == false)
				{
					closeOtherItems(tappedItem);
				}
				
			}
			else
			{
				if(AMCore.Instance.hudManager.animatingTimeline == true && Time.time-timeWhenOpened > 0.3f)
				{
					AMCore.Instance.hudManager.unlockTimelineItem(AMCore.Instance.hudManager.animatingTimelineItem,1,true);
					operationCompleted = true;
				}
			}
		}
		return operationCompleted;
	}
	
	/// <summary>
	/// Finds the card by itemName and sets up easing so the card's left edge lands 20 px from the
	/// screen's left. absoluteCenter instead aims at half the screen width minus timelineOffset,
	/// with 80 px more for cards before x 100, and jumps there on the next frame. At width 1000 and
	/// height 600 a card at x 700 gets -320. The item selector moves to the card at once.
	/// </summary>
	private void centerItemInScreen(string TLitemName,bool absoluteCenter = false,bool showCenteredItem = true,bool isClick = false)
	{
		
		bool alwaysClick = true;
		
		TimelineItem card = timelineItems.Find(item => item.itemName == TLitemName);
		if(card != null)
		{
			if(isClick && card.originalObjective != null)
			{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Timeline item", card.originalObjective.year.ToString(), 0);
			}
			
			if(card.isOpen == false || alwaysClick)
			{
				destinationX = 20 - card.x;
				
				if(absoluteCenter == true)
				{
					destinationX = Screen.width/2 - card.x-timelineOffset;
					if(card.x < 100)
					{
						destinationX +=80;
					}
					timelineGoDirecty = true;
				}
				clickedOnTarget = true;
			
				allowCardTapping = false;
				if(showCenteredItem == true)
				{
					tappedItem = card;
				}
				else
				{
					tappedItem = null;
				}
				
				
				itemSelector.x = card.backgroundSelector.x+card.x;
				itemSelector.y = card.backgroundSelector.y;
				itemSelector.nameID = card.nameID;
				itemSelector.visible = true;
			}
		}
	}
	
	/// <summary>
	/// Closes every open card and hides the item selector whenever one is closed. The card passed
	/// in is skipped only when it is already closed, and null is accepted.
	/// </summary>
	private void closeOtherItems(TimelineItem opendItem = null)
	{
		foreach(TimelineItem card in timelineItems)
		{
			if(card != null && card == opendItem && card.isOpen == false)
			{
				continue;
			}
			if(card != null && card.isOpen == true)
			{
				card.close();
				itemSelector.visible = false;
			}
		}
	}
}
