/*
 * Builds and animates the inventory's corner buttons: a stats button and an inventory button
 * stacked at the right edge, plus one shared hit area that shows either a back arrow or a close
 * icon. CreateAllButtons must run before ShowButton or the open/close handlers, because they all
 * use the elements it creates. ShowButton swaps which buttons are visible and copies the chosen
 * icon's nameID onto the shared hit area, so a tap reports either back or close.
 * HandleOpenInventory and HandleCloseInventory take a 0 to 1 progress value and slide and fade the
 * buttons between closedX and openX through AnimateElement.
 */
using UnityEngine;

/// <summary>
/// Defines the buttons in the upper-left corner.
/// </summary>
public class InventoryButtonContainer : Element2D
{
	/// <summary>
	/// Defines the open/close hitarea in the top-left corner of the inventory
	/// A single hitarea that handles all the inventory buttons
	/// </summary>
	private Element2D bigButton;
	
	private Element2D statsButton;
	private Element2D inventoryButton;
	private Element2D backHolder;
	private Element2D closeHolder;
	
	private Element2D iconAndTextHolder;
	
	/// <summary>
	/// Left-edge x used while the inventory is open; closedX below is the right-edge x used while
	/// it is closed. Both are set in CreateAllButtons.
	/// </summary>
	private float openX;
	private float closedX;
	
	public InventoryButtonContainer()
	{
		InitElement2D();	
	}
	
	/// <summary>
	/// Creates the all buttons in the closed position, only shown when the inventory is closed.
	/// </summary> 
	public void CreateAllButtons(int buttonWidth, int buttonHeight, int spacing)
	{
		openX = 10;
		// Right-aligns a button of buttonWidth with a 10-pixel margin; for example, a 1024-wide
		// screen and a 100-wide button give closedX 914.
		closedX = Screen.width - buttonWidth - 10;
		float y = 40;
		
		// CreateStatsButton
		statsButton = new Element2D();
		statsButton.InitElement2D(new Vector2(closedX,y), GRPCore.Instance.textureLoader["Button_stats"]);
		var statstex = GRPCore.Instance.textureLoader["btn_stats"];
		statsButton.nameID = "SP_stats";
		
		// CreateInventoryButton
		inventoryButton = new Element2D();
		// Placed under the stats button with a 10-pixel gap.
		inventoryButton.InitElement2D(new Vector2(closedX,y+statsButton.height+10), GRPCore.Instance.textureLoader["Button_Inv"]);
		inventoryButton.nameID = "Inventory_Left_Open";
		
		// CreateBigButton
		bigButton = new Element2D();
		bigButton.InitElement2D(new Vector2(closedX,y), GRPCore.Instance.textureLoader["button_back"]);
		var invBtnTexture = GRPCore.Instance.textureLoader["back_arrow"];
		backHolder = new Element2D();
		// Centres the arrow inside the big button by offsetting it by half the size difference.
		// The close icon below uses the same formula.
		backHolder.InitElement2D(new Vector2(bigButton.width/2-invBtnTexture.width/2, bigButton.height/2-invBtnTexture.height/2), invBtnTexture);
		bigButton.addChild(backHolder);
		backHolder.nameID = "Inventory_Left_Back";
		
		invBtnTexture = GRPCore.Instance.textureLoader["icon_sluiten"];
		closeHolder = new Element2D();
		closeHolder.InitElement2D(new Vector2(bigButton.width/2-invBtnTexture.width/2, bigButton.height/2-invBtnTexture.height/2), invBtnTexture);
		bigButton.addChild(closeHolder);
		closeHolder.nameID = "Inventory_Left_Close";
		      								
		addChild(inventoryButton);
		addChild(statsButton);
		addChild(bigButton);
		
		//set up states
		ShowButton(InventoryButtonsState.Default);
	}
	
	
	//--------------
	// Buttons states
	
	public enum InventoryButtonsState
	{
		Back,
		Close,
		Default
	}
	 
	/// <summary>
	/// Replaces the inventory buttons with the big button.
	/// </summary>
	public void ShowButton(InventoryButtonsState state)
	{
		switch(state)
		{
			case InventoryButtonsState.Default:
			inventoryButton.visible = true;
			statsButton.visible = true;
			bigButton.visible = false;
			break;
			
			case InventoryButtonsState.Back:
			inventoryButton.visible = false;
			statsButton.visible = false;
			bigButton.visible = true;
			closeHolder.visible = false;
			backHolder.visible = true;
			// In this state the big button is the only hit area, so it takes the visible icon's
			// nameID to report which action a tap means.
			bigButton.nameID = backHolder.nameID;
			break;
			
			case InventoryButtonsState.Close:
			inventoryButton.visible = false;
			statsButton.visible = false;
			bigButton.visible = true;
			closeHolder.visible = true;
			backHolder.visible = false;
			bigButton.nameID = closeHolder.nameID;
			break;
		}
	}
	
