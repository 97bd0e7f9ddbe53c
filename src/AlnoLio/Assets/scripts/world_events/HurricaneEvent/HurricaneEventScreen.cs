/*
 * Presents a hurricane world event through its phases: announcement, buying countermeasure cards,
 * applying them turn by turn, showing results, and a closing newspaper. Each phase-start override
 * builds that phase's TV, cards or labels into containers inherited from the base screen, turns
 * off other HUD and world input, and calls the base method last. Every frame, Update ticks the
 * card list for the current event state and places the airplane labels. The airplane controller's
 * attach and remove events keep the label dictionary matched to the world. HandleClick tries the
 * base screen first, then the newspaper, airplane labels and finally cards by state. InitScreen
 * must run before any phase, because it subscribes the events, sizes the cards and loads the TV
 * textures that later methods index.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Window for the HurricaneEvent fases
/// </summary>
public class HurricaneEventScreen : BaseWorldEventScreen
{
	// tickerbar
	string copyNotification_Tickerbar = DictionaryDeserializer.GetText("TopbarHurricaneNotification",true);
	// is the anchor big tv
	string copyNotification_Center = DictionaryDeserializer.GetText("TopbarHurricaneCenter",true);
	/// <summary>
	/// Tickerbar copy for the prepare phase and for the first apply turn, read once when the screen
	/// object is constructed.
	/// </summary>
	string copyPreparation_Tickerbar = DictionaryDeserializer.GetText("TopbarHurricanePreparation",true);
	string copyTurnPrepare_Tickerbar = DictionaryDeserializer.GetText("TopbarHurricanePrepare",true);
	
	/// <summary>
	/// Placed just above the shop cards during the prepare phase; only its name and position are
	/// set here.
	/// </summary>
	Element2D preparationCheckoutLabel;
	
	HurricaneEventTV notificationTV;
	HurricaneEventTV preparationTV;
	HurricaneEventTV turnPrepareTV;
	/// <summary>
	/// Refers to the notification or preparation TV; apply turn 0 and completion set it to null.
	/// </summary>
	HurricaneEventTV currentTV;
	
	HurricaneNewsPaper newsPaper;
	
	HurricaneWorldEvent hurricaneEvent;
	
	/// <summary>
	/// Set to true, together with a real-time timestamp, at the start of the prepare, apply and
	/// result phases.
	/// </summary>
	bool showEventDuration;
	float showEventDurationTimeStamp;
	
	//for airplane replanish effect
	float airplaneReplanish = 1f;
	/// <summary>
	/// airplaneReplanish is a 0..1 cooldown that Update raises by deltaTime/25, so after a tap sets
	/// it to 0 it is full again after 25 seconds. Labels only become tappable when it is exactly 1.
	/// </summary>
	float airplaneReplanishDuration = 25f;
	
	/// <summary>
	/// Guards label creation: labels are built on the first result turn and disposed at completion,
	/// which resets this flag.
	/// </summary>
	bool labelsInitialized;
	
	/// <summary>
	/// Computed once when the object is constructed: 320 px in from the right edge and 70 px down.
	/// A later change of resolution does not move the TVs.
	/// </summary>
	Vector2 tvPos = new Vector2(Screen.width - 320,70);
	string countDownText = string.Empty;
	/// <summary>
	/// One label per airplane; CreateAirplaneLabel skips null airplanes and ones that already have
	/// a label.
	/// </summary>
	Dictionary<AirplaneWO, HurricaneWorldObjectLabel> airplaneLabels = new Dictionary<AirplaneWO, HurricaneWorldObjectLabel>();
	
	/// <summary>
	/// shopCards holds the buy cards of the prepare phase, collectionCards the deck of the apply
	/// phase, and allCards a second list that SpawnCMCards fills with the same deck cards.
	/// </summary>
	List<EventCard> shopCards = new List<EventCard>();
	List<EventCard> collectionCards = new List<EventCard>();
	List<EventCard> allCards = new List<EventCard>();
	
	/// <summary>
	/// Active cards stack vertically 30 px apart, and the current Count gives the y of the next
	/// card.
	/// </summary>
	List<Element2D> activeCards =  new List<Element2D>();
	
	/// <summary>
	/// Defaults only; InitScreen overwrites cardWidth and cardMargin based on screen width.
	/// </summary>
	float cardWidth = 135f;
	float cardHeight = 214f;
	float cardMargin = 10f;
	float cardsLeftOffset = 50f;
	
	Texture2D tvTexture_frame;
	Texture2D tvTexture_blanc;
	Texture2D[] tvTexture_anchors;
	
	
	/**
	 * Called once when show the first fase popup
	 */
	public override void InitScreen(BaseWorldEvent worldEvent)
	{
		base.InitScreen(worldEvent);
		InitElement2D();
		
		hurricaneEvent = (HurricaneWorldEvent)worldEvent;
		
		// Labels follow airplanes that are added or removed while the event is shown, so a label
		// can be created here before the first result turn. Dispose unsubscribes both handlers.
		AMCore.Instance.controllers.airplanes.AfterAirplaneComponentAttached += AfterAirplaneComponentAttached;
		AMCore.Instance.controllers.airplanes.BeforeAirplaneRemoved += BeforeAirplaneRemoved;
		
		int amount = hurricaneEvent.availableCountermeasures.Count;
		cardWidth = Screen.width < 1024 ? 110 : 145;
		// Splits the leftover width into amount+2 equal gaps. Example: width 1280 with 5
		// countermeasures gives cardWidth 145 and margin (1280-725)/7 ≈ 79.3. With 0
		// countermeasures the margin is half the width. If the cards are wider than the screen,
		// the margin is negative and the cards overlap.
		cardMargin = (Screen.width - (amount * cardWidth)) / (amount + 2);
		
		tvTexture_frame = GRPCore.Instance.textureLoader["Nieuws_tv_frame_256x256"];
		tvTexture_blanc = GRPCore.Instance.textureLoader["Nieuws_tvBlanc_256x256"+DictionaryDeserializer.GetImageSuffix()];
		// Four anchor pictures with the language suffix; the phases here use indices 0 and 1.
		tvTexture_anchors = new Texture2D[4];
		for(int i=0; i<4; ++i)
		{
			tvTexture_anchors[i] = GRPCore.Instance.textureLoader["Nieuws_tv"+i+DictionaryDeserializer.GetImageSuffix()];
		}
	}
	
	
	/**
	 * Called from Hierarchydisplay
	 * 
	 * @param {Bool} unloadAllResources Also clean up all resources (shared and system). Only when level unloads.
	 */
	public override void Dispose(bool unloadAllResources = false)
	{
		base.Dispose(unloadAllResources);
		// Unsubscribing before the labels are disposed stops airplane events from creating labels
		// on a disposed screen.
		AMCore.Instance.controllers.airplanes.AfterAirplaneComponentAttached -= AfterAirplaneComponentAttached;
		AMCore.Instance.controllers.airplanes.BeforeAirplaneRemoved -= BeforeAirplaneRemoved;

		DisposeAirplaneLabels();
		hurricaneEvent = null;
	}
	
	
	/**
	 * Called from Hierarchydisplay every frame
	 * Override when wanted
	 */	
	public override void Update()
	{
		base.Update();
		
		//update airplaneReplanish
		airplaneReplanish = Mathf.Clamp(airplaneReplanish + Time.deltaTime/airplaneReplanishDuration, 0f, 1f);
		
		// Runs in every state; RenderHurricaneLabel keeps labels hidden unless the state is
		// turn_result.
		UpdateAirplaneLabels();
		// Only the card list that belongs to the current state is ticked.
		if(worldEvent.state == WorldEventState.turn_applyCM)
		{
			if(collectionCards != null)
			{
				foreach(EventCard card in collectionCards)
				{
					if(card != null)
					{
						card.Update();
					}
				}
			}
		}
		else if(worldEvent.state == WorldEventState.prepareCM)
		{
			if(shopCards != null)
			{
				foreach(EventCard card in shopCards)
				{
					if(card != null)
					{
						card.Update();
					}
				}
			}
		}
	}
	
	/** 
	 * overriding globalEvents.activeCountermeasures for performance and backwards compablility reasons.
	 * Once globalEvents.activeCountermeasures is populated properly, we can dump this.
	 * For instance: when loading an level that is in the middle of the apply state, addActiveCard isn't called to populate himself (and even not appropriate ) 
	 */
	public override void InitActiveCounterMeasures()
	{
		// After a load in the middle of a turn, rebuilds the active stack from the saved
		// countermeasures in reverse order. In the result state this happens only when nothing is
		// shown yet, so the stack is not doubled.
		if(hurricaneEvent.state == WorldEventState.turn_applyCM)
		{
			int i = hurricaneEvent.activeCountermeasures.Count;
			// Counts i from Count-1 down to 0; on an empty list the body never runs.
			while(--i > -1)
			{
				AddActiveCard(hurricaneEvent.activeCountermeasures[i].type);
			}
		}
		else if(hurricaneEvent.state == WorldEventState.turn_result && activeCards.Count == 0)
		{
			int i = hurricaneEvent.activeCountermeasures.Count;
			while(--i > -1)
			{
				AddActiveCard(hurricaneEvent.activeCountermeasures[i].type);
			}
		}
	}
	
	public override void StartFase_Notification()
	{
		//analytics
		AnalyticsBinding.doPageVisit("/Game/World/Event/Hurricane/Fase 1 - Announce");
			
		//notification tv
		Texture2D[] pictures = new Texture2D[]{DrawTVTexure(tvTexture_anchors[0], null), DrawTVTexure(tvTexture_blanc, copyNotification_Center.Replace("[CHANCE]", hurricaneEvent.eventChance.ToString()) ) };
		// Two pictures: the first anchor alone, then the blank screen with the [CHANCE] token
		// replaced by the event's chance.
		notificationTV = new HurricaneEventTV(tvPos,pictures, GRPCore.Instance.textureLoader["Nieuws_tv_frame_256x256"]);
		notificationTV.toggleMouseOver = false;
		currentTV = notificationTV;
		
		// Prefix with a trailing space; the prepare phase replaces it with its own countdown
		// wording.
		countDownText = DictionaryDeserializer.GetText("HurricaneCountDownTextPrepare",true)+" ";

		//topbar
		DrawTickerbarText(notificationTV, copyNotification_Tickerbar);
		
		notificationContainer.addChild(notificationTV);
		
		//stop all possible input
		SetOtherInteractionsEnabled(false);
		
		//set this last because that will start the timer and want everything else to there
		base.StartFase_Notification();
	}
	
	public override void StartFase_PrepareCountermeasures()
	{
		//analytics
		AnalyticsBinding.doPageVisit("/Game/World/Event/Hurricane/Fase 2 - Buy cards");
		showEventDuration = true;
		showEventDurationTimeStamp = Time.realtimeSinceStartup;
		
		// The prepare phase only sets a static label on the topbar; the apply phase starts a real
		// countdown tied to the event.
		AMCore.Instance.hudManager.topbar.objectiveBar.SetCountdownText(DictionaryDeserializer.GetText("HurricaneTopbarCountDownTextPrepare",true), Color.white);
		
		//preparation tv
		Texture2D[] pictures = new Texture2D[]{DrawTVTexure(tvTexture_anchors[1], null), DrawTVTexure(tvTexture_anchors[0], null) };
		// Shows anchor 1 followed by anchor 0, the reverse of the apply-turn TV.
		preparationTV = new HurricaneEventTV(tvPos,pictures, GRPCore.Instance.textureLoader["Nieuws_tv_frame_256x256"]);
		preparationTV.nameID = "preparationTV";
		preparationContainer.addChild(preparationTV);
		
		//tickerbar
		DrawTickerbarText(preparationTV, copyPreparation_Tickerbar);
		currentTV = preparationTV;
		countDownText = DictionaryDeserializer.GetText("HurricaneCountDownText",true)+" ";
		
		// Builds one buy card per available countermeasure, including zero amounts, with its
		// shared info looked up by type. If no entry matches, Find passes null.
		for(int i=0; i<hurricaneEvent.availableCountermeasures.Count; ++i)
		{
			EventCard card = new EventCard();
			AvailableHurricaneCM cm = hurricaneEvent.availableCountermeasures[i];
			card.InitCard(cm, HurricaneCountermeasureManager.countermeasureSharedInfo.Find( delegate (HurricaneCMSharedInfo item) { 
				                  return item.type == cm.type;
			                  } ), i, CardDisplayMode.buy );
			shopCards.Add(card);
			preparationContainer.addChild(card);
			// Uses the InitScreen spacing. Example: i=2 with width 145 and margin 79.3 gives x =
			// 2*224.3+79.3 ≈ 527.9. The y leaves 5 px below the card.
			card.x = i * (cardWidth + cardMargin) + cardMargin;
			card.y = Screen.height - cardHeight - 5;
		}
		preparationCheckoutLabel = new Element2D();
		preparationCheckoutLabel.nameID = "preparationCheckoutLabel";
		preparationCheckoutLabel.x = cardMargin;
		// Sits a margin plus 30 px above the top edge of the shop cards.
		preparationCheckoutLabel.y = Screen.height - cardHeight - cardMargin - 30;
		preparationContainer.isTappable=false;
		preparationContainer.addChild(preparationCheckoutLabel);


		//stop all possible input
		SetOtherInteractionsEnabled(false);

		//set this last because that will start the timer and want everything else to there
		base.StartFase_PrepareCountermeasures();
	}

	public override void StartTurn_ApplyCountermeasures()
	{
		//analytics
		AnalyticsBinding.doPageVisit("/Game/World/Event/Hurricane/Fase 3 - Use cards/Step " + (hurricaneEvent.currentTurn + 1).ToString());
		showEventDuration = true;
		showEventDurationTimeStamp = Time.realtimeSinceStartup;
		
		AMCore.Instance.hudManager.topbar.objectiveBar.StartCountdown(DictionaryDeserializer.GetText("HurricaneTopbarCountDownTextUse",true)+ " ", hurricaneEvent);
		Texture2D[] pictures = new Texture2D[]{DrawTVTexure(tvTexture_anchors[0], null), DrawTVTexure(tvTexture_anchors[1], null) };
		// The anchor pictures are composed every turn, but only turn 0 builds the turn TV from
		// them. currentTV is cleared in that case.
		if(hurricaneEvent.currentTurn == 0)
		{
			//turnPrepareTV
			turnPrepareTV = new HurricaneEventTV(tvPos,pictures, GRPCore.Instance.textureLoader["Nieuws_tv_frame_256x256"]);
			turnPrepareTV.nameID = "turnPrepareTV";
			turnPrepareTV.loop = false;
			turnApplyContainer.addChild(turnPrepareTV);
			DrawTickerbarText(turnPrepareTV, copyTurnPrepare_Tickerbar);
			currentTV = null;
		}
		
		// Order matters: the shop (and everything else in the preparation container) is cleared,
		// then the active stack and the deck are rebuilt from the event's current data.
		RemoveAllShopCards();
		
		SpawnActiveCards();
		
		SpawnCMCards();
		
		SetAirplaneLabelsVis(false);
		
		// Removals made in apply mode come back through OnCountermeasureSelect; StartTurn_Result
		// turns apply mode off again.
		AMCore.Instance.worldEvents.hurricaneCountermeasures.ActivateApplyMode(OnCountermeasureSelect);
		
		//stop all possible input
		SetOtherInteractionsEnabled(false);

		//set this last because that will start the timer and want everything else to there
		base.StartTurn_ApplyCountermeasures();
	}
	
	
	
	public override void StartTurn_Result()
	{
		//analytics
		AnalyticsBinding.doPageVisit("/Game/World/Event/Hurricane/Fase 4 - Results fase/Step " + hurricaneEvent.currentTurn.ToString());
		showEventDuration = true;
		showEventDurationTimeStamp = Time.realtimeSinceStartup;
		
		AMCore.Instance.hudManager.topbar.objectiveBar.StopCountdown(false);
		// Labels are created lazily from the world's airplane list on the first result turn, then
		// shown on every result turn.
		if(!labelsInitialized)
		{
			InitAirplaneLabels();
			labelsInitialized = true;
		}
		SetAirplaneLabelsVis(true);
		
		AMCore.Instance.worldEvents.hurricaneCountermeasures.DeactivateApplyMode();
		
		//stop all possible input
		SetOtherInteractionsEnabled(false);

		//set this last because that will start the timer and want everything else to there
		base.StartTurn_Result();
	}



	public override void StartFase_Completion()
	{

		//analytics
		AnalyticsBinding.doPageVisit("/Game/World/Event/Hurricane/Fase 5 - Endresult");
		
		AMCore.Instance.hudManager.topbar.objectiveBar.StopCountdown(true);
		currentTV = null;
		
		// The newspaper is built from the event's final data and stays until it is tapped through
		// or shared.
		newsPaper = new HurricaneNewsPaper(hurricaneEvent);
		completeContainter.addChild(newsPaper);
		
		// All three card containers are emptied so that no card survives into completion.
		RemoveAllShopCards();
		RemoveAllAvailableCards();
		RemoveAllActiveCards();
		
		BtnSkipTurn.visible = false;
		SetAirplaneLabelsVis(false);
		
		// Resetting the flag lets a later result turn on this instance build the labels again.
		if(labelsInitialized)
		{
			DisposeAirplaneLabels();
			labelsInitialized=false;
		}

		//set this last because that will start the timer and want everything else to there
		base.StartFase_Completion();
	}
	
	public override void StopCompleteFase()
	{
		// Restores the HUD and world input that every phase disabled, before the base closes the
		// phase.
		SetOtherInteractionsEnabled(true);
		base.StopCompleteFase();
		
		//analytics
		AnalyticsBinding.doPageVisit("/Game/World");
	}
	
	//===============================================================
	// misc
	//===============================================================
	/** callback from HurricaneCountermeasureManager (when state is turn_apply)*/
	void OnCountermeasureSelect(CounterMeasureType type, HurricaneCountermeasureManager.SelectorCallbackType actionType)
	{
		// A removed countermeasure goes back to the deck. An existing deck card gains one through
		// AddOneCard. Otherwise the event's available amount is raised and the deck is rebuilt so
		// a card with amount above 0 appears. The active stack is rebuilt whatever the action
		// type.
		if(actionType == HurricaneCountermeasureManager.SelectorCallbackType.removed)
		{
			EventCard card = collectionCards.Find( delegate (EventCard item) { 
				return item.saveData.type == type ;
			});
			if(card != null)
			{
				card.AddOneCard(false);
			}
			else
			{
				AvailableHurricaneCM cm = hurricaneEvent.availableCountermeasures.Find(delegate(AvailableHurricaneCM item) {
					return item.type == type;
				});
				if(cm != null)
				{
					cm.amount++;
				}
				
				SpawnCMCards();
			}
		}
		
		SpawnActiveCards();
	}
	
	//===============================================================
	// active countermeasures
	//===============================================================
	public void SpawnActiveCards()
	{
		// Clearing first keeps the stack from holding duplicates when it is rebuilt after each
		// selection.
		RemoveAllActiveCards();
		
		if(hurricaneEvent.activeCountermeasures != null && hurricaneEvent.activeCountermeasures.Count > 0)
		{
			foreach(ActiveHurricaneCM cm in hurricaneEvent.activeCountermeasures)
			{
				AddActiveCard(cm.type);
			}
		}
	}
	
	/** add a visible ID of the card the collection */
	void AddActiveCard(CounterMeasureType type)
	{
		HurricaneCMSharedInfo sharedCM = HurricaneCountermeasureManager.countermeasureSharedInfo.Find( delegate (HurricaneCMSharedInfo item) { 
			return item.type == type;
		} );
		
		// An unknown type or a failed texture leaves the stack unchanged.
		if(sharedCM == null) return;
		
		Texture2D texture = GRPCore.Instance.textureLoader[sharedCM.backgroundReference];
		
		Texture2D resultTexture = EventCard.DrawCardTexure(texture,  "HurricaneCM"+sharedCM.type+"Title");
		
		if(resultTexture == null) return;
		
		Element2D el = new EventCard();
		// Example: with two cards already shown, the third goes to (30, 110).
		el.InitElement2D(new Vector2(30,50 + (activeCards.Count * 30)), resultTexture);
		// RemoveActiveCard finds cards again by building this same name.
		el.nameID = "ActiveCard_"+sharedCM.type;
		activeCardsContainer.addChild(el);
		activeCards.Add(el);
	}
	
	public void RemoveAllShopCards()
	{
		// Removes every child of the preparation container, including the preparation TV and the
		// checkout label, not only the cards.
		preparationContainer.removeAllChildren(false);
		if(shopCards != null)
		{
			shopCards.Clear();
		}
		
	}

	public void RemoveAllAvailableCards()
	{
		deckContainer.removeAllChildren(false);
		if(collectionCards != null)
		{
			collectionCards.Clear();
		}
	}
	
	
	public void RemoveAllActiveCards()
	{
		activeCardsContainer.removeAllChildren(false);
		if(activeCards != null)
		{
			activeCards.Clear();
		}
		
	}
	
	/// <summary>
	/// Looks up the element by the name that AddActiveCard built, then detaches it, disposes it and
	/// drops it from the list. It does nothing when no element matches.
	/// </summary>
	void RemoveActiveCard(CounterMeasureType type)
	{
		if(activeCards != null && activeCards.Count > 0)
		{
			Element2D card = activeCards.Find( delegate (Element2D item) { 
				return item.nameID == "ActiveCard_"+type;
			});
			if(card == null) return;
			activeCardsContainer.removeChild(card, false);
			card.Dispose();
			activeCards.Remove(card);
		}
	}
	
	void SpawnCMCards()
	{
		RemoveAllAvailableCards();
		
		// Cleared together with collectionCards so both lists describe the freshly built deck.
		if(allCards != null) allCards.Clear();
		if(hurricaneEvent.availableCountermeasures != null && hurricaneEvent.availableCountermeasures.Count > 0)
		{
			List<AvailableHurricaneCM> list = hurricaneEvent.availableCountermeasures;
			
			// get the number of available cards ( the supermanager can be there but also has an amount of 0 )
			int amountMax = hurricaneEvent.availableCountermeasures.FindAll(delegate(AvailableHurricaneCM item) { return item.amount > 0; }).Count;
			int idx = 0;
			foreach(AvailableHurricaneCM cm in list)
			{
				
				if(cm.amount > 0)
				{
					EventCard card = new EventCard();
					card.InitCard(cm, HurricaneCountermeasureManager.countermeasureSharedInfo.Find( delegate (HurricaneCMSharedInfo item) { 
						return item.type == cm.type;
					} ), idx, CardDisplayMode.use );
					
					collectionCards.Add(card);
					
					// Centres the row, then shifts it 50 px left. Example: width 1280, cardWidth
					// 145, margin 79.3 and 3 cards give a row width of 593.6, so x = 640-296.8-50
					// ≈ 293.2 for the first card and 517.5 for the second. idx only counts placed
					// cards, so zero-amount entries leave no gap.
					card.x = (Screen.width/2) - ((amountMax * cardWidth + (amountMax-1) * cardMargin)/2f) + (idx * (cardWidth + cardMargin)) - cardsLeftOffset;
					
					card.y = Screen.height - 165;
					deckContainer.addChild(card);
					allCards.Add(card);
					idx++;
				}
			}
			// Plays whenever the available list is non-empty, even if every amount is 0.
			GRPCore.Instance.simpleAudioManager.Play(4, "Cards", 0.5f, false, 0,1, false);
		}
	}
	
	
	//===============================================================
	// button handling
	//===============================================================
	public bool HanldeTapNewspaper(string tappedElementName)
	{
		if(tappedElementName == "Newspaper_Background")
		{
			// Taps while progression is 0.25 or less do nothing. Otherwise progression jumps to 1.
			// This branch still returns false, so HandleClick keeps checking the tap.
			if(hurricaneEvent != null && hurricaneEvent.stateProgression > 0.25f)
			{
				hurricaneEvent.stateProgression = 1f;
			}
		}
		else if(tappedElementName == "Newspaper_Share")
		{
			// The newspaper is removed and disposed before the share popup opens, so newsPaper is
			// null afterwards.
			completeContainter.removeChild(newsPaper,false);
			newsPaper.Dispose(false);
			newsPaper = null;
			if(DebugMaster.LOGS_LEVEL >=3) Debug.Log("HES >> call to create sharing popup");
			
			string shareDescr = DictionaryDeserializer.GetText("DefaultSharingDescr",true);
			
			GRPCore.Instance.socialSharingManager.CreateSharingPopup(
				DictionaryDeserializer.GetText("AviationEmpire",true), 
				DictionaryDeserializer.GetText("SharingHurricaneSubtitle",true), 
				shareDescr,				
				DictionaryDeserializer.GetText("SharingHurricaneUserMsg",true),				
				"Share_hurricane",
				"SHARE_HURRICANE_TOKEN_PLACEHOLDER",
				AMCore.Instance.hudManager.popupsLayer,
				false
				);
				
			// update the state so that on app deactivate / reactive the screen will continue to fase 2 
			// (if it continues it will go to the phone layer because we doesn't properly close this screen).
			worldEvent.stateProgression = worldEvent.stateDuration;
			
			return true;
		}
		
		return false;
	}
	
	//===============================================================
	// tv 
	//===============================================================
	private Texture2D DrawTVTexure(Texture2D texture, string centerText)
	{
		// Builds a 256x256 composite with the texture at the origin. The optional text is centred
		// at (128,85) and wrapped to 220 px.
		List<FlattenTextureData> dataArray = new List<FlattenTextureData>{ 
			new FlattenTextureData(0,0, texture)
		};
		
		if(centerText != null) 
		{
			dataArray.Add(new FlattenTextureData( 128, 85, centerText, Color.white, LCFont.Noa, LCFontSize._20, TextAnchor.MiddleCenter, 220));
		}
		
		return GRPCore.Instance.textureUtility.FlattenTexture(256, 256, dataArray.ToArray());
	}
	
	void DrawTickerbarText(HurricaneEventTV tv, string text)
	{
		if(tv != null)
		{
			int tempX;
			int tempY;
			Texture2D tickerbarTexture = GRPCore.Instance.textureUtility.TextToTexture2D(text, out tempX, out tempY, Color.white, LCFontSize._22, LCFont.Noa, 245, true, true, false);
			
			// Centres the tickerbar horizontally on the 256 px TV at y 158. Example: 200 px of
			// text starts at x 28.
			tv.InitTickerbar(new Vector2( 128-(tempX/2), 158), tickerbarTexture);
		}
	}
	
	/** Explicitly disable input from globals. Only usefull when some are not visible, but should be blocked */ 
	private void SetOtherInteractionsEnabled(bool enable)
	{
		// The HUD is only changed when both the HUD manager and the inventory bar exist. Open
		// cards are removed both when input is enabled and when it is disabled.
		if(AMCore.Instance.hudManager != null && AMCore.Instance.hudManager.inventoryBar != null)
		{
			AMCore.Instance.hudManager.inventoryBar.visible = enable;
			AMCore.Instance.hudManager.layerControlPanel.visible = enable;
			AMCore.Instance.hudManager.cardManager.removeAllCards();
			//hide/show the gift popup
			if (AMCore.Instance.hudManager.giftPopupHelper != null)
			{
				if (enable)
				{
					AMCore.Instance.hudManager.giftPopupHelper.Show();
				}
				else
				{
					AMCore.Instance.hudManager.giftPopupHelper.Hide();
				}
			}
		}
		
		if(AMCore.Instance.visualizers.passengerConnections != null)
		{
			AMCore.Instance.visualizers.passengerConnections.DrawSelectedBridgeDialog = enable;
			AMCore.Instance.visualizers.passengerConnections.DrawPassengersAndBoosters = enable;
		}
		
		if(AMCore.Instance.worldInputManager != null)
		{
			AMCore.Instance.worldInputManager.TappingAllowed = enable;
		}
		
		// Airplane icons and activity notifications are shown or hidden to match. Disabling also
		// closes the checklist.
		if(enable)
		{
			if(AMCore.Instance.visualizers.worldAirportIcons != null)
			{
				AMCore.Instance.visualizers.worldAirportIcons.Show();
			}
			
			if(AMCore.Instance.visualizers.worldActivityNotifier != null)
			{
				AMCore.Instance.visualizers.worldActivityNotifier.ShowNotifications();
			}
		}
		else
		{
			if(AMCore.Instance.hudManager != null)
			{
				AMCore.Instance.hudManager.checklist.close(false);
			}
			
			if(AMCore.Instance.visualizers.worldAirportIcons != null)
			{
				AMCore.Instance.visualizers.worldAirportIcons.Hide(true);
			}
			
			if(AMCore.Instance.visualizers.worldActivityNotifier != null)
			{
				AMCore.Instance.visualizers.worldActivityNotifier.HideNotifications();
			}
		}
	}
	
	//===============================================================
	// airplane labels
	//===============================================================
	void SetAirplaneLabelsVis(bool visible)
	{
		if(airplaneLabels == null || airplaneLabels.Count == 0) return;
		foreach(KeyValuePair<AirplaneWO, HurricaneWorldObjectLabel> kvp in airplaneLabels)
		{
			kvp.Value.visible = visible;
		}
	}

	void InitAirplaneLabels()
	{
		// Walks the world's airplanes from last to first. CreateAirplaneLabel ignores duplicates,
		// so airplanes that already got labels from the attach event are skipped.
		List<AirplaneWO> airplanesList = AMCore.Instance.worldData.airplanes;
		int i = airplanesList.Count;
		while (--i > -1)
		{
			CreateAirplaneLabel(airplanesList[i]);
		}
	}


	void AfterAirplaneComponentAttached(WorldObject sender)
	{
		// With as, a sender that is not an airplane becomes null, which CreateAirplaneLabel
		// ignores.
		CreateAirplaneLabel(sender as AirplaneWO);
	}


	void BeforeAirplaneRemoved(WorldObject sender)
	{
		if (sender == null) return;

		// A direct cast, so any non-null sender here has to be an AirplaneWO.
		AirplaneWO airplane = (AirplaneWO) sender;
		if (airplaneLabels.ContainsKey(airplane))
		{
			// The label is disposed and detached before its key is removed, because both steps
			// read it through the dictionary.
			airplaneLabels[airplane].Dispose();
			removeChild(airplaneLabels[airplane], false);
			airplaneLabels.Remove(airplane);
		}
	}

	void CreateAirplaneLabel(AirplaneWO airplane)
	{
		if (airplane == null || airplaneLabels.ContainsKey(airplane)) return;


		HurricaneWorldObjectLabel airplaneLabel = new HurricaneWorldObjectLabel();
		airplaneLabel.InitAsAirplane(airplane.ID);
		addChild(airplaneLabel);
		airplaneLabels.Add(airplane, airplaneLabel);
	}


	void DisposeAirplaneLabels()
	{
		foreach( KeyValuePair<AirplaneWO, HurricaneWorldObjectLabel> kvp in airplaneLabels)
		{
			kvp.Value.Dispose();
			removeChild(kvp.Value, false);
		}
		airplaneLabels.Clear();
	}

	void UpdateAirplaneLabels()
	{
		Camera cam = Camera.main;
		WorldCameraController controller = AMCore.Instance.controllers.worldCamera;
		if (cam == null || controller == null) return;

		Vector3 camPos = cam.transform.position;
		
		// The visible cone widens with zoom: at zoomDistanceLerp 0.5 it is 10 degrees.
		float clipAngle = Mathf.Lerp(5f, 15f, controller.zoomDistanceLerp);

		foreach (KeyValuePair<AirplaneWO, HurricaneWorldObjectLabel> kvp in airplaneLabels)
		{
			HurricaneWorldObjectLabel label = kvp.Value;
			AirplaneWO airplane = kvp.Key;
			// Labels are hidden for disposed airplanes, for airplanes without a component, and for
			// airplanes that are not flying, queued in the air or diverting.
			if (airplane.isDisposed || airplane.myComponent == null)
			{
				label.visible = false;
			} else if (airplane.State != AirplaneState.isFlying && airplane.State != AirplaneState.inAirQueue && airplane.State != AirplaneState.gotoDiversionAirport) {
				label.visible = false;
			} else {
				// A label is active only when the cooldown is full.
				label.replenish = airplaneReplanish;
				RenderHurricaneLabel(label, airplane.myComponent.transform.position, camPos, cam, clipAngle, airplaneReplanish == 1);
			}
		}
	}


	void RenderHurricaneLabel(HurricaneWorldObjectLabel label, Vector3 worldPos, Vector3 camPos, Camera cam, float clipAngle, bool active)
	{
		// A negative dot product means the plane and the camera are more than 90 degrees apart as
		// seen from the world origin.
		if (Vector3.Dot(worldPos, camPos) < 0)
		{
			//outside of the globe surface - ignore
			label.visible = false;
			return;
		}

		// The label is positioned in every state, but it is only visible during turn_result.
		label.visible = worldEvent.state == WorldEventState.turn_result;
		Vector2 labelPos = (Vector2) cam.WorldToScreenPoint(worldPos);
		label.x = labelPos.x - label.labelOffset.x;
		// Screen points count y up from the bottom, while element y counts down, so the value is
		// flipped and the label's own offset is subtracted.
		label.y = Screen.height - labelPos.y - label.labelOffset.y;

		// Alpha fades by one unit per second, toward 0 outside the clip angle and toward the cap
		// inside it. Inactive labels cap at 0.75 and are not tappable, and HandleClick needs alpha
		// exactly 1, so only fully faded-in active labels respond.
		float maxAlpha = active ? 1f : 0.75f;
		label.isTappable = active;
		if (Vector3.Angle(worldPos, camPos) > clipAngle)
		{
			label.alpha = Mathf.Clamp(label.alpha - Time.deltaTime, 0, maxAlpha);
		} else {
			label.alpha = Mathf.Clamp(label.alpha + Time.deltaTime, 0, maxAlpha);
		}
	}

	
	//===============================================================
	// input
	//===============================================================
	
	public override bool HandleClick(string tappedElementName)
	{
		// Base handling and the newspaper come first; a tap consumed there never reaches labels or
		// cards.
		if(base.HandleClick(tappedElementName))
		{
			return true;
		}
		
		if(HanldeTapNewspaper(tappedElementName))
		{
			return true;
		}

		bool elementHandled = false;

		// One tap sends one airplane home and empties the cooldown, so the next return is possible
		// 25 seconds later. Card handling still runs after this.
		if (airplaneReplanish == 1)
		{
			foreach (KeyValuePair<AirplaneWO, HurricaneWorldObjectLabel> kvp in airplaneLabels)
			{
				if (kvp.Value.alpha == 1 && kvp.Value.nameID == tappedElementName)
				{
					AMCore.Instance.controllers.airplanes.ReturnToBase(kvp.Key);
					airplaneReplanish = 0;
					elementHandled = true;


					GRPCore.Instance.simpleAudioManager.Play(2, "AirplaneReturnToBase", 1f, false, 0f, 1f, false);
					break;
				}
			}
		}

		if(hurricaneEvent != null)
		{
			if(hurricaneEvent.state == WorldEventState.prepareCM)
			{
				if(shopCards != null && shopCards.Count > 0)
				{
					EventCard card = shopCards.Find( delegate (EventCard item) { 
						// Matches when the tapped name contains the card's nameID, so sub-elements
						// of a card reach it.
						return tappedElementName.IndexOf(item.nameID) > -1;
					});
					
					if(card != null) return card.HandleClick(tappedElementName);
				}
			}
			else if(hurricaneEvent.state == WorldEventState.turn_applyCM && collectionCards != null && collectionCards.Count > 0)
			{
				EventCard card = collectionCards.Find( delegate (EventCard item) { 
					return tappedElementName.IndexOf(item.nameID) > -1;
				});
				
				if(card != null)
				{
					// A SuperManager tap empties the event's whole available list before the card
					// handles the click.
					if(card.sharedInfo.type == CounterMeasureType.SuperManager)
					{
						hurricaneEvent.availableCountermeasures.Clear();
					}
					// reinit the deck if the current card count goes to 0.
					else if(card.amount < 1)
					{
						SpawnCMCards();
					}	
				
					bool commandHandled = card.HandleClick(tappedElementName);
					// The deck is rebuilt once the card's amount reaches 0, so the emptied card
					// disappears and the remaining cards are centred again.
					if(card.amount <= 0) 
					{
						SpawnCMCards();
					}
				
					return commandHandled;
				}
			}
		}
		else if(DebugMaster.LOGS_LEVEL >=2)
		{
			// Only logged at log level 2 or higher; the return value stays whatever the label
			// check set.
			Debug.LogWarning("Hurricane event is NULL. Should I still exist? Element handled?? "+elementHandled);
		}
		
		return elementHandled;
	}
	
}
