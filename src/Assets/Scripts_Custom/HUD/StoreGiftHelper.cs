/*
 * Builds the HUD element trees for store gifting: a scrollable grid of social friends to pick
 * from, a confirmation panel and a received-gift panel. It also turns received gifts and requests
 * into store list items. Each builder creates Element2D nodes, renders localized text to textures
 * with fixed colors and fonts, and positions everything from the popup size passed in. The friend
 * grid fills a slider element the caller supplies and reports its scroll sizes through out
 * parameters. Item names come from the store library by key, with airports, buildings and
 * airplanes using dictionary titles instead of the stored title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreGiftHelper
{
	/// <summary>
	/// Returns a root that holds the title and a group wrapping sliderElement, and fills the slider
	/// with one thumbnail per unique site friend. scrollUpHeight is the height of two rows, and
	/// maxScrollHeight is how far the slider may scroll. With no friends and local gift testing
	/// off, the title becomes a centered notice and both outs are zero.
	/// </summary>
	public static Element2D CreateFriendSelectionWindow(Element2D sliderElement, int popupWidth, int popupHeight, int borderSpacing, out int scrollUpHeight, out int maxScrollHeight)
	{
		StorePopup popup = AMCore.Instance.hudManager.storePopup;
		Element2D back = popup.CreateBackButton(new Vector2(borderSpacing, borderSpacing));

		Element2D parentForSlider = new Element2D();
		Element2D groupElement = new Element2D();
		// The group starts below the back button and title band. With borderSpacing 10 it starts
		// at y 65 and is popupHeight minus 80 tall.
		groupElement.y = borderSpacing * 2 + 45;
		groupElement.isGroup = true;
		groupElement.groupWidth = popupWidth;
		groupElement.groupHeight = popupHeight - borderSpacing * 3 - 50;
		groupElement.addChild(sliderElement);
		parentForSlider.addChild(groupElement);
		
		
		
		List<System.Collections.Hashtable> friends = GRPCore.Instance.socialNetworkingManager.gigya.friends;
		List<System.Collections.Hashtable> newFriends = new List<System.Collections.Hashtable>();
		if(friends != null && friends.Count > 0)
		{
			for(int i=0;i<friends.Count;i++)
			{
				System.Collections.Hashtable friend = friends[i];
				
				bool isSiteUID = false;
				bool result = false;
				// A friend qualifies only when it has an isSiteUID entry whose text parses as
				// true; a missing key, false or unparsable text leaves it out.
				if(friend.Contains("isSiteUID"))
				{
					result = bool.TryParse(friend["isSiteUID"].ToString(), out isSiteUID);
					if(isSiteUID)
						isSiteUID = result;
				}
				
				if(isSiteUID && friend.Contains("nickname"))
				{
					// Friends are deduplicated by nickname, keeping the first one seen. Each check
					// is a linear search over the friends already kept.
					System.Collections.Hashtable alreadyExists = newFriends.Find(item => item.Contains("nickname") && object.Equals(item["nickname"], friend["nickname"]));
					
					if(alreadyExists == null)
						newFriends.Add(friend);
				}
				
			}
		}
		
		int width = 0;
		int height = 0;
		DictionaryTextVariable[] variables = new DictionaryTextVariable[] { new DictionaryTextVariable("Provider", GRPCore.Instance.socialNetworkingManager.gigya.loginProvider) };
		// The login provider is substituted into the SocialFriends text, and the title is centered
		// horizontally by its measured width.
		Texture2D label = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetDynamicText("SocialFriends", variables), out width, out height, ColorHelper.HexToColor("0xe37222"), LCFontSize._40, LCFont.Noa, popupWidth, true, true, false);
		Element2D title = new Element2D();
		title.InitElement2D(new Vector2(popupWidth/2 - width/2, borderSpacing), label);
		parentForSlider.addChild(title);
		
		if(newFriends.Count == 0 && !GRPCore.Instance.debugMaster.LocalGiftTesting)
		{
			label = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("NoFriendsFoundGifting"), out width, out height, ColorHelper.HexToColor("0xe37222"), LCFontSize._24, LCFont.Noa, popupWidth, true, true, false);
			// The same title element is reused for the notice and recentered both ways on the
			// popup, while the empty slider group stays in the tree.
			title.InitElement2D(new Vector2(popupWidth/2 - width/2, popupHeight/2 - height/2 - parentForSlider.y), label);
			scrollUpHeight = 0;
			maxScrollHeight = 0;
			return parentForSlider;
		}
		
		const int amountPerRow = 5;
		const int picSize = 77;
		// This is the horizontal gap that lets five 77-pixel thumbnails and six gaps fill the
		// width. For popupWidth 600 it is (600 - 385) / 6 = 35 after integer division.
		int spacing = (popupWidth - (picSize * amountPerRow)) / ((amountPerRow + 1));
		int x = spacing;
		int y = 0;
		
		// Aligns the back button with the grid's left column.
		back.x = spacing;
		
		int amount = newFriends.Count;
		// Local gift testing shows 15 placeholder entries with a fixed name and no picture instead
		// of real friends.
		if(GRPCore.Instance.debugMaster.LocalGiftTesting)
		{
			amount = 15;
		}

		
		// Two rows plus padding; with borderSpacing 10 this is 154 + 40 = 194.
		scrollUpHeight = picSize * 2 + borderSpacing * 4;
		// Integer division counts whole pages of ten friends, which is two rows of five. With
		// borderSpacing 10, 23 friends give 2 pages, or 388, and fewer than ten give no scroll at
		// all.
		maxScrollHeight = scrollUpHeight * (amount / (amountPerRow * 2));
		for(int i=0;i<amount;i++)
		{
			string userName = "Sam Tester";
			string pictureUrl = string.Empty;
			if(!GRPCore.Instance.debugMaster.LocalGiftTesting)
			{
				System.Collections.Hashtable friend = newFriends[i];
				if(friend.Contains("thumbnailURL"))
					pictureUrl = (string)friend["thumbnailURL"];
				
				if(friend.Contains("nickname"))
					userName = (string)friend["nickname"];
			}
			
			ThumbnailElement element = new ThumbnailElement(pictureUrl, userName, scrollUpHeight);
			element.InitElement2D(new Vector2(x, y), null);
			sliderElement.addChild(element);
			element.width = element.height = picSize;
			element.nameID = "Store_Gift_User_" + i;
			element.updateMaxSizes();
			// Pictures are fetched right away only for rows that start above scrollUpHeight. With
			// borderSpacing 10 the rows sit at y 0, 97, 194…, so only the first two rows load
			// here.
			if(y < scrollUpHeight)
				element.loadPicture();
			x+= picSize + spacing;
			// After every fifth thumbnail the cursor wraps to the next row.
			if(i % amountPerRow == amountPerRow - 1)
			{
				x = spacing;
				y += picSize + borderSpacing * 2;
			}
		}

		return parentForSlider;
	}
	
	/// <summary>
	/// Builds the gift or request confirmation panel in the area right of startpos. It holds a
	/// 100-pixel profile picture with a frame, the confirmation sentence beneath it, a warning
	/// pinned to the bottom, and decline and OK buttons just above the warning. Everything centers
	/// on middlePos, the midpoint between startpos and popupWidth: for startpos 200 and width 600
	/// that is 400, so the picture starts at x 350.
	/// </summary>
	public static Element2D CreateConfirmationWindow(StoreGiftInfo giftInfo, float startpos, int popupWidth, int popupheight, int spacing)
	{
		Element2D parent = new Element2D();
		
		float middlePos = startpos + (popupWidth - startpos)/ 2;
		
		int imagesize = 100;
		Element2D profileImage = new Element2D();
		profileImage.InitElement2D(new Vector2(middlePos - 50, spacing), giftInfo.thumb);
		profileImage.width = profileImage.height = imagesize;
		parent.addChild(profileImage);
		
		Element2D border = new Element2D();
		border.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["avatar_gift_bg"]);
		// The frame is a child of the picture, so it moves with it and matches its 100-pixel size.
		border.width = border.height = profileImage.width;
		profileImage.addChild(border);
		
		AEStoreItem item = AMCore.Instance.libraries.storeLibrary[giftInfo.itemKey];
		
		int width = 0;
		int height = 0;
		
		string itemName = item.Title;
		
		if(item.Itemtype == AEStoreItemType.Airports)
		{
			itemName = DictionaryDeserializer.GetText("AirportFullName_" + item.Storeid) + "    ( " + item.Storeid + " ) ";
		}
		else if(item.Itemtype == AEStoreItemType.Buildings)
		{
			itemName = DictionaryDeserializer.GetText("BuildingTitle_" + item.Storeid);
		}
		else if(item.Itemtype == AEStoreItemType.Airplanes)
		{
			itemName = DictionaryDeserializer.GetText("AirplaneName_" + item.Storeid);
		}
		
		DictionaryTextVariable[] variables = new DictionaryTextVariable[] { new DictionaryTextVariable("amount", giftInfo.amount), new DictionaryTextVariable("item", itemName), new DictionaryTextVariable("Friend", giftInfo.friendName) };
			
		string giftText = DictionaryDeserializer.GetDynamicText("ConfirmationGift", variables);
		// Requests use a different sentence, and further down they replace the warning with an
		// empty string before it is rendered.
		if(giftInfo.sendingState == GiftSendingState.request)
			giftText = DictionaryDeserializer.GetDynamicText("ConfirmationRequest", variables);
		
		Texture2D label = GRPCore.Instance.textureUtility.TextToTexture2D(giftText, out width, out height, ColorHelper.HexToColor("0xe37222"), LCFontSize._22, LCFont.Noa, popupWidth - (int)startpos, true, true, false);
		Element2D title = new Element2D();
		title.InitElement2D(new Vector2(middlePos - width/2, profileImage.y + imagesize), label);
		parent.addChild(title);
		
		string warning = DictionaryDeserializer.GetText("AutoSyncWarning");
		if(giftInfo.sendingState == GiftSendingState.request)
			warning = string.Empty;
		
		label = GRPCore.Instance.textureUtility.TextToTexture2D(warning, out width, out height, ColorHelper.HexToColor("0x003145"), LCFontSize._20, LCFont.Noa, popupWidth - (int)startpos - spacing/2, true, true, false);
		Element2D labelElement = new Element2D();
		labelElement.InitElement2D(new Vector2(middlePos - width/2, popupheight - spacing - height), label);
		parent.addChild(labelElement);
		
		Element2D close = new Element2D();
		Texture2D closeTexture = GRPCore.Instance.textureLoader["Button_Decline"];
		// Decline sits just right of center and OK just left of it, both on the row directly above
		// the warning label.
		close.InitElement2D(new Vector2(middlePos + spacing, labelElement.y - closeTexture.height), closeTexture);
		close.nameID = "Store_Gift_Close";
		parent.addChild(close);
		
		Element2D accept = new Element2D();
		closeTexture = GRPCore.Instance.textureLoader["Button_Ok"];
		accept.InitElement2D(new Vector2(middlePos - spacing-closeTexture.width, close.y), closeTexture);
		accept.nameID = "Store_Gift_Accept";
		parent.addChild(accept);
		
		return parent;
	}
	
	/// <summary>
	/// Collects received gifts followed by received requests and wraps each one in an AEGiftItem
	/// that keeps its transaction and is titled by sender and kind. A transaction whose storeKey is
	/// not in the store library is skipped, with a warning at log level 2 or higher, so the result
	/// can be shorter than the two lists combined.
	/// </summary>
	public static List<AEStoreItem> GetStoreItems()
	{
		List<AEStoreItem> items = new List<AEStoreItem>();
		
		List<TradeTransaction> alltransactions = new List<TradeTransaction>();
		
		List<TradeTransaction> gifts = GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedGifts;
		List<TradeTransaction> requests = GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedRequests;
		alltransactions.AddRange(gifts);
		alltransactions.AddRange(requests);
		
		for(int i=0;i<alltransactions.Count;i++)
		{
			TradeTransaction transaction = alltransactions[i];
			AEStoreItem item = AMCore.Instance.libraries.storeLibrary[transaction.storeKey];
            if (item == null)
            {
                if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Trying to get gift with name: " + transaction.storeKey);
            }
            else
            {
                AEGiftItem newItem = new AEGiftItem(item);
                newItem.transaction = transaction;
                DictionaryTextVariable[] variables = new DictionaryTextVariable[]{new DictionaryTextVariable("Friend", transaction.fromUserName)};
                if(transaction.isRequest)
                {
                    newItem.Title = DictionaryDeserializer.GetDynamicText("RequestFrom", variables);
                }else{
                    newItem.Title = DictionaryDeserializer.GetDynamicText("GiftFrom", variables);
                }
                items.Add(newItem);
            }
		}
		
		return items;
	}
	
	/// <summary>
	/// Builds the panel for a received gift, with the message in the right half of the popup and a
	/// share button at the bottom right.
	/// </summary>
	public static Element2D CreateReceivedWindow(StoreGiftInfo giftInfo, AEStoreItem item, int popupWidth, int popupHeight, int borderSpacing)
	{
		Element2D parent = new Element2D();
		
		int rightSide = popupWidth/2;
		
		int width = 0;
		int height = 0;
		
		string itemName = item.Title;

        if (item.Itemtype == AEStoreItemType.Airports)
        {
            itemName = DictionaryDeserializer.GetText("AirportFullName_" + item.Storeid) + "    ( " + item.Storeid + " ) ";
        }
        else if (item.Itemtype == AEStoreItemType.Buildings)
        {
            itemName = DictionaryDeserializer.GetText("BuildingTitle_" + item.Storeid);
        }
        else if (item.Itemtype == AEStoreItemType.Airplanes)
        {
            itemName = DictionaryDeserializer.GetText("AirplaneName_" + item.Storeid);
        }
		
		DictionaryTextVariable[] variables = new DictionaryTextVariable[] { new DictionaryTextVariable("amount", giftInfo.amount), new DictionaryTextVariable("item", itemName), new DictionaryTextVariable("Friend", giftInfo.friendName) };
		Texture2D label;
		// Only an amount of exactly one uses the singular text; every other amount, zero included,
		// uses the plural.
		if(giftInfo.amount == 1)
		{
			label = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetDynamicText("ReceivedGiftText", variables), out width, out height, ColorHelper.HexToColor("0xe37222"), LCFontSize._24, LCFont.Noa, rightSide, true, true, false);
		}
		else
		{
			label = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetDynamicText("ReceivedGiftTextPlural", variables), out width, out height, ColorHelper.HexToColor("0xe37222"), LCFontSize._24, LCFont.Noa, rightSide, true, true, false);
		}
		Element2D element = new Element2D();
		// Centers the text in the right half and vertically: for width 600 its horizontal center
		// is x 450.
		element.InitElement2D(new Vector2(rightSide + rightSide/2 - width/2, popupHeight/2 - height/2), label);
		parent.addChild(element);
		
		string text = DictionaryDeserializer.GetText("ShareButton");
		Button share = new Button(text, false, Vector2.zero, "Store_Share_Gift_Received");
		share.x = popupWidth - 20 - share.maxWidth;
		// The button's right edge is 20 pixels from the popup's right side, and half of its height
		// hangs below the popup's bottom edge.
		share.y = popupHeight - share.maxHeight / 2.0f;
		parent.addChild(share);
		
		return parent;
	}
}
