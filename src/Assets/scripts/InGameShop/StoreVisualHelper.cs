/*
 * Builds the store's visual pieces as element trees from the game's global singletons. These are
 * icon stacks for a buyable item's stats, a two-column scrollable list of the buildings in a pack
 * with a popup for a tapped entry, and lists of gift, request, buy and sell buttons. Each button
 * list is first collected as StoreButtonInfo records, whose id and colour mark the enabled or
 * locked state. CreateButtonsFromButtonInfo then turns the records into equally sized nine-slice
 * buttons, and PlaceButtonText puts a label and an optional icon on each one. Apart from the
 * popup, nothing is drawn here; callers receive the elements and place them.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreVisualHelper
{
	#region icons stats pictures on buyable items

	/// <summary>
	/// Returns icons in display order for airplanes, airports and buildings. Any other item type,
	/// such as Credits, gets an empty list. Airplanes show year, then seats, then haul and speed.
	/// Buildings show year, then only the buffs they actually have. Airports show current stats
	/// with no year icon.
	/// </summary>
	public static List<ColoredElement2D> StatsIconElements(AEStoreItem AEitem)
	{
		List<ColoredElement2D> AllStatsIcons = new List<ColoredElement2D>();

		//year week icons are always on top of any buyable StoreItem
		Texture2D tempTex = GRPCore.Instance.textureLoader["icon_year_green"];
		// The year icon turns red while the item is still locked, e.g. current objective year 3
		// against YearUnlocked 5 gives red, and year 5 gives green.
		if (AMCore.Instance.objectiveManager.getCurrentObjective().year < AEitem.YearUnlocked)
		{
			tempTex = GRPCore.Instance.textureLoader["icon_year_red"];
		}

        //airplane
		if (AEitem.Itemtype == AEStoreItemType.Airplanes)
		{
			// Planes are matched on Key equal to Storeid; when nothing matches, no icons are added
			// and the list comes back empty.
			AirplaneSharedInfo thePlane = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find((AirplaneSharedInfo item) => item.Key == AEitem.Storeid);
			if (thePlane != null)
			{
				// Haul and speed icons are looked up by the plane's range and speed
				// classification, so each class maps to one icon.
				Texture2D tempHaulTex = AMCore.Instance.libraries.airportGUI.haulIcons[thePlane.RangeClass];
				Texture2D tempSeatTex = GRPCore.Instance.textureLoader["icon_seats_new"];
				Texture2D tempSpeedTex = AMCore.Instance.libraries.airportGUI.speedIcons[thePlane.SpeedClassification];

                //element 1 = year unlocked
				CreateNumberedStat(ref AllStatsIcons, AEitem.YearUnlocked, tempTex);

                //element 2 = capacity
				CreateNumberedStat(ref AllStatsIcons, thePlane.Capacity, tempSeatTex, 10);

                //other elements = fill stat container top to bottom
				FillStatContainer(ref AllStatsIcons, tempHaulTex, tempSpeedTex);
			}

		}
		#region airport
		else if (AEitem.Itemtype == AEStoreItemType.Airports)
		{
			AirportWO theAirport = AMCore.Instance.worldData.airports.Find((AirportWO item) => item.Key == AEitem.Storeid);
			// Airport icons come from the airport's current values via GameStatsHelper, not from
			// buff tables, so they show its present state.
			Texture2D tempPopularityTex = AMCore.Instance.libraries.airportGUI.popularityIcons[GameStatsHelper.GetCurrent_AirportPopularitySlots(theAirport)];
			Texture2D tempLandingslotTex = AMCore.Instance.libraries.airportGUI.landingIcons[GameStatsHelper.GetCurrent_AirportLandingCapacity(theAirport)];
			Texture2D tempMaintenanceTex = AMCore.Instance.libraries.airportGUI.maintenanceIcons[GameStatsHelper.GetCurrent_AirportMaintenance(theAirport)];
			Texture2D tempLuxuryTex = AMCore.Instance.libraries.airportGUI.luxuryIcons[GameStatsHelper.GetCurrent_AirportLuxuryBuff(theAirport)];

			// Order here is popularity, landing, maintenance, luxury, which differs from the
			// building order below (popularity, maintenance, landing, luxury).
			FillStatContainer(ref AllStatsIcons, tempPopularityTex, tempLandingslotTex, tempMaintenanceTex, tempLuxuryTex);
		}
		#endregion
		#region building
		else if (AEitem.Itemtype == AEStoreItemType.Buildings)
		{
			// Buildings are matched by comparing the entity type's string form with Storeid.
			AirportEntitySharedInfo theBuilding = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find((AirportEntitySharedInfo item) => item.EntityType.ToString() == AEitem.Storeid);
			UpgradeClassification buildingPopBuff = GameStatsHelper.GetBuff_PopularitySlots(theBuilding.EntityType);
			// A classification of none yields a null texture, which FillStatContainer skips. For
			// example, a building with only a maintenance buff shows the year icon plus one icon.
			Texture2D tempPopularityTex = (buildingPopBuff == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.popularityIcons_buff[buildingPopBuff];

			UpgradeClassification buildingMaintenance = GameStatsHelper.GetBuff_MaintenanceIncrement(theBuilding.EntityType);
			Texture2D tempMaintenanceTex = (buildingMaintenance == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.repairIcons_buff[buildingMaintenance];

			UpgradeClassification buildingLandingslots = GameStatsHelper.GetBuff_LandingSlots(theBuilding.EntityType);
			Texture2D tempLandingslotTex = (buildingLandingslots == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.landingIcons_buff[buildingLandingslots];

			UpgradeClassification buildingLuxury = GameStatsHelper.GetBuff_HappinessIncrement(theBuilding.EntityType);
			Texture2D tempLuxuryTex = (buildingLuxury == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.luxuryIcons_buff[buildingLuxury];

            //element 1 = yearIcon (small)
			CreateNumberedStat(ref AllStatsIcons, AEitem.YearUnlocked, tempTex);

            //other elements = fill stat container top to bottom
			FillStatContainer(ref AllStatsIcons, tempPopularityTex, tempMaintenanceTex, tempLandingslotTex, tempLuxuryTex);
		}
		#endregion

		return AllStatsIcons;
	}

	/// <summary>
	/// add an icon with a number centered on top of it
	/// </summary>
	private static void CreateNumberedStat(ref List<ColoredElement2D> AllStatsIcons, int year, Texture2D tempTex, int offsetFromMid = 0)
	{
		//base info
		ColoredElement2D baseElement = new ColoredElement2D();
		// The base icon sits at the origin; the number is added as its child so both move together
		// when the icon is placed.
		baseElement.InitElement2D(Vector2.zero, tempTex);

        //text
		int textHeight = 0;
		int textWidth = 0;
        // The value is rendered as white text; the parameter is named year but also carries the
        // plane's capacity.
        Texture2D numberTex = GRPCore.Instance.textureUtility.TextToTexture2D("" + year, out textWidth, out textHeight, ColorHelper.HexToColor("0xffffff"), LCFontSize._24, LCFont.Noa, tempTex.width);
		
        //draw number
		ColoredElement2D numberElement = new ColoredElement2D();
		// Centres the text on the icon with integer division, then shifts it right by
		// offsetFromMid. For a 64x64 icon, 30x20 text and offset 10: x = 32 - 15 + 10 = 27, y = 32
		// - 10 = 22.
		numberElement.InitElement2D(new Vector2(tempTex.width / 2 - textWidth / 2 + offsetFromMid, tempTex.height / 2 - textHeight / 2), numberTex);
		baseElement.addChild(numberElement);

        AllStatsIcons.Add(baseElement);
	}

	/// <summary>
	/// Appends one element per texture in argument order. Null textures are skipped, so absent
	/// buffs leave no gap.
	/// </summary>
	private static void FillStatContainer(ref List<ColoredElement2D> AllStatsIcons, params Texture2D[] textures)
	{
		//add icons top to bottom in structured way
		for (int i = 0; i < textures.Length; i++)
		{
			if (textures[i] == null)
			{
				continue;
			}
			//add to list
			ColoredElement2D _Elem = new ColoredElement2D();
			_Elem.InitElement2D(Vector2.zero, textures[i]);
			AllStatsIcons.Add(_Elem);
		}
	}
	#endregion

	#region Building extra infomenu

	/// <summary>
	/// Create the element that holds the list of buildings
	/// in a pack, placed in two scrollable columns
	/// </summary>
	/// <param name="sliderElement">Element used for scrolling, needs to be Element2DLinkedToScrollBars</param>
	/// <param name="wrappers">Contenty of the section</param>
	/// <param name="maxWidth">Window width</param>
	/// <param name="maxHeight">Window height</param>
	/// <param name="spacing">Total space between outer window and columbs</param>
	/// <param name="srollHeight">Height of a scroll window</param>
	/// <param name="maxScrollHeight">Max scroll height until hitting the bottom</param>
	public static Element2D CreateBuildingExtraInfo(Element2D sliderElement, EntityTemplateWrapper[] wrappers, int maxWidth, int maxHeight, int spacing, out int srollHeight, out int maxScrollHeight)
	{
        #region create window

		// Reused as out targets for every text render below, so they hold only the latest text's
		// size.
		int textH = 0, textW = 0;

        //group element for window, columbs total
		Element2D groupElement = new Element2D();

        //text color
		Color tColor = ColorHelper.HexToColor("0x00A1DE");

        //top offset
		int offsetY = 0;

        //lhs
		int offsetX = 0;
		// The header text's height (textH) later sets where the columns start.
		Texture2D tTex = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("TapBuilding"), out textW, out textH, tColor, LCFontSize._22, LCFont.Noa);

        //add info text at top
		Element2D TapToBuildingElement = new Element2D();
		TapToBuildingElement.InitElement2D(new Vector2(spacing, offsetY), tTex);
		groupElement.addChild(TapToBuildingElement);

        //start columb positions
		int offsetStartY = textH + spacing;

        //columb settings
		int numColumbs = 5;
		int numRows = 2;
		// numColumbs (5) serves as entries per column and numRows (2) as the column count. With
		// maxHeight 400 and offsetStartY 50, entryHeight = 350 / 5 = 70.
		int entryHeight = (int)(maxHeight - offsetStartY) / numColumbs;
		// With maxWidth 600 and spacing 10, this gives (600 - 20 - 30) / 2 = 275.
		int entryWidth = (int)((maxWidth - (spacing * 2) - ((numRows + 1) * spacing)) / numRows);

        //window size, windowspacing top and bottom
		srollHeight = entryHeight * numColumbs;
		// Scroll range beyond one page, assuming ten entries per page. For 25 wrappers and
		// srollHeight 350: 25 / 10 * 350 - 350 = 525. With ten or fewer wrappers it is zero or
		// negative.
		maxScrollHeight = (int)((float)wrappers.Length / (numColumbs * 2f) * ((float)srollHeight)) - srollHeight;

        #endregion

        #region scroll content

        // group, on top of the window, can scroll, 
		Element2D group = new Element2D();
		// The group is the fixed clipping area below the header. The slider is its child and holds
		// every entry, so scrolling the slider moves the entries inside this area.
		group.InitElement2D(new Vector2(spacing, offsetStartY));
		group.isGroup = true;
		group.groupWidth = (int)maxWidth - spacing * 2;
		group.groupHeight = (int)maxHeight - offsetStartY;
		groupElement.addChild(group);

        //add scroller info
		group.addChild(sliderElement);

        //cell info, scrollable
		for (int i = 0; i < wrappers.Length; i++)
		{
            #region info tekst

			Texture2D tempTex = null;
			// Localisation key built from the entry's entity type; the label reads like "3x "
			// followed by the name.
			string normalName = DictionaryDeserializer.GetText("BuildingTitle_" + wrappers[i].info.EntityType);
            tempTex = GRPCore.Instance.textureUtility.TextToTexture2D(wrappers[i].amount + "x " + normalName, out textW, out textH, tColor, LCFontSize._22, LCFont.Noa);
			Element2D _Elem = new Element2D();
			_Elem.InitElement2D(Vector2.zero, tempTex);
			// Positions are relative to sliderElement; offsetY restarts at 0 for the second
			// column.
			_Elem.y = offsetY;
			_Elem.x = offsetX;
			sliderElement.addChild(_Elem);
			
			// The trailing index is what CreateBuildingPopup parses. "Store_Buildin_Pack_7" splits
			// into four parts, and part 3 gives wrapper 7.
			_Elem.nameID = "Store_Buildin_Pack_"+i;

            #endregion
            offsetY += entryHeight;

			// Integer division runs before the cast, so CeilToInt receives a whole number. With 7
			// wrappers the switch comes after index 3, giving 4 entries left and 3 right; with 6
			// it comes after index 2, giving 3 and 3.
			if (i == Mathf.CeilToInt((float)((wrappers.Length - 1) / 2)))
			{
				offsetY = 0;
				// The right column starts at half the window width.
				offsetX = (int)(maxWidth / 2);
			}

			
		}
        #endregion

        return groupElement;
	}

	/// <summary>
	/// Create the popups when a specific building is taped in the extra infomenu
	/// </summary>
	/// <param name="wrappers">Wrapper list for buildings</param>
	/// <param name="identifier">String identifier to identify the specific building clicked on</param>
	/// <param name="parent">Parent to place the popup on</param>
	public static void CreateBuildingPopup(EntityTemplateWrapper[] wrappers, string identifier, Element2D parent)
	{
		string[] splits = identifier.Split('_');
		// Identifiers with fewer than four '_' parts, or a non-numeric fourth part, produce no
		// popup.
		if (splits.Length < 4) { return; }

		int index = -1;
		if (!int.TryParse(splits[3], out index)) { return; }

		// The wrapper at the parsed index supplies the building type, which is matched against the
		// store's building items by Storeid.
		AEStoreItem sII = AMCore.Instance.store.library.Buildings.Find((AEStoreItem item) => item.Storeid == wrappers[index].type.ToString());
		InventoryItemCard item_card = new InventoryItemCard(sII, identifier);
		item_card.CreateContent();
		// Input.mousePosition counts y from the bottom, while the GUI counts it from the top. On a
		// 768-high screen, mouse y 100 becomes 668.
		Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

		// Subtracting the parent's position makes the card appear at the cursor in the parent's
		// local coordinates.
		item_card.x = mousePos.x - parent.x;
		item_card.y = mousePos.y - parent.y;
		parent.addChild(item_card);

		AMCore.Instance.hudManager.ShowElementTillClickStarter(item_card);
	}
	#endregion
	#region gift/Request buttons

	/// <summary>
	/// The gift button is enabled only when at least one copy is in the inventory. Both request
	/// buttons are always enabled. These three buttons share the height from the general formula.
	/// </summary>
	public static List<Element2D> CreateGiftButtons(AEStoreItem item, float buttonWidth, int totalHeight, int borderSpacing)
	{
		//sell and buy butttons
		List<Element2D> Buttons = new List<Element2D>();

		Color regColor = ColorHelper.HexToColor("0xabaaaa");
		Color crlColorOrange = ColorHelper.HexToColor("0xe37222");

		//get buttons wanted, unlock states
		List<StoreButtonInfo> availibleOptions = new List<StoreButtonInfo>();
		if (AMCore.Instance.inventoryData.GetInventoryCount(item) == 0)
		{
			availibleOptions.Add(new StoreButtonInfo("Store_Gift_Gift_Locked", DictionaryDeserializer.GetText("GiftItem"), regColor));
		}
		else
		{
			availibleOptions.Add(new StoreButtonInfo("Store_Gift_Gift", DictionaryDeserializer.GetText("GiftItem"), crlColorOrange));
		}
		availibleOptions.Add(new StoreButtonInfo("Store_Gift_Request", DictionaryDeserializer.GetText("RequestFromFriend"), crlColorOrange));
		availibleOptions.Add(new StoreButtonInfo("Store_Gift_Request_All", DictionaryDeserializer.GetText("RequestOnWall"), crlColorOrange));

		// The computed button height is not needed by this caller, so it is discarded.
		int nothing = 0;
		return CreateButtonsFromButtonInfo(availibleOptions, buttonWidth, totalHeight, borderSpacing, out nothing);
	}

	/// <summary>
	/// Always two buttons, so CreateButtonsFromButtonInfo sizes them as if there were four.
	/// </summary>
	public static List<Element2D> CreateRequestButtons(AEStoreItem item, float buttonWidth, int totalHeight, int borderSpacing)
	{
		//sell and buy butttons
		List<Element2D> Buttons = new List<Element2D>();

		Color regColor = ColorHelper.HexToColor("0xabaaaa");
		Color crlColorOrange = ColorHelper.HexToColor("0xe37222");

		//get buttons wanted, unlock states
		List<StoreButtonInfo> availibleOptions = new List<StoreButtonInfo>();
		availibleOptions.Add(new StoreButtonInfo("Store_Gift_Request", DictionaryDeserializer.GetText("AskAFriend"), crlColorOrange));
		availibleOptions.Add(new StoreButtonInfo("Store_Gift_Request_All", DictionaryDeserializer.GetText("RequestOnYourWall"), crlColorOrange));

		int nothing = 0;
		return CreateButtonsFromButtonInfo(availibleOptions, buttonWidth, totalHeight, borderSpacing, out nothing);
	}
	#endregion
	#region buy and sell buttons

	/// <summary>
	/// Buttons are added in a fixed order: credit buy, buy multiple, real-money or pack, gift and
	/// request, then sell. Locked variants carry a "_Locked" id and the grey colour. outHeight
	/// receives the height of a single button.
	/// </summary>
	public static List<Element2D> CreateButtons(AEStoreItem item, float buttonWidth, float totalHeight, float spacing, out int outHeight)
	{
		//IAP info
		IAPObject iapRef = AMCore.Instance.store.manager.IAPitems.Find((IAPObject iap) => iap.localId == item.Storeid);

		//ownership check
		bool hasitem = false;
		//sell cost
		string sellCostinfo = "";

		#region sell cost
        //airplane
		if (item.Itemtype == AEStoreItemType.Airplanes)
		{
			// Sell value is the price times a configured fraction, rounded. For example, price
			// 1000 and fraction 0.4 give "400".
			sellCostinfo = "" + Mathf.RoundToInt(item.Price * AMCore.Instance.settings.financial.AirplaneSellPercentage );

            //owned
			if (AMCore.Instance.inventoryData.Airplanes.Find((string planeID) => planeID == item.Storeid) != null)
			{
				hasitem = true;
			}
		}

        //building
		else if (item.Itemtype == AEStoreItemType.Buildings)
		{
			sellCostinfo = "" + Mathf.RoundToInt(item.Price * AMCore.Instance.settings.financial.BuildingSellPercentage);

            //owned
			if (AMCore.Instance.inventoryData.Buildings.Find((string building) => building == item.Storeid) != null)
			{
				hasitem = true;
			}
		}

        //airport
		else if (item.Itemtype == AEStoreItemType.Airports)
		{
            sellCostinfo = "" + Mathf.RoundToInt(item.Price * AMCore.Instance.settings.financial.AirportSellPercentage);

            //owned
			if (AMCore.Instance.worldData.airports.Find((AirportWO airport) => airport.Key == item.Storeid && airport.Owned) != null)
			{
				// Airport ownership comes from the world airport's Owned flag, while planes and
				// buildings are checked in the inventory lists.
				hasitem = true;
			}
		}
		#endregion

        //buyable?
		bool isBuyable = false;
		// Both conditions must hold; exactly enough credits counts, e.g. 500 credits for a price
		// of 500.
		if (AMCore.Instance.inventoryData.Credits >= item.Price && AMCore.Instance.objectiveManager.getCurrentObjective().year >= item.YearUnlocked)
		{
			isBuyable = true;
            //you cannot buy a new airport if you already own one

			if (item.Itemtype == AEStoreItemType.Airports && AMCore.Instance.inventoryData.GetInventoryCount( item) > 0)
			{
				// An airport already in the inventory cannot be bought again, even with enough
				// credits.
				isBuyable = false;
			}
		}

		//get buttons wanted, unlock states
		List<StoreButtonInfo> availibleOptions = new List<StoreButtonInfo>();

		Color regColor = ColorHelper.HexToColor("0xabaaaa");
		Color crlColorOrange = ColorHelper.HexToColor("0xe37222");

        //has credit button
		if (item.Itemtype != AEStoreItemType.Credits && !item.OnlyAvailibleAsIAP)
		{
			// Credits items and IAP-only items get no credit-price buttons.
			DictionaryTextVariable[] tempDic = new DictionaryTextVariable[] { new DictionaryTextVariable("amountCredits", item.Price) };
			if (isBuyable)
			{
				availibleOptions.Add(new StoreButtonInfo("Store_Buy_Ingame", DictionaryDeserializer.GetDynamicText("BuyForCredits", tempDic), crlColorOrange, "icon_credits"));

			}
			else
			{
				availibleOptions.Add(new StoreButtonInfo("Store_Buy_Ingame_Locked", DictionaryDeserializer.GetDynamicText("BuyForCredits", tempDic), regColor, "icon_credits"));
			}

            //has multiple
			if (item.Itemtype != AEStoreItemType.Airports)
			{
				// Buy-multiple is offered for every type except airports.
				if (isBuyable)
				{
					availibleOptions.Add(new StoreButtonInfo("Store_Buy_Multiple", DictionaryDeserializer.GetText("BuyMultiple"), crlColorOrange, "icon_credits"));
				}
				else
				{
					availibleOptions.Add(new StoreButtonInfo("Store_Buy_Multiple_Locked", DictionaryDeserializer.GetText("BuyMultiple"), regColor, "icon_credits"));
				}
			}
		}

        //has price
		if (item.Itemtype == AEStoreItemType.Airports)
		{
            // Airports always get the pack button here, whatever their IAP data, and never a
            // real-money button.
            availibleOptions.Add(new StoreButtonInfo("Store_Buy_Template", DictionaryDeserializer.GetText("BuyPack"), crlColorOrange));
        }
        else if(iapRef != null || ( GRPCore.Instance.debugMaster.LocalIapTesting && item.IAPAmount > 0))
        {
			CurrencyConverter c = new CurrencyConverter();
			// The sign map is set up before ConvertPrice is called.
			c.InitSignMap();

            // With local IAP testing, the label uses a fixed price string and does not read
            // iapRef.
            if (GRPCore.Instance.debugMaster.LocalIapTesting)
            {
				availibleOptions.Add(new StoreButtonInfo("Store_Buy_Real", "Buy " + item.IAPAmount + " for " + c.ConvertPrice("€0.89"), crlColorOrange));
            }
            else
            {
				DictionaryTextVariable[] tempDic = new DictionaryTextVariable[] { new DictionaryTextVariable("amount", item.IAPAmount), new DictionaryTextVariable("price", iapRef.price) };
				// Without a network connection the same label is shown but the button is locked
				// and grey.
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					availibleOptions.Add(new StoreButtonInfo("Store_Buy_Real", DictionaryDeserializer.GetDynamicText("BuyXForPrice", tempDic), crlColorOrange));
				}
				else
				{
					availibleOptions.Add(new StoreButtonInfo("Store_Buy_Real_Locked", DictionaryDeserializer.GetDynamicText("BuyXForPrice", tempDic), regColor));
				}
            }


		}
		else
		{
			// Items meant for real money but with no IAP entry get a disabled money button. A
			// credits item with no IAP at all gets an "unavailable" button.
			if (iapRef == null && (item.OnlyAvailibleAsIAP || item.IAPAmount > 0))
			{
				DictionaryTextVariable[] tempDic = new DictionaryTextVariable[] { new DictionaryTextVariable("amount", item.IAPAmount)  };
				availibleOptions.Add(new StoreButtonInfo("Store_Buy_Real_Locked", DictionaryDeserializer.GetDynamicText("BuyForMoneyDisabled", tempDic), regColor));
			}
			else
			{
				if (item.Itemtype == AEStoreItemType.Credits) availibleOptions.Add(new StoreButtonInfo("Store_Buy_Real_Locked", DictionaryDeserializer.GetText("BuyIAPUnavailable"), regColor));
			}
		}

        //has gift and request
		if (item.Itemtype == AEStoreItemType.Airplanes || item.Itemtype == AEStoreItemType.Buildings || item.Itemtype == AEStoreItemType.Credits)
		{
			if (!item.OnlyAvailibleAsIAP)
			{
				// Gift and request buttons need a login with a loaded friend list, unless local
				// gift testing is on.
				if ((GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn && GRPCore.Instance.socialNetworkingManager.gigya.friends != null) || GRPCore.Instance.debugMaster.LocalGiftTesting)
				{
					// Sending a gift requires owning the item; requesting does not.
					if (hasitem)
					{
						availibleOptions.Add(new StoreButtonInfo("Store_Gift", DictionaryDeserializer.GetText("SendAGift"), ColorHelper.HexToColor("0x00a1de")));
					}
					else
					{
						availibleOptions.Add(new StoreButtonInfo("Store_Gift_Locked", DictionaryDeserializer.GetText("SendAGift"), regColor));
					}
					availibleOptions.Add(new StoreButtonInfo("Store_Request", DictionaryDeserializer.GetText("RequestItem"), ColorHelper.HexToColor("0x00a1de")));
				}
				else
				{
					// Without a login, both buttons are shown locked with texts asking the player
					// to log in.
					availibleOptions.Add(new StoreButtonInfo("Store_Gift_Locked", DictionaryDeserializer.GetText("SendAGiftLoginRequired"), regColor));
					availibleOptions.Add(new StoreButtonInfo("Store_Request_Locked", DictionaryDeserializer.GetText("RequestItemLoginRequired"), regColor));
				}
			}
		}

        //has sell
		if (item.Itemtype != AEStoreItemType.Credits)
		{
			// Title is used unless the type has its own localisation key below.
			string StoreItemName = item.Title;
			if (item.Itemtype == AEStoreItemType.Airports)
			{
				StoreItemName = DictionaryDeserializer.GetText("AirportFullName_" + item.Storeid);
			}
			else if (item.Itemtype == AEStoreItemType.Buildings)
			{
				StoreItemName = DictionaryDeserializer.GetText("BuildingTitle_" + item.Storeid);
			}
			else if (item.Itemtype == AEStoreItemType.Airplanes)
			{
				StoreItemName = DictionaryDeserializer.GetText("AirplaneName_" + item.Storeid);
			}

			DictionaryTextVariable[] tempDic = new DictionaryTextVariable[] { new DictionaryTextVariable("item", StoreItemName) };
			// Sell is enabled only when the ownership check above found the item.
			if (hasitem)
			{
				availibleOptions.Add(new StoreButtonInfo("Store_Sell", DictionaryDeserializer.GetDynamicText("SellItem", tempDic), ColorHelper.HexToColor("0x00a1de")));
			}
			else
			{
				availibleOptions.Add(new StoreButtonInfo("Store_Sell_Locked", DictionaryDeserializer.GetDynamicText("SellItem", tempDic), regColor));
			}
		}

		return CreateButtonsFromButtonInfo(availibleOptions, buttonWidth, totalHeight, spacing, out outHeight);
	}

	/// <summary>
	/// Create buttons stacked on top of each other, will always center, return all buttons as a List
	/// </summary>
	private static List<Element2D> CreateButtonsFromButtonInfo(List<StoreButtonInfo> buttonsInfo, float buttonWidth, float totalheight, float spacing, out int outHeight)
	{
		List<Element2D> Buttons = new List<Element2D>();

		// Splits totalheight among the buttons after subtracting spacing * count - 1. For 300,
		// spacing 10 and 4 buttons: (300 - 39) / 4 = 65.25.
		float buttonHeight = (totalheight - ((float)spacing * (float)buttonsInfo.Count - 1)) / (float)buttonsInfo.Count;

        //for 2 buttons or less use the height of 4 buttons
        if (buttonsInfo.Count <= 2)
        {
			// Small sets use the four-button height so their buttons stay the same size; this also
			// covers an empty list.
			buttonHeight = (totalheight - ((float)spacing * 4 - 1)) / 4f;
		}

        // Truncates the height, e.g. 65.25 becomes 65. The same value is used for the text layout.
        outHeight = (int)buttonHeight;

		for (int i = 0; i < buttonsInfo.Count; i++)
		{
			StoreButtonInfo temp = buttonsInfo[i];

			// Every button is created at the origin with its info's nameId as click id; stacking
			// is left to the receiver of the list.
			Element2D cononicalButton = NineSliceHelper.nineSliceWindow(Vector2.zero, (int)buttonWidth, (int)buttonHeight, 1, temp.colorOfButton, temp.nameId, NineSliceCornerSize.Small);
			PlaceButtonText(cononicalButton, temp.text, buttonWidth,outHeight, temp.iconUrl);
			Buttons.Add(cononicalButton);
		}

		return Buttons;
	}

	/// <summary>
	/// Adds a centred label with a white normal texture and an orange hover texture. It adds an
	/// icon left of the text when an icon key is given.
	/// </summary>
	public static void PlaceButtonText(Element2D parent, string header, float buttonWidth, int buttonHeight = 50, string icon = "")
	{
        LCFontSize tempHeaderFontSize = LCFontSize._24;

        int headerheight = 0, headerWidth = 0;

        Texture2D tempTex = GRPCore.Instance.textureUtility.TextToTexture2D(header, out headerWidth, out headerheight, ColorHelper.HexToColor("0xffffff"), tempHeaderFontSize, LCFont.Noa, (int)buttonWidth, true);

        //hover text colorization
        Texture2D tempTex2 = GRPCore.Instance.textureUtility.TextToTexture2D(header, out headerWidth, out headerheight, ColorHelper.HexToColor("0xE37222"), tempHeaderFontSize, LCFont.Noa, (int)buttonWidth, true);

        Element2D tempElementText = new Element2D();
		// Centred with integer halves. A 200-wide button with text 81 wide gives x = 100 - 40 =
		// 60; a height-50 button with text 20 high gives y = 15.
		tempElementText.InitElement2D(new Vector2((buttonWidth / 2f) - (headerWidth / 2), (buttonHeight / 2) - (headerheight / 2)), tempTex);
		tempElementText.SetIsButton(tempTex2);
		// The label takes the button's id, so a click on the text reports the same id as the
		// button.
		tempElementText.nameID = parent.nameID;
		parent.addChild(tempElementText);
        //reset click area to this button
		tempElementText.clickableArea = new Rect();

        //icon in front of text
        if (icon != string.Empty)
        {
			Element2D iconElement = new Element2D();
			Texture2D iconTex = GRPCore.Instance.textureLoader[icon];

			// The icon ends 10 pixels left of the text. With text at x 60 and a 32-wide icon, the
			// icon sits at x 18, centred vertically on the button.
			iconElement.InitElement2D(new Vector2(tempElementText.x - iconTex.width - 10, ( buttonHeight / 2) - (iconTex.height / 2)), iconTex);
			parent.addChild(iconElement);

		}
	}
	#endregion
}
