/*
 * Runs a horizontally scrolling strip of HUD cards built from lists of data objects, optionally
 * with a parent card on the left. Drag gestures move the strip, or the flight chart when
 * currentCardType is _Flightchart, and Update then applies decaying momentum and an elastic pull
 * back inside the bounds. Two shared sliders, for airplane boarding priority and gate ticket
 * price, move onto whichever card was last opened and write their values back to its data object.
 * handleClick routes taps by substrings of the element name, gated by transitionOn, isDragging and
 * allowCardTapping. PopulateCards starts a coroutine that clears the old cards, builds and slides
 * in the new ones, and sets currentCardType.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardManager : MonoBehaviour
{
	#region Variables

		public CardIconsHelper cardIconsHelper;
		
		/// <summary>
		/// Static, so it is shared by every instance. StartSequence sets it from the first data
		/// object's type and whether a parent exists. It becomes _Flightchart when the parent is an
		/// AirplaneWO, and that value sends drag and momentum to the flight chart instead of the
		/// card strip.
		/// </summary>
		public static CurrentCardType currentCardType = CurrentCardType.none;

		/// <summary>
		/// Holds every card this manager creates: the child cards, plus the parent card and the
		/// moving card. getCardFromCardChild searches it by name. Because addParentCard runs right
		/// after removeCards empties it, the parent card is cards[0] whenever a parent is present,
		/// and StartSequence relies on that.
		/// </summary>
		public List<Card> cards = new List<Card>();
		public List<Card> childCards = new List<Card>();

		/// <summary>
		/// Recomputed every visible frame in Update from whether cards is empty.
		/// </summary>
		public static bool noCards = true;

		public HudManager hudManager;

		public static float xPosOffset = 2f;
		/// <summary>
		/// The x of the first child card, and the base x from which later child cards are offset in
		/// addCard.
		/// </summary>
		public static float cardLeftOfset = 10f;
		/// <summary>
		/// The x of the parent card inside its own container; the moving card also slides toward
		/// this x.
		/// </summary>
		public static float parentCardContainerXOfsset = 85f;
		/// <summary>
		/// The x given to cardsContainer in StartSequence when a parent card is shown, which leaves
		/// room for the parent at x 85. Without a parent, the 80 below is used.
		/// </summary>
		public static float cardscontainerXOffsetWhenParentIsPresent = 340f;
		public static float cardscontainerXOffsetNormal = 80f;

		/// <summary>
		/// The gap added to the last card's maxWidth when spacing child cards in addCard.
		/// </summary>
		private float spaceBetweenCards = 20f;

		/// <summary>
		/// True while a populate sequence runs, and it blocks drag, momentum, card taps and further
		/// populates. It is cleared by setTransitionToFalseCoroutine after 0.8 s, at the end of
		/// addCardsCoroutine, or at once in StartSequence when no child cards are added.
		/// </summary>
		public bool transitionOn;
		private bool isDragging;
		private bool allowCardTapping;

		/// <summary>
		/// The x at which animated cards start their slide-in before easing to their spawn x.
		/// </summary>
		private float animatedPopulatedCardsStartXPosition = -280f;

		/// <summary>
		/// Converts velocityX into per-second movement: momentum = velocityX * dt * 45. For
		/// example, velocity 10 at dt 0.02 moves the strip 9 px.
		/// </summary>
		private float velocityFactor = 45f ;
		/// <summary>
		/// Seeded from the last drag delta in OnDragEnd and decayed each frame. Its sign follows
		/// the drag direction.
		/// </summary>
		private float velocityX;
		/// <summary>
		/// The horizontal delta of the most recent drag frame; OnDragEnd turns it into momentum.
		/// </summary>
		private float oldDeltaX;
		/// <summary>
		/// Evaluated once, when the field is initialised. It is subtracted from the content width
		/// to get the leftmost scroll limit.
		/// </summary>
		private float maxXToLeft = Screen.width * 0.9f;
		private int numberOfCardsToThrow;
		/// <summary>
		/// The fraction of velocity kept per second of decay. velocityX *= exp(ln(0.01) * dt)
		/// equals 0.01^dt, so one frame at dt 0.016 keeps about 93%, and one full second keeps 1%.
		/// </summary>
		private float drag = 0.01f;

		/// <summary>
		/// The backing field for visible. Update returns immediately while it is false.
		/// </summary>
		public bool _visible = false;

		private bool reachedBoundaries;

		private float removeCardsCoroutineDuration = 0.12f;
		private float addCardsCoroutineDuration = 0.15f;
		/// <summary>
		/// Set in StartSequence to 340 or 80. It is used in every scroll-limit calculation and to
		/// place the moving card.
		/// </summary>
		private float cardsContainerXOffset;
		/// <summary>
		/// Counts still time, with no held button and low velocity, in Update; once it passes 0.2
		/// s, taps are re-enabled.
		/// </summary>
		private float lockedCardTappingTime;
		private float movingCardDuration;

		//animated cards when starting new sequence
		private List<Card> cardsToAnimate = new List<Card>();

		/// <summary>
		/// While null, PopulateCardsDelayed forces moveToLastCard off. It is set to the airport
		/// whose card image was tapped, and cleared when an owned airport is selected and zoomed
		/// to.
		/// </summary>
		public object lastSourceDataObject = null;

		/// <summary>
		/// The strip x applied at the end of addCardsCoroutine. StartSequence sets it to 0 when
		/// cards are added, and PopulateCardsDelayed sets it to 0 when moveToLastCard is off.
		/// </summary>
		private float finalCardsSubContainerXPos;

		private DefaultSlider airplanePrioritySlider;
		/// <summary>
		/// Slot 0 holds the card currently carrying airplanePrioritySlider, and slot 1 the card
		/// carrying gateTicketPrice. A slot is null while that slider is detached. The array is
		/// sized 2 in Start.
		/// </summary>
		private Card[] addedSliderToCard;

		private DefaultSlider gateTicketPrice;

		/// <summary>
		/// Static flag. Gate cards get the price slider only while it is true, and once it turns
		/// false Update detaches that slider and repopulates with an empty list.
		/// </summary>
		public static bool selectedPassengerVisualiser = false;
		#endregion


	#region Initialisation

	/// <summary>
	/// Runs before Start, so hudManager is set before the drag subscription and the sliders can use
	/// it. The HudManager must be on the same GameObject.
	/// </summary>
	void Awake()
	{
		cardIconsHelper = gameObject.AddComponent<CardIconsHelper>();
		hudManager = GetComponent<HudManager>();
	}
	
	/// <summary>
	/// Subscribes to drag gestures and builds the two shared sliders once; afterwards they are only
	/// moved between cards. The priority slider has 2 toggle stops and the price slider has 5,
	/// matching the values handled in their callbacks.
	/// </summary>
	void Start ()
	{
		// Removed again in OnDestroy, so the gesture manager stops calling into this component
		// once it is gone.
		FingerGestureManager.Instance.OnDrag += OnDrag;
		movingCardDuration = removeCardsCoroutineDuration;

		airplanePrioritySlider = new DefaultSlider();
		airplanePrioritySlider.createSlider(GRPCore.Instance.textureLoader["RALTAVEL_slider_border"], GRPCore.Instance.textureLoader["RALTAVEL_slider_base"], GRPCore.Instance.textureLoader["RALTAVEL_slider"], false, 2, GRPCore.Instance.textureLoader["RALTAVEL_slider_big_button_up"], GRPCore.Instance.textureLoader["RALTAVEL_slider_big_button_down"], false);
		airplanePrioritySlider.backgroundSliderOffset(new Vector2(0, 30));
		airplanePrioritySlider.setToggleText(string.Empty, new string[] { DictionaryDeserializer.GetText("SpeedyTakeoff"), DictionaryDeserializer.GetText("ContinueBoarding") } );
		airplanePrioritySlider.OnValueChanged += slider_OnValueChanged;
		airplanePrioritySlider.hideElementsForDubbleButton();

		gateTicketPrice = new DefaultSlider();
		gateTicketPrice.createSlider(GRPCore.Instance.textureLoader["RALTAVEL_slider_border"], GRPCore.Instance.textureLoader["RALTAVEL_slider_base"], GRPCore.Instance.textureLoader["RALTAVEL_slider"], false, 5, GRPCore.Instance.textureLoader["RALTAVEL_slider_button_up"], GRPCore.Instance.textureLoader["RALTAVEL_slider_button_down"], true);
		gateTicketPrice.backgroundSliderOffset(new Vector2(0, 30));
		gateTicketPrice.setToggleText(DictionaryDeserializer.GetText("Price"), new string[] { DictionaryDeserializer.GetText("Cheap"), DictionaryDeserializer.GetText("Discount"), DictionaryDeserializer.GetText("NormalPrice"), DictionaryDeserializer.GetText("Expensive"), DictionaryDeserializer.GetText("VIP") } );
		gateTicketPrice.OnValueChanged += ticketPrice_OnValueChanged;
		
		addedSliderToCard = new Card[2];
	}

	void OnDestroy()
	{
		FingerGestureManager.Instance.OnDrag -= OnDrag;	
	}
	
	/// <summary>
	/// Resets to an empty strip and shows the generic HUD label. removeAllCards only resets the
	/// type when cards exist, so resetting it here also covers the case where the strip is already
	/// empty.
	/// </summary>
	public void InitAirportMode()
	{
		removeAllCards();
		currentCardType = CurrentCardType.none;
		AMCore.Instance.hudManager.genericHudLabel.Show();
		SetVisible(true);
	}
	#endregion	


	#region Click, Drag and Toggle callbacks
		/// <summary>
		/// Maps the five price stops onto the gate connection held in slot 1. Only the exact values
		/// 0, 0.25, 0.5, 0.75 and 1 change the price; any other value leaves it as it was.
		/// Direction is judged by comparing the enum's numeric values as short, so a rise is logged
		/// as More expensive and a fall as Cheaper.
		/// </summary>
		void ticketPrice_OnValueChanged(float newValue) 
		{
			if (addedSliderToCard != null && addedSliderToCard[1] != null)
			{
				GateWO gate = (GateWO) addedSliderToCard[1].sourceDataObject;
				if (gate == null || gate.Connection == null)
				{
					return;
				}
				ConnectionData connection = gate.Connection;

				// Captured before the mapping so the code can tell whether the price actually
				// changed.
				short oldValue = Convert.ToInt16(connection.priceIndicator);

				if (newValue == 0f)
				{
					connection.priceIndicator = TicketPriceIndicator.cheap;
				}
				else if (newValue == 0.25f)
				{
					connection.priceIndicator = TicketPriceIndicator.discount;
				}
				else if (newValue == 0.5f)
				{
					connection.priceIndicator = TicketPriceIndicator.normal;
				}
				else if (newValue == 0.75f)
				{
					connection.priceIndicator = TicketPriceIndicator.expensive;
				}
				else if (newValue == 1f)
				{
					connection.priceIndicator = TicketPriceIndicator.vip;
				}

				// Analytics fire only on a real change, so moving the slider back to the same stop
				// logs nothing.
				if (oldValue != Convert.ToInt16(connection.priceIndicator))
				{
					if (oldValue < Convert.ToInt16(connection.priceIndicator))
					{
						AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Change gate flight price", "More expensive");
					}
					else
					{
						AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Change gate flight price", "Cheaper");
					}
					
					AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Change gate flight price", StringHelper.ToUpperFirstLetter(connection.priceIndicator.ToString()));
				}
			}
		}

		/// <summary>
		/// Writes the boarding priority of the airplane in slot 0. A value of 0.5 or more selects
		/// maxCapacity, and anything lower selects fixedTime. This matches the toggle labels in
		/// Start, which run from SpeedyTakeoff to ContinueBoarding.
		/// </summary>
		void slider_OnValueChanged(float newValue) 
		{
			if (addedSliderToCard != null && addedSliderToCard[0] != null)
			{
				AirplaneWO plane = (AirplaneWO) addedSliderToCard[0].sourceDataObject;

				if (plane  != null)
				{
					short oldValue = Convert.ToInt16(plane.BordingPriority);

					if (newValue >= 0.5f)
					{
						plane.BordingPriority = AirplaneBordingPriority.maxCapacity;
					}
					else
					{
						plane.BordingPriority = AirplaneBordingPriority.fixedTime;
					}

					if (oldValue != Convert.ToInt16(plane.BordingPriority))
					{
						// A numeric rise in the priority enum is logged as Continue boarding, and
						// a fall as Speedy takeoff.
						if (oldValue < Convert.ToInt16(plane.BordingPriority))
						{
							AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Change airplane takeoff priority", "Continue boarding");
							AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Change airplane takeoff priority - Continue boarding", plane.GetSharedInfo().FullName);
						}
						else
						{
							AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Change airplane takeoff priority", "Speedy takeoff");
							AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Change airplane takeoff priority - Speedy takeoff", plane.GetSharedInfo().FullName);
						}
					}
				}
			}
		}

		/// <summary>
		/// Attaches the matching slider to a card that has just opened. Airplane cards always get
		/// one. Gate entities (modern or old) get one only while selectedPassengerVisualiser is
		/// set, and any other data object gets nothing.
		/// </summary>
		public void opendCard(Card cardElement) 
		{
			if (cardElement.sourceDataObject is AirplaneWO) {
				handleAirplaneCardOpend(cardElement);
			}
			else if (cardElement.sourceDataObject is AirportEntityWO) {
				AirportEntityWO entity = (AirportEntityWO) cardElement.sourceDataObject;
				if (selectedPassengerVisualiser)
				{
					if (entity.myData.airportEntityType == AirportEntityType.terminalGateModern || entity.myData.airportEntityType == AirportEntityType.terminalGateOld) {
						handleGateCardOpend(cardElement);
					}
				}
			}
		}

		/// <summary>
		/// Moves the single price slider from the card that held it to this one. It is centred
		/// horizontally, 30 px above the bottom of the card background. The toggle is then synced
		/// to the connection's current price, mapping cheap to vip onto stops 0 to 4.
		/// </summary>
		public void handleGateCardOpend(Card cardElement)
		{
			if (gateTicketPrice == null || addedSliderToCard == null) {
				return;
			}
			
			// The isDisposed check avoids calling removeChild on a card that has already been torn
			// down.
			if (addedSliderToCard[1] != null && !addedSliderToCard[1].isDisposed && addedSliderToCard[1].contains(gateTicketPrice)) {
				addedSliderToCard[1].removeChild(gateTicketPrice);
			}
			
			gateTicketPrice.y = cardElement.backgroundContainer.height - gateTicketPrice.height - 30;
			gateTicketPrice.x = (cardElement.backgroundContainer.width * 0.5f) - (gateTicketPrice.width * 0.5f) ;
			cardElement.addChild(gateTicketPrice);
			// The slot is updated before the data is read, so later slider callbacks write to this
			// card's gate.
			addedSliderToCard[1] = cardElement;
			
			GateWO gate = (GateWO) addedSliderToCard[1].sourceDataObject;

			if (gate != null && gate.Connection != null) {
				ConnectionData connection = gate.Connection;

				if (connection != null) {
					switch(connection.priceIndicator) {
						case TicketPriceIndicator.cheap:
							gateTicketPrice.setToggleValue(0);
							break;
						case TicketPriceIndicator.discount:
							gateTicketPrice.setToggleValue(1);
							break;
						case TicketPriceIndicator.normal:
							gateTicketPrice.setToggleValue(2);
							break;
						case TicketPriceIndicator.expensive:
							gateTicketPrice.setToggleValue(3);
							break;
						case TicketPriceIndicator.vip:
							gateTicketPrice.setToggleValue(4);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Same reparenting as the gate version, but for the priority slider and slot 0. The toggle
		/// is set to stop 1 for maxCapacity and to stop 0 otherwise.
		/// </summary>
		public void handleAirplaneCardOpend(Card cardElement)
		{
			if (airplanePrioritySlider == null || addedSliderToCard == null) {
				return;
			}
			
			if (addedSliderToCard[0] != null && !addedSliderToCard[0].isDisposed && addedSliderToCard[0].contains(airplanePrioritySlider)) {
				addedSliderToCard[0].removeChild(airplanePrioritySlider);
			}
			
			airplanePrioritySlider.y = cardElement.backgroundContainer.height - airplanePrioritySlider.height - 30;
			airplanePrioritySlider.x = (cardElement.backgroundContainer.width * 0.5f) - (airplanePrioritySlider.width * 0.5f) ;
			cardElement.addChild(airplanePrioritySlider);
			addedSliderToCard[0] = cardElement;
			
			AirplaneWO plane = ( AirplaneWO)  addedSliderToCard[0].sourceDataObject;
						
			if (plane  != null) {
				if (plane.BordingPriority == AirplaneBordingPriority.maxCapacity) {
					airplanePrioritySlider.setToggleValue(1);
				} else {
					airplanePrioritySlider.setToggleValue(0);
				}
			}
		}

		/// <summary>
		/// Detaches whichever shared slider the card carries and clears its slot, so the next open
		/// attaches cleanly. This covers the gate slider too.
		/// </summary>
		public void closedAirplaneCard(Card cardElement)
		{
			if (cardElement.contains(airplanePrioritySlider)) {
				cardElement.removeChild(airplanePrioritySlider);
				addedSliderToCard[0] = null;
			}

			if (cardElement.contains(gateTicketPrice)) {
				cardElement.removeChild(gateTicketPrice);
				addedSliderToCard[1] = null;
			}
		}
	#endregion

		/// <summary>
		/// Per-frame work, skipped while hidden. The order is: tick both sliders, drop the gate
		/// slider if the visualiser is off, apply momentum unless a transition runs, refresh
		/// noCards, then advance the tap-unlock timer.
		/// </summary>
		void Update ()
		{
			if (!_visible) {
				return;
			}		
			
			if (airplanePrioritySlider != null) {
				airplanePrioritySlider.OnUpdate();
			}

			if (gateTicketPrice != null) {
				gateTicketPrice.OnUpdate();
			}

			// When the passenger visualiser is off but a gate card still owns the price slider,
			// the slider is detached and the strip is repopulated with an empty list and no
			// parent. StartSequence then clears every card.
			if (!selectedPassengerVisualiser && addedSliderToCard != null && addedSliderToCard[1] != null)
			{
				closedAirplaneCard((Card) addedSliderToCard[1]);
				PopulateCards<object>(new List<object>(), null, Vector2.zero, false, true);
			}
			
			if (!transitionOn) {
				HandleCardsMovement();
			}

			if (cards != null)
			{
				if (cards.Count == 0)
				{
					noCards = true;
				}
				else
				{
					noCards = false;
				}
			}

			// While velocityX is at most 0.2 and no button is held, still time builds up, with
			// each frame capped at 0.03 s. After more than 0.2 s, for example 7 frames at 0.03,
			// taps are allowed again.
			if (velocityX <= 0.2f)
			{
				// If the player is not dragging the screen
				if (!Input.GetMouseButton(0))
					lockedCardTappingTime += Mathf.Clamp(Time.deltaTime, 0.0f, 0.03f);
					
				if (lockedCardTappingTime > 0.2f)
				{
					allowCardTapping = true;
					lockedCardTappingTime = 0f;
				}
			}
		}

		#region Card drag and drop handling

		/// <summary>
		/// Routes the three gesture phases to begin, move and end handlers. Other phases are
		/// ignored.
		/// </summary>
		private void OnDrag(DragGesture gesture)
		{
			switch (gesture.Phase)
			{
				case ContinuousGesturePhase.Started:
					OnDragBegin();
					break;
				case ContinuousGesturePhase.Updated:
					OnDragMove(gesture.Position, gesture.DeltaMove);
					break;
				case ContinuousGesturePhase.Ended:
					OnDragEnd();
					break;
			}
		}
		
		/// <summary>
		/// Locks tapping for the whole drag and refreshes the max sizes of both containers before
		/// any movement. Ignored during a populate transition.
		/// </summary>
		private void OnDragBegin()
		{
			if (!transitionOn) 
			{
				isDragging = true;
				allowCardTapping = false;
				lockedCardTappingTime = 0f;

				if (hudManager.parentCardContainer != null) {
					hudManager.parentCardContainer.updateMaxSizes(false);
				}

				if (hudManager.cardsSubContainer != null) {
					hudManager.cardsSubContainer.updateMaxSizes(false);
				}
			}
		}

		/// <summary>
		/// Scrolls by the finger's horizontal delta, only while the pointer is in the bottom 23% of
		/// the screen (Unity's mouse y grows upward), over the HUD, and outside camera placement
		/// mode. Any such move also locks tapping. In flight-chart mode the same delta goes to
		/// dragFlightChart.
		/// </summary>
		private void OnDragMove(Vector2 fingerPos, Vector2 delta)
		{
			if (!transitionOn)
			{
				if (Input.mousePosition.y < Screen.height * 0.23f)
				{
					allowCardTapping = false;
					lockedCardTappingTime = 0f;

					if (HudManager.isMouseOver && !transitionOn && AMCore.Instance.controllers.airportCamera.cameraMode != CameraMode.PLACEMENT)
					{
						if (currentCardType != CurrentCardType._Flightchart)
						{					
							if ((hudManager.cardsSubContainer.children.Count) > 0)
							{
								oldDeltaX = delta.x;
			
							    // N.B.: We need the max width in this calc to be representative of the whole list of cards
							    // not just the ones that fit on screen, so cardsSubContainer.maxWidth may not always work
								// But for as long as it is a fixed max number of cards on screen fot it to work.
							    float totalWidth = (cardsContainerXOffset + hudManager.cardsSubContainer.maxWidth) - maxXToLeft;

								// Rubber band at the ends: past either limit, movement that pushes
								// further out is cut to 15%, while movement back toward the range
								// passes at full speed. The leftmost limit is -totalWidth; for
								// example offset 80, maxWidth 3000 and a 1000 px screen give 80 +
								// 3000 - 900 = 2180.
								if (hudManager.cardsSubContainer.x > 0)
								{
									reachedBoundaries = true;
									if (delta.x > 0)
									{
										delta.x *= 0.15f;
									}
								}
								else if (hudManager.cardsSubContainer.x < -totalWidth)
								{
									reachedBoundaries = true;
									if (delta.x < 0)
									{
										delta.x *= 0.15f;
									}
								}
								else
								{
									reachedBoundaries = false;
								}
			
								// Velocity stays zero while the finger moves, so momentum comes
								// only from the release in OnDragEnd.
								velocityX = 0;
								hudManager.cardsSubContainer.x += delta.x;
							}
						}
						else
						{
							dragFlightChart(fingerPos, delta);
						}
					}
				}
			}
		}

		/// <summary>
		/// The same limits and 15% resistance as the card strip, applied to the flight chart's
		/// sub-container. It does nothing when that container is missing or empty.
		/// </summary>
		private void dragFlightChart(Vector2 fingerPos, Vector2 delta)
		{
			if (HudManager.isMouseOver && !transitionOn && AMCore.Instance.controllers.airportCamera.cameraMode != CameraMode.PLACEMENT)
			{
				if (hudManager.flightChart.mainSubContainer != null && hudManager.flightChart.mainSubContainer.children.Count > 0)
				{
					oldDeltaX = delta.x;

				    // N.B.: We need the max width in this calc to be representative of the whole list of cards
				    // not just the ones that fit on screen, so cardsSubContainer.maxWidth may not always work
					// But for as long as it is a fixed max number of cards on screen fot it to work.
				    float totalWidth = (cardsContainerXOffset + hudManager.flightChart.mainSubContainer.maxWidth) - maxXToLeft;

					if (hudManager.flightChart.mainSubContainer.x > 0)
					{
						reachedBoundaries = true;
						if (delta.x > 0)
						{
							delta.x *= 0.15f;
						}
					}
					else if (hudManager.flightChart.mainSubContainer.x < -totalWidth)
					{
						reachedBoundaries = true;
						if (delta.x < 0)
						{
							delta.x *= 0.15f;
						}
					}
					else
					{
						reachedBoundaries = false;
					}

					velocityX = 0;
					hudManager.flightChart.mainSubContainer.x += delta.x;
				}
			}
		}
		
		/// <summary>
		/// Turns the last frame's delta into momentum when it is larger than 4 px, so a slow
		/// release stops dead and a flick keeps gliding. Tapping stays locked after release until
		/// Update's still timer frees it.
		/// </summary>
		private void OnDragEnd()
		{
			if (!transitionOn && HudManager.isMouseOver && !transitionOn)
			{
					if ((hudManager.cardsSubContainer.children.Count) > 0 && Mathf.Abs(oldDeltaX) > 4)
					{
						// This is to make the final bounce part of the momentum
						velocityX += oldDeltaX; 
					}
				
				if ((hudManager.flightChart.mainSubContainer.children.Count) > 0 && Mathf.Abs(oldDeltaX) > 4)
				{
					// This is to make the final bounce part of the momentum
					velocityX += oldDeltaX; 
				}
			}

			lockedCardTappingTime = 0f;
			allowCardTapping = false;
			isDragging = false;
		}

		/// <summary>
		/// Momentum step for the card strip. Momentum is computed before the |velocity| &lt; 1
		/// cut-off, so the last small step still moves the strip. dt is capped at 0.07 so one long
		/// frame cannot throw the strip far.
		/// </summary>
		private void HandleCardsMovement()
		{		
			if (currentCardType != CurrentCardType._Flightchart)
			{
				float dt = Mathf.Clamp(Time.deltaTime, 0, 0.07f);

				velocityX *= Mathf.Exp(Mathf.Log(drag) * dt);

				float momentum = velocityX * dt * velocityFactor;

			    if (Mathf.Abs(velocityX) < 1f)
				{
					velocityX = 0f;
				}				

			    // N.B.: We need the max width in this calc to be representative of the whole list of cards
			    // not just the ones that fit on screen, so cardsSubContainer.maxWidth may not always work
				float totalWidth = (cardsContainerXOffset + hudManager.cardsSubContainer.maxWidth) - maxXToLeft;
				
				// Outside the limits, and only when not dragging, the strip is pulled back by 7 *
				// dt of its overshoot and momentum is not applied. For example, x = 100 at dt 0.02
				// moves by -14. Velocity is cleared once the pull is smaller than 0.5 px.
				if (hudManager.cardsSubContainer.x > 0)
				{
					reachedBoundaries = true;
					if (!isDragging)
					{
						float bounce = (0 - hudManager.cardsSubContainer.x) * (dt * 7);
						hudManager.cardsSubContainer.x += bounce;

						if (bounce > -0.5f)
						{
							velocityX = 0f;
						}				
					}
				}
				else if (hudManager.cardsSubContainer.x < -totalWidth)
				{
					reachedBoundaries = true;
					if (!isDragging)
					{
						float bounce = (-totalWidth - hudManager.cardsSubContainer.x) * (dt * 7);
						hudManager.cardsSubContainer.x += bounce;

						if (bounce < 0.5f)
						{
							velocityX = 0f;
						}
					}
				}
				else
				{
					reachedBoundaries = false;
					hudManager.cardsSubContainer.x += momentum;
				}

			    // Force a stop on any momentum whenever the player presses the screen
				if (Input.GetMouseButtonDown(0))
				{
					velocityX = 0f;
				
					// If the player tapped the screen to stop the momentum we make sure that the "dragging" status is false in case the speed
					// had already slowed down to =< 1 and try to allow card tapping back on
					isDragging = false;
					allowCardTapping = true;
					lockedCardTappingTime = 0f;
				}
			}
			else
			{
				handleFlighChartMovement();
			}
		}

		/// <summary>
		/// The same decay, momentum and bounce as HandleCardsMovement, applied to the flight
		/// chart's sub-container. A press stops momentum here, but the tap flags are left alone.
		/// </summary>
		private void handleFlighChartMovement()
		{
			float dt = Mathf.Clamp(Time.deltaTime, 0, 0.07f);

			velocityX *= Mathf.Exp(Mathf.Log(drag) * dt);

			float momentum = velocityX * dt * velocityFactor;

		    if (Mathf.Abs(velocityX) < 1f)
			{
				velocityX = 0f;
			}				

		    // N.B.: We need the max width in this calc to be representative of the whole list of cards
		    // not just the ones that fit on screen, so cardsSubContainer.maxWidth may not always work
			float totalWidth = (cardsContainerXOffset + hudManager.flightChart.mainSubContainer.maxWidth) - maxXToLeft;
			
			if (hudManager.flightChart.mainSubContainer.x > 0)
			{
				reachedBoundaries = true;
				if (!isDragging)
				{
					float bounce = (0 - hudManager.flightChart.mainSubContainer.x) * (dt * 7);
					hudManager.flightChart.mainSubContainer.x += bounce;

					if (bounce > -0.5f)
					{
						velocityX = 0f;
					}				
				}
			}
			else if (hudManager.flightChart.mainSubContainer.x < -totalWidth)
			{
				reachedBoundaries = true;
				if (!isDragging)
				{
					float bounce = (-totalWidth - hudManager.flightChart.mainSubContainer.x) * (dt * 7);
					hudManager.flightChart.mainSubContainer.x += bounce;

					if (bounce < 0.5f)
					{
						velocityX = 0f;
					}
				}
			}
			else
			{
				reachedBoundaries = false;
				hudManager.flightChart.mainSubContainer.x += momentum;
			}
			
		    // Force a stop on any momentum whenever the player presses the screen
			if (Input.GetMouseButtonDown(0))
			{
				velocityX = 0f;
			}
		}
		#endregion

		#region Card procedures

		/// <summary>
		/// Disposes every child card. If a card owns a shared slider, the slider is taken off
		/// first, so it is not disposed or cleared with the card. Then the container is emptied,
		/// and both lists are cleared; this also drops the parent and moving cards from cards.
		/// </summary>
		private void removeCards()
		{
			if (hudManager != null)
			{
				foreach (Element2D cardElement in hudManager.cardsSubContainer.children)
				{
					Card c = ((Card) cardElement);
					
					if (addedSliderToCard != null)
					{
						if (addedSliderToCard.Length > 0 && addedSliderToCard[0] != null && c == addedSliderToCard[0])
						{
							addedSliderToCard[0].removeChild(airplanePrioritySlider);
							addedSliderToCard[0] = null;
						}
						else if (addedSliderToCard.Length > 1 && addedSliderToCard[1] != null && c == addedSliderToCard[1])
						{
							addedSliderToCard[1].removeChild(gateTicketPrice);
							addedSliderToCard[1] = null;
						}
					}

					c.Dispose();
					
					c.removeAllChildren();
				}
				
				hudManager.cardsSubContainer.removeAllChildren(false);
				
				cards.Clear();
				childCards.Clear();
			}
		}

		/// <summary>
		/// Disposes the parent card or cards, detaching any shared slider through
		/// closedAirplaneCard first, then empties the parent container.
		/// </summary>
		private void removeParentCard()
		{
			if (hudManager != null)
			{
				foreach (Element2D cardElement in hudManager.parentCardContainer.children)
				{
					Card c = ((Card) cardElement);

					if (c.contains(airplanePrioritySlider) || c.contains(gateTicketPrice))
					{
						closedAirplaneCard(c);
					}

					c.Dispose();
					c.removeAllChildren();
				}

				hudManager.parentCardContainer.removeAllChildren(false);
			}
		}

		/// <summary>
		/// Same teardown as removeParentCard, for the temporary card that moves from the tapped
		/// position to the parent slot.
		/// </summary>
		private void removeMovingCard()
		{
			if (hudManager != null)
			{
				foreach (Element2D cardElement in hudManager.movingCardContainer.children)
				{
					Card c = ((Card) cardElement);

					if (c.contains(airplanePrioritySlider) || c.contains(gateTicketPrice))
					{
						closedAirplaneCard(c);
					}
					c.Dispose();
					c.removeAllChildren();
				}

				hudManager.movingCardContainer.removeAllChildren(false);
			}
		}

		/// <summary>
		/// The flight chart is cleared whenever it exists, but the three containers are cleared
		/// only when cards is non-empty. Clearing also resets the type, shows the generic label and
		/// switches a BUILD panel back to CITY.
		/// </summary>
		public void removeAllCards()
		{
			if (hudManager.flightChart != null)
			{
				hudManager.flightChart.clearCurrent();
			}

			if (cards.Count > 0)
			{
				removeMovingCard();
				removeParentCard();
				removeCards();

				currentCardType = CurrentCardType.none;
				AMCore.Instance.hudManager.genericHudLabel.Show();

				// Airport mode
				if (AMCore.Instance.hudManager.layerControlPanel.panelMode == PanelMode.BUILD)
				{
					AMCore.Instance.hudManager.layerControlPanel.panelMode = PanelMode.CITY;
				}
			}
		}

		public void hideCurrentCards()
		{
		}

		/// <summary>
		/// Clears momentum and the last drag delta. The slider widgets are not touched.
		/// </summary>
		public void resetSlider()
		{
			oldDeltaX = velocityX = 0;
		}

		/// <summary>
		/// Creates the parent card at x 85 in the parent container; null data adds nothing. Its
		/// spawn x is set too, because the slide-in in StartSequence animates it toward that value.
		/// </summary>
		public void addParentCard(object sourceDataObject)
		{
			if (sourceDataObject != null)
			{
				Card c = new Card();
				c.InitCard(CardType.parent, sourceDataObject, "card_parent", true);
				c.x = parentCardContainerXOfsset;
				c.originalSpawnPositionX = parentCardContainerXOfsset;
				hudManager.parentCardContainer.addChild(c);

				cards.Add(c);
			}
		}

		/// <summary>
		/// Places each new child at cardLeftOfset + (last card's maxWidth + 20) * existing count,
		/// which assumes all cards share one width. For example, with width 200 the third card goes
		/// to 10 + 220 * 2 = 450. If the last child is not a Card, x stays 0.
		/// </summary>
		private Card addCard(CardType type, object sourceDataObject, int indexID = -1)
		{
			int currentNumberofChildren = hudManager.cardsSubContainer.children.Count;
			float cardX = 0f;

			if (currentNumberofChildren == 0)
			{
				cardX = cardLeftOfset;
			}
			else
			{
				Card card = hudManager.cardsSubContainer.children[hudManager.cardsSubContainer.children.Count - 1] as Card;

				if (card != null)
				{
			    	// Position the card in function of the left most card and it's width plus a static space in between it and the next
					cardX = Mathf.Max(cardLeftOfset, cardLeftOfset + (card.maxWidth + spaceBetweenCards) * currentNumberofChildren); 
				}
			}

		    Card c = new Card();
			// The name is "card_" plus the index, which getCardFromCardChild rebuilds from the
			// last two underscore parts of a child element's name. With the default index the name
			// ends in "_-1".
			c.InitCard(type, sourceDataObject, "card_" + indexID, false);
			hudManager.cardsSubContainer.addChild(c);
			c.x = cardX;
			c.originalSpawnPositionX = cardX;
			cards.Add(c);

			return c;
		}

		/// <summary>
		/// The list index becomes each card's name suffix. A null or empty list adds nothing.
		/// </summary>
		public void addCards<T>(List<T> dataObjects, CardType cardType)
		{
			if (dataObjects != null)
			{
				if (dataObjects.Count > 0)
				{
					for (int i = 0; i < dataObjects.Count; i++) {
						addCard(cardType, dataObjects[i], i);
					}
				}
			}
		}

	#endregion
	#region Clicks and animations handling
		
		/// <summary>
		/// Returns the first card that has a direct child with exactly this nameID, or null.
		/// </summary>
		private Card GetCardFromUniqueElement2DName(string elementName)
		{
			return cards.Find(item => (item.children.Find(subItem => subItem.nameID == elementName) != null));
		}

		/// <summary>
		/// Rebuilds the owning card's name from the last two underscore-separated parts; for
		/// example "x_card_3" gives "card_3". A name with no underscore gives index -1 and throws
		/// IndexOutOfRangeException.
		/// </summary>
		private Card getCardFromCardChild(string elementName)
		{
			string[] s = elementName.Split('_');
			return cards.Find(item => item.nameID == s[s.Length-2]+ "_" +s[s.Length-1]);
		}
		
		/// <summary>
		/// Every non-null tap is passed to both sliders first. Card actions then run only outside
		/// transitions, while taps are allowed and no drag is active, and they dispatch on name
		/// substrings in order, with the broad "card" test last. A cardBKG2 tap can trigger both
		/// the first block and the final card branch, because the second chain is a separate if.
		/// </summary>
		public bool handleClick(string elementName)
		{
			bool handled = false;

			if (elementName != null)
			{
				airplanePrioritySlider.handleClick(elementName);
				gateTicketPrice.handleClick(elementName);
			}

			if (!transitionOn)
			{
				if (elementName != null && allowCardTapping && !isDragging)
				{
					if (elementName.Contains("useButton") || elementName.Contains("cardBKG2"))
					{
						if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
						{
							// An active world event claims the tap and returns early, which also
							// skips the camera gesture lock at the end.
							if (AMCore.Instance.worldEvents != null && AMCore.Instance.worldEvents.manager.CheckEventActive())
							{
								return true;
							}
							
							handled = true;
							Card c = getCardFromCardChild(elementName);
							if (c != null && AMCore.Instance.routeWizard != null && c.sourceDataObject as AirplaneSharedInfo != null)
							{
								AMCore.Instance.routeWizard.StartWizard((AirplaneSharedInfo)c.sourceDataObject);
							}
						}
					}

					// Removes the airplane from inventory, then rebuilds the world airplane list
					// so the sold card disappears.
					if (elementName.Contains("confirmButton"))
					{
						handled = true;
						Card c = getCardFromCardChild(elementName);
						if (c != null && c.sourceDataObject as AirplaneSharedInfo != null)
						{
							AirplaneSharedInfo plane = (AirplaneSharedInfo)c.sourceDataObject;
							AMCore.Instance.inventoryData.RemoveAirplane(plane.Key, true);
							
							if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
							{
								AMCore.Instance.hudManager.cardManager.PopulateCards(AMCore.Instance.worldData.airplanes, null, Vector2.zero);
							}
						}
					}
					else if (elementName.Contains("cancelButton"))
					{
						handled = true;
						Card c = getCardFromCardChild(elementName);
						if (c != null)
						{
							c.removeConfirmationButtons();
							c.Collapse();
						}
						AMCore.Instance.controllers.airportCamera.LockGestures(0.3f);
					}
					else if (elementName.Contains("sellAirplaneButton"))
					{
						handled = true;
						// Other expanded or confirming cards are collapsed first, so only this
						// card shows the confirmation buttons.
						CollapseAnyExpandedCard();
						Card c = getCardFromCardChild(elementName);
						if (c != null) {
							c.SetMode(CardMode.conformation);
						}
						AMCore.Instance.controllers.airportCamera.LockGestures(0.3f);
					}
					else if (elementName.Contains("zoomInButton") && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
					{
						handled = true;
						Card card = getCardFromCardChild(elementName);
						if (card != null)
						{
							if (card.sourceDataObject is AirportWO)
							{
								AirportWO airportWO = (AirportWO) card.sourceDataObject;

								if (airportWO != null)
								{
									// If airport is owned we select it and zoom in, else we just move the camera
									if (airportWO.Owned)
									{
										AMCore.Instance.worldInputManager.SelectAndGotoAirport(airportWO, "Card tap", true);
										lastSourceDataObject = null;
									}
									else
									{
										AMCore.Instance.controllers.worldCamera.MoveTo(airportWO.WorldPosition);
									}
								}
							}
						}
					}
					else if (elementName.Contains("flyButton") && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
					{
						handled = true;
						Card card = getCardFromCardChild(elementName);
						if (card != null)
						{
							if (card.sourceDataObject is AirplaneWO)
							{
								AirplaneWO airplane = (AirplaneWO) card.sourceDataObject;

								if (airplane != null )
								{
									AirplaneSharedInfo plane = (AirplaneSharedInfo)airplane.GetSharedInfo();
									// Looks up the minigame in the scene. If there is none, the
									// tap is still handled but nothing starts.
									FlyAirplane f = (FlyAirplane) FindObjectOfType(typeof(FlyAirplane));
									if (f != null)
									{
										AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Fly (minigame)", f.name);
										
										f.StartFlightGame(plane);
									}
								}
							}
						}

						AMCore.Instance.controllers.airportCamera.LockGestures(0.3f);
					}
					else if (elementName.Contains("expandButton"))
					{
						handled = true;
						Card card = getCardFromCardChild(elementName);
						if (card != null)
						{
							// Toggles between collapsed and expanded. Airplane and airport cards
							// log analytics first; cards of other data types toggle silently.
							if (card.cardMode == CardMode.collapsed) {
								
								if (card.sourceDataObject is AirplaneWO)
								{
									AirplaneWO airplaneClicked = (AirplaneWO) card.sourceDataObject;
									AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airplane Card - Expand button", airplaneClicked.mySharedInfo.FullName);
									AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Expand Card - Airplane", airplaneClicked.mySharedInfo.FullName);
								}
								else if (card.sourceDataObject is AirportWO)
								{
									AirportWO airportClicked = (AirportWO) card.sourceDataObject;
									AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airport Card - Expand button", airportClicked.Key);
									AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Expand Card - Airplane", airportClicked.Key);
								}

								card.Expand();
							}
							else
							{
								if (card.sourceDataObject is AirplaneWO)
								{
									AirplaneWO airplaneClicked = (AirplaneWO) card.sourceDataObject;
									AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airplane Card - Collapse button", airplaneClicked.mySharedInfo.FullName);
									AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Collapse Card - Airplane", airplaneClicked.mySharedInfo.FullName);
								}
								else if (card.sourceDataObject is AirportWO)
								{
									AirportWO airportClicked = (AirportWO) card.sourceDataObject;
									AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airport Card - Collapse button", airportClicked.Key);
									AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Collapse Card - Airplane", airportClicked.Key);
								}

								card.Collapse();
							}
						}
						AMCore.Instance.controllers.airportCamera.LockGestures(0.3f);
					}
					else if (elementName.Contains("card"))
					{
						handled = true;

						Card card = getCardFromCardChild(elementName);

						if (card != null)
						{
							if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world && card.sourceDataObject != null && card.myType == CardType.child)
							{
								// World layer: ONLY card types beeing airplane, which populate a list of airports
								if (elementName.Contains("cardBKG2"))
								{
									if (card.sourceDataObject is AirplaneWO)
									{
										AirplaneWO airplaneWO = (AirplaneWO) card.sourceDataObject;

										if (airplaneWO != null)
										{
											// Repopulates with an empty list and this airplane as
											// the parent, passing the card's position so the
											// moving card starts there. The tapped card is hidden
											// so it is not drawn twice during the move. An
											// AirplaneWO parent puts the strip into flight-chart
											// mode.
											PopulateCards<object>(new List<object>(), airplaneWO, new Vector2(card.x, card.y), false, false);
											card.visible = false;

											if (AMCore.Instance.worldInputManager != null)
											{
												AMCore.Instance.worldInputManager.SelectAndGotoAirplane(airplaneWO);
											}

											AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Expand Card - Airplane - Route list", airplaneWO.GetSharedInfo().FullName);
											AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airplane Card - Image", airplaneWO.GetSharedInfo().FullName);
										}
									}
									else if(card.sourceDataObject is AirportWO)
									{
										AirportWO airportWO = (AirportWO) card.sourceDataObject;

										if (airportWO != null)
										{
											PopulateCards<object>(new List<object>(), airportWO, new Vector2(card.x, card.y), false, true);
											card.visible = false;
											RefreshCard(card);
											// Recording the airport lets a later populate keep
											// moveToLastCard instead of forcing it off.
											lastSourceDataObject = airportWO;
											AMCore.Instance.worldInputManager.SelectAirport(airportWO, false);
											AMCore.Instance.controllers.worldCamera.MoveTo(airportWO.WorldPosition);
											AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Expand Card - Airport - Plane list", airportWO.Key);
											AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airport Card - Image", airportWO.Key);
										}
									}
									else if (card.sourceDataObject is ConnectionData)
									{
										ConnectionData connectionData = (ConnectionData) card.sourceDataObject;

										if (connectionData != null)
										{
											card.visible = false;
											// The camera centres between the two ends of the
											// route, and their two airports become the child
											// cards, with the connection as the parent.
											AMCore.Instance.controllers.worldCamera.MoveTo((connectionData.StartAirport.WorldPosition + connectionData.DestinationAirport.WorldPosition) / 2);
											PopulateCards<AirportWO>(new List<AirportWO>(){connectionData.StartAirport, connectionData.DestinationAirport}, connectionData, new Vector2(card.x, card.y), false, true);
										}
									}
								}
							}
							else if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
							{
								// Airport layer: ONLY card types beeing airport entities -- we should never call cardManager from airport layer
								if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("[ERROR] Cardmanager called in airport layer.");

								if (card.sourceDataObject is AirportEntityWO && elementName.Contains("cardBKG2"))
								{
									AirportEntityWO airportEntityWO = (AirportEntityWO) card.sourceDataObject;
									
									if (airportEntityWO != null)
									{
										Airport airport = (Airport) FindObjectOfType(typeof(Airport));
										if (airport != null)
										{
											// Matches the scene entity by its data object, then
											// pans the airport camera to it on x and z, keeping
											// height.
											AirportEntity airportEntity = airport.entities.Find(entity => entity.airportEntityWO == airportEntityWO);
								
											if (airportEntity != null)
											{
												AMCore.Instance.controllers.airportCamera.panOffset.x = airportEntity.transform.position.x;
												AMCore.Instance.controllers.airportCamera.panOffset.z = airportEntity.transform.position.z;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			
			// Runs on every call that reaches this point, so any tap briefly locks airport camera
			// gestures for 0.3 s.
			AMCore.Instance.controllers.airportCamera.LockGestures(0.3f);

			return handled;
        }
		#endregion
		#region Populate procedure

		/// <summary>
		/// Public entry point for showing a new set. It returns at once, and the work runs in a
		/// coroutine. An empty list with a parent shows only the parent card; an empty list with no
		/// parent clears the strip.
		/// </summary>
		public void PopulateCards<T>(List<T> sourceDataObjects, object parentCardSourceDataObject = null, Vector2 parentCardPosition = default(Vector2), bool moveToLastCard = false, bool collapseAllCards = true)
	    {
			StartCoroutine(PopulateCardsDelayed<T>(sourceDataObjects, parentCardSourceDataObject, parentCardPosition, moveToLastCard, collapseAllCards));
	    }

	    private IEnumerator PopulateCardsDelayed<T>(List<T> sourceDataObjects, object parentCardSourceDataObject, Vector2 parentCardPosition, bool moveToLastCard = false, bool collapseAllCards = true)
	    {
			// If the inventory bar or store popup was open, both are closed and the rebuild waits
			// 0.5 s; otherwise it goes ahead in the same frame.
			bool doDelay = AMCore.Instance.hudManager.inventoryBar.isOpen || AMCore.Instance.hudManager.storePopup.isOpen;

    		AMCore.Instance.hudManager.inventoryBar.Close();
    		AMCore.Instance.hudManager.storePopup.Close();

			if (doDelay)
			{
				yield return new WaitForSeconds(0.5f);
			}

			if (lastSourceDataObject == null) 
			{
				moveToLastCard = false;
			}

			if (!transitionOn)
			{
				//order airports
			    if (sourceDataObjects != null && sourceDataObjects.Count > 0 && sourceDataObjects[0] is AirportWO)
			    {
			    	List<AirportWO> sortedAirports = sourceDataObjects as List<AirportWO>;
					
			        if (sortedAirports != null)
			        {
						sortedAirports.Sort((AirportWO x, AirportWO y) => string.Compare(x.FullName.ToString(), y.FullName.ToString()));
			            sourceDataObjects = sortedAirports as List<T>;
			        }
			    }

			    if (!moveToLastCard)
			    {
			    	finalCardsSubContainerXPos = 0;
			    }

			    oldDeltaX = 0;
				velocityX = 0;

			if (collapseAllCards)
			{
				CollapseAnyExpandedCard();
			}

			// Cancels any earlier sequence, slide-in or transition timer that is still running, so
			// only the coroutines started below drive the new set.
			StopAllCoroutines();

				StartCoroutine(StartSequence(sourceDataObjects, parentCardSourceDataObject, parentCardPosition, moveToLastCard));

				StartCoroutine(setTransitionToFalseCoroutine());
				transitionOn = true;
				isDragging = false;
				allowCardTapping = false;
				lockedCardTappingTime = 0f;

			}
	    }
		
		/// <summary>
		/// Clears transitionOn 0.8 s after a populate, even when the slide-in finishes earlier or
		/// never starts.
		/// </summary>
		private IEnumerator setTransitionToFalseCoroutine()
		{
			float duration = 0.8f;
			float time = 0;
			while(time < duration)
			{
				yield return null;
				time += Time.deltaTime;
			}
			
			transitionOn = false;
		}
		
	    /// <summary>
	    /// Builds the new set. With a parent, a temporary "card_moving" copy is first placed where
	    /// the tapped card sits on screen (card x plus container offset plus current scroll). Then
	    /// the old cards are cleared, the real parent is added, the copy is removed and the
	    /// children are added. It ends by deriving currentCardType.
	    /// </summary>
	    private IEnumerator StartSequence<T>(List<T> sourceDataObjects, object parentCardSourceDataObject, Vector2 parentCardPosition, bool moveToLastCard = false)
	    {	    	
            if (parentCardSourceDataObject != null)
            {
            	removeMovingCard();

		        hudManager.movingCardContainer.x = parentCardPosition.x + cardsContainerXOffset + hudManager.cardsSubContainer.x;
	            Card c = new Card();
	            c.InitCard(CardType.parent, parentCardSourceDataObject, "card_moving", true);
	            hudManager.movingCardContainer.addChild(c);
	            cards.Add(c);
            }

		    // Yields before the old cards are removed, so the moving card can appear first.
		    yield return new WaitForSeconds(0f);

		    if (moveToLastCard)
		    {
				hudManager.cardsSubContainer.visible = false;
				hudManager.parentCardContainer.visible = false;
		    }

		    hudManager.parentCardContainer.y = 0f;

		    removeParentCard();
		    removeCards();

		    if (parentCardSourceDataObject != null)
            {
	            addParentCard(parentCardSourceDataObject);
            }

			hudManager.movingCardContainer.removeAllChildren(false);

			hudManager.cardsSubContainer.visible = true;
			hudManager.movingCardContainer.visible = true;
			hudManager.parentCardContainer.visible = true;

			cardsContainerXOffset = parentCardSourceDataObject != null ? cardscontainerXOffsetWhenParentIsPresent : cardscontainerXOffsetNormal;
		    hudManager.cardsContainer.x = cardsContainerXOffset;

		    if (sourceDataObjects != null)
		    {
		    	if (sourceDataObjects.Count > 0)
		    	{
					addCards<T>(sourceDataObjects, CardType.child);

					finalCardsSubContainerXPos = hudManager.cardsSubContainer.x = hudManager.cardsSubContainer.y = hudManager.flightChart.y =  hudManager.flightChart.x = 0;

					cardsToAnimate = new List<Card>();
					// Only the first few cards slide in: 5 per 1024 px of screen width, clamped to
					// 5..15 and to the card count, so a 2048 px screen gives 10. Because cards
					// includes the parent card, a parent counts toward this and is the first one
					// animated.
					int maxAnimatedPopulatedCards = Mathf.RoundToInt(5f * (Screen.width / 1024f));
					maxAnimatedPopulatedCards = Mathf.Clamp(maxAnimatedPopulatedCards, 5, 15);
					maxAnimatedPopulatedCards = Mathf.Min(maxAnimatedPopulatedCards, cards.Count);
					
					for (int i = 0; i < maxAnimatedPopulatedCards; i++)
					{
						Card c = cards[i];
						float oldX = c.originalSpawnPositionX;
						// Re-inits the card with its final flag true, restoring
						// originalSpawnPositionX afterwards because the slide-in uses it as the
						// target.
						c.InitCard(c.myType, c.sourceDataObject, c.nameID, true);
						c.originalSpawnPositionX = oldX;
						cardsToAnimate.Add(c);
					}

					StartCoroutine(addCardsCoroutine(addCardsCoroutineDuration));
				}
				else
				{
					hudManager.cardsSubContainer.x = hudManager.cardsSubContainer.y = hudManager.flightChart.x = hudManager.flightChart.y = 0;
					transitionOn = false;
				}

		    }
		    else
		    {
				hudManager.cardsSubContainer.x = hudManager.cardsSubContainer.y = hudManager.flightChart.x = hudManager.flightChart.y = 0;
				transitionOn = false;
		    }

		    resetSlider();

			// Without a parent, the type comes from the first data object, and an empty list or
			// null first item gives none. A data object of any other type leaves currentCardType
			// unchanged. The parent branch below uses the _WITH_PARENT variants and _Only_Parent.
			if (parentCardSourceDataObject == null)
			{
				if (sourceDataObjects != null && sourceDataObjects.Count > 0)
				{
					object sdo = sourceDataObjects[0];
					
					if (sdo != null)
					{
						if (sdo is AirplaneWO)
						{
							currentCardType = CurrentCardType._AirplaneWO;
						}
						else if (sdo is AirplaneSharedInfo)
						{
							currentCardType = CurrentCardType._AirplaneSharedInfo;
						}
						else if (sdo is AirportWO)
						{
							currentCardType = CurrentCardType._AirportWO;
						}
						else if (sdo is AirportEntityWO)
						{
							currentCardType = CurrentCardType._AirportEntityWO;
						}
						else if (sdo is AirportEntityType || sdo is BuildingWrapper)
						{
							currentCardType = CurrentCardType._AirportEntityType;
						}
						else if (sdo is ConnectionData)
						{
							currentCardType = CurrentCardType._ConnectionData;
						}
					}
					else currentCardType = CurrentCardType.none;
				}
				else currentCardType = CurrentCardType.none;
			}
			else
			{
				if (sourceDataObjects != null && sourceDataObjects.Count > 0)
				{
					object sdo = sourceDataObjects[0];
					
					if (sdo != null)
					{
						if (sdo is AirplaneWO)
						{
							currentCardType = CurrentCardType._AirplaneWO_WITH_PARENT;
						}
						else if (sdo is AirplaneSharedInfo)
						{
							currentCardType = CurrentCardType._AirplaneSharedInfo_WITH_PARENT;
						}
						else if (sdo is AirportWO)
						{
							currentCardType = CurrentCardType._AirportWO_WITH_PARENT;
						}
						else if (sdo is AirportEntityWO)
						{
							currentCardType = CurrentCardType._AirportEntityWO_WITH_PARENT;
						}
						else if(sdo is AirportEntityType || sdo is BuildingWrapper)
						{
							currentCardType = CurrentCardType._AirportEntityType_WITH_PARENT;
						}
						else if (sdo is ConnectionData)
						{
							currentCardType = CurrentCardType._ConnectionData_WITH_PARENT;
						}
					}
					else currentCardType = CurrentCardType._Only_Parent;
				}
				else currentCardType = CurrentCardType._Only_Parent;
			}

			// An airplane parent overrides the type to _Flightchart, loads the plane into the
			// flight chart and expands cards[0], which is the parent card. Any other parent clears
			// a visible flight chart, and a gate parent is expanded only while the passenger
			// visualiser is on.
			if (parentCardSourceDataObject != null)
			{
				if (parentCardSourceDataObject is AirplaneWO)
			    {
			    	hudManager.flightChart.setNewPlane((AirplaneWO)parentCardSourceDataObject);
			    	cards[0].Expand();
			    	currentCardType = CurrentCardType._Flightchart;
			    }
			    else
			    {
			    	if (hudManager.flightChart.visible)
			    	{
			    		hudManager.flightChart.clearCurrent();
			    	}
			    	
			    	if (parentCardSourceDataObject is GateWO && selectedPassengerVisualiser)
			    	{
			    		cards[0].Expand();
			    	}
			    }
		    }
		    else
		    {
		    	if (hudManager.flightChart.visible)
		    		{
		    		hudManager.flightChart.clearCurrent();
		    	}
		    }
	        
	        AMCore.Instance.hudManager.layerControlPanel.UpdateMode(AMCore.Instance.gameLayerManager.currentGameLayer);
	    }

	    /// <summary>
	    /// Eases the strip and flight chart down by 300 with an ease-in over dur, and optionally
	    /// the parent container too, while sliding the moving card to x 85. At the end the strip,
	    /// chart and moving card snap to their targets.
	    /// </summary>
	    private IEnumerator removeCardsCoroutine(float dur, bool includeParentCard, object parentCardSourceDataObject)
	    {
	    	//Handling cards container
	    	Vector2 startPosition = new Vector2(hudManager.cardsSubContainer.x, 0);
			Vector2 destinationPosition = new Vector2(hudManager.cardsSubContainer.x, 300);

			// Handling moving card
			Vector2 movingCardStartPosition = Vector2.zero, movingCardDestinationPosition = Vector2.zero;
			if (parentCardSourceDataObject != null)
			{
				movingCardStartPosition = new Vector2(hudManager.movingCardContainer.x, hudManager.movingCardContainer.y);
				movingCardDestinationPosition = new Vector2(parentCardContainerXOfsset, hudManager.movingCardContainer.y);
			}

			float duration = dur;
			float time = 0f;
			float percentage = 0f;

			while (time < duration)
			{
				percentage = MathHelper.EaseInQ(time, 0, 1, duration);
				hudManager.cardsSubContainer.y = Mathf.Lerp(startPosition.y, destinationPosition.y, percentage);
				hudManager.flightChart.y = Mathf.Lerp(startPosition.y, destinationPosition.y, percentage);

				if (includeParentCard)
				{
					hudManager.parentCardContainer.y = Mathf.Lerp(startPosition.y, destinationPosition.y, percentage);
				}

				if (parentCardSourceDataObject != null)
				{
					hudManager.movingCardContainer.x = Mathf.Lerp(movingCardStartPosition.x, movingCardDestinationPosition.x, percentage);
				}

				yield return null;
				time += Time.deltaTime;
			}
			hudManager.cardsSubContainer.y = destinationPosition.y;
			hudManager.flightChart.y = destinationPosition.y;
			if (parentCardSourceDataObject != null)
			{
				hudManager.movingCardContainer.x = movingCardDestinationPosition.x;
			}

		}

		/// <summary>
		/// Slides the chosen cards from x -280 to their spawn x with an ease-out. Time advances by
		/// deltaTime capped at 0.06 s, so a hitch slows the animation rather than skipping it. At
		/// the end each card snaps into place, the strip goes to finalCardsSubContainerXPos and
		/// transitionOn is cleared.
		/// </summary>
		private IEnumerator addCardsCoroutine(float dur)
	    {
			SetVisible(true);

			float duration = dur;
			float time = 0f;
			float percentage = 0f;

			hudManager.cardsSubContainer.y = hudManager.flightChart.y = 0f;

			while (time < duration)
			{
				percentage = MathHelper.EaseOutQ(time, 0, 1, duration);

				if(cardsToAnimate.Count > 0)
				{
					foreach(Card c in cardsToAnimate)
					{
						c.x = Mathf.Lerp(animatedPopulatedCardsStartXPosition, c.originalSpawnPositionX, percentage);
					}
				}
				yield return null;

				float dt = Mathf.Clamp(Time.deltaTime, 0, 0.06f);
				time += dt;
			}

			foreach(Card c in cardsToAnimate)
			{
				c.x = c.originalSpawnPositionX;
			}

			hudManager.cardsSubContainer.y = hudManager.flightChart.y =  0f;

			hudManager.cardsSubContainer.x = finalCardsSubContainerXPos;
			transitionOn = false;
	    }

	    #endregion
		#region Collapse procedure

		/// <summary>
		/// Collapses every card in expanded or confirmation mode, reading the list through AMCore's
		/// hudManager.cardManager.
		/// </summary>
		public void CollapseAnyExpandedCard()
		{
			List<Card> cardToShow = AMCore.Instance.hudManager.cardManager.cards.FindAll(c => c.cardMode == CardMode.expanded || c.cardMode == CardMode.conformation);

			if (cardToShow != null && cardToShow.Count > 0)
			{		
				foreach (Card card in cardToShow) {
					card.Collapse();
				}
			}
		}

		#endregion

		#region Card state update

		/// <summary>
		/// Rebuilds a card's contents in place. It saves mode, name, position, spawn x, type, data
		/// and alpha, clears and re-inits the card, then restores them and reapplies the mode. It
		/// is skipped during transitions or while the card is pressed. Any shared slider is
		/// detached first and is not reattached here.
		/// </summary>
		public void RefreshCard(Card c)
		{
			if (!transitionOn && !c.isPressed) {

				if (c.contains(airplanePrioritySlider) || c.contains(gateTicketPrice))
				{
					closedAirplaneCard(c);
				}

				CardMode mode = c.cardMode;
				string name = c.nameID;
				Vector2 position = new Vector2(c.x, c.y);
				float originalSpawnX = c.originalSpawnPositionX;
				CardType type = c.myType;
				object dataObject = c.sourceDataObject;
				float alpha = c.alpha;

				c.removeAllChildren();
				c.InitCard(type, dataObject, name, true);

				c.x = position.x;
				c.y = position.y;

				c.originalSpawnPositionX = originalSpawnX;
				c.alpha = alpha;

				c.SetMode(mode);
			}
		}

		#endregion
		#region Properties
		/// <summary>
		/// Setting this shows or hides the three card containers and gates Update, and showing also
		/// runs Update once at once.
		/// </summary>
		public bool visible
		{
			get
			{
				return _visible;
			}
	        set
	        {
				_visible = value;

				hudManager.cardsSubContainer.visible = _visible;
				hudManager.movingCardContainer.visible = _visible;
				hudManager.parentCardContainer.visible = _visible;
	            
	            if (_visible)
	            {
	                Update();
	            }
	        }
	    }

		/// <summary>
		/// Applies one alpha to the strip, the moving card container and the parent container
		/// together.
		/// </summary>
		public void alpha(float alpha)
		{
			hudManager.cardsSubContainer.alpha = alpha;
			hudManager.movingCardContainer.alpha = alpha;
			hudManager.parentCardContainer.alpha = alpha;
		}

		/// <summary>
		/// Toggles cardsContainer and the parent container without changing _visible, so Update's
		/// per-frame work continues either way.
		/// </summary>
		public void SetVisible(bool val)
		{
			hudManager.cardsContainer.visible = val;
			hudManager.parentCardContainer.visible = val;
		}
		#endregion
}
