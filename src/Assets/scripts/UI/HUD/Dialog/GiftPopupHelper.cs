/*
 * Shows the HUD alert buttons for pending gifts and gift requests, and runs the dialogs for
 * sending, requesting, accepting, declining and claiming gifts through the social trading manager.
 * The constructor hooks the gigya general response, so a login fetches gifts and requests and a
 * logout clears them. StartRequesting repeats the fetch every 120 seconds. Each network action
 * follows one pattern: a waiting dialog with a spinning loader, a handler subscribed to a
 * trading-manager event, the manager call, then the handler removes itself and shows the result.
 * lastGift carries the gift in flight between these steps, and update must be called each frame to
 * spin the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftPopupHelper
{
    
    /// <summary>
    /// Spinner made by CreateWaitingPopup; update rotates it only while this reference is non-null,
    /// so the result handlers set it to null to stop the rotation.
    /// </summary>
    private Element2D loadingIndicator;

    /// <summary>
    /// HUD alert buttons on screen, found by nameID "Gift_Popup" or "Request_Popup"; CreatePopup
    /// removes a same-named entry first, so it leaves at most one per name.
    /// </summary>
    private List<Element2D> popups;

    /// <summary>
    /// Multiplied by Time.deltaTime and subtracted from the spinner rotation each frame, so a 0.02
    /// s frame turns it by 4.
    /// </summary>
    private int rotationSpeed = 200;

    /// <summary>
    /// Gift in flight, set by CreateRequestPopup, CreateSendingPopup and
    /// CreateAcceptingRequestPopup, the last as a StoreGiftInfoPlus carrying the transaction; read
    /// for refunds and share texts and set to null after the share dialog is answered.
    /// </summary>
    private StoreGiftInfo lastGift;

    private SocialTradingManager tradingMananager;

    /// <summary>
    /// True while a gift fetch is outstanding, so DoRequest neither fetches again nor adds
    /// OnGiftsReceived a second time; OnGiftsReceived resets it, and if no response arrives later
    /// polls skip the gift fetch.
    /// </summary>
    private bool gettingGifts;

    /// <summary>
    /// Same guard for the request fetch, reset in OnRequestReceived.
    /// </summary>
    private bool gettingRequests;

    /// <summary>
    /// Needs GRPCore.Instance and its social networking manager to exist already; the gigya
    /// subscription made here lasts until RemoveListeners.
    /// </summary>
    public GiftPopupHelper()
    {
        SocialNetworkingManager socialManager = GRPCore.Instance.socialNetworkingManager;
        socialManager.gigya.generalResponse += new GigyaGeneralEventHandler(OnGigyaResponse);
        tradingMananager = socialManager.socialTradingManager;
        popups = new List<Element2D>();
    }

    /// <summary>
    /// The class is not a MonoBehaviour, so the HUD manager hosts the polling coroutine and the
    /// loop runs only as long as that host runs it; each call starts one more loop.
    /// </summary>
    public void StartRequesting()
    {
        AMCore.Instance.hudManager.StartCoroutine (GettingRequest());
    }

    public void DoRequest()
    {
        // Without a gigya login nothing is fetched, unless the debug master enables local gift
        // testing.
        if (GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn == false && GRPCore.Instance.debugMaster.LocalGiftTesting == false)
        {
            return;
        }
        if (gettingGifts == false)
        {
            // The OnGiftReceived handler removes itself when it runs, so each fetch gets one
            // callback.
            tradingMananager.GetMyGifts();
            tradingMananager.OnGiftReceived += new TransactionsHandler(OnGiftsReceived);
            gettingGifts = true;
        }

        if(gettingRequests == false)
        {
            // Subscribed before the call, and removed again inside OnRequestReceived.
            tradingMananager.OnRequestReceived += OnRequestReceived;
            tradingMananager.GetMyRequests();
            gettingRequests = true;
        }
    }

    /// <summary>
    /// Resets the guard and unsubscribes so the next poll can fetch again, then shows the request
    /// alert at y 200 with the count, or removes it when the call failed or returned nothing; for
    /// example 3 transactions give a badge of "3".
    /// </summary>
    private void OnRequestReceived(bool succesfull, List<TradeTransaction> transactions)
    {
        gettingRequests = false;
        tradingMananager.OnRequestReceived -= OnRequestReceived;

        if (succesfull && transactions.Count > 0)
        {
            CreatePopup("Request_Popup", 200, "request_hud_plane", transactions.Count);
        }
        else
        {
            RemovePopup("Request_Popup");
        }
    }

    /// <summary>
    /// Same as OnRequestReceived for gifts: on success with at least one transaction the gift alert
    /// goes at y 100, otherwise any existing gift alert is removed.
    /// </summary>
    public void OnGiftsReceived(bool succesfull, List<TradeTransaction> transactions)
    {
        gettingGifts = false;
        tradingMananager.OnGiftReceived -= new TransactionsHandler(OnGiftsReceived);
        
        if (succesfull == true && transactions.Count > 0)
        {
            CreatePopup("Gift_Popup", 100, "present_hud_plane", transactions.Count);
        }
        else
        {
            RemovePopup("Gift_Popup");
        }
    }

    /// <summary>
    /// Rebuilds the named alert button: the old one goes first, the new one is right-aligned 10 px
    /// from the screen edge (a 1024 px screen and 64 px texture give x 950) and set blinking. The
    /// count is rendered to a texture and added as the popup's first child, which
    /// ChangePendingNumber relies on through children[0].
    /// </summary>
    private void CreatePopup(string buttonName, int YPosition, string pictureName, int number)
    {
        RemovePopup(buttonName);
        Texture2D texture = GRPCore.Instance.textureLoader[pictureName];
        Element2D popup = new Element2D();
        popup.InitElement2D(new Vector2((float) (Screen.width - texture.width - 10), (float) YPosition), texture);
        popup.nameID = buttonName;
        AMCore.Instance.hudManager.startBlinking(popup.nameID, true, 0f, 1f);
        AMCore.Instance.hudManager.popupsLayer.addChild (popup);
        
        int widthFont;
        int heightFont;

        texture = GRPCore.Instance.textureUtility.TextToTexture2D(number.ToString()+string.Empty,
                                                                        out widthFont, 
                                                                        out heightFont,
                                                                        ColorHelper.HexToColor("0x00a1de"),
                                                                        LCFontSize._22,
                                                                        LCFont.Noa,
                                                                        -1,
                                                                        true,
                                                                        true,
                                                                        false);

		Element2D count = new Element2D();
		// Puts the count in the bottom-right corner: for a 64x64 popup and 20x18 text the child
		// sits at (29, 41).
		count.InitElement2D(new Vector2(popup.width - widthFont - 15, popup.height - heightFont-5), texture);
        popup.addChild(count);
        
        popups.Add(popup);
    }

    /// <summary>
    /// Wraps an incoming request in a StoreGiftInfoPlus so the original transaction reaches
    /// AcceptRequest later, then asks the player to help out or ignore it, naming the friend,
    /// amount and localized item.
    /// </summary>
    public void CreateAcceptingRequestPopup(AEGiftItem giftItem)
    {
        lastGift = new StoreGiftInfoPlus();
        lastGift.amount = giftItem.transaction.amount;
        lastGift.friendName = giftItem.transaction.fromUserName;
        lastGift.itemKey = giftItem.Storeid;
        (lastGift as StoreGiftInfoPlus).transaction = giftItem.transaction;

        AEStoreItem storeItem = AMCore.Instance.store.library[lastGift.itemKey];
        string itemName = string.Empty;
        // Only buildings and airplanes get a text key; for other types the empty string goes to
        // GetText as it stands.
        switch (storeItem.Itemtype)
        {
            case AEStoreItemType.Buildings:
                itemName = "BuildingTitle_"+storeItem.Storeid;
                break;

            case AEStoreItemType.Airplanes:
                itemName = "AirplaneName_"+storeItem.Storeid;
                break;

            default:
                break;
        }

        itemName = DictionaryDeserializer.GetText(itemName);
        DictionaryTextVariable[] vars = new DictionaryTextVariable[]{ new DictionaryTextVariable("Friend name", lastGift.friendName),
                                                                      new DictionaryTextVariable("amount",lastGift.amount),
                                                                      new DictionaryTextVariable("requestedItem",itemName)};
         
        AMCore.Instance.hudManager.choiceWindow.createChoice(DictionaryDeserializer.GetDynamicText("RequestChoice",vars), 
                                                             DictionaryDeserializer.GetText("HelpOut"),
                                                             DictionaryDeserializer.GetText("Ignore"));
        // OnChoiceMade is static; OnHelpoutChoice stays subscribed until it receives choice 1 or
        // 2.
        ChoiceWindow.OnChoiceMade += OnHelpoutChoice;
    }
      
    /// <summary>
    /// Choice 1 closes the dialog and continues in AcceptedRequest, choice 2 only closes it; any
    /// other value leaves the handler subscribed and the dialog open.
    /// </summary>
    private void OnHelpoutChoice(int choice)
    {
        if (choice == 1)
        {
            ChoiceWindow.OnChoiceMade -= OnHelpoutChoice;
            AMCore.Instance.hudManager.choiceWindow.close();
            AcceptedRequest();
        }
        else if (choice == 2)
        {
            ChoiceWindow.OnChoiceMade -= OnHelpoutChoice;
            AMCore.Instance.hudManager.choiceWindow.close();
        }
    }

    /// <summary>
    /// When the inventory holds enough units, they are taken out at once and the accept call is
    /// sent. Otherwise the missing units are priced: if credits cover them the player is offered to
    /// buy, if not a one-button notice is shown with no handler attached. For example, a request of
    /// 5 with 2 owned and a price of 30 gives 3 missing and 90 credits.
    /// </summary>
    private void AcceptedRequest()
    {
        StoreGiftInfoPlus giftItem = lastGift as StoreGiftInfoPlus;

        int amountInInventory = AMCore.Instance.inventoryData.GetAmountForKey(giftItem.itemKey);
        ChoiceWindow choiceWindow = AMCore.Instance.hudManager.choiceWindow;
        if (amountInInventory >= giftItem.transaction.amount)
        {
            // Items leave the inventory before the server answers; OnRequestAccepted passes the
            // result to OnGiftSended, which adds lastGift back on failure.
            AddOrRemoveGiftFromInventory(false, lastGift);
            CreateWaitingPopup(DictionaryDeserializer.GetText("GiftSendOneMoment"));
            GRPCore.Instance.socialNetworkingManager.socialTradingManager.AcceptRequest(giftItem.transaction);
            GRPCore.Instance.socialNetworkingManager.socialTradingManager.OnRequestAccepted += OnRequestAccepted;
        }
        else
        {
            int moneyNeeded = CalculateMoneyToBePaid(giftItem.itemKey, giftItem.transaction.amount);
            int missingAmount = giftItem.transaction.amount - amountInInventory;

            AEStoreItem storeItem = AMCore.Instance.store.library[giftItem.itemKey];
            if (AMCore.Instance.inventoryData.Credits >= moneyNeeded)
            {
                string itemName = string.Empty;
                switch (storeItem.Itemtype)
                {
                    case AEStoreItemType.Buildings:
                        itemName = "BuildingTitle_" + storeItem.Storeid;
                        break;

                    case AEStoreItemType.Airplanes:
                        itemName = "AirplaneName_" + storeItem.Storeid;
                        break;

                    default:
                        break;
                }

                itemName = DictionaryDeserializer.GetText(itemName);

                DictionaryTextVariable[] vars = new DictionaryTextVariable[]{ new DictionaryTextVariable("amount",missingAmount),
                                                                          new DictionaryTextVariable("requestedItem",itemName),
                                                                          new DictionaryTextVariable("moneyAmount",moneyNeeded)
                                                                        };
                choiceWindow.createChoice(DictionaryDeserializer.GetDynamicText("GiftMissingItems", vars), DictionaryDeserializer.GetText("Yes"), DictionaryDeserializer.GetText("No"));
                ChoiceWindow.OnChoiceMade += OnAcceptingRequestChoice;
            }
            else
            {
                // One-button notice; no choice handler is subscribed for it.
                choiceWindow.createChoice(DictionaryDeserializer.GetText("GiftNotInInventory"), DictionaryDeserializer.GetText("Ok"));
            }
        }
    }

    /// <summary>
    /// Reads the current inventory, so the result depends on when it is called: needed 5, owned 2,
    /// price 30 gives (5 - 2) * 30 = 90. If the inventory holds more than needed, the result is
    /// negative.
    /// </summary>
    private int CalculateMoneyToBePaid(string itemKey, int neededAmount)
    {
        int amountInInventory = AMCore.Instance.inventoryData.GetAmountForKey(itemKey);
        AEStoreItem storeItem = AMCore.Instance.store.library[itemKey];
        int missingAmount = neededAmount - amountInInventory;
        int moneyToBePaid = missingAmount * storeItem.Price;
        return moneyToBePaid;
    }

    /// <summary>
    /// Choice 1 charges the missing units and then removes the whole requested amount, then sends
    /// the accept; choice 2 only closes. Any other value keeps the handler subscribed.
    /// </summary>
    private void OnAcceptingRequestChoice(int choice)
    {
        if(choice == 1)
        {
            // The cost is computed before the removal below, because CalculateMoneyToBePaid reads
            // the current inventory and would otherwise price from the reduced count.
            AMCore.Instance.inventoryData.changeCredits(-CalculateMoneyToBePaid(lastGift.itemKey, lastGift.amount), true, ChangeCreditsType.generic, 2014);
            AddOrRemoveGiftFromInventory(false, lastGift);
            AMCore.Instance.hudManager.choiceWindow.close();
            ChoiceWindow.OnChoiceMade -= OnAcceptingRequestChoice;
            CreateWaitingPopup(DictionaryDeserializer.GetText("RequestIsSend"));
            // Subscribed before AcceptRequest, so the result reaches OnRequestAccepted and then
            // OnGiftSended.
            GRPCore.Instance.socialNetworkingManager.socialTradingManager.OnRequestAccepted += OnRequestAccepted;
            GRPCore.Instance.socialNetworkingManager.socialTradingManager.AcceptRequest((lastGift as StoreGiftInfoPlus).transaction);
        }
        else if(choice == 2)
        {
            AMCore.Instance.hudManager.choiceWindow.close();
            ChoiceWindow.OnChoiceMade -= OnAcceptingRequestChoice;
        }
    }
    
    /// <summary>
    /// Remembers the requested gift for the share text, shows the waiting dialog and sends the
    /// request; OnRequestSend handles the answer. The inventory is not touched.
    /// </summary>
    public void CreateRequestPopup(StoreGiftInfo giftItem)
    {
        lastGift = giftItem;
        CreateWaitingPopup(DictionaryDeserializer.GetText("RequestBeingSend"));
        tradingMananager.OnRequestSended += new GiftUserHandler(OnRequestSend);
        tradingMananager.RequestGift(giftItem);
    }

    /// <summary>
    /// A decline goes through AcceptRequest with false, so its answer arrives on OnRequestAccepted
    /// and is handled by OnRequestDeclined.
    /// </summary>
    public void CreateDecliningRequestPopup(AEGiftItem giftItem)
    {
        CreateWaitingPopup(DictionaryDeserializer.GetText("RequestBeingDeclined"));
        tradingMananager.OnRequestAccepted += OnRequestDeclined;
        tradingMananager.AcceptRequest(giftItem.transaction,false);
    }

    /// <summary>
    /// Sends the gift back with ReceiveGift(id, false); OnGiftAcknowledDeclined handles the answer.
    /// </summary>
    public void CreateDecliningGiftPopup(AEGiftItem giftItem)
    {
        CreateWaitingPopup(DictionaryDeserializer.GetText("GiftIsSendBack"));
        tradingMananager.OnGiftAccepted += OnGiftAcknowledDeclined;
        tradingMananager.ReceiveGift(giftItem.transaction.transactionId,false);
    }

    /// <summary>
    /// Claims the gift with ReceiveGift(id, true); on success OnGiftAcknowledAccepted adds the
    /// items.
    /// </summary>
    public void CreateClaimingGiftPopup(AEGiftItem giftItem)
    {
        CreateWaitingPopup(DictionaryDeserializer.GetText("GiftBeingReceived"));
        tradingMananager.OnGiftAccepted += OnGiftAcknowledAccepted;
        tradingMananager.ReceiveGift(giftItem.transaction.transactionId,true);
    }
                 
    /// <summary>
    /// The items leave the inventory before the send; if OnGiftSended reports a failure, it adds
    /// lastGift back.
    /// </summary>
    public void CreateSendingPopup(StoreGiftInfo giftInfo)
    {
        lastGift = giftInfo;
        AddOrRemoveGiftFromInventory(false, giftInfo);
        CreateWaitingPopup(DictionaryDeserializer.GetText("GiftSendOneMoment"));
        tradingMananager.OnGiftSended += new GiftUserHandler(OnGiftSended);
        tradingMananager.GiftItem(giftInfo);
    }

    /// <summary>
    /// Replaces the choice window content with a text-only message and adds a 40x40 loader at x
    /// 350, just below the window margin. The pivot at (20, 20) makes it spin about its centre.
    /// Each call creates a new loader and moves loadingIndicator to it.
    /// </summary>
    private void CreateWaitingPopup(string text)
    {
        ChoiceWindow choiceWindow = AMCore.Instance.hudManager.choiceWindow;
        choiceWindow.createChoice(text);

        Texture2D texture = GRPCore.Instance.textureLoader["raltavel_loader_circle"];

        loadingIndicator = new Element2D();
        loadingIndicator.InitElement2D(new Vector2(350, choiceWindow.margin + 5), texture);
        loadingIndicator.width = loadingIndicator.height = 40;
        loadingIndicator.rotationPivot = new Vector2(loadingIndicator.width / 2, loadingIndicator.height / 2);
        choiceWindow.addChild(loadingIndicator);
        AMCore.Instance.worldInputManager.SetInputEnabled(true);
    }
    
    /// <summary>
    /// Must be called each frame by the owner; at 0.016 s per frame the loader turns by 3.2.
    /// </summary>
    public void update()
    {
        if (loadingIndicator != null)
        {
            loadingIndicator.rotation -= Time.deltaTime * rotationSpeed;
        }
    }

    /// <summary>
    /// Result handler for a gift send, also called by OnRequestAccepted for an accepted request. On
    /// success data is used as the friend name; on failure the message depends on data and any
    /// lastGift is added back. The share button appears only after a success with a gigya login
    /// whose provider is not GooglePlus.
    /// </summary>
    public void OnGiftSended(bool succesfull, string data)
    {
        // Removing through a new delegate instance works because delegates compare equal when
        // target and method match.
        tradingMananager.OnGiftSended -= new GiftUserHandler(OnGiftSended);
        AMCore.Instance.worldInputManager.SetInputEnabled(true);

        string text = DictionaryDeserializer.GetText("SomethingWentWrongGiftNotSend");

        if (succesfull == true)
        {
            DictionaryTextVariable[] vars = new DictionaryTextVariable[] { new DictionaryTextVariable("Friend", data)};
            text = DictionaryDeserializer.GetDynamicText("GiftHasBenSend", vars);
        }
        else
        {
            // A failure whose data is neither NO_CONNECTION nor TIMEOUT keeps the generic message.
            if (data == SocialTradingManager.NO_CONNECTION)
            {
                text = DictionaryDeserializer.GetText("UnableSendGiftNoInternet");
            }
            else if (data == SocialTradingManager.TIMEOUT)
            {
                text = DictionaryDeserializer.GetText("UnableSendGift");
            }
            // lastGift can be null here once a share dialog has been answered.
            if (lastGift != null)
            {
                AddOrRemoveGiftFromInventory(true, lastGift);
            }
        }

        if (succesfull == true && GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn == true && GRPCore.Instance.socialNetworkingManager.gigya.loginProvider != loginPlatform.GooglePlus)
        {
            AMCore.Instance.hudManager.choiceWindow.createChoice(text, DictionaryDeserializer.GetText("Ok"), DictionaryDeserializer.GetText("ShareButton"));
        }
        else
        {
            AMCore.Instance.hudManager.choiceWindow.createChoice(text, DictionaryDeserializer.GetText("Ok"));
        }
        ChoiceWindow.OnChoiceMade += onGiftSendedChoice;
        // Stops update from turning the loader left in the window.
        loadingIndicator = null;
    }
    
    /// <summary>
    /// Choice 0 is ignored and leaves the handler subscribed. Any other choice unsubscribes, closes
    /// the window and clears lastGift; choice 2, the share button, first builds the share text.
    /// Airports use their full name followed by the store id in parentheses, buildings and
    /// airplanes use localized titles, and other types keep item.Title.
    /// </summary>
    private void onGiftSendedChoice(int choice)
    {
        if (choice == 0)
        {
            return;
        }
        ChoiceWindow.OnChoiceMade -= onGiftSendedChoice;

        AMCore.Instance.hudManager.choiceWindow.close();

        if (choice == 2)
        {
            AEStoreItem item = AMCore.Instance.store.library[lastGift.itemKey];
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

            DictionaryTextVariable[] vars = new DictionaryTextVariable[]{ new DictionaryTextVariable("Friend", lastGift.friendName),
                                                                          new DictionaryTextVariable("amount",lastGift.amount),
                                                                          new DictionaryTextVariable("item",itemName)};
            string description = DictionaryDeserializer.GetDynamicText("GiftSentShare", vars);

			GRPCore.Instance.socialSharingManager.CreateSharingPopup(DictionaryDeserializer.GetText("AviationEmpire"),
			                                                          DictionaryDeserializer.GetText("GiftSent"),
			                                                         DictionaryDeserializer.GetText("DefaultSharingDescr"),
			                                                         description, "Share_receive", 
			                                                         "4DC075F0-DBBD-42AD-95FE-659BED43D97E",
			                                                         AMCore.Instance.hudManager.popupsLayer,false);
        }
        lastGift = null;
    }

    /// <summary>
    /// Same flow as OnGiftSended for a gift request, with request texts. It also closes the store
    /// popup and adds nothing back to the inventory, because a request never removed anything.
    /// </summary>
    private void OnRequestSend(bool succesfull, string data)
    {
        tradingMananager.OnRequestSended -= new GiftUserHandler(OnRequestSend);

        AMCore.Instance.hudManager.storePopup.Close();
        AMCore.Instance.worldInputManager.SetInputEnabled(true);

        string text = DictionaryDeserializer.GetText("OopsSomethingWentWrong");

        if (succesfull == true)
        {
            DictionaryTextVariable[] vars = new DictionaryTextVariable[] { new DictionaryTextVariable("Friend", data)};
            text = DictionaryDeserializer.GetDynamicText("RequestHadBeenSent", vars);
        }
        else
        {
            if (data == SocialTradingManager.NO_CONNECTION)
            {
                text = DictionaryDeserializer.GetText("UnableRequestGiftNoInternet");
            }
            else if (data == SocialTradingManager.TIMEOUT)
            {
                text = DictionaryDeserializer.GetText("UnableRequestGift");
            }
        }
        if (succesfull && GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn && GRPCore.Instance.socialNetworkingManager.gigya.loginProvider != loginPlatform.GooglePlus)
        {
            AMCore.Instance.hudManager.choiceWindow.createChoice(text, DictionaryDeserializer.GetText("Ok"), DictionaryDeserializer.GetText("ShareButton"));
        }
        else
        {
            AMCore.Instance.hudManager.choiceWindow.createChoice(text, DictionaryDeserializer.GetText("Ok"));
        }
        ChoiceWindow.OnChoiceMade += onRequestSendedChoice;
        loadingIndicator = null;
    }

    /// <summary>
    /// Same as onGiftSendedChoice, with the request share texts and keys.
    /// </summary>
    private void onRequestSendedChoice(int choice)
    {
        if (choice == 0)
        {
            return;
        }
        ChoiceWindow.OnChoiceMade -= onRequestSendedChoice;

        AMCore.Instance.hudManager.choiceWindow.close();

        if (choice == 2)
        {
            AEStoreItem item = AMCore.Instance.store.library[lastGift.itemKey];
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
            DictionaryTextVariable[] vars = new DictionaryTextVariable[]{ new DictionaryTextVariable("Friend", lastGift.friendName),
                                                                          new DictionaryTextVariable("amount",lastGift.amount),
                                                                          new DictionaryTextVariable("item",itemName)};
            string description = DictionaryDeserializer.GetDynamicText("RequestShare", vars);

			GRPCore.Instance.socialSharingManager.CreateSharingPopup(DictionaryDeserializer.GetText("AviationEmpire"),
			                                                         DictionaryDeserializer.GetText("RequestSent"),
			                                                         DictionaryDeserializer.GetText("DefaultSharingDescr"),
			                                                         description, "Share_request", 
			                                                         "CC9CDFD0-EF50-445C-80FB-CBA6E1B7685D",
			                                                         AMCore.Instance.hudManager.popupsLayer,false);
        }
        lastGift = null;
    }

    /// <summary>
    /// On success closes the waiting dialog, opens the store popup with the received transaction
    /// and adds its items; on failure shows a one-button error. Either way the gift badge is then
    /// set from receivedGifts, or removed when that list is empty.
    /// </summary>
    private void OnGiftAcknowledAccepted(bool succesfull, TradeTransaction transaction)
    {
        tradingMananager.OnGiftAccepted -= OnGiftAcknowledAccepted;
        if (succesfull == true)
        {
            AMCore.Instance.hudManager.choiceWindow.close();
            AMCore.Instance.worldInputManager.SetInputEnabled(true);
            AMCore.Instance.hudManager.storePopup.OpenWithGift(transaction);
            AddTransactionToInventory(transaction);
        }
        else
        {
            AMCore.Instance.worldInputManager.SetInputEnabled(true);
            AMCore.Instance.hudManager.choiceWindow.createChoice(DictionaryDeserializer.GetText("UnableRetrieveRequests"), DictionaryDeserializer.GetText("Ok"));
        }
        if (tradingMananager.receivedGifts.Count > 0)
        {
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            {
                Debug.Log("Gift accepted > Change gift popup number to " + tradingMananager.receivedGifts.Count);
            }
            ChangePendingNumber("Gift_Popup");
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            {
                Debug.Log("Gift accepted > Remove gift popup");
            }
            RemovePopup("Gift_Popup");
        }
    }
    /// <summary>
    /// Runs whether or not the decline succeeded. With gifts still pending it updates the badge and
    /// reopens the inventory bar on Gifts. The filter index is shifted by one, and 1 is turned into
    /// -1: index 0 gives -1, index 2 gives 3. With none left it opens the root content and removes
    /// the alert.
    /// </summary>
    private void OnGiftAcknowledDeclined(bool succesfull, TradeTransaction transaction)
    {
        tradingMananager.OnGiftAccepted -= OnGiftAcknowledDeclined;
        AMCore.Instance.hudManager.choiceWindow.close();
        AMCore.Instance.worldInputManager.SetInputEnabled(true);
        if (GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedGifts.Count > 0)
        {
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            {
                Debug.Log("Gift declined > Change gift popup number to " + tradingMananager.receivedGifts.Count);
            }
            ChangePendingNumber("Gift_Popup");
            int index = AMCore.Instance.hudManager.inventoryBar.currentFilterIdx + 1;
            if(index == 1)
            {
                index = -1;
            }
            AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Gifts, index);
        }
        else
        {
            if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            {
                Debug.Log("Gift declined > Remove gift popup");
            }
            AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Root, -1);
            RemovePopup("Gift_Popup");
        }
    }

    /// <summary>
    /// Adds one unit per transaction.amount through the add call for the item type; types other
    /// than the four shown are skipped.
    /// </summary>
    private void AddTransactionToInventory(TradeTransaction transaction)
    {
        AEStoreItem item = AMCore.Instance.libraries.storeLibrary[transaction.storeKey];
        for (int i = 0; i < transaction.amount; i++)
        {
            if (item.Itemtype == AEStoreItemType.Airplanes)
            {
                AMCore.Instance.inventoryData.AddAirplane(item.Storeid);
            }
            else if (item.Itemtype == AEStoreItemType.Airports)
            {
                AMCore.Instance.inventoryData.AddAirport(item.Storeid);
            }
            else if (item.Itemtype == AEStoreItemType.Buildings)
            {
                AMCore.Instance.inventoryData.AddBuilding(item.Storeid);
            }
            else if (item.Itemtype == AEStoreItemType.Miscellaneous)
            {
                AMCore.Instance.inventoryData.AddMiscellaneous(item.Storeid);
            }
        }
    }

    /// <summary>
    /// Adds (isAdded true) or removes one unit per gift.amount, so an amount of 0 or less changes
    /// nothing; types other than the four shown are skipped.
    /// </summary>
    private void AddOrRemoveGiftFromInventory(bool isAdded, StoreGiftInfo gift)
    {
        AEStoreItem item = AMCore.Instance.libraries.storeLibrary[gift.itemKey];
        for (int i = 0; i < gift.amount; i++)
        {
            if (isAdded == true)
            {
                if (item.Itemtype == AEStoreItemType.Airplanes)
                {
                    AMCore.Instance.inventoryData.AddAirplane(item.Storeid);
                }
                else if (item.Itemtype == AEStoreItemType.Airports)
                {
                    AMCore.Instance.inventoryData.AddAirport(item.Storeid);
                }
                else if (item.Itemtype == AEStoreItemType.Buildings)
                {
                    AMCore.Instance.inventoryData.AddBuilding(item.Storeid);
                }
                else if (item.Itemtype == AEStoreItemType.Miscellaneous)
                {
                    AMCore.Instance.inventoryData.AddMiscellaneous(item.Storeid);
                }
            }
            else
            {
                if (item.Itemtype == AEStoreItemType.Airplanes)
                {
                    AMCore.Instance.inventoryData.RemoveAirplane(item.Storeid);
                }
                else if (item.Itemtype == AEStoreItemType.Airports)
                {
                    AMCore.Instance.inventoryData.RemoveAirport(item.Storeid);
                }
                else if (item.Itemtype == AEStoreItemType.Buildings)
                {
                    AMCore.Instance.inventoryData.RemoveBuilding(item.Storeid);
                }
                else if (item.Itemtype == AEStoreItemType.Miscellaneous)
                {
                    AMCore.Instance.inventoryData.RemoveMiscellaneous(item.Storeid);
                }
            }
        }
    }

    /// <summary>
    /// Ignores succesfull; it closes the waiting dialog, enables input and rebuilds the request
    /// badge and inventory bar.
    /// </summary>
    private void OnRequestDeclined(bool succesfull,string userName)
    {
        tradingMananager.OnRequestAccepted -= OnRequestDeclined;
        AMCore.Instance.hudManager.choiceWindow.close();
        AMCore.Instance.worldInputManager.SetInputEnabled(true);
        RefreshInventory();
    }
    
    /// <summary>
    /// Reuses OnGiftSended for the result dialog and the refund on failure, then refreshes the
    /// request badge and inventory bar.
    /// </summary>
    private void OnRequestAccepted(bool succesfull,string data)
    {
        tradingMananager.OnRequestAccepted -= OnRequestAccepted;
        AMCore.Instance.hudManager.choiceWindow.close();
        AMCore.Instance.worldInputManager.SetInputEnabled(true);
        OnGiftSended(succesfull,data);
        RefreshInventory();
    }

    /// <summary>
    /// Mirrors OnGiftAcknowledDeclined for requests: a count above zero updates the badge and
    /// reopens the Gifts view with the same filter-index shift, and an empty list opens the root
    /// content and removes the request alert.
    /// </summary>
    private void RefreshInventory()
    {
        if (GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedRequests.Count > 0)
        {
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            {
                Debug.Log("Refresh inventory > Change request popup number to " + tradingMananager.receivedRequests.Count);
            }

            ChangePendingNumber("Request_Popup");
            int index = AMCore.Instance.hudManager.inventoryBar.currentFilterIdx + 1;
            if (index == 1)
            {
                index = -1;
            }
            AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Gifts, index);
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos)
            {
                Debug.Log("Refresh inventory > Remove request popup");
            }
            AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Root, -1);
           RemovePopup("Request_Popup");
        }
    }

    /// <summary>
    /// Expects the named popup to be in popups with its count as first child, as CreatePopup builds
    /// it; the count texture is rebuilt from the manager's list, receivedRequests for the request
    /// alert and receivedGifts otherwise. The text sits 10 px from the right edge here, so a 64x64
    /// popup with 20x18 text gives (34, 41).
    /// </summary>
    void ChangePendingNumber(string buttonName)
    {
        Element2D foundPopup = popups.Find(item => item.nameID == buttonName);
        List<TradeTransaction> transactions = GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedGifts;
        if (buttonName == "Request_Popup")
        {
            transactions = GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedRequests;
        }

        int widthFont;
        int heightFont;

        Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(transactions.Count.ToString() + string.Empty,
                                                                        out widthFont, 
                                                                        out heightFont,
                                                                        ColorHelper.HexToColor("0x00a1de"),
                                                                        LCFontSize._22,
                                                                        LCFont.Noa,
                                                                        -1,
                                                                        true,
                                                                        true,
                                                                        false);

        foundPopup.children[0].InitElement2D(new Vector2(foundPopup.width - widthFont - 10, foundPopup.height - heightFont-5), texture);
        AMCore.Instance.hudManager.startBlinking(foundPopup.nameID, true, 0f, 1f);
    }

    /// <summary>
    /// Does nothing when no popup has that name; otherwise it drops the children, detaches the
    /// popup from the layer it was added to and removes it from the list.
    /// </summary>
    void RemovePopup(string buttonName)
    {
        Element2D foundPopup = popups.Find(item => item.nameID == buttonName);
        if (foundPopup != null)
        {
            foundPopup.removeAllChildren(false);
            foundPopup.parent.removeChild(foundPopup);
            popups.Remove(foundPopup);
        }
    }
    
    /// <summary>
    /// Failed statuses are ignored; login and auto-login start a fetch, logout clears everything,
    /// and other event types do nothing.
    /// </summary>
    void OnGigyaResponse(GigyaEventTypes type, string status, object result)
    {
        if (status == Gigya.FAILED_STATUS)
        {
            return;
        }
        switch (type)
        {
            case GigyaEventTypes.Login:
            case GigyaEventTypes.AutoLogin:
                DoRequest();
                break;
            case GigyaEventTypes.Logout:
                HandleLogout();
                break;
        }
    }
    
    /// <summary>
    /// Empties the manager's gift and request lists, removes both alerts, and if the inventory bar
    /// is open on Gifts, switches it to the root content.
    /// </summary>
    void HandleLogout()
    {
        tradingMananager.ClearGiftsAndRequests();
        RemovePopup("Gift_Popup");
        RemovePopup("Request_Popup");
        
        InventoryBar inventoryBar = AMCore.Instance.hudManager.inventoryBar;
        if(inventoryBar.isOpen && inventoryBar.currentContentType == InventoryBar.InventoryContentType.Gifts)
        {
            inventoryBar.Open(InventoryBar.InventoryContentType.Root, -1);
        }
    }
    
    /// <summary>
    /// Hides the alerts but keeps them in popups, so Show can bring the same elements back.
    /// </summary>
    public void Hide()
    {
        for (int i = 0; i < popups.Count; i++)
        {
            popups[i].visible = false;
        }
    }

    public void Show() 
    {
        for (int i = 0; i < popups.Count; i++)
        {
            popups[i].visible = true;
        }
    }

    /// <summary>
    /// Returns true when the tap hit one of the two alerts, telling the caller it was handled, and
    /// false otherwise. Each alert tap is logged to analytics. If the matching list is empty the
    /// stale alert is removed; otherwise the inventory bar opens on Gifts.
    /// </summary>
    public bool HandleClick(string tappedElementName)
    {
        if (tappedElementName == "Gift_Popup")
        {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Gift alert");
            if (GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedGifts.Count <= 0)
            {
                RemovePopup("Gift_Popup");
                return true;
            }
        }
        else if (tappedElementName == "Request_Popup")
        {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Request alert");
            if (GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedRequests.Count <= 0)
            {
                RemovePopup("Request_Popup");
                return true;
            }
        }

        if (tappedElementName == "Gift_Popup" || tappedElementName == "Request_Popup")
        {
            AMCore.Instance.hudManager.inventoryBar.Open(InventoryBar.InventoryContentType.Gifts, -1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Never ends on its own: it fetches at once and then every 120 seconds, until the host stops
    /// it.
    /// </summary>
    private IEnumerator GettingRequest()
    {
        while (true)
        {
            DoRequest();

            yield return new WaitForSeconds(120);
        }
    }

    /// <summary>
    /// Removes only the gigya handler; handlers still subscribed to the trading manager or the
    /// choice window remain attached.
    /// </summary>
    public void RemoveListeners()
    {
        GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= new GigyaGeneralEventHandler(OnGigyaResponse);
    }

    /// <summary>
    /// Adds the trade transaction to StoreGiftInfo so the accept path can pass the original
    /// transaction back to AcceptRequest; the casts of lastGift give it only when
    /// CreateAcceptingRequestPopup created it.
    /// </summary>
    private class StoreGiftInfoPlus : StoreGiftInfo
    {
        public TradeTransaction transaction;
    }
}
