/*
 * Draws the airport-name banner at the bottom of the HUD, with arrow buttons on either side that
 * cycle through the player's owned airports in alphabetical order of full name. The constructor
 * lays out the background, the text and both buttons from the texture sizes and screen size, then
 * hides the whole element. A click is routed by button name into handleClick, which asks the game
 * layer manager for a transition to the neighbouring airport. When that transition finishes,
 * OnTransitionComplete rewrites the label and re-checks whether the buttons should show. Show only
 * sets a target y and records the state; update must be called every frame to slide the label
 * toward that target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GenericHudLabel : Element2D
{
	private Vector2 labelPosition = Vector2.zero;

	private Element2D labelBackgroundTexture;
	private Element2D labelTextTexture;
	private Vector2 buttonPosition = Vector2.zero;

	private Element2D buttonGotoNextAirport;
	private Element2D buttonGotoPreviousAirport;
	private float refreshTimeInterval = 2f;
	private float elapsedRefreshTime;
	private float openCloseSpeed = 20f;
	private float targetPosY;

	public bool isShown;

	public GenericHudLabel()
	{
		// Centred horizontally and placed two background-heights above the bottom edge, e.g. a
		// 1024-wide screen and a 400-wide background give x = 512 - 200 = 312. The halves are
		// integer divisions done before the cast to float.
		this.labelPosition = new Vector2((float)(Screen.width / 2 - AMCore.Instance.libraries.airportGUI.AirportNameLabelBG.width / 2), (float)Screen.height - (float)AMCore.Instance.libraries.airportGUI.AirportNameLabelBG.height * 2f);
		this.buttonPosition = new Vector2((float)(4 + AMCore.Instance.libraries.airportGUI.Button_PreviousAirport.width + AMCore.Instance.libraries.airportGUI.Button_World.width), (float)Screen.height / 8.4f);
		this.InitElement2D(Vector2.zero, null);
		this.labelBackgroundTexture = new Element2D();
		this.labelBackgroundTexture.InitElement2D(this.labelPosition, AMCore.Instance.libraries.airportGUI.AirportNameLabelBG);
		this.labelBackgroundTexture.updateSize(false);
		this.addChild(this.labelBackgroundTexture);
		this.labelTextTexture = new Element2D();
		// Starts one background-height lower as a placeholder; SetLabelText moves it onto the
		// background once it has real text.
		this.labelTextTexture.InitElement2D(new Vector2(this.labelPosition.x, this.labelPosition.y + (float)AMCore.Instance.libraries.airportGUI.AirportNameLabelBG.height), null);
		this.addChild(this.labelTextTexture);
		this.buttonGotoNextAirport = new Element2D();
		// Sits 5 px right of the background and is centred on it vertically: background y, minus
		// half the button height, plus half the background height.
		this.buttonGotoNextAirport.InitElement2D(new Vector2(5f + this.labelBackgroundTexture.x + (float)this.labelBackgroundTexture.texture.width, this.labelBackgroundTexture.y - (float)(AMCore.Instance.libraries.airportGUI.Button_NextAirport.height / 2) + (float)(AMCore.Instance.libraries.airportGUI.AirportNameLabelBG.height / 2)), AMCore.Instance.libraries.airportGUI.Button_NextAirport);
		this.buttonGotoNextAirport.SetIsButton(AMCore.Instance.libraries.airportGUI.Button_NextAirport_Down);
		// handleClick compares against this exact name, so both strings must change together.
		this.buttonGotoNextAirport.nameID = "nextAirport";
		this.buttonGotoNextAirport.EnlargeClickableArea(30, 30);
		this.addChild(this.buttonGotoNextAirport);
		this.buttonGotoPreviousAirport = new Element2D();
		// Mirrors the next button: 5 px left of the background, minus its own width, with the same
		// vertical centring.
		this.buttonGotoPreviousAirport.InitElement2D(new Vector2(-5f + this.labelBackgroundTexture.x - (float)AMCore.Instance.libraries.airportGUI.Button_PreviousAirport.width, this.labelBackgroundTexture.y - (float)(AMCore.Instance.libraries.airportGUI.Button_PreviousAirport.height / 2) + (float)(AMCore.Instance.libraries.airportGUI.AirportNameLabelBG.height / 2)), AMCore.Instance.libraries.airportGUI.Button_PreviousAirport);
		this.buttonGotoPreviousAirport.SetIsButton(AMCore.Instance.libraries.airportGUI.Button_PreviousAirport_Down);
		this.buttonGotoPreviousAirport.nameID = "prevAirport";
		this.buttonGotoPreviousAirport.EnlargeClickableArea(30, 30);
		this.addChild(this.buttonGotoPreviousAirport);
		this.updatePageButtons();
		this.visible = false;
	}

	public void update()
	{
		// Only the slide runs each frame; handleRefresh is not called from here.
		this.handleOpenClose();
	}

	private void handleRefresh()
	{
		if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport && AMCore.Instance.gameLayerManager.transitionState == GameLayerTransitionState.idle)
		{
			// The timer only advances while the airport layer is idle, so time spent in a
			// transition or on another layer does not count toward the 2 s interval.
			this.elapsedRefreshTime += Time.deltaTime;
			if (this.elapsedRefreshTime > this.refreshTimeInterval)
			{
				this.elapsedRefreshTime = 0f;
				this.updatePageButtons();
			}
		}
	}

	public void SetLabelText(string str = "")
	{
		// A null or empty string leaves the previous text texture in place.
		if (str != null && str != string.Empty)
		{
			int width;
			int height;
			Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(str, out width, out height, Color.white, LCFontSize._24, LCFont.Noa, -1, true, true, false);
			// Centres the rendered text on the background by using the width returned from the
			// render, and sets it 4 px below the label's top.
			this.labelTextTexture.InitElement2D(new Vector2(this.labelBackgroundTexture.x + (float)(this.labelBackgroundTexture.texture.width / 2) - (float)(width / 2), this.labelPosition.y + 4f), texture);
			this.labelTextTexture.updateSize(false);
		}
	}

	public bool handleClick(string elementName)
	{
		bool handled = false;
		// Both names return true even when the transition is refused, because the name still
		// belongs to this label.
		if (elementName == "prevAirport")
		{
			handled = true;
			if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport && AMCore.Instance.gameLayerManager.transitionState == GameLayerTransitionState.idle && AMCore.Instance.gameLayerManager.currentAirportWorldObject != null)
			{
				List<AirportWO> ownedAirports = AMCore.Instance.worldData.airports.FindAll((AirportWO awo) => awo.Owned);
				// The list is rebuilt and sorted on every click, so the order always follows the
				// current owned set. The string.Compare call is culture-sensitive.
				ownedAirports.Sort((AirportWO x, AirportWO y) => string.Compare(x.FullName.ToString(), y.FullName.ToString()));
				int index = ownedAirports.IndexOf(AMCore.Instance.gameLayerManager.currentAirportWorldObject) - 1;
				// Wraps to the end of the list. With owned [A, B, C] and A current, the index is
				// -1, so C is chosen. If the current airport is not in the list, IndexOf gives -1,
				// -1 - 1 = -2, and the last airport is chosen.
				if (index < 0)
				{
					index = ownedAirports.Count - 1;
				}
				AirportWO airport = ownedAirports[index];
				if (airport != null && !AMCore.Instance.gameLayerManager.transitionBusy)
				{
					AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airport - Previous airport", airport.Key, 0L);
					AMCore.Instance.gameLayerManager.GotoNextAirport(airport, -1, new AMEvent(this.OnTransitionComplete));
				}
			}
		}
		else if (elementName == "nextAirport")
		{
			handled = true;
			if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport && AMCore.Instance.gameLayerManager.transitionState == GameLayerTransitionState.idle && AMCore.Instance.gameLayerManager.currentAirportWorldObject != null)
			{
				List<AirportWO> ownedAirports2 = AMCore.Instance.worldData.airports.FindAll((AirportWO awo) => awo.Owned);
				ownedAirports2.Sort((AirportWO x, AirportWO y) => string.Compare(x.FullName.ToString(), y.FullName.ToString()));
				int index2 = ownedAirports2.IndexOf(AMCore.Instance.gameLayerManager.currentAirportWorldObject) + 1;
				// Wraps to the start: from C in [A, B, C], index 3 is more than 2, so A is chosen.
				// A current airport missing from the list gives -1 + 1 = 0, the first airport.
				if (index2 > ownedAirports2.Count - 1)
				{
					index2 = 0;
				}
				AirportWO airport2 = ownedAirports2[index2];
				if (airport2 != null && !AMCore.Instance.gameLayerManager.transitionBusy)
				{
					AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airport - Next airport", airport2.Key, 0L);
					AMCore.Instance.gameLayerManager.GotoNextAirport(airport2, 1, new AMEvent(this.OnTransitionComplete));
				}
			}
		}
		// Runs for every click name, including ones this method does not handle, so gestures pause
		// for 0.3 s after any click that reaches here.
		AMCore.Instance.controllers.airportCamera.LockGestures(0.3f);
		return handled;
	}

	private void OnTransitionComplete(object sender)
	{
		// Reads the label text from the localisation dictionary using the key of the airport now
		// current, not the one requested.
		this.SetLabelText(DictionaryDeserializer.GetText("AirportFullName_" + AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key, true));
		this.updatePageButtons();
	}

	public void updatePageButtons()
	{
		if (AMCore.Instance.gameLayerManager.currentAirportWorldObject != null)
		{
			List<AirportWO> ownedAirports = AMCore.Instance.worldData.airports.FindAll((AirportWO awo) => awo.Owned);
			ownedAirports.Sort((AirportWO x, AirportWO y) => string.Compare(x.FullName.ToString(), y.FullName.ToString()));
			// With one owned airport or none there is nothing to cycle to, so both arrows hide. If
			// no airport is current, the buttons keep their previous visibility.
			if (ownedAirports.Count <= 1)
			{
				this.buttonGotoNextAirport.visible = false;
				this.buttonGotoPreviousAirport.visible = false;
			}
			else
			{
				this.buttonGotoPreviousAirport.visible = true;
				this.buttonGotoNextAirport.visible = true;
			}
		}
	}

	private void handleOpenClose()
	{
		if (this.targetPosY != this.y)
		{
			float difference = this.targetPosY - this.y;
			float maxStep = Mathf.Abs(difference);
			// Moves a share of the remaining distance each frame, clamped so it cannot overshoot.
			// From y 0 toward 100 with deltaTime 0.02, the step is 100 × 0.02 × 15 = 30, then 70 ×
			// 0.3 = 21, and so on.
			this.y += Mathf.Clamp(difference * GameTime.deltaTime * 15f, -maxStep, maxStep);
			// Visibility is switched on whenever the label moves, including while it slides away;
			// nothing here sets it back to false.
			this.visible = true;
		}
	}

	public void Show(bool val = true)
	{
		// The world layer and an open store popup override the request, so the label is sent away
		// even when Show(true) is called.
		if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world || AMCore.Instance.hudManager.storePopup.isCreated)
		{
			val = false;
		}
		// 0 is the shown position and 100 is the hidden offset that handleOpenClose slides toward.
		this.targetPosY = ((!val) ? 100f : 0f);
		this.isShown = val;
	}
}
