/*
 * Builds the store window's whole element tree from scratch on every Build call: a dimming
 * overlay, a centered nine-slice window, a content element and a close button, then the one view
 * chosen by currentView. Open with an item sets that item and view and resets the gift step and
 * buy amount before building. handleClick maps button names to actions that change currentView,
 * giftStep or buyAmount and rebuild, or that hand off to the store manager, the inventory data,
 * the gift popups or social sharing. Update eases the scroll slider toward scrollTarget, and Close
 * disables the 3D viewer and drops every child.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game store window: shows one store item (its 3D view, stats and the buy/sell/gift buttons of
/// StoreVisualHelper) and handles buying, selling, building packs, airport templates and gifts between friends.
/// </summary>
public class StorePopup : Element2D
{
	/// <summary>
	/// Stages of the gift-sending view: options shows the gift or request buttons, friends shows
	/// the friend list, and confirmation shows the chosen friend and the item.
	/// </summary>
	private enum GiftStep
	{
		options,
		friends,
		confirmation
	}

	/// <summary>
	/// Layout in pixels, measured from the window's top left corner; the 800x480 window is centered
	/// on the screen.
	/// </summary>
	private const int popupWidth = 800;
	private const int popupHeight = 480;
	private const int borderSpacing = 20;
	private const int viewportWidth = 300;
	private const int viewportHeight = 230;
	private const int buttonWidth = 320;

	/// <summary>
	/// True from the end of Build until Close; handleClick and the scroll easing in Update do
	/// nothing while it is false.
	/// </summary>
	public bool isCreated { get; private set; }

	public bool isOpen
	{
		get { return isCreated && visible; }
	}

	/// <summary>
	/// Stays set after Close, so the parameterless Open can rebuild the same item later.
	/// </summary>
	private AEStoreItem currentItem;
	private StorePopupView currentView = StorePopupView.Info;
	/// <summary>
	/// Only read by BuildGiftSend; Open with an item and StartGift set it back to options.
	/// </summary>
	private GiftStep giftStep;
	/// <summary>
	/// Created by OpenWithGift or StartGift, then filled in by the gift buttons and the friend
	/// selection.
	/// </summary>
	private StoreGiftInfo giftInfo;
	private TradeTransaction receivedGift;
	/// <summary>
	/// Kept between 1 and MaxBuyAmount by the up and down buttons of the BuyMultiple view.
	/// </summary>
	private int buyAmount = 1;

	private Element2D window;
	/// <summary>
	/// Parent of every element a view adds; AddText, AddViewport and the button helpers need it, so
	/// they only work after Build has created it.
	/// </summary>
	private Element2D content;

	//scrolling list (friends, pack contents)
	private Element2D scrollSlider;
	/// <summary>
	/// How far, in pixels, the list is scrolled down; Update moves the slider's y toward
	/// -scrollTarget.
	/// </summary>
	private float scrollTarget;
	/// <summary>
	/// Pixels moved by one press of the up or down button, as reported by the helper that built the
	/// list.
	/// </summary>
	private int scrollStep;
	/// <summary>
	/// Largest value scrollTarget may take; 0 means the list fits, and then AddScrollButtons adds
	/// no buttons.
	/// </summary>
	private int maxScroll;
	/// <summary>
	/// Frame in which the scroll easing last ran.
	/// </summary>
	private int lastUpdateFrame = -1;

	/// <summary>
	/// Templates in the order of their buttons; the number after STORE_TEMPLATE_ in a button name
	/// is an index into this list.
	/// </summary>
	private List<AETemplateItem> shownTemplates = new List<AETemplateItem>();

	public StorePopup()
	{
		InitElement2D(Vector2.zero, null);
		// Stays hidden and empty until one of the Open overloads builds it.
		visible = false;
	}

	#region Open and close
	/// <summary>
	/// Shows the current item again, with what changed (after a purchase, a sale, ...).
	/// </summary>
	public void Open()
	{
		// Rebuilding keeps currentView, giftStep and buyAmount, so the same view comes back with
		// fresh data.
		if (currentItem == null)
		{
			return;
		}
		Build();
	}

	public void Open(string storeKey, StorePopupView view)
	{
		// An unknown store key logs a warning and leaves the popup as it was.
		AEStoreItem item = AMCore.Instance.store.library[storeKey];
		if (item == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("StorePopup: no store item " + storeKey);
			return;
		}
		Open(item, view);
	}

	public void Open(AEStoreItem item, StorePopupView view)
	{
		if (item == null)
		{
			return;
		}

		currentItem = item;
		currentView = view;
		// Every fresh open starts the gift flow at its first step and the amount at 1.
		giftStep = GiftStep.options;
		buyAmount = 1;
		Build();

		// One page visit is recorded per open, not per rebuild.
		AnalyticsBinding.doPageVisit("/Game/Store/" + item.Storeid);
	}

	/// <summary>
	/// Opens the store on a random item of a category (Category).
	/// </summary>
	public void OpenRandom(int category)
	{
		List<AEStoreItem> items;
		// FLIGHTS and any number outside the enum fall through to the airplanes.
		switch ((Category)category)
		{
			case Category.AIRPORTS:
				items = AMCore.Instance.store.library.Airports;
				break;
			case Category.CITY_BUILDINGS:
				items = AMCore.Instance.store.library.Buildings;
				break;
			default:
				items = AMCore.Instance.store.library.Airplanes;
				break;
		}

		if (items == null || items.Count == 0)
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("StorePopup: no items in category " + (Category)category);
			return;
		}

		// Random.Range with ints excludes its maximum, so every index from 0 to Count - 1 can be
		// picked.
		Open(items[Random.Range(0, items.Count)], StorePopupView.Info);
	}

	/// <summary>
	/// Shows a received gift (or request) of a friend.
	/// </summary>
	public void OpenWithGift(TradeTransaction transaction)
	{
		// The item is looked up before anything is stored, so a gift of an unknown item changes
		// nothing.
		AEStoreItem item = AMCore.Instance.store.library[transaction.storeKey];
		if (item == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("StorePopup: gift of unknown item " + transaction.storeKey);
			return;
		}

		receivedGift = transaction;
		giftInfo = new StoreGiftInfo();
		giftInfo.itemKey = item.Storeid;
		giftInfo.amount = transaction.amount;
		giftInfo.friendName = transaction.fromUserName;
		// The transaction's isRequest flag decides whether the receive view treats it as a request
		// or a gift.
		giftInfo.sendingState = transaction.isRequest ? GiftSendingState.request : GiftSendingState.gift;

		Open(item, StorePopupView.GiftReceive);
	}

	public void Close()
	{
		// Nothing to undo if the window was never built or is already closed.
		if (!isCreated)
		{
			return;
		}

		// AddViewport activated the viewer for the item; it is switched off here.
		if (AMCore.Instance.store.renderToTextureViewer != null)
		{
			AMCore.Instance.store.renderToTextureViewer.Disable();
		}

		removeAllChildren(false);
		// References are dropped so nothing from the old tree is used until Build creates new
		// elements.
		window = null;
		content = null;
		scrollSlider = null;
		shownTemplates.Clear();

		isCreated = false;
		visible = false;
	}
	#endregion

	/// <summary>
	/// A back button in the window, placed at position; it returns to the item's info.
	/// </summary>
	public Element2D CreateBackButton(Vector2 position)
	{
		// In handleClick a back button closes the popup in the GiftReceive and ExtraInfoUse views
		// and returns to the info view in all others.
		Button back = new Button(DictionaryDeserializer.GetText("Back"), false, position, Button.STORE_BACK);
		content.addChild(back);
		return back;
	}

	#region Building the views
	/// <summary>
	/// Each call removes every child and builds again, resetting scrolling to the top and emptying
	/// shownTemplates so template indices start at 0.
	/// </summary>
	private void Build()
	{
		removeAllChildren(false);
		scrollSlider = null;
		scrollTarget = 0;
		maxScroll = 0;
		shownTemplates.Clear();

		// Full-screen, 65% opaque backdrop named Store_bkg; handleClick closes the popup when it
		// is tapped, so a tap outside the window closes it.
		Element2D overlay = new Element2D();
		overlay.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2"]);
		overlay.width = Screen.width;
		overlay.height = Screen.height;
		overlay.clickableArea = new Rect(0, 0, Screen.width, Screen.height);
		overlay.alpha = 0.65f;
		overlay.nameID = "Store_bkg";
		addChild(overlay);

		// Centers the window; on a 1280x720 screen its corner is at (640 - 400, 360 - 240) = (240,
		// 120).
		Vector2 windowPosition = new Vector2(Screen.width / 2 - popupWidth / 2, Screen.height / 2 - popupHeight / 2);
		window = NineSliceHelper.nineSliceWindow(windowPosition, popupWidth, popupHeight, 1f, "Store_window", NineSliceCornerSize.Big);
		addChild(window);

		content = new Element2D();
		content.InitElement2D(Vector2.zero, null);
		window.addChild(content);

		Texture2D closeTexture = AMCore.Instance.libraries.airportGUI.Button_Sluiten;
		Element2D close = new Element2D();
		// Puts the center of the close button on the window's top right corner: x = 800 - width /
		// 2, y = -height / 2.
		close.InitElement2D(new Vector2(popupWidth - closeTexture.width / 2, -closeTexture.height / 2), closeTexture);
		close.SetIsButton(AMCore.Instance.libraries.airportGUI.Button_Sluiten_Down);
		close.nameID = Button.STORE_CLOSE;
		window.addChild(close);

		// Info, and any view not listed here, is built by BuildInfo.
		switch (currentView)
		{
			case StorePopupView.Sell:
				BuildSell();
				break;
			case StorePopupView.BuyMultiple:
				BuildBuyMultiple();
				break;
			case StorePopupView.Template:
				BuildTemplates();
				break;
			case StorePopupView.ExtraInfo:
				BuildExtraInfo(false);
				break;
			case StorePopupView.ExtraInfoUse:
				BuildExtraInfo(true);
				break;
			case StorePopupView.GiftSend:
				BuildGiftSend();
				break;
			case StorePopupView.GiftReceive:
				BuildGiftReceive();
				break;
			default:
				BuildInfo();
				break;
		}

		// Set only after the view is built, so input is not handled half way through.
		isCreated = true;
		visible = true;
	}

	private void BuildInfo()
	{
		// AddTitle returns the y just below the title, where every part of the view starts.
		float y = AddTitle(ItemName(currentItem));

		AddViewport(new Vector2(borderSpacing, y));

		//stats icons below the viewport
		float iconX = borderSpacing;
		// One row of stat icons below the viewport, 5 pixels apart.
		float iconY = y + viewportHeight + borderSpacing / 2;
		foreach (ColoredElement2D icon in StoreVisualHelper.StatsIconElements(currentItem))
		{
			icon.x = iconX;
			icon.y = iconY;
			content.addChild(icon);
			iconX += icon.width + 5;
		}

		//description between the viewport and the buttons
		float descriptionX = borderSpacing * 2 + viewportWidth;
		// Width left between the viewport and the buttons: 800 - 320 - 300 - 4 * 20 = 100 pixels.
		int descriptionWidth = popupWidth - buttonWidth - viewportWidth - borderSpacing * 4;
		if (!string.IsNullOrEmpty(currentItem.Description))
		{
			AddText(currentItem.Description, new Vector2(descriptionX, y), descriptionWidth, LCFontSize._20, "0x003145");
		}

		//buttons on the right
		int buttonHeight;
		// The helper gets the height left below the title and reports its button height; the
		// buttons are stacked 10 pixels apart.
		List<Element2D> buttons = StoreVisualHelper.CreateButtons(currentItem, buttonWidth, popupHeight - y - borderSpacing, 10, out buttonHeight);
		float buttonY = y;
		foreach (Element2D button in buttons)
		{
			button.x = popupWidth - borderSpacing - buttonWidth;
			button.y = buttonY;
			content.addChild(button);
			buttonY += buttonHeight + 10;
		}

		// Packs that list buildings get an extra button, on the icon row at the description's x,
		// that opens the ExtraInfo view.
		AEMiscellaneousItem pack = currentItem as AEMiscellaneousItem;
		if (pack != null && pack.BuildingPack_List != null && pack.BuildingPack_List.Length > 0)
		{
			Button info = new Button(DictionaryDeserializer.GetText("BuildingPacks"), false, new Vector2(descriptionX, iconY), Button.STORE_INFO);
			content.addChild(info);
		}
	}

	private void BuildSell()
	{
		float y = AddTitle(ItemName(currentItem));
		AddViewport(new Vector2(borderSpacing, y));

		// SellPrice rounds Price times the sell percentage of the item type.
		DictionaryTextVariable[] variables = new DictionaryTextVariable[] { new DictionaryTextVariable("price", SellPrice(currentItem)) };
		Vector2 textPosition = new Vector2(borderSpacing * 2 + viewportWidth, y);
		Element2D text = AddText(DictionaryDeserializer.GetDynamicText("SellForGameMoney", variables), textPosition, popupWidth - viewportWidth - borderSpacing * 3, LCFontSize._24, "0xe37222");

		// Yes and No are placed one spacing below the text, whose height depends on how far it
		// wrapped.
		AddConfirmButtons(new Vector2(textPosition.x, text.y + text.height + borderSpacing), Button.STORE_SELL_CONFIRM, Button.STORE_SELL_CANCEL);
	}

	private void BuildBuyMultiple()
	{
		float y = AddTitle(DictionaryDeserializer.GetText("BuyMultiple"));
		AddViewport(new Vector2(borderSpacing, y));

		float x = borderSpacing * 2 + viewportWidth;
		// Total price of the chosen amount, e.g. 3 x 250 = 750 credits.
		DictionaryTextVariable[] variables = new DictionaryTextVariable[] { new DictionaryTextVariable("amountCredits", currentItem.Price * buyAmount) };
		Element2D amount = AddText(buyAmount + "x " + ItemName(currentItem), new Vector2(x, y), popupWidth - (int)x - borderSpacing, LCFontSize._32, "0xe37222");
		Element2D price = AddText(DictionaryDeserializer.GetDynamicText("BuyForCredits", variables), new Vector2(x, amount.y + amount.height + 10), popupWidth - (int)x - borderSpacing, LCFontSize._24, "0x003145");

		// The minus and plus buttons share their names with the scroll buttons; handleClick tells
		// them apart by currentView.
		Button down = new Button("-", false, new Vector2(x, price.y + price.height + borderSpacing), Button.STORE_DOWN);
		content.addChild(down);
		Button up = new Button("+", false, new Vector2(down.x + down.maxWidth + 10, down.y), Button.STORE_UP);
		content.addChild(up);

		AddConfirmButtons(new Vector2(x, up.y + up.maxHeight + borderSpacing), Button.STORE_BUY_CONFIRM, Button.STORE_BUY_CANCEL);
	}

	/// <summary>
	/// One button per template of the store library, whatever the current item is; a template
	/// without a title is labelled with its total building count, e.g. amounts 2 and 3 give "5x".
	/// </summary>
	private void BuildTemplates()
	{
		float y = AddTitle(DictionaryDeserializer.GetText("BuyPack"));
		CreateBackButton(new Vector2(borderSpacing, popupHeight - borderSpacing - 50));

		List<AETemplateItem> templates = AMCore.Instance.store.library.Templates;
		float x = borderSpacing;
		for (int i = 0; templates != null && i < templates.Count; i++)
		{
			AETemplateItem template = templates[i];
			int buildings = 0;
			foreach (EntityTemplateWrapper wrapper in template.AirportEntities)
			{
				buildings += wrapper.amount;
			}

			string label = (template.Title != null && template.Title != string.Empty) ? template.Title : (buildings + "x");
			// Before the Add, shownTemplates.Count is the index this template gets, so the button
			// name and the list stay in step.
			Button button = new Button(label, false, new Vector2(x, y), Button.STORE_TEMPLATE_ + shownTemplates.Count);
			content.addChild(button);
			shownTemplates.Add(template);

			y += button.maxHeight + 10;
			// Below y 360 (480 - 120) the list wraps into a second column 400 pixels to the right,
			// starting again at y 60.
			if (y > popupHeight - 120)
			{
				y = borderSpacing * 3;
				x += popupWidth / 2;
			}
		}
	}

	/// <summary>
	/// Lists the contents of a pack in a scrolling list; useable shows a Use button where the other
	/// case shows a back button.
	/// </summary>
	private void BuildExtraInfo(bool useable)
	{
		float y = AddTitle(ItemName(currentItem));

		EntityTemplateWrapper[] wrappers = PackContents(currentItem);
		scrollSlider = new Element2D();
		scrollSlider.InitElement2D(Vector2.zero, null);

		int scrollHeight;
		int maxScrollHeight;
		// The list is drawn inside scrollSlider, which Update moves; it may fill the height below
		// the title minus 90 pixels for the buttons.
		Element2D list = StoreVisualHelper.CreateBuildingExtraInfo(scrollSlider, wrappers, popupWidth - borderSpacing * 2, popupHeight - (int)y - 90, borderSpacing, out scrollHeight, out maxScrollHeight);
		list.x = borderSpacing;
		list.y = y;
		content.addChild(list);
		scrollStep = scrollHeight;
		// A negative value from the helper is clamped to 0, which means no scrolling and no scroll
		// buttons.
		maxScroll = Mathf.Max(0, maxScrollHeight);

		float buttonsY = popupHeight - borderSpacing - 50;
		if (useable)
		{
			Button use = new Button(DictionaryDeserializer.GetText("UseButton"), true, new Vector2(popupWidth - borderSpacing - 200, buttonsY), Button.STORE_USE);
			content.addChild(use);
		}
		else
		{
			CreateBackButton(new Vector2(borderSpacing, buttonsY));
		}
		AddScrollButtons(buttonsY);
	}

	private void BuildGiftSend()
	{
		// The friend step takes the whole window: no title and no viewport.
		if (giftStep == GiftStep.friends)
		{
			scrollSlider = new Element2D();
			scrollSlider.InitElement2D(Vector2.zero, null);

			int scrollUpHeight;
			int maxScrollHeight;
			Element2D friends = StoreGiftHelper.CreateFriendSelectionWindow(scrollSlider, popupWidth, popupHeight, borderSpacing, out scrollUpHeight, out maxScrollHeight);
			content.addChild(friends);
			scrollStep = scrollUpHeight;
			maxScroll = Mathf.Max(0, maxScrollHeight);
			AddScrollButtons(popupHeight - borderSpacing - 50);
			return;
		}

		float y = AddTitle(ItemName(currentItem));
		AddViewport(new Vector2(borderSpacing, y));

		// After a friend is picked, only the confirmation is shown next to the viewport.
		if (giftStep == GiftStep.confirmation)
		{
			Element2D confirmation = StoreGiftHelper.CreateConfirmationWindow(giftInfo, borderSpacing * 2 + viewportWidth, popupWidth, popupHeight, borderSpacing);
			content.addChild(confirmation);
			return;
		}

		// Request buttons only when giftInfo is set and asks for a request; otherwise, including
		// when giftInfo is null, the gift buttons.
		List<Element2D> buttons = (giftInfo != null && giftInfo.sendingState == GiftSendingState.request)
			? StoreVisualHelper.CreateRequestButtons(currentItem, buttonWidth, popupHeight - (int)y - borderSpacing, 10)
			: StoreVisualHelper.CreateGiftButtons(currentItem, buttonWidth, popupHeight - (int)y - borderSpacing, 10);
		float buttonY = y;
		foreach (Element2D button in buttons)
		{
			button.x = popupWidth - borderSpacing - buttonWidth;
			button.y = buttonY;
			content.addChild(button);
			buttonY += button.maxHeight + 10;
		}
		CreateBackButton(new Vector2(borderSpacing, popupHeight - borderSpacing - 50));
	}

	private void BuildGiftReceive()
	{
		float y = AddTitle(ItemName(currentItem));
		AddViewport(new Vector2(borderSpacing, y));

		// The received-gift window fills the width of the popup and the height minus two spacings.
		Element2D received = StoreGiftHelper.CreateReceivedWindow(giftInfo, currentItem, popupWidth, popupHeight - borderSpacing * 2, borderSpacing);
		content.addChild(received);
	}
	#endregion

	#region Helpers
	private float AddTitle(string title)
	{
		Element2D label = AddText(title, new Vector2(borderSpacing, borderSpacing), popupWidth - borderSpacing * 4, LCFontSize._32, "0x00a1de");
		// Returns the y for the content below: title y plus its height plus 10, e.g. a title 40
		// pixels high at y 20 gives 70.
		return label.y + label.height + borderSpacing / 2;
	}

	private Element2D AddText(string text, Vector2 position, int wrapWidth, LCFontSize fontSize, string hexColor)
	{
		int width;
		int height;
		// The text is rendered into a texture, wrapped at wrapWidth, and shown as a label that
		// ignores taps.
		Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(text, out width, out height, ColorHelper.HexToColor(hexColor), fontSize, LCFont.Noa, wrapWidth, true, true, false);
		Element2D label = new Element2D();
		label.InitElement2D(position, texture);
		label.isTappable = false;
		content.addChild(label);
		return label;
	}

	/// <summary>
	/// The element only holds the place; the 3D view comes from the store's render-to-texture
	/// viewer, set to the same 300x230 size and loaded with the current item. Without a viewer the
	/// area stays empty.
	/// </summary>
	private void AddViewport(Vector2 position)
	{
		RenderToTextureViewer viewer = AMCore.Instance.store.renderToTextureViewer;
		TextureViewerElement viewport = new TextureViewerElement();
		viewport.InitElement2D(position, null);
		viewport.width = viewportWidth;
		viewport.height = viewportHeight;
		viewport.isTappable = false;
		content.addChild(viewport);

		if (viewer != null)
		{
			viewer.captureWidth = viewportWidth;
			viewer.captureHeight = viewportHeight;
			viewer.ActivateStoreItem(currentItem.Itemtype, currentItem.VisualIdentifier, RequiresSpecialDecor(currentItem));
		}
	}

	private void AddConfirmButtons(Vector2 position, string confirmId, string cancelId)
	{
		Button confirm = new Button(DictionaryDeserializer.GetText("Yes"), true, position, confirmId);
		content.addChild(confirm);
		// No is placed one spacing to the right of Yes, measured from Yes's maxWidth.
		Button cancel = new Button(DictionaryDeserializer.GetText("No"), false, new Vector2(position.x + confirm.maxWidth + borderSpacing, position.y), cancelId);
		content.addChild(cancel);
	}

	private void AddScrollButtons(float y)
	{
		// Nothing to scroll, so no buttons.
		if (maxScroll <= 0)
		{
			return;
		}
		Button up = new Button("^", false, new Vector2(popupWidth / 2 - 60, y), Button.STORE_UP);
		content.addChild(up);
		Button down = new Button("v", false, new Vector2(popupWidth / 2 + 10, y), Button.STORE_DOWN);
		content.addChild(down);
	}

	/// <summary>
	/// Localized name by item type; airports also show their store id in parentheses, other types
	/// not listed use the item's Title.
	/// </summary>
	private static string ItemName(AEStoreItem item)
	{
		switch (item.Itemtype)
		{
			case AEStoreItemType.Airports:
				return DictionaryDeserializer.GetText("AirportFullName_" + item.Storeid) + "    ( " + item.Storeid + " ) ";
			case AEStoreItemType.Buildings:
				return DictionaryDeserializer.GetText("BuildingTitle_" + item.Storeid);
			case AEStoreItemType.Airplanes:
				return DictionaryDeserializer.GetText("AirplaneName_" + item.Storeid);
			default:
				return item.Title;
		}
	}

	private static int SellPrice(AEStoreItem item)
	{
		// Item types without a sell percentage stay at 0 and sell for nothing.
		float percentage = 0f;
		switch (item.Itemtype)
		{
			case AEStoreItemType.Airplanes:
				percentage = AMCore.Instance.settings.financial.AirplaneSellPercentage;
				break;
			case AEStoreItemType.Buildings:
				percentage = AMCore.Instance.settings.financial.BuildingSellPercentage;
				break;
			case AEStoreItemType.Airports:
				percentage = AMCore.Instance.settings.financial.AirportSellPercentage;
				break;
		}
		// E.g. a price of 1000 with a percentage of 0.5 sells for 500.
		return Mathf.RoundToInt(item.Price * percentage);
	}

	/// <summary>
	/// Pack contents for a miscellaneous pack or a template; anything else gives an empty array, so
	/// callers can loop without a null check.
	/// </summary>
	private static EntityTemplateWrapper[] PackContents(AEStoreItem item)
	{
		AEMiscellaneousItem pack = item as AEMiscellaneousItem;
		if (pack != null && pack.BuildingPack_List != null)
		{
			return pack.BuildingPack_List;
		}
		AETemplateItem template = item as AETemplateItem;
		if (template != null && template.AirportEntities != null)
		{
			return template.AirportEntities;
		}
		return new EntityTemplateWrapper[0];
	}

	/// <summary>
	/// New items of this year, and owned airports, are shown in their special decor.
	/// </summary>
	private static bool RequiresSpecialDecor(AEStoreItem item)
	{
		if (item.Itemtype == AEStoreItemType.Buildings || item.Itemtype == AEStoreItemType.Airplanes)
		{
			// Buildings and airplanes get the decor when their unlock year equals the year of the
			// current objective.
			return AMCore.Instance.objectiveManager.getCurrentObjective().year == item.YearUnlocked;
		}
		if (item.Itemtype == AEStoreItemType.Airports)
		{
			// Airports get it when at least one is in the inventory.
			return AMCore.Instance.inventoryData.GetInventoryCount(item) > 0;
		}
		return false;
	}

	private int MaxBuyAmount()
	{
		// Free items can be bought up to 99 at a time.
		if (currentItem.Price <= 0)
		{
			return 99;
		}
		// Integer division: 1000 credits at a price of 300 allow 3; at least 1 is allowed even
		// when the player can't pay, and Buy then refuses.
		return Mathf.Clamp(AMCore.Instance.inventoryData.Credits / currentItem.Price, 1, 99);
	}
	#endregion

	#region Input
	public override void Update()
	{
		// The base update runs every time; only the scroll easing is limited to once per frame.
		base.Update();

		//the HUD and the renderer both update the popup: once per frame is enough
		if (!isCreated || lastUpdateFrame == Time.frameCount)
		{
			return;
		}
		lastUpdateFrame = Time.frameCount;

		if (scrollSlider != null && scrollSlider.y != -scrollTarget)
		{
			// Moves a tenth of the remaining distance per 1/100 second, e.g. 16% of it at 60
			// frames per second, and snaps to the target once within 1 pixel.
			scrollSlider.y = Mathf.Lerp(scrollSlider.y, -scrollTarget, Mathf.Clamp01(Time.deltaTime * 10f));
			if (Mathf.Abs(scrollSlider.y + scrollTarget) < 1f)
			{
				scrollSlider.y = -scrollTarget;
			}
		}
	}

	/// <summary>
	/// Returns true when the click belongs to the store; names without the Store_ prefix are left
	/// to other handlers.
	/// </summary>
	public bool handleClick(string elementName)
	{
		if (!isCreated || string.IsNullOrEmpty(elementName))
		{
			return false;
		}

		// Checked before the prefix test, since the background's name must close the popup in
		// every view.
		if (elementName == Button.STORE_CLOSE || elementName == "Store_bkg")
		{
			PlaySound("GenericButton");
			Close();
			return true;
		}

		if (!elementName.StartsWith("Store_"))
		{
			return false;
		}

		// Locked buttons only play the deny sound.
		if (elementName.EndsWith("_Locked"))
		{
			PlaySound("DenyOrErrorSound");
			return true;
		}

		if (elementName == Button.STORE_BACK || elementName == Button.STORE_BUY_CANCEL || elementName == Button.STORE_SELL_CANCEL || elementName == Button.STORE_GIFT_CLOSE)
		{
			PlaySound("GenericButton");
			if (currentView == StorePopupView.GiftReceive || currentView == StorePopupView.ExtraInfoUse)
			{
				Close();
			}
			else
			{
				Open(currentItem, StorePopupView.Info);
			}
		}
		else if (elementName == Button.STORE_BUY_INGAME)
		{
			Buy(1);
		}
		else if (elementName == Button.STORE_BUY_MULTIPLE)
		{
			PlaySound("GenericButton");
			Open(currentItem, StorePopupView.BuyMultiple);
		}
		else if (elementName == Button.STORE_UP || elementName == Button.STORE_DOWN)
		{
			// In BuyMultiple up and down change the amount; elsewhere they scroll, with up
			// lowering scrollTarget by one step toward the top, e.g. step 80 turns 160 into 80.
			int direction = (elementName == Button.STORE_UP) ? 1 : -1;
			if (currentView == StorePopupView.BuyMultiple)
			{
				buyAmount = Mathf.Clamp(buyAmount + direction, 1, MaxBuyAmount());
				Build();
			}
			else
			{
				scrollTarget = Mathf.Clamp(scrollTarget - direction * scrollStep, 0, maxScroll);
			}
		}
		else if (elementName == Button.STORE_BUY_CONFIRM)
		{
			Buy(buyAmount);
		}
		else if (elementName == Button.STORE_BUY_REAL)
		{
			PlaySound("GenericButton");
			// The second argument set to true here also goes with template purchases; plain
			// in-game purchases call Buy without it.
			AMCore.Instance.store.manager.Buy(currentItem.Storeid, true);
		}
		else if (elementName == Button.STORE_BUY_TEMPLATE)
		{
			PlaySound("GenericButton");
			Open(currentItem, StorePopupView.Template);
		}
		else if (elementName.StartsWith(Button.STORE_TEMPLATE_))
		{
			// The rest of the name is the template's index in shownTemplates; BuyTemplate ignores
			// anything that does not parse or is out of range.
			BuyTemplate(elementName.Substring(Button.STORE_TEMPLATE_.Length));
		}
		else if (elementName == Button.STORE_SELL)
		{
			PlaySound("GenericButton");
			Open(currentItem, StorePopupView.Sell);
		}
		else if (elementName == Button.STORE_SELL_CONFIRM)
		{
			Sell();
		}
		else if (elementName == Button.STORE_INFO)
		{
			PlaySound("GenericButton");
			Open(currentItem, StorePopupView.ExtraInfo);
		}
		else if (elementName.StartsWith(Button.STORE_BUILDING_PACK_ID))
		{
			// Shows details of one pack building on top of the window; the whole element name goes
			// to the helper.
			StoreVisualHelper.CreateBuildingPopup(PackContents(currentItem), elementName, window);
		}
		else if (elementName == Button.STORE_USE)
		{
			UsePack();
		}
		else if (elementName == Button.STORE_GIFT || elementName == Button.STORE_REQUEST)
		{
			PlaySound("GenericButton");
			StartGift(elementName == Button.STORE_GIFT ? GiftSendingState.gift : GiftSendingState.request);
		}
		else if (elementName == Button.STORE_GIFT_GIFT || elementName == Button.STORE_GIFT_REQUEST)
		{
			PlaySound("GenericButton");
			// giftInfo must already exist here, made by StartGift when the gift flow was opened.
			giftInfo.sendingState = (elementName == Button.STORE_GIFT_GIFT) ? GiftSendingState.gift : GiftSendingState.request;
			giftStep = GiftStep.friends;
			Build();
		}
		else if (elementName == Button.STORE_GIFT_REQUEST_All)
		{
			PlaySound("GenericButton");
			ShareOnWall("RequestOnWall");
		}
		else if (elementName.StartsWith(Button.STORE_GIFT_USER_ID))
		{
			SelectFriend(elementName);
		}
		else if (elementName == Button.STORE_GIFT_ACCEPT)
		{
			SendGift();
		}
		else if (elementName == Button.STORE_SHARE_GIFT_RECEIVED)
		{
			PlaySound("GenericButton");
			ShareOnWall("ReceivedGiftText");
		}

		// Any Store_ name counts as handled, even one that matched no branch.
		return true;
	}

	private void PlaySound(string key)
	{
		GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, key);
	}
	#endregion

	#region Actions
	private void Buy(int amount)
	{
		// The full price of the amount must be covered, e.g. 3 x 250 needs at least 750 credits;
		// otherwise only the not-enough-money message is shown.
		int totalPrice = currentItem.Price * amount;
		if (AMCore.Instance.inventoryData.Credits < totalPrice)
		{
			AMCore.Instance.hudManager.NotEnoughMoney();
			return;
		}

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("StorePopup: buying " + amount + "x " + currentItem.Storeid + " for " + totalPrice);
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Store - Buy", currentItem.Storeid, amount);

		// The item is kept in a local, so every unit in the loop below buys the same store id.
		AEStoreItem item = currentItem;
		if (AMCore.Instance.store.renderToTextureViewer != null)
		{
			AMCore.Instance.store.renderToTextureViewer.BuyActiveItem(RequiresSpecialDecor(item));
		}
		PlaySound("MoneyRemoved");

		//every purchase refreshes the popup (InventoryData), which then shows the info again
		currentView = StorePopupView.Info;
		// The manager buys one unit per call, so an amount of 3 makes three purchases.
		for (int i = 0; i < amount; i++)
		{
			AMCore.Instance.store.manager.Buy(item.Storeid);
		}
	}

	private void Sell()
	{
		// Only owned items can be sold.
		if (AMCore.Instance.inventoryData.GetInventoryCount(currentItem) <= 0)
		{
			PlaySound("DenyOrErrorSound");
			return;
		}

		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Store - Sell", currentItem.Storeid, 1);

		if (AMCore.Instance.store.renderToTextureViewer != null)
		{
			AMCore.Instance.store.renderToTextureViewer.SellActiveItem(RequiresSpecialDecor(currentItem));
		}
		PlaySound("MoneyAdded");

		currentView = StorePopupView.Info;
		// Sells exactly one unit, then rebuilds in the info view set just before.
		AMCore.Instance.store.manager.Sell(currentItem.Storeid, 1);
		Open();
	}

	private void BuyTemplate(string indexText)
	{
		int index;
		if (!int.TryParse(indexText, out index) || index < 0 || index >= shownTemplates.Count)
		{
			return;
		}

		AETemplateItem template = shownTemplates[index];
		AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.Key == currentItem.Storeid);
		// An airport that already has landing slots gets the template version without a landing;
		// one without, or not found, gets the version with it.
		bool hasLanding = airport != null && airport.GetLandingSlots() > 0;
		string templateId = hasLanding ? template.storeIdWithoutLanding : template.storeIdWithLanding;

		PlaySound("GenericButton");
		// The airport to upgrade is stored before the purchase is started.
		AMCore.Instance.inventoryData.SetUpgradableAirport(currentItem.Storeid);
		AMCore.Instance.store.manager.Buy(templateId, true);
	}

	private void UsePack()
	{
		// A pack can only be used while at least one is in the inventory.
		if (AMCore.Instance.inventoryData.GetAmountForKey(currentItem.Storeid, currentItem.Itemtype) <= 0)
		{
			PlaySound("DenyOrErrorSound");
			return;
		}

		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Store - Use", currentItem.Storeid, 1);
		PlaySound("ConfirmNotificationSound");

		// The item is kept in a local because the popup is closed before the pack is taken out of
		// the inventory.
		AEStoreItem item = currentItem;
		Close();
		//taking the pack out of the inventory opens it (InventoryData.HandleMiscellaneous)
		AMCore.Instance.inventoryData.RemoveMiscellaneous(item);
	}

	private void StartGift(GiftSendingState state)
	{
		// A gift started from the store is always for one unit.
		giftInfo = new StoreGiftInfo();
		giftInfo.itemKey = currentItem.Storeid;
		giftInfo.amount = 1;
		giftInfo.sendingState = state;

		currentView = StorePopupView.GiftSend;
		giftStep = GiftStep.options;
		Build();
	}

	private void SelectFriend(string elementName)
	{
		// The tap may hit the thumbnail itself or an element inside it, so the parent is checked
		// too; anything else is ignored.
		Element2D element = content.getObjectByname(elementName);
		ThumbnailElement thumbnail = element as ThumbnailElement;
		if (thumbnail == null && element != null)
		{
			thumbnail = element.parent as ThumbnailElement;
		}
		if (thumbnail == null)
		{
			return;
		}

		PlaySound("GenericButton");
		giftInfo.friendName = thumbnail.userName;
		// Friends without a picture are shown with the default thumbnail.
		giftInfo.thumb = (thumbnail.texture != null) ? thumbnail.texture : MainMenuGigyaHelper.Instance.defaultFacebook;
		giftStep = GiftStep.confirmation;
		Build();
	}

	private void SendGift()
	{
		if (giftInfo == null)
		{
			return;
		}

		//the gift popups take the gift out of the inventory, send it and show the server's answer
		GiftPopupHelper gifts = AMCore.Instance.hudManager.giftPopupHelper;
		if (giftInfo.sendingState == GiftSendingState.gift)
		{
			gifts.CreateSendingPopup(giftInfo);
		}
		else
		{
			gifts.CreateRequestPopup(giftInfo);
		}

		PlaySound("ConfirmNotificationSound");
		// After the gift or request is handed on, the popup goes back to the item's info.
		Open(currentItem, StorePopupView.Info);
	}

	private void ShareOnWall(string messageKey)
	{
		// Without giftInfo the message says amount 1 and an empty friend name.
		DictionaryTextVariable[] variables = new DictionaryTextVariable[] {
			new DictionaryTextVariable("item", ItemName(currentItem)),
			new DictionaryTextVariable("amount", giftInfo != null ? giftInfo.amount : 1),
			new DictionaryTextVariable("Friend", giftInfo != null ? giftInfo.friendName : string.Empty)
		};
		string message = DictionaryDeserializer.GetDynamicText(messageKey, variables);

		GRPCore.Instance.socialSharingManager.CreateSharingPopup(DictionaryDeserializer.GetText("AviationEmpire", true), ItemName(currentItem), DictionaryDeserializer.GetText("DefaultSharingDescr", true), message, "Share_receive", currentItem.Storeid, AMCore.Instance.hudManager.popupsLayer, false);
	}
	#endregion
}
