using System;
using System.Collections.Generic;
using UnityEngine;

public class FilterPanel: Element2D {

	private Element2D mainContainer; // Contains all other elements in this panel

	// Buttons
	private Element2D happinessButton, landingButton, popularityButton, maintenanceButton;

	// Filter buttons
	private bool[] selectedButtons;

	// Offsets
	private float horizontalSpacing  = 8;
	private float verticalSpacing    = Screen.height/200f;
	private float offsetY            = Screen.height-338;

	// To add to a list added later
	private List<Element2D> buttons = new List<Element2D>();

	// Time
	private float elapsedRefreshTime      = 0;
	/// <summary>
	/// interval when it refreshes itself (buttons)
	/// </summary>
	private float refreshTimeInterval     = 1.0f; // Refresh each X seconds

	// If these buttons are active or not, they change slightly appearance
	private float inactiveButtonSize  = 0.65f; // 65%
	private float inactiveButtonAlpha = 0.5f;  // 50% Alpha

	// If we want to show locked buildings, even locked ones can be filtered
	private bool showLockedBuildings = false;

	/// <summary>
	///  true if the filterbuttons are transitioning in or out
	/// </summary>
	bool isBusy = false;

	/// <summary>
	///  speed of the transition in and out of the filter buttons
	/// </summary>
	private float cascadingButtonsSpeed = 7.0f; 



	public FilterPanel()
	{
		// Main container
		InitElement2D(Vector2.zero);

		// --- Middle Container ----
		mainContainer = new Element2D();
		mainContainer.InitElement2D(Vector2.zero);
		this.addChild(mainContainer);

		// --- Happiness Button ----
		Texture2D happinessTex = AMCore.Instance.libraries.airportGUI.filterButtons_happiness[HappinessClassification.normal];
		happinessButton = new Element2D();
		happinessButton.InitElement2D(new Vector2(horizontalSpacing, offsetY), happinessTex);
		happinessButton.nameID = "FP_happiness";
		mainContainer.addChild(happinessButton);

		// --- Landing Button ----
		Texture2D landingTex = AMCore.Instance.libraries.airportGUI.filterButtons_landing[LandingCapacityClassification.even];
		landingButton = new Element2D();
		landingButton.InitElement2D(new Vector2(happinessButton.x, happinessButton.y - happinessButton.texture.height - verticalSpacing), landingTex);
		landingButton.nameID = "FP_landing";
		mainContainer.addChild(landingButton);

		// --- Popularity Button ----
		Texture2D popularityTex = AMCore.Instance.libraries.airportGUI.filterButtons_popularity[PopularityClassification.normal];
		popularityButton = new Element2D();
		popularityButton.InitElement2D(new Vector2(happinessButton.x, landingButton.y - landingButton.texture.height - verticalSpacing), popularityTex);
		popularityButton.nameID = "FP_popularity";
		mainContainer.addChild(popularityButton);

		// --- Maintenance Button ----
		Texture2D maintenanceTex = AMCore.Instance.libraries.airportGUI.filterButtons_maintenance[MaintenanceClassification.decent];
		maintenanceButton = new Element2D();
		maintenanceButton.InitElement2D(new Vector2(happinessButton.x, popularityButton.y - popularityButton.texture.height-verticalSpacing), maintenanceTex);
		maintenanceButton.nameID = "FP_maintenance";
		mainContainer.addChild(maintenanceButton);

		// Add Buttons to a list to use it later
		buttons.Add(happinessButton);
		buttons.Add(landingButton);
		buttons.Add(popularityButton);
		buttons.Add(maintenanceButton);

		selectedButtons = new bool[4]; // 4 filter buttons up until now

		UpdateButtonsAppearance();

		// Reset all button transition FromAlpha-Values
		for (int i = 0; i < buttons.Count; i++) 
		{
			buttons[i].alpha = 0;
		}

		visible = false;
		
	}

	/// <summary>
	/// Show or hide filter buttons
	/// </summary>
	/// <param name="val">true/false</param>
	public void Show(bool val)
	{
		if(val == true && visible == false)
		{
			UpdateButtonsAppearance();

			isBusy = true;
			// Start Transition
			for (int i = 0; i < buttons.Count; i++) 
			{
				// Reverse but extend duration to comply with the rest.
				float initAlpha = (float)i / (float)(buttons.Count-1);
				buttons[i].alpha = 0-initAlpha;
			}
			
			visible = val;
		}
		else 
		{
			// immediate
			visible = val;
		}

	}

