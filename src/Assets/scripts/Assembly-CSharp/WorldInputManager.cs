/*
 * Turns mouse and touch input on the world globe into camera drags, pinch zooms and taps that
 * select airports, airplanes, gates and passenger bridges. Update runs a small gesture state
 * machine: a press records a start point, movement past a pixel threshold becomes a drag forwarded
 * to the camera controller, and a release without a drag becomes a tap. A tap is resolved by
 * FindClosestItemOnGlobe, which tries several hit tests in a fixed order, and its result drives
 * selection through the visualizers and the Select/Deselect methods. Those methods clear earlier
 * selection flags before setting new ones and raise the matching events. The navigate coroutines
 * set isWaitingForCameraController so gestures are ignored until the camera move finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldInputManager : MonoBehaviour {
	/// <summary>
	/// Permission flags read by tap handling and navigation; each gates one kind of selection or
	/// camera move, and all start true.
	/// </summary>
	[UnityEngine.HideInInspector]
	public bool TappingAllowed = true;
	[UnityEngine.HideInInspector]
	public bool SelectGateAllowed = true;
	[UnityEngine.HideInInspector]
	public bool SelectAirplaneAllowed = true;
	[UnityEngine.HideInInspector]
	public bool SelectAirportAllowed = true;
	[UnityEngine.HideInInspector]
	public bool GotoAirportAllowed = true;
	[UnityEngine.HideInInspector]
	public bool SelectConnectionAllowed = true;
	[UnityEngine.HideInInspector]
	public bool FollowAirplaneAllowed = true;
	private Camera cam;

	/// <summary>
	/// Read by UpdateFingerGestures and OnPinchMove; toggled by EnableInput and DisableInput.
	/// </summary>
	private bool inputEnabled = true;

	[UnityEngine.SerializeField]
	private float SelectWORadius = 50;
	[UnityEngine.SerializeField]
	private float SelectWOAngle = 35;
	[UnityEngine.HideInInspector]
	public static List<Rect> GuiAreas = new List<Rect>();
	/// <summary>
	/// Raised with the affected object when its selection flag changes.
	/// </summary>
	public WorldObjectEvent OnAirportSelect;
	public WorldObjectEvent OnAirportDeselect;
	public WorldObjectEvent OnAirplaneSelected;
	public WorldObjectEvent OnAirplaneDeselected;
	/// <summary>
	/// Last airport passed to SelectAirport, kept so its highlight can be stopped when a different
	/// airport is selected.
	/// </summary>
	private AirportWO oldSelectedAirport;
	/// <summary>
	/// Checked by OnPinchMove and OnPinchEnd but not by OnPinchBegin.
	/// </summary>
	private bool pinchEnabled = true;

	private WorldCameraController cameraController;
	private GameLayerManager gameLayerManager;
	private WorldAirportIcons airportIcons;

	/// <summary>
	/// Set by the navigate coroutines while the camera moves; UpdateFingerGestures returns early
	/// while it is true.
	/// </summary>
	private bool isWaitingForCameraController;

	// finger gesture manager local members
    private Vector2 _fingerGestDownPos;
	private Vector2 _fingerGestMovePos;
	private Vector2 _fingerGestUpPos;
	/// <summary>
	/// Compared squared against the squared move distance, so 10 px becomes 100.
	/// </summary>
	private float _fingerGestDragThreshold = 10;	// thresh in pixels
    private float _figerGestDoubleTapTimeThreshold = .3f;	// seconds - DEPRECATED!
    private Vector2 _fingerGestDragDelta = Vector2.zero;
	private bool _fingerGestIsDown;
	private bool _fingerGestIsDragging;

	/// <summary>
	/// References are cached here, so the gesture and selection code expects a main camera and both
	/// controllers to exist in the scene.
	/// </summary>
	private void Start() {
		cam = Camera.main;
		cameraController = (WorldCameraController) FindObjectOfType(typeof(WorldCameraController));
		airportIcons = ((WorldAirportIcons)FindObjectOfType(typeof(WorldAirportIcons)));
		gameLayerManager = AMCore.Instance.gameLayerManager;
	}

	/// <summary>
	/// Subscribing and unsubscribing in OnEnable/OnDisable means a disabled component (see
	/// SetInputEnabled) gets no pinch events.
	/// </summary>
	private void OnEnable() {
		FingerGestureManager.Instance.OnPinch += OnPinch;
	}

	private void OnDisable() {
		FingerGestureManager.Instance.OnPinch -= OnPinch;
	}

	private void Update() {
		UpdateFingerGestures();
	}


	/*************************************************************************/
	#region FingerGestures EX-controls
	private void UpdateFingerGestures() {
		// No gesture work while input is off, a navigation coroutine is waiting on the camera, or
		// another game layer is active.
		if( !inputEnabled || isWaitingForCameraController || gameLayerManager.currentGameLayer != GameLayerType.world ) { return; }

		// Only a mouse or single touch outside the HUD is tracked; otherwise the else branch ends
		// any drag in progress and resets the state.
		if( !HudManager.isMouseOver && Input.touchCount < 2 ) {
			if(Input.GetMouseButtonDown(0)) {
				_fingerGestIsDown = true;
				// The move position starts at the press point so the first drag delta is measured
				// from there.
				_fingerGestDownPos = _fingerGestMovePos = (Vector2)Input.mousePosition;
                FingerGestures_Down((Vector2)Input.mousePosition);
			} else if(Input.GetMouseButton(0)) {
				if(_fingerGestIsDown) {
					var movePos = (Vector2)Input.mousePosition;
					var distanceVec = movePos-_fingerGestDownPos;
					float length = distanceVec.sqrMagnitude;
					// Once dragging, the threshold no longer applies. Example: a move of 8 px by 6
					// px gives sqrMagnitude 100, which is not above 100, so it is still a press;
					// one more pixel starts the drag.
					if(_fingerGestIsDragging || length > (_fingerGestDragThreshold*_fingerGestDragThreshold)) {
						var diff = movePos-_fingerGestMovePos;
						_fingerGestDragDelta = diff;

						// The first frame past the threshold only starts the drag; movement is
						// forwarded from the next frame on, with the previous frame's position and
						// the per-frame delta.
						if(!_fingerGestIsDragging) {
							FingerGestures_OnDragStart(_fingerGestMovePos);
						} else {
							FingerGestures_OnDragMove(_fingerGestMovePos, _fingerGestDragDelta);
						}
						_fingerGestIsDragging = true;
					}
					// Updated on every held frame, even before the threshold, so the delta is
					// always measured since the last frame.
					_fingerGestMovePos = movePos;
				}
			} else if(Input.GetMouseButtonUp(0)) {
				// A release only counts if the press was seen by this component; a release ends a
				// drag or, with no drag, is a tap.
				if(_fingerGestIsDown) {
					if(_fingerGestIsDragging) {
						FingerGestures_OnDragEnd((Vector2)Input.mousePosition);
					} else {
						FingerGestures_OnTap((Vector2)Input.mousePosition);
					}
					
					_fingerGestIsDragging = false;
					_fingerGestIsDown = false;
				}
			}
		} else {
			// The pointer went over the HUD or a second touch arrived: end the drag at the last
			// tracked position.
			if(_fingerGestIsDragging) {
				FingerGestures_OnDragEnd((Vector2)_fingerGestMovePos);
			}
			_fingerGestIsDragging = false;
			_fingerGestIsDown = false;
		}
	}

	/// <summary>
	/// Forwards the press to the booster visualizer only when the route wizard is off and the
	/// camera is idle in navigator state.
	/// </summary>
	private void FingerGestures_Down(Vector2 fingerPos) {
		PassengerBoosterVisualizer boosterVisualizer = AMCore.Instance.visualizers.passengerBooster;

		// ignore input if either RW is enabled
		if(AMCore.Instance.routeWizard == null || !AMCore.Instance.routeWizard.isEnabled) {
			if(!cameraController.transitionBusy && cameraController.camState == WorldCameraController.CameraState.navigator && boosterVisualizer != null) {
				boosterVisualizer.OnMouseDownUpdate(fingerPos);
			}
		}
	}

	/// <summary>
	/// Taps are handled by priority: an active booster or a selected connection takes the tap; a
	/// busy or non-navigator camera clears everything; otherwise a hit test picks the object.
	/// </summary>
	private void FingerGestures_OnTap(Vector2 fingerPos) {
		// select airportlabel / airport / bridge / gate / airplane
		PassengerConnectionVisualizer connectionVisualizer = AMCore.Instance.visualizers.passengerConnections;
		PassengerBoosterVisualizer boosterVisualizer = AMCore.Instance.visualizers.passengerBooster;

		if(!TappingAllowed) return;
		if(connectionVisualizer == null || boosterVisualizer == null) return;

		object result = null;
		Vector3 closestPointOnGlobe = Vector3.zero;

		if(boosterVisualizer.isActive) {
			boosterVisualizer.OnTapUpdate(fingerPos);
		} else if(SelectConnectionAllowed && connectionVisualizer.hasConnectionSelected) {
			connectionVisualizer.OnTapUpdate(fingerPos);
		} else if( cameraController.transitionBusy || cameraController.camState != WorldCameraController.CameraState.navigator ) {
			DeselectAirplane();
			DeselectAirport();
			connectionVisualizer.DeselectBridge();
			boosterVisualizer.Deselect();
		} else if(FindClosestItemOnGlobe(fingerPos, out result, out closestPointOnGlobe)) {
			Debug.DrawRay(closestPointOnGlobe, closestPointOnGlobe.normalized*10.0f, Color.red, 5.0f);

			// Each branch clears the other selection kinds first; the permission flag gates only
			// the new selection, so clearing still happens when selection is not allowed.
			if(result is GateWO) {
				DeselectAirplane();
				DeselectAirport();
				if(SelectGateAllowed) {
					connectionVisualizer.DeselectBridge();
					boosterVisualizer.SelectGate(result as GateWO);
				}
			} else if(result is AirportWO) {
				DeselectAirplane();
				connectionVisualizer.DeselectBridge();
				boosterVisualizer.Deselect();
				if(SelectAirportAllowed) {
					AirportWO tappedAirport = (AirportWO)result;
					// While the route wizard is on, it takes the airport tap and the usual
					// select/zoom path is skipped.
					if(AMCore.Instance.routeWizard != null && AMCore.Instance.routeWizard.isEnabled) {
						AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap,"Airport - Routewizard", tappedAirport.Key);
						AMCore.Instance.routeWizard.TapAirport(tappedAirport, fingerPos);
					} else {
						if(tappedAirport.Owned) {
							AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap,"Airport - Owned", tappedAirport.Key);
						} else {
							AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap,"Airport - Not owned", tappedAirport.Key);
						}
						// two-tap required for zoomin[as is previously]
						if (!tappedAirport.myComponent.isSelected) {
							AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction,"Move to airport","Airport tap");
							SelectAirport(tappedAirport);
							cameraController.MoveTo(tappedAirport.WorldPosition);
						} else {
							if (tappedAirport.Owned)
								SelectAndGotoAirport(tappedAirport,"Airport tap");
							else {
								AMCore.Instance.hudManager.storePopup.Open(tappedAirport.Key, StorePopupView.Info);
								AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Airports, -1, tappedAirport.Key);
							}
						}
					}
				} 
			} else if(result is AirplaneWO) {
				DeselectAirport();
				connectionVisualizer.DeselectBridge();
				boosterVisualizer.Deselect();
				if(SelectAirplaneAllowed) {
					SelectAndGotoAirplane(result as AirplaneWO);
				}
			} else if(result is PassengerBridge) {
				DeselectAirplane();
				DeselectAirport();
				boosterVisualizer.Deselect();
				if(SelectConnectionAllowed) {
					connectionVisualizer.SelectBridge(result as PassengerBridge, closestPointOnGlobe);
				}
			}
		} else {
			DeselectAirplane();
			DeselectAirport();
			connectionVisualizer.DeselectBridge();
			boosterVisualizer.Deselect();
		}
	}

	/// <summary>
	/// The first hit test that succeeds wins: airport label, destroyed-airport label, world object,
	/// gate passengers, then connection. A destroyed label opens the destruction screen but returns
	/// false, so OnTap then clears selections. closestPointOnGlobe stays zero for labels and gates.
	/// </summary>
	public bool FindClosestItemOnGlobe( Vector2 fingerPos, out object result, out Vector3 closestPointOnGlobe ) {
		result = null;
		closestPointOnGlobe = Vector3.zero;

		PassengerConnectionVisualizer connectionVisualizer = AMCore.Instance.visualizers.passengerConnections;
		PassengerBoosterVisualizer boosterVisualizer = AMCore.Instance.visualizers.passengerBooster;

		WorldObject tempWO = null;
		PassengerBridge tempPassengerBridge = null;
		GateWO tripPassengerGate = null;
		bool itemFound = false;
		bool passengerDoodlesVisible = connectionVisualizer != null && connectionVisualizer.passengerDoodlesVisible;

		if( TryTapAirportLabel( fingerPos, out tempWO ) ) {
            if(tempWO is AirportWO) {
                itemFound = true;
				result = tempWO;
			}
		} else if( TryTapDestroyedAirportLabel( fingerPos, out tempWO ) ) {
			if(tempWO is AirportWO) {
				AirportWO airport = tempWO as AirportWO;
				AMCore.Instance.hudManager.destructionScreen.OpenWithData(airport);
			}
		} else if(TrySelectWorldObject(fingerPos, out tempWO)) {
			itemFound = true;
			result = tempWO;

			if(tempWO is AirportWO) {
				closestPointOnGlobe = (tempWO as AirportWO).WorldPosition;
			} else if(tempWO is AirplaneWO && (tempWO as AirplaneWO).myComponent != null) {
				closestPointOnGlobe = (tempWO as AirplaneWO).myComponent.transform.position;
			}
		} else if( passengerDoodlesVisible && boosterVisualizer != null && boosterVisualizer.TrySelectGatePassengers( fingerPos, out tripPassengerGate ) ) {
			itemFound = true;
			result = tripPassengerGate;
		} else if( connectionVisualizer.TrySelectConnection( fingerPos, out tempPassengerBridge, out closestPointOnGlobe ) ) {
			itemFound = true;
			result = tempPassengerBridge;
		}

		return itemFound;
	}

	private void FingerGestures_OnDragMove(Vector2 fingerPos, Vector2 delta) {
		cameraController.Dragging(fingerPos, delta);
	}

	private void FingerGestures_OnDragStart(Vector2 fingerPos) {
		cameraController.StartDrag(fingerPos);
	}

	private void FingerGestures_OnDragEnd(Vector2 fingerPos) {
		cameraController.StopDrag();
	}

	/// <summary>
	/// Maps pinch phases to begin, move and end; other phases are ignored.
	/// </summary>
	private void OnPinch(PinchGesture gesture) {
		switch(gesture.Phase) {
		case ContinuousGesturePhase.Started:
			OnPinchBegin();
			break;
		case ContinuousGesturePhase.Updated:
			OnPinchMove(gesture.Delta);
			break;
		case ContinuousGesturePhase.Ended:
			OnPinchEnd();
			break;
		}
	}

	private void OnPinchBegin() {
		cameraController.StartPinch();
	}

	/// <summary>
	/// Zooming needs both flags; OnPinchEnd checks only pinchEnabled, so a pinch started before
	/// input was disabled still gets its StopPinch.
	/// </summary>
	private void OnPinchMove(float delta) {
		if (!pinchEnabled) return;
		if (inputEnabled)
			cameraController.Pinching(delta);
	}

	private void OnPinchEnd() {
		if (!pinchEnabled) return;
		cameraController.StopPinch();
	}
	#endregion


	/*************************************************************************/
	#region WorldObject selector - handles selecting / deselecting objects
	public void SelectAirport(string airportKey, bool showCard = true) {
		// An unknown key does nothing.
		AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey);
		if(airport != null) {
			SelectAirport(airport, showCard);
		}
	}

	public void SelectAirport(AirportWO airport, bool showCard = true) {
		// Selection and deselection do nothing until the world is populated.
		if(!AMCore.Instance.worldPopulator.IsComplete) return;

		// Passing false keeps the camera following any airplane while its selection is cleared.
		DeselectAirport();
		DeselectAirplane(false);

		AirportHighlighter highlighter = AMCore.Instance.visualizers.airportHighlighter;

		// DeselectAirport already stops all highlights if an airport was flagged; this also covers
		// an earlier airport whose flag was cleared elsewhere.
		if(highlighter != null && oldSelectedAirport != null && oldSelectedAirport != airport) {
			highlighter.StopHighlight(oldSelectedAirport.Key);
		}
		oldSelectedAirport = airport;
		airport.myComponent.isSelected = true;

		if(highlighter != null) {
			// Highlights at 0.75 scale, then restores defaultScale to 1 so later highlights are
			// not shrunk.
			highlighter.defaultScale = 0.75f;
			highlighter.HighlightAirport(airport, Color.cyan);
			highlighter.defaultScale = 1.0f;
		}

		// debug airport pax
		if(AMCore.Instance.views.passengersDebugView != null) {
			AMCore.Instance.views.passengersDebugView.ShowAirportPassengers(airport);
		}

		// hud elements
		if(showCard) {
			// With the inventory bar open, the airport is shown there; otherwise an owned airport
			// gets cards for its airplanes on the ground, excluding those flying, descending or
			// queued in the air.
			if(AMCore.Instance.hudManager.inventoryBar.isOpen) {
				AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Airports, -1, airport.Key);
			} else if(airport.Owned) {
				var airplanes = AMCore.Instance.worldData.airplanes.FindAll(item => (item.CurrentAirportKey == airport.Key && item.State != AirplaneState.isFlying && item.State != AirplaneState.isDescending && item.State != AirplaneState.inAirQueue));
				AMCore.Instance.hudManager.cardManager.PopulateCards( airplanes, airport, new Vector2(-300,0) );
			}
		}

		// dowhatyougottado
		if(OnAirportSelect != null) {
			OnAirportSelect(airport);
		}
	}

	/// <summary>
	/// Shows a card for the airplane alone; the selection flag and OnAirplaneSelected only apply
	/// when the airplane has a scene component.
	/// </summary>
	public void SelectAirplane(AirplaneWO airplane, bool showCard = true) {
		if(!AMCore.Instance.worldPopulator.IsComplete) return;
		if(airplane == null) return;

		DeselectAirport();
		DeselectAirplane(false);

		// hud elements
		if(showCard) {
			AMCore.Instance.hudManager.cardManager.PopulateCards( new List<object>(), airplane, new Vector2(-300,0) );
		}

		if(airplane.myComponent != null) {
			airplane.myComponent.isSelected = true;

			// dowhatyougottado
			if(OnAirplaneSelected != null) {
				OnAirplaneSelected(airplane);
			}
		}
	}

	/// <summary>
	/// Clears every selected airplane and raises OnAirplaneDeselected once for each; by default it
	/// also stops the camera following a transform.
	/// </summary>
	public void DeselectAirplane(bool stopFollowingTransform = true) {
		if(!AMCore.Instance.worldPopulator.IsComplete) return;

		WorldData worldData = AMCore.Instance.worldData;

		foreach(AirplaneWO airplane in worldData.airplanes) {
			if(airplane.myComponent != null && airplane.myComponent.isSelected) {
				airplane.myComponent.isSelected = false;

				// dowhatyougottado
				if(OnAirplaneDeselected != null) {
					OnAirplaneDeselected(airplane);
				}
			}
		}
		if(stopFollowingTransform)
			cameraController.StopFollowingTransform();
	}

	public void DeselectAirport() {
		if(!AMCore.Instance.worldPopulator.IsComplete) return;

		WorldData worldData = AMCore.Instance.worldData;
		foreach(AirportWO airport in worldData.airports) {
			if(airport.myComponent != null && airport.myComponent.isSelected) {
				airport.myComponent.isSelected = false;
				// Called once for each selected airport found; it clears all highlights, not only
				// this airport's.
				AMCore.Instance.visualizers.airportHighlighter.StopAllHighlights();
				if(OnAirportDeselect != null) {
					OnAirportDeselect(airport);
				}
			}
		}
	}

	/// <summary>
	/// When allowed and the airport is not disabled, it selects without a card, starts the zoom
	/// coroutine and disables HUD input until that coroutine re-enables it; otherwise it plays the
	/// deny sound and only pans.
	/// </summary>
	public void SelectAndGotoAirport(AirportWO airport, string origin = "Unknown", bool originIsButton=false) {
		bool showCard = false;
		bool zoomIn = true;
		
		if (airport==null) return;
		if(GotoAirportAllowed && !airport.IsDisabled) {
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction,"Zoom in airport",origin);
			if(originIsButton) { AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Zoom in on airport - "+origin,airport.Key); }
			SelectAirport(airport, showCard);
			StartCoroutine( NavigateToAirport(airport, zoomIn) );
			AMCore.Instance.hudManager.DisableInput();
		} else {	
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction,"Zoom in airport (not allowed)",origin);
			if(originIsButton) { AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap,"Zoom in on airport - "+origin+" (not allowed)",airport.Key); }
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"DenyOrErrorSound",0.75f);
			cameraController.MoveTo(airport.WorldPosition);
		}
	}

	/// <summary>
	/// Order matters: leave follow mode and wait out its transition, wait one more frame, pan and
	/// wait for the move, then switch layer. Gestures are blocked throughout by
	/// isWaitingForCameraController.
	/// </summary>
	private IEnumerator NavigateToAirport( AirportWO airport, bool zoomIn ) {
		if(GotoAirportAllowed) {
			isWaitingForCameraController = true;

			if(cameraController.camState == WorldCameraController.CameraState.followTransform) {
				cameraController.StopFollowingTransform();
				while(cameraController.transitionBusy) {
					yield return new WaitForEndOfFrame();
				}
			}

			yield return new WaitForEndOfFrame();

			cameraController.MoveTo(airport.WorldPosition);
			while(cameraController.moveToBusy) {
				yield return new WaitForEndOfFrame();
			}

			if(zoomIn) {
				// Zooming in switches to the airport layer, hides and clears the world HUD and
				// drops world selections before HUD input returns.
				AMCore.Instance.gameLayerManager.GotoAirportLayer(airport.Key);
				AMCore.Instance.hudManager.cardManager.SetVisible(false);
				AMCore.Instance.hudManager.cardManager.removeAllCards();
				AMCore.Instance.hudManager.layerControlPanel.visible = false;
				AMCore.Instance.hudManager.inventoryBar.visible = false;
				AMCore.Instance.hudManager.inventoryBar.Close();			
				DeselectAirport();
				DeselectAirplane();
			}

			isWaitingForCameraController = false;
			AMCore.Instance.hudManager.EnableInput();
			AMCore.Instance.hudManager.cardManager.InitAirportMode();

		}
	}

	/// <summary>
	/// Logs the tap, then either selects and flies to the airplane or, when following is not
	/// allowed, denies and pans to its airport.
	/// </summary>
	public void SelectAndGotoAirplane(AirplaneWO airplane, bool showCard = true, bool followAirplane = true) {
		if(airplane == null) return;
		AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap,"Airplane",airplane.mySharedInfo.FullName);

		if(FollowAirplaneAllowed) {
			SelectAirplane(airplane, showCard);
			StartCoroutine( NavigateToAirplane(airplane, followAirplane) );
		} else {
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers,"DenyOrErrorSound",0.75f);
			MoveToAirplanesAirport(airplane);
		}
	}

	/// <summary>
	/// Leaves follow mode first and waits an extra frame so the transition flag has time to set
	/// before it is polled.
	/// </summary>
	private IEnumerator NavigateToAirplane( AirplaneWO airplane, bool followAirplane ) {
		if(FollowAirplaneAllowed) {
			if(cameraController.camState == WorldCameraController.CameraState.followTransform) {
				cameraController.StopFollowingTransform();
				yield return new WaitForEndOfFrame();
				while(cameraController.transitionBusy) {
					yield return new WaitForEndOfFrame();
				}
			}

			isWaitingForCameraController = true;
			// Only airborne airplanes (flying, queued in the air, diverting) with a scene
			// component are tracked by transform; others are reached through their airport.
			bool usePlaneTransform = airplane.myComponent != null && (airplane.State == AirplaneState.isFlying || airplane.State == AirplaneState.inAirQueue || airplane.State == AirplaneState.gotoDiversionAirport);

			if(usePlaneTransform) {
				if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("NavigateToAirplane - use transform");
				cameraController.MoveTo(airplane.myComponent.transform.position);
			} else {
				MoveToAirplanesAirport(airplane);
			}

			bool skipFollow = false;
			// A new press or deselection during the move cancels the follow that would start
			// afterwards, but the move itself runs on.
			while(cameraController.moveToBusy) {
				if(airplane != null && airplane.myComponent != null) {
					if(Input.GetMouseButtonDown(0) || !airplane.myComponent.isSelected) {
						skipFollow = true;
					}
				}
				yield return new WaitForEndOfFrame();
			}

			isWaitingForCameraController = false;

			if(followAirplane && !skipFollow && usePlaneTransform && airplane.myComponent != null) {
				cameraController.FollowTransform(airplane.myComponent.transform, true);
			}
		}
		// Runs even when following is not allowed.
		DeselectAirport();
	}

	/// <summary>
	/// Descending or landing airplanes pan to their destination, others to their current airport;
	/// nothing happens if that airport is null.
	/// </summary>
	private void MoveToAirplanesAirport(AirplaneWO airplane) {
		if(airplane == null) return;
		if(airplane.State == AirplaneState.isDescending || airplane.State == AirplaneState.isLanding) {
			if(airplane.CurrentDestination != null) {
				cameraController.MoveTo(airplane.CurrentDestination.WorldPosition);
			}
		} else if(airplane.CurrentAirport != null) {
			cameraController.MoveTo(airplane.CurrentAirport.WorldPosition);
		}
	}

	public void SelectAndGotoRoute(string airportKeyA, string airportKeyB) {
		PassengerBridge bridge = AMCore.Instance.visualizers.passengerConnections.GetBridge(airportKeyA, airportKeyB);
		if(bridge != null) {
			StartCoroutine( NavigateToConnection(bridge) );
		}
	}

	private IEnumerator NavigateToConnection( PassengerBridge bridge ) {
		// Middle point of the line: 7 points gives index (int)3.5 = 3, 6 points gives index 3.
		Vector3 centerPos = bridge.linePoints[(int)(bridge.linePoints.Length*0.5f)];
		cameraController.MoveTo(centerPos);
		while(cameraController.moveToBusy) {
			yield return new WaitForEndOfFrame();
		}
		// The bridge is selected only after the camera arrives.
		AMCore.Instance.visualizers.passengerConnections.SelectBridge(bridge, centerPos);
	}
	#endregion

	
	/*************************************************************************/
	#region input handles
	public void EnableInput() {
		inputEnabled = true;
	}

	public void DisableInput() {
		inputEnabled = false;
	}
	#endregion


	/*************************************************************************/
	#region worldobject clickselector

	private bool TrySelectWorldObject(Vector2 fingerPos, out WorldObject worldObject) {
		worldObject = null;
		WorldData worldData = AMCore.Instance.worldData;

		// Parallel lists: the same index gives an object and its transform, airports first then
		// airplanes, active scene objects only.
		List<Transform> transforms = new List<Transform>();
		List<WorldObject> worldObjects = new List<WorldObject>();

		foreach(AirportWO airportWO in worldData.airports) {
			if(airportWO.myComponent != null && airportWO.myComponent.gameObject.activeInHierarchy) {
				worldObjects.Add(airportWO);
				transforms.Add(airportWO.myComponent.transform);
			}
		}
		foreach(AirplaneWO airplaneWO in worldData.airplanes) {
			if(airplaneWO.myComponent != null && airplaneWO.myComponent.gameObject.activeInHierarchy) {
				worldObjects.Add(airplaneWO);
				transforms.Add(airplaneWO.myComponent.transform);
			}
		}

		float closestDistance = float.MaxValue;
		float minSelectRadiusSqr = SelectWORadius*SelectWORadius;
		Transform camTransform = cam.transform;
		Vector3 camPos = camTransform.position;
		// Points from the camera toward the world origin, so -camDir is the camera's own direction
		// from the centre and the angle test measures how far round the globe each object sits.
		Vector3 camDir = -camPos.normalized;
		
		// Walks the indices from Count-1 down to 0.
		for(int i = transforms.Count; --i > -1;) {
			Vector3 objPos = transforms[i].position;
			Vector3 objNormal = objPos.normalized;

			float angle = Vector3.Angle(objNormal, -camDir);
			if(angle > SelectWOAngle) continue;

			Vector3 objPosScreen = cam.WorldToScreenPoint(objPos);
			Vector2 objPosScreen2d = (Vector2)objPosScreen;
			// Squared screen distance; with radius 50 only hits under 2500 qualify.
			float distance = (objPosScreen2d-fingerPos).sqrMagnitude;

			if(distance < minSelectRadiusSqr) {
				// Weights by depth so nearer objects win. Example: two objects 20 px away (400) at
				// depths 100 and 120 score 40000 and 48000, so the first is picked.
				float modDistance = objPosScreen.z*distance;
				if(modDistance < closestDistance) {
					closestDistance = modDistance;
					worldObject = worldObjects[i];
				}
			}
		}
		
		transforms.Clear();
		worldObjects.Clear();

		return worldObject != null;
	}

	private bool TryTapAirportLabel(Vector2 fingerPos, out WorldObject airport) {
		airport = null;

		if(!SelectAirportAllowed) {
			return false;
		}

		// invert fingerposition
		fingerPos.y = Screen.height - fingerPos.y;

		if(airportIcons != null) {
			airport = airportIcons.TryTapLabel(fingerPos);
		}

		return airport != null;
	}
	
	/// <summary>
	/// Unlike TryTapAirportLabel, this test does not check SelectAirportAllowed.
	/// </summary>
	private bool TryTapDestroyedAirportLabel(Vector2 fingerPos, out WorldObject airport) {
		airport = null;

		// invert fingerposition
		fingerPos.y = Screen.height - fingerPos.y;

		if(airportIcons != null) {
			airport = airportIcons.TryTapDestroyedLabel(fingerPos);
		}

		return airport != null;
	}
	#endregion

	/// <summary>
	/// HUD input is always toggled; in the world layer the component itself is enabled or disabled,
	/// which stops Update and the pinch subscription, while in other layers the airport camera's
	/// gesture flag is set instead.
	/// </summary>
	public void SetInputEnabled(bool state) {
		if(state) {
			AMCore.Instance.hudManager.EnableInput();
		} else {
			AMCore.Instance.hudManager.DisableInput();
		}

		if(AMCore.Instance.gameLayerManager.currentGameLayer==GameLayerType.world) {
			AMCore.Instance.worldInputManager.enabled = state;
		} else {
			AirportCameraController.allowGestures = state;
		}
	}
}
