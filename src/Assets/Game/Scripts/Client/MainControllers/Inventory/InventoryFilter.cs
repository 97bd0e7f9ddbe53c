/*
 * Builds a right-aligned row of filter buttons for the inventory content type and keeps one of
 * them highlighted. ShowFilter clears the row and rebuilds it from the matching name list,
 * creating a shared highlight sprite and parallel arrays of backgrounds and labels indexed by
 * filter position. Root, None and Gifts leave the row empty. changeBackground selects an index by
 * hiding that filter's background and placing the highlight over it. UpdateFilterColors, called at
 * the end of ShowFilter, tints the building stat filters by the current airport's values through
 * ChangeFilterColor, then re-applies the current selection so the highlight picks up the tint.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InventoryFilter : Element2D
{
	private int spacing;
	
	/// <summary>
	/// Array order sets each filter's index and its "Inventory_Filter_i" name. UpdateFilterColors
	/// relies on building indices 4 to 7 being the popularity, repair, landing and luxury filters.
	/// </summary>
	private string[] airplaneFilters = new string[]{"filter_yours","filter_range_short","filter_range_medium","filter_range_long"};
	private string[] airportsFilters = new string[]{"filter_yours","filter_a_g","filter_h_m","filter_n_s","filter_t_z","filter_money"};
	private string[] buildingFilters = new string[]{"filter_yours","filter_era","filter_main","filter_upgrade","filter_popularity","filter_repair","filter_landing","filter_luxury"};
	/// <summary>
	/// With this empty list, Miscellaneous builds no filter buttons, only the hidden highlight.
	/// </summary>
	private string[] miscFilters = new string[0];
	
	private ColoredElement2D selectedElement;
	/// <summary>
	/// Parallel arrays: blueElements[i] is the background and iconElements[i] is the label of
	/// filter i. A hidden background marks the selected filter.
	/// </summary>
	private ColoredElement2D[] blueElements;
	private Element2D[] iconElements;
	
	public InventoryFilter(int verticalSpacing)
	{
		InitElement2D();	
		spacing = verticalSpacing;
	}
	
	public void ShowFilter(InventoryBar.InventoryContentType state)
	{
		removeAllChildren(false);
		blueElements = null;
		iconElements = null;
		
		// Airplanes, and any type not listed below, use the airplane filters.
		string[] filtersToShow = airplaneFilters;
		switch(state)
		{
		case InventoryBar.InventoryContentType.Airports:
			filtersToShow = airportsFilters;
			break;
		case InventoryBar.InventoryContentType.Buildings:
			filtersToShow = buildingFilters;
			break;
		case InventoryBar.InventoryContentType.Miscellaneous:
			filtersToShow = miscFilters;
			break;
		// These types return right after clearing and leave the arrays null, which
		// changeBackground and UpdateFilterColors check for.
		case InventoryBar.InventoryContentType.Root:
			return;
		case InventoryBar.InventoryContentType.None:
			return;
		case InventoryBar.InventoryContentType.Gifts:
			return;
		}
		
		int xPos = 0;
		
		selectedElement = new ColoredElement2D();
		selectedElement.InitElement2D(Vector2.zero,GRPCore.Instance.textureLoader["inv_filter_bg_wit_selected"]);
		selectedElement.visible = false;
		// The highlight is 10 pixels larger than a filter, and changeBackground offsets it by 5 so
		// it overlaps the chosen filter evenly.
		selectedElement.width += 10;
		selectedElement.height += 10;
		addChild(selectedElement);
		
		Element2D selectedBase = new Element2D();
		selectedBase.InitElement2D(Vector2.zero,GRPCore.Instance.textureLoader["inv_filter_rand_wit_selected"]);
		selectedElement.addChild(selectedBase);
		selectedBase.width += 10;
		selectedBase.height += 10;
	    
	    blueElements = new ColoredElement2D[filtersToShow.Length];
		iconElements = new Element2D[filtersToShow.Length];
		
		for(int i=0;i<filtersToShow.Length;i++)
		{
			var holder = new ColoredElement2D();
			holder.InitElement2D(new Vector2(xPos,0),GRPCore.Instance.textureLoader["inv_filter_bg_wit_unselected"]);
			
			var holderbg = new Element2D();
			holderbg.InitElement2D(Vector2.zero,GRPCore.Instance.textureLoader["inv_filter_rand_wit_unselected"]);
			holder.addChild(holderbg);
			
			string filter = filtersToShow[i];
			
			Texture2D fText;
			if(filter.Equals("filter_yours"))
			{
				fText = GRPCore.Instance.textureUtility.TextToTexture2D(
					DictionaryDeserializer.GetText("Yours",true),Color.white,LCFontSize._16,LCFont.Noa,-1, false, true, true);
			}
			else if(filter.Contains("_era"))
			{
				// The era filter draws the current era's localized name centred over its base
				// texture, flattened into one texture.
				List<FlattenTextureData> textureData = new List<FlattenTextureData>();
				
				var baseTexture = GRPCore.Instance.textureLoader[filter];
				textureData.Add(new FlattenTextureData(0,0,baseTexture,1));
				textureData.Add(new FlattenTextureData(
					baseTexture.width/2,baseTexture.height/2-5,
					DictionaryDeserializer.GetText("Era"+AMCore.Instance.gameLayerManager.currentEra.ToString(),true),
					Color.white,LCFont.Noa,LCFontSize._16,TextAnchor.MiddleCenter,-1, false));
				fText = GRPCore.Instance.textureUtility.FlattenTexture(baseTexture.width,baseTexture.height,textureData.ToArray(),true,false,true);
			}
			else
			{
				fText = GRPCore.Instance.textureLoader[filter];
			}
			
	 		var fTextGraphic = new Element2D();
	    	// Centres the label on a point 32 pixels into the slot, horizontally and vertically.
	    	fTextGraphic.InitElement2D(new Vector2(xPos+32-fText.width/2,32-fText.height/2),fText);
			
			// changeBackground compares against this default tint to tell an untinted filter from
			// a stat-coloured one.
			holder.color = ColorHelper.HexToColor("0x005b82");
			
			addChild(holder);
			addChild(fTextGraphic);
	    	
	    	fTextGraphic.alpha = 0.6f;
	    	
	    	// Background and label share a name, so a tap on either one reports the same filter
	    	// index.
	    	holder.nameID = fTextGraphic.nameID = "Inventory_Filter_"+i;
	    	// Each slot advances 65 plus spacing; for example, four airplane filters with spacing
	    	// 5 end at xPos 280.
	    	xPos = xPos+65+spacing;
	    	
	    	blueElements[i] = holder;
	    	iconElements[i] = fTextGraphic;
		}
		
		// The building packs button is added after the loop and kept out of the arrays, so
		// changeBackground and the tinting can't reach it by index.
		if(state == InventoryBar.InventoryContentType.Buildings)
		{
			var holder = new Element2D();
			holder.InitElement2D(new Vector2(xPos,0),GRPCore.Instance.textureLoader["inv_filter_bg_oranje"]);
			
			var fText = GRPCore.Instance.textureUtility.TextToTexture2D(
				DictionaryDeserializer.GetText("BuildingPacks",true),Color.white,LCFontSize._16,LCFont.Noa,-1, false, true, true);
			var fTextGraphic = new Element2D();
	    	fTextGraphic.InitElement2D(new Vector2(xPos+32-fText.width/2,32-fText.height/2),fText);
    	
	    	fTextGraphic.alpha = 0.6f;
	    	
	    	addChild(holder);
	    	addChild(fTextGraphic);
	    	
	    	holder.nameID = fTextGraphic.nameID = "Inventory_Special_Filter";
	    	xPos = xPos+65+spacing; 
		}
    	
		// Right-aligns the row: with xPos 280, the row starts 280 pixels from the screen's right
		// edge.
		x = Screen.width - xPos;
		UpdateFilterColors(state);
	}
	
	public void UpdateFilterColors(InventoryBar.InventoryContentType state)
	{
		// Tinting needs the airport layer with a current airport. Otherwise the filters keep their
		// default tint.
		if(state == InventoryBar.InventoryContentType.Buildings && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport && AMCore.Instance.gameLayerManager.currentAirportWorldObject != null)
		{
			AirportWO awo = AMCore.Instance.gameLayerManager.currentAirportWorldObject;
			
			// Color the stat filters by the current airport's values
			ChangeFilterColor((int)GameStatsHelper.GetCurrent_AirportPopularitySlots(awo),blueElements[4]);
			ChangeFilterColor((int)GameStatsHelper.GetCurrent_AirportMaintenance(awo),blueElements[5]);
			ChangeFilterColor((int)GameStatsHelper.GetCurrent_AirportLandingCapacity(awo),blueElements[6]);
			ChangeFilterColor((int)GameStatsHelper.GetCurrent_AirportLuxuryBuff(awo),blueElements[7]);	
		}
		if(blueElements!=null && blueElements.Length>0)
		{
			// The first hidden background is the selected filter. Selecting it again copies any
			// new tint onto the highlight.
			for(int i = 0; i < blueElements.Length ; i++)
			{
				if(blueElements[i].visible == false)
				{
					changeBackground(i);
					break;
				}
			}
		}
	}
	
	public void ChangeFilterColor(int value, ColoredElement2D element)
	{
		Color c = Color.white;
		// The caller truncates stat values to int. Values 0 to 4 map to five fixed colours, and
		// any other value, including negatives, leaves the filter white.
		switch(value)
		{
		case 0:
			c = ColorHelper.HexToColor("0xb91319");
			break;
		case 1:
			c = ColorHelper.HexToColor("0xd76e1b");
			break;
		case 2:
			c = ColorHelper.HexToColor("0xe2c926");
			break;
		case 3:
			c = ColorHelper.HexToColor("0x8eba36");
			break;
		case 4:
			c = ColorHelper.HexToColor("0x07a148");
			break;
		}
		element.color = c;
	}
	
	public void changeBackground(int index)
	{
		if(blueElements == null){return;}
		
		// Resets every filter to unselected, with its background shown and its label at 0.6 alpha.
		for(int i = 0; i < blueElements.Length ; i++)
		{
			blueElements[i].visible = true;
			iconElements[i].alpha = 0.6f;	
		}
		
		// An out-of-range index, such as -1, clears the selection by hiding the highlight.
		if(index >= 0 && index < blueElements.Length)
		{
			Color selectedColor = ColorHelper.HexToColor("0x00a1de");
			
			selectedElement.x = blueElements[index].x - 5;
			selectedElement.y = blueElements[index].y-5;
			
			iconElements[index].alpha = 1;
			selectedElement.visible = true;
			blueElements[index].visible = false;			
			
			// A filter recoloured by ChangeFilterColor passes its tint to the highlight. Untinted
			// filters get the fixed selected colour.
			if(blueElements[index].color != ColorHelper.HexToColor("0x005b82"))
			{
				selectedColor = blueElements[index].color;
			}
			
			selectedElement.color = selectedColor;
		}
		else
		{
			selectedElement.visible = false;
		}
	}
}