	/// <summary>
	/// Handles the button transition effect - Cascading
	/// </summary>
	public void handleTransition()
	{
		if(isBusy)
		{
			bool isDone = true;
			float dTime = Time.deltaTime*cascadingButtonsSpeed;
			for (int i = 0; i < buttons.Count; i++) 
			{
				
				if(buttons[i].alpha < 1.0f)
					isDone = false;

				if(AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world) // Airport level, SpeedControl
				{
					if(buttons[i].nameID != "SP_slow" && buttons[i].nameID != "SP_fast")
					{
						buttons[i].alpha += dTime;
						Mathf.Clamp(buttons[i].alpha, -10.0f, 1.0f);
					}
				}
				else // World level, no SpeedControl
				{
					buttons[i].alpha += dTime;
					Mathf.Clamp(buttons[i].alpha, -10.0f, 1.0f);
				}
				
			}
			if(isDone)
			{
				isBusy = false;
				for (int i = 0; i < buttons.Count; i++) 
				{
					buttons[i].alpha = 1;
				}
			}
		}
		
	}

	/// <summary>
	/// Update
	/// We refresh every X amount of seconds
	/// </summary>
	public void Update()
	{
		if(visible)
		{
			handleRefresh();
			handleTransition();
		}
	}

	/// <summary>
	/// Handles the refresh.
	/// </summary>
	private void handleRefresh()
	{
		// Timed
		elapsedRefreshTime += Time.deltaTime;
		if(elapsedRefreshTime > refreshTimeInterval)
		{
			elapsedRefreshTime = 0;
			
			// Refresh
			Refresh();
		}
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public void Refresh()
	{
		UpdateButtonsAppearance();
	}

	/// <summary>
	/// Updates the buttons appearance.
	/// </summary>
	private void UpdateButtonsAppearance()
	{
		// Set active/inactive buttons
		for (int i = 0; i < buttons.Count; i++) 
		{
            SetButtonMode(buttons[i], selectedButtons[i]);
		}
		
		// Set buttons to correct airportlevel when an airport is opened
		if(AMCore.Instance.gameLayerManager.currentAirportWorldObject != null)
		{
			// happinessButton
			happinessButton.texture = AMCore.Instance.libraries.airportGUI.filterButtons_happiness[GameStatsHelper.GetCurrent_AirportHappinessClass(AMCore.Instance.gameLayerManager.currentAirportWorldObject)];
			
			// landingButton
			landingButton.texture = AMCore.Instance.libraries.airportGUI.filterButtons_landing[GameStatsHelper.GetCurrent_AirportLandingCapacity(AMCore.Instance.gameLayerManager.currentAirportWorldObject)];
			
			// popularityButton
			popularityButton.texture = AMCore.Instance.libraries.airportGUI.filterButtons_popularity[GameStatsHelper.GetCurrent_AirportPopularitySlots(AMCore.Instance.gameLayerManager.currentAirportWorldObject)];
			
			// maintenanceButton
			maintenanceButton.texture = AMCore.Instance.libraries.airportGUI.filterButtons_maintenance[GameStatsHelper.GetCurrent_AirportMaintenance(AMCore.Instance.gameLayerManager.currentAirportWorldObject)];
		}
	}

    /// <summary>
    /// Handles click from string elementname
    /// </summary>
    /// <param name="elementName"></param>
    /// <returns></returns>
	public bool handleClick(string elementName)
	{
		bool res = false;

		if(this.visible && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
		{
            // we do not want to be able to do this when the cards are transitioning
            if (!AMCore.Instance.hudManager.cardManager.transitionOn)
            {
                if (elementName == "FP_happiness")
                {
                    selectedButtons[0] = !selectedButtons[0];
                    Filter();
                    res = true;
                }
                else if (elementName == "FP_landing")
                {
                    selectedButtons[1] = !selectedButtons[1];
                    Filter();
                    res = true;
                }
                else if (elementName == "FP_popularity")
                {
                    selectedButtons[2] = !selectedButtons[2];
                    Filter();
                    res = true;
                }
                else if (elementName == "FP_maintenance")
                {
                    selectedButtons[3] = !selectedButtons[3];
                    Filter();
                    res = true;
                }
            }
		}

		return res;
	}

	/// <summary>
	/// Reset the Filter.
	/// </summary>
	public void ResetFilter()
	{
		for (int i = 0; i < selectedButtons.Length; i++) 
		{
			selectedButtons[i] = false;
		}
	}

	/// <summary>
	/// Determines if any button is active..
	/// </summary>
	/// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
	public bool IsFilterActive()
	{
		for (int i = 0; i < selectedButtons.Length; i++) 
		{
			if(selectedButtons[i] == true)
				return true;
		}

		return false;
    }

    /// <summary>
    /// This method handles the actual display of cards corresponding to the filters the player has activated
    /// </summary>
	public void Filter()
	{
        // First, make a list of all the buildings in the current techtree
		List<BuildingWrapper> allBuildingsList = TechtreeManager.Instance.getBuildings(false).FindAll(item => item.islocked == false);
		
		List<AirportEntitySharedInfo> allBuildingsEntityInfo  = new List<AirportEntitySharedInfo>();
		List<AirportEntitySharedInfo> allCorrectBuildingsInfo = new List<AirportEntitySharedInfo>();
		
		// Find the names
		foreach (BuildingWrapper item in allBuildingsList)
		{
			foreach (AirportEntitySharedInfo item2 in AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo) 
			{
				if(item._type == item2.EntityType)
				{
					allBuildingsEntityInfo.Add(item2);
				}
			}
		}

		// Now filter !
		foreach (AirportEntitySharedInfo entityInfo in allBuildingsEntityInfo) 
		{
			if(selectedButtons[0] && entityInfo.HappinessPercentageInc > 0)
			{
				if(allCorrectBuildingsInfo.Contains(entityInfo) == false)
					allCorrectBuildingsInfo.Add(entityInfo);
			}
			
			if(selectedButtons[1] && entityInfo.LandingSlotsInc > 0)
			{
				if(allCorrectBuildingsInfo.Contains(entityInfo) == false)
					allCorrectBuildingsInfo.Add(entityInfo);
			}
			
			if(selectedButtons[2] && entityInfo.PopularitySlotsInc > 0)
			{
				if(allCorrectBuildingsInfo.Contains(entityInfo) == false)
					allCorrectBuildingsInfo.Add(entityInfo);
			}
			
			if(selectedButtons[3] && entityInfo.MaintenancePercentageInc > 0)
			{
				if(allCorrectBuildingsInfo.Contains(entityInfo) == false)
					allCorrectBuildingsInfo.Add(entityInfo);
			}
		}
		
		// Generate them in order of name!
		if(allCorrectBuildingsInfo.Count > 0)
		{
			allCorrectBuildingsInfo.Sort((x,y) => string.Compare(x.FullName.ToString(),y.FullName.ToString()));
			
			// Now create the range
			List<AirportEntityType> correctBuildingInfo = new List<AirportEntityType>();
			for (int i = 0; i < allCorrectBuildingsInfo.Count; i++) 
			{
				correctBuildingInfo.Add(allCorrectBuildingsInfo[i].EntityType);
			}
			
			// [2943] Filters need to be set back when airport is build
            AMCore.Instance.hudManager.cardManager.PopulateCards(correctBuildingInfo);
		}
		else if(!IsFilterActive())
		{
            if (AMCore.Instance.hudManager.layerControlPanel.panelMode == PanelMode.BUILD)
            {
                // Still set the list in case a "left-from-filter" player goes directly to the build mode
                List<BuildingWrapper> unsortedBuildList = TechtreeManager.Instance.getBuildings(false);
                // Populate the cards
                unsortedBuildList.Sort((x, y) => string.Compare(AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == x._type).FullName.ToString(),
                                                                AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType == y._type).FullName.ToString()));

                AMCore.Instance.hudManager.cardManager.PopulateCards(unsortedBuildList);

                AMCore.Instance.hudManager.layerControlPanel.panelMode = PanelMode.BUILD;
            }
		}

		// Update
		UpdateButtonsAppearance();

	}

	/// <summary>
	/// Sets the button mode.
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="active">If set to <c>true</c> active.</param>
	private void SetButtonMode(Element2D button, bool active)
	{
		if(active == false)
		{
			button.width = maintenanceButton.texture.width  * inactiveButtonSize;
			button.height= maintenanceButton.texture.height * inactiveButtonSize;
			button.x     = button.originalPosition.x+ (maintenanceButton.texture.width - (maintenanceButton.texture.width * inactiveButtonSize)) / 2;
			button.y     = button.originalPosition.y+ (maintenanceButton.texture.height- (maintenanceButton.texture.height* inactiveButtonSize)) / 2;
		}
		else 
		{
			button.width  = button.texture.width;
			button.height = button.texture.height;
			button.x      = button.originalPosition.x;
			button.y      = button.originalPosition.y;
		}
	}
}
