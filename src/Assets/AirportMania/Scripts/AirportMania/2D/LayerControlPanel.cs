/*
 * Builds a small column of HUD buttons whose contents change with the game layer. In the world
 * layer it shows an airport-list button and an airplane-list button, each with a count label. In
 * the airport layer it shows a single button that returns to the world. UpdateMode sets which
 * buttons and HUD pieces are visible and refreshes the counts, Update re-renders the counts every
 * three seconds, and handleClick maps tapped element names to card lists or to the return to the
 * world. All shared state is read from or written to the AMCore and GRPCore singletons, which must
 * exist before the constructor runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class LayerControlPanel : Element2D
{
	/// <summary>
	/// Chosen in UpdateMode from the current card type while in the airport layer; BUILD hides the
	/// generic HUD label and CITY shows it.
	/// </summary>
	public PanelMode panelMode;
	public Element2D buttonsContainer;
	
	private Element2D buttonShowAirports;
	private Element2D buttonShowAirplanes;
	private Element2D buttonGotoWorld;
	
	private Element2D numericLabel1;
	private Element2D numericLabel2;
	
	/// <summary>
	/// Seconds between count refreshes in Update.
	/// </summary>
	private float updateTimeInterval = 3f;
	private float elapsedTimeSinceLastUpdate;
	
	private int lastButtonPressed;
	
	public LayerControlPanel()
	{
 
		this.nameID = "layerControlPanel";
		InitElement2D(new Vector2(0f, 0f), null);
		
		// Screen.height is read once here; the column's first button sits 178 units above it, and
		// all buttons share x = 6.
		float ypos = Screen.height - 178;
		float xpos = 6f;
		float spacing = 8f;
 		
		buttonShowAirports = new Element2D();
		buttonShowAirports.InitElement2D(new Vector2(xpos, ypos), AMCore.Instance.libraries.airportGUI.Button_Airport);
		buttonShowAirports.nameID = "buttonShowAirports";
		buttonShowAirports.SetIsButton(AMCore.Instance.libraries.airportGUI.Button_Airport_Down);
		this.addChild(buttonShowAirports);
 		 
		buttonShowAirplanes = new Element2D();
		// Placed one airplane-button height plus 8 below the airport button; with an 80-high image
		// at Screen.height 1024 that is 846 + 80 + 8 = 934.
		buttonShowAirplanes.InitElement2D(new Vector2(xpos, ypos + AMCore.Instance.libraries.airportGUI.Button_Airplane.height + spacing), AMCore.Instance.libraries.airportGUI.Button_Airplane);
		buttonShowAirplanes.nameID = "buttonShowAirplanes";
		buttonShowAirplanes.SetIsButton(AMCore.Instance.libraries.airportGUI.Button_Airplane_Down);
		this.addChild(buttonShowAirplanes);
 		
		buttonGotoWorld = new Element2D();
		// Occupies the same slot as the airplanes button, but UpdateMode shows this button only in
		// the airport layer and the list buttons only in the world layer, so they never appear
		// together.
		buttonGotoWorld.InitElement2D(new Vector2(xpos, ypos + AMCore.Instance.libraries.airportGUI.Button_Airplane.height + spacing), AMCore.Instance.libraries.airportGUI.Button_World);
		buttonGotoWorld.SetIsButton(AMCore.Instance.libraries.airportGUI.Button_World_Down);
		buttonGotoWorld.nameID = "LCP_world";
		this.addChild(buttonGotoWorld);
 		
		numericLabel1 = new Element2D();
		// handleClick also accepts this label's name, so a tap reported on the count acts like a
		// tap on its button.
		numericLabel1.nameID = "nAirports";
		// Each count label is a child of its button, 45 units down inside it; its x is set in
		// UpdateNumbers once the text width is known.
		numericLabel1.y = 45f;
		buttonShowAirports.addChild(numericLabel1);
		numericLabel1.isTappable = false;
		
		numericLabel2 = new Element2D();
		numericLabel2.nameID = "nAirplanes";
		numericLabel2.y = 45f;
		buttonShowAirplanes.addChild(numericLabel2);
		numericLabel2.isTappable = false;
		
		width = 80;
		
		// Starts in world mode, which also renders the first counts.
		this.UpdateMode(GameLayerType.world);
	}
	
	public override void Update()
	{
		elapsedTimeSinceLastUpdate += Time.deltaTime;
		
		// The timer is set back to zero rather than reduced, dropping any overshoot, and the
		// refresh uses whichever layer is current at that moment.
		if(elapsedTimeSinceLastUpdate > updateTimeInterval)
		{
			elapsedTimeSinceLastUpdate = 0;
			UpdateNumbers(AMCore.Instance.gameLayerManager.currentGameLayer);
		}
	}
	
	/// <summary>
	/// In the world layer, renders the owned-airport count and the total airplane count as white
	/// text textures and centres each on its button. In the airport layer it hides both labels, and
	/// in any other layer it leaves them as they were.
	/// </summary>
	private void UpdateNumbers(GameLayerType gameLayer)
	{
		if(gameLayer == GameLayerType.world)
		{
			int numOwnedAirports = AMCore.Instance.worldData.airports.FindAll((AirportWO awo) => { return awo.Owned; }).Count;
			int numAirplanes = AMCore.Instance.worldData.airplanes.Count;
			
			int width = 0;
			int height = 0;
			
			Texture2D t = GRPCore.Instance.textureUtility.TextToTexture2D("" + numOwnedAirports,	out width, out height, Color.white, LCFontSize._22, LCFont.Noa, -1, true, true);
			// Integer centring: a 64-wide button and 23-wide text give 32 - 11 = 21.
			numericLabel1.x = buttonShowAirports.texture.width / 2 - width / 2;
			numericLabel1.texture = t; 
			numericLabel1.updateSize(false);
			numericLabel1.visible = true;
			
			Texture2D t2 = GRPCore.Instance.textureUtility.TextToTexture2D("" + numAirplanes,		out width, out height, Color.white, LCFontSize._22, LCFont.Noa, -1, true, true);
			numericLabel2.texture = t2; 
			numericLabel2.x 	= buttonShowAirplanes.texture.width / 2 - width / 2;
			numericLabel2.updateSize(false);
			numericLabel2.visible = true;
		}
		else if (gameLayer == GameLayerType.airport)
		{
			numericLabel1.visible = false;
			numericLabel2.visible = false;
		}
	}
	
	/// <summary>
	/// Sets button, label and HUD visibility for the given layer; for any layer other than world or
	/// airport, only the count step runs.
	/// </summary>
	public void UpdateMode(GameLayerType gameLayer)
	{
		UpdateNumbers(gameLayer);
		if (gameLayer == GameLayerType.world)
		{
			buttonShowAirports.visible = true;
			buttonShowAirplanes.visible = true;
			buttonGotoWorld.visible = false;

			// The inventory bar may not exist yet, so it is shown only when present.
			if (AMCore.Instance.hudManager.inventoryBar != null)
			{
				AMCore.Instance.hudManager.inventoryBar.visible = true;
			}
			this.visible = true;
		}
		else if (gameLayer == GameLayerType.airport)
		{
			buttonShowAirports.visible = false;
			buttonShowAirplanes.visible = false;
			buttonGotoWorld.visible = true;

			// Card types other than these three leave panelMode at its previous value, so the
			// label follows the last mode that was decided.
			if ((CardManager.currentCardType == CurrentCardType._AirportEntityType || CardManager.currentCardType == CurrentCardType._Only_Parent))
			{
				panelMode = PanelMode.BUILD;
			}
			else if (CardManager.currentCardType == CurrentCardType.none)
			{
				panelMode = PanelMode.CITY;
			}

			if (panelMode == PanelMode.BUILD)
			{
				AMCore.Instance.hudManager.genericHudLabel.Show(false);
			}
			else if (panelMode == PanelMode.CITY)
			{
				AMCore.Instance.hudManager.genericHudLabel.Show(true);
			}
			this.visible = true;
		}
	}
	
	/// <summary>
	/// Returns true when the tapped name belongs to this panel and the current layer allows its
	/// action. The three checks are independent ifs, and a name that matches none of them returns
	/// false.
	/// </summary>
	public bool handleClick(string elementName)
	{
		bool result = false;
		if (elementName == "buttonShowAirports" || elementName == "nAirports")
		{
			if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
			{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airport list");
				GRPCore.Instance.simpleAudioManager.Play(4, "GenericButton", 1f, false, 0f, 1f, false);
				
				// Acts as a toggle: if airport cards are already open, an empty list closes them;
				// otherwise the owned airports are listed.
				if(CardManager.currentCardType == CurrentCardType._AirportWO)
				{
					AMCore.Instance.hudManager.cardManager.PopulateCards<object>(new List<object>(), null);
				}
				else
				{
					List<AirportWO> ownedAirports = AMCore.Instance.worldData.airports.FindAll((AirportWO awo) => { return awo.Owned; });
					
					AMCore.Instance.hudManager.cardManager.PopulateCards<AirportWO>(ownedAirports, null, Vector2.zero, true, true);
				}
				// Airport camera gestures are locked for 0.3 after each handled list tap.
				AMCore.Instance.controllers.airportCamera.LockGestures(.3f);
				result = true;
			}
		}
		
		if (elementName == "buttonShowAirplanes" || elementName == "nAirplanes")
		{
			if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
			{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Airplanes list");
				// With no airplanes nothing is populated, but the tap still counts as handled and
				// still locks gestures.
				if (AMCore.Instance.worldData.airplanes != null && AMCore.Instance.worldData.airplanes.Count > 0)
				{
					// Same toggle as the airport list: open airplane cards of either type are
					// closed with an empty list.
					if (CardManager.currentCardType == CurrentCardType._AirplaneWO ||
						CardManager.currentCardType == CurrentCardType._AirplaneSharedInfo)
					{
						AMCore.Instance.hudManager.cardManager.PopulateCards<object>(new List<object>(), null);
					}
					else if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world)
					{
						AMCore.Instance.hudManager.cardManager.PopulateCards<AirplaneWO>(AMCore.Instance.worldData.airplanes);
					}
 					
				}
				AMCore.Instance.controllers.airportCamera.LockGestures(.3f);
				result = true;
			}
		}
		
		if (elementName == "LCP_world")
		{
			if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
			{
				goToWorldView(); 
				result = true;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Leaves the airport layer. The HUD cleanup runs only when GotoWorldLayer reports success,
	/// while the gesture lock always applies.
	/// </summary>
	public void goToWorldView()
	{
		if (AMCore.Instance.gameLayerManager.GotoWorldLayer())
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Exit airport"); 
			GRPCore.Instance.simpleAudioManager.Play(4, "GenericButton", 1f, false, 0f, 1f, false);
			// In placement mode the pending placement is cancelled before the cards are cleared.
			if (AMCore.Instance.controllers.airportCamera.cameraMode == CameraMode.PLACEMENT)
			{
				AirportHelper.CancelPlacementMode();
				AMCore.Instance.hudManager.cardManager.PopulateCards<object>(new List<object>(), null);
			}

			AMCore.Instance.hudManager.cardsContainer.visible = true;
			AMCore.Instance.hudManager.genericHudLabel.Show(false);
			// Clears the card list and forgets its source object, so the world view opens with no
			// cards.
			AMCore.Instance.hudManager.cardManager.PopulateCards<object>(new List<object>(), null);
			AMCore.Instance.hudManager.cardManager.lastSourceDataObject = null;
			AMCore.Instance.hudManager.inventoryBar.visible = false;
			AMCore.Instance.hudManager.inventoryBar.Close();
			// Hides this panel until UpdateMode makes it visible again.
			this.visible = false;
		}
		lastButtonPressed = 3;
		AMCore.Instance.controllers.airportCamera.LockGestures(.3f);
	}
}