	/// <summary>
	/// Create an icon next to the buttons, depending on the current active state.
	/// </summary>
	public void CreateIconAndText(InventoryBar.InventoryContentType state)
	{
		// Only the old holder's children are cleared. A new holder is created on each call, and
		// None leaves no holder at all.
		if(iconAndTextHolder != null)
		{
			iconAndTextHolder.removeAllChildren(false);
		}
		iconAndTextHolder = null;
		
		if(state == InventoryBar.InventoryContentType.None){return;}
		
		//Create new icon and text holder
		iconAndTextHolder = new Element2D();
		iconAndTextHolder.InitElement2D(new Vector2(15,40),null);
		addChild(iconAndTextHolder);
		
		//Base all texture and name for the header on the state
		Texture2D iconTexture = null;
		string text = state.ToString();
		if(state == InventoryBar.InventoryContentType.Root)
		{
			iconTexture = GRPCore.Instance.textureLoader["inventory_small"];
			text = DictionaryDeserializer.GetText("InventoryTitle",true);
		}
		else if(state == InventoryBar.InventoryContentType.Airplanes)
		{
			iconTexture = GRPCore.Instance.textureLoader["airplane_small"];
			text = DictionaryDeserializer.GetText("AirplanesCard",true);
		}
		else if(state == InventoryBar.InventoryContentType.Airports)
		{
			iconTexture = GRPCore.Instance.textureLoader["airport_small"];
			text = DictionaryDeserializer.GetText("AirportsCard",true);
		}
		else if(state == InventoryBar.InventoryContentType.Buildings)
		{
			iconTexture = GRPCore.Instance.textureLoader["building_small"];
			text = DictionaryDeserializer.GetText("BuildingsCard",true);
		}
		else if(state == InventoryBar.InventoryContentType.Miscellaneous)
		{
			iconTexture = GRPCore.Instance.textureLoader["misc_small"];
			text = DictionaryDeserializer.GetText("MiscellaneousCard",true);
		}
		else
		{
			// Fallback for Gifts and any content type not matched above.
			iconTexture = GRPCore.Instance.textureLoader["present_small"];
			text = DictionaryDeserializer.GetText("GiftsCard",true);
		}
		
		int textWidth = 0;
		int textHeight = 0;
		Element2D icon = new Element2D();
		icon.InitElement2D(Vector2.zero,iconTexture);
		iconAndTextHolder.addChild(icon);
		
		Texture2D textTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
			text,out textWidth, out textHeight, ColorHelper.HexToColor("0xffffff"), LCFontSize._32, LCFont.Noa, -1, true, true, false);
		Element2D textElement = new Element2D();
		// The label sits 10 pixels to the right of the icon.
		textElement.InitElement2D(new Vector2(iconTexture.width + 10,0),textTexture);
		iconAndTextHolder.addChild(textElement);
		
		// Raises the holder by the rendered text height plus 10; for example, textHeight 32 moves
		// it from y 40 to -2.
		iconAndTextHolder.y -= (textHeight+10);
	}
	
	//--------------
	// Open close animations
	public void HandleOpenInventory(float lerp)
	{
		// Scaling by 1.5 before clamping makes the buttons finish at a progress of about 0.67,
		// before the caller's progress reaches 1.
		float lerpButton = MathHelper.EaseOutCubic(Mathf.Clamp01(lerp * 1.5f),0,1,1);
		// The stats button only fades out in place. The inventory button slides to openX while
		// fading out, and the big button slides there while fading in.
		AnimateElement(statsButton,closedX,closedX,lerpButton, false);
		AnimateElement(inventoryButton,closedX,openX,lerpButton, false);
		AnimateElement(bigButton,closedX,openX,lerpButton, true);
	}
	
	public void HandleCloseInventory(float lerp)
	{
		float lerpButton = MathHelper.EaseInOutQ(lerp,0,1,1);
		// Mirrors the open sequence: the stats and inventory buttons fade back in while the big
		// button slides right and fades out.
		AnimateElement(statsButton,closedX,closedX,lerpButton,true);
		AnimateElement(inventoryButton,openX,closedX,lerpButton,true);
		AnimateElement(bigButton,openX,closedX,lerpButton,false);
	}
	
	/// <summary>
	/// Animates the button from one position to another and fades it in or out.
	/// </summary>
	private void AnimateElement(Element2D element,float startX, float endX, float lerp, bool fadeIn)
	{
		// A fading-out element is hidden only at exactly 1, so for the rest of the range it stays
		// visible even at zero alpha.
		if(!fadeIn && lerp == 1f){element.visible = false;}
		else{element.visible = true;}
		
		// The lerp is doubled and then doubled again. A fade-in reaches alpha 1 at lerp 0.25
		// (0.125 gives 0.5), while a fade-out holds alpha 1 until 0.25 and reaches 0 at 0.5.
		float linearLerp = Mathf.Clamp01(lerp * 2);
		
		// Position follows the full lerp range, so movement continues after the fade has finished.
		element.x = Mathf.Lerp(startX,endX,lerp);
		if(fadeIn)
		{
			element.alpha = Mathf.Clamp01(linearLerp * 2);
		}
		else
		{
			element.alpha = Mathf.Clamp01((1-linearLerp) * 2);
		}
	}
}
