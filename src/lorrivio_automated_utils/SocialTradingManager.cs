/*
 * Sends gifting, request and blacklist calls to a remote server as function-call strings in a
 * posted form, and turns the JSON replies into events for the game. Each public action builds a
 * call string and passes it to StartUrlRequest, which runs LoadDataFromUrl as a coroutine; the
 * coroutine calls back with a success flag and the reply text. Sending a gift and accepting a
 * request take two steps: a getTimestamp call whose reply CheckData parses, saving the game
 * locally and to the cloud, then the giftItem or acceptRequest call carrying the server timestamp.
 * lastGiftInfo and lastTradeTransaction carry state between the steps, so a second action started
 * before the first finishes replaces what the pending step will use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SocialTradingManager
{
	/// <summary>
	/// These two strings are passed as the data argument to callbacks on failure, and some handlers
	/// forward them to their events, for example OnGiftSended(false, data).
	/// </summary>
	public static string TIMEOUT = "Timeout";
    public static string NO_CONNECTION = "No Connection";

	/// <summary>
	/// Set by GiftItem and RequestGift and read later by the reply handlers for friendName, itemKey
	/// and amount.
	/// </summary>
	private StoreGiftInfo lastGiftInfo;
	/// <summary>
	/// Set by AcceptRequest and read when the timestamp reply arrives, to build the acceptRequest
	/// call.
	/// </summary>
	private TradeTransaction lastTradeTransaction;

	/* EVENTS */
	public TransactionsHandler OnGiftReceived;
	/// <summary>
	/// Raised for both accepting and denying a gift, since both replies go through
	/// OnGiftReceivedCompleet.
	/// </summary>
	public TransactionHandler OnGiftAccepted;
	public GiftUserHandler OnGiftSended;
    /// <summary>
    /// Arguments are success, server timestamp and latest timestamp; every failure path passes -1
    /// for both numbers.
    /// </summary>
    public GiftTimeStampHandler OnTimestampReceived;

	public TransactionsHandler OnRequestReceived;
	/// <summary>
	/// Receives the sender's name on success, and on failure either an empty string or the raw
	/// failure data.
	/// </summary>
	public GiftUserHandler OnRequestAccepted;
	public GiftUserHandler OnRequestSended;

	public GiftHandler OnAddedToBlacklist;
	public GiftHandler OnRemovedFromBlacklist;

	/* PUBLIC PROPERTIES */
	public List<TradeTransaction> receivedGifts = new List<TradeTransaction>();
	public List<TradeTransaction> receivedRequests = new List<TradeTransaction>();
	/// <summary>
	/// Only OnTimestamp updates this, and it stores the "latest" value, not the "server" value.
	/// </summary>
	public long lastKnownServerTimestamp = -1; // timestamp not known on server and local not found either

	/* PRIVATE PROPERTIES */
	private Gigya gigya;
    /// <summary>
    /// CheckData stores the "server" value here, not the "latest" one.
    /// </summary>
    private long lastTransactionTimeStamp;
    /// <summary>
    /// Stays empty until init sets it from the debug master.
    /// </summary>
    private string baseUrl = string.Empty;

	/// <summary>
	/// In seconds; compared against the sum of Time.deltaTime across frames.
	/// </summary>
	private float timeOutTime = 5f;

	/* INIT */
	public SocialTradingManager()
	{
		// Needs GRPCore.Instance and its socialNetworkingManager to exist when the manager is
		// constructed.
		gigya = GRPCore.Instance.socialNetworkingManager.gigya;

		GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded += OnGameSceneLoaded;
		// With this subscription, a login or auto-login while in the game scene triggers a
		// timestamp fetch.
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += OnGigyaResponse;
	}
	
	/// <summary>
	/// After Dispose, gigya is null, so any public method that reads the user id will throw; the
	/// unsubscribes go through GRPCore rather than the field, so they still work.
	/// </summary>
	public void Dispose()
	{
        gigya = null;

		GRPCore.Instance.sceneTransitionManager.OnGameSceneLoaded -= OnGameSceneLoaded;
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= OnGigyaResponse;
	}

    /* EVENT HANDLERS */
    void OnGigyaResponse(GigyaEventTypes type, string status, object result)
    {
        // All other Gigya event types are ignored, and so are logins outside the game scene.
        if (type == GigyaEventTypes.Login || type == GigyaEventTypes.AutoLogin)
        {
            if (GRPCore.Instance.sceneTransitionManager.currentScene == SceneTransitionManager.GameScene.gameScene)
            {
                GetServerTimeStamps();
            }
        }
    }

    private void OnGameSceneLoaded(SceneTransitionManager.GameStartMode startMode)
    {
    }

	/* PUBLIC METHODS - OLD */
	public void TradeItem(int friendIndex, string itemId, int userAmount, string friendItemId, int friendAmount)
	{
	}

	public void AcceptTrade(string transactionId)
	{
	}
	
	public void RejectTrade(string transactionId)
	{
	}
	
	public void UpdateTrade(string transactionId, int friendIndex, string itemId, int userAmount, string friendItemId, int friendAmount)
	{
	}

	/* PUBLIC METHODS - NEW */
	public void GiftItem(StoreGiftInfo storeInfo)
	{
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Gift - Send");

		lastGiftInfo = storeInfo;
		// The gift is not sent directly: the timestamp is fetched first, and
		// OnTimestampReceivedAndSaveAndGift sends giftItem.
		GetServerTimeStampAndSaveAndSend();
    }

	public void ReceiveGift(int transactionId, bool accepted)
	{
		if (accepted)
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Gift - Accepted");

			// Accepting sends two arguments, while denying adds 'false' as a third; both replies
			// are handled by OnGiftReceivedCompleet.
			StartUrlRequest("receiveGift('" + transactionId + "','" + gigya.GetUserId() + "')", OnGiftReceivedCompleet);
		}
		else
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Gift - Denied");

			StartUrlRequest("receiveGift('"+transactionId+"','"+gigya.GetUserId()+"','false')", OnGiftReceivedCompleet);
		}
    }

    public void RequestGift(StoreGiftInfo storeInfo)
    {
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Request - Send");
		
		this.lastGiftInfo = storeInfo;
		// The friend's name is converted to an id through gigya; unlike a gift, no timestamp is
		// fetched and no save happens.
		StartUrlRequest("requestItem('" + gigya.GetUserId() + "','" + gigya.GetIdFromName(storeInfo.friendName) + "','" + storeInfo.itemKey + "','" + storeInfo.amount + "')", OnRequestSend);
	}

	public void AcceptRequest(TradeTransaction transaction, bool accepted = true)
	{
		this.lastTradeTransaction = transaction;
		
		if (accepted)
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Request - Accepted");

			// Same timestamp step as GiftItem; the acceptRequest call is sent from
			// OnTimestampReceivedAndSaveAndAcceptRequest.
			StartUrlRequest("getTimestamp(" + gigya.GetUserId() + ")", OnTimestampReceivedAndSaveAndAcceptRequest);
		}
		else
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Request - Denied");

			// Denying skips the timestamp step and the save, and passes '0' as the timestamp.
			StartUrlRequest("acceptRequest('" + transaction.transactionId + "', '" + gigya.GetUserId() + "', '0', 'false')", OnRequestAcceptedCompleet);
		}
	}

	public void SellItem(string itemId, int userAmount, int creditAmount)
	{
	}

	
	public void BuyingItem(string transactionId, string itemId)
	{
	}

	public void GetAvailableItems(string itemId = "-1", int maxPrice = -1)
	{
     }

	public void GetMyGifts()
	{
		// The reply rebuilds receivedGifts in OnTransActionsReceived.
		StartUrlRequest("checkGifts('" + gigya.GetUserId() + "')", OnTransActionsReceived);
	}

	public void GetMyRequests()
	{
		this.StartUrlRequest("getRequest('"+gigya.GetUserId()+"')", OnRequestsReceived);
	}

	public void SetCheater(bool isCheater)
	{
		// Blacklisting always targets the current user's own id, never a friend's.
		string myId = gigya.GetUserId();

		if(isCheater)
		{
			this.StartUrlRequest("addToBlacklist('"+myId+"')", this.OnBlacklistAdded);
		}
		else
		{
			this.StartUrlRequest("removeFromBlacklist('"+myId+"')", this.OnBlacklistremoved);
		}
    }

	public void GetServerTimeStamps()
	{
		// The result is delivered only through OnTimestampReceived; nothing is saved here.
		StartUrlRequest("getTimestamp(" + gigya.GetUserId() + ")", OnTimestamp);
	}

	public void GetServerTimeStampAndSaveAndSend()
	{
		StartUrlRequest("getTimestamp(" + gigya.GetUserId() + ")", OnTimestampReceivedAndSaveAndGift);
	}

    /// <summary>
    /// Success needs an OK reply, a payload with a parseable "server" and a non-empty parseable
    /// "latest". Example: server "500", latest "420" sets lastKnownServerTimestamp to 420 and
    /// raises (true, 500, 420). An empty "latest" is reported here as a failure, unlike in
    /// CheckData.
    /// </summary>
    void OnTimestamp(Boolean succesfull, string data)
    {
        if (!succesfull)
        {
            //error
            if (OnTimestampReceived != null)
                OnTimestampReceived(false, -1, -1);
            return;
        }

        Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
        // isOk is tested before json.Contains, so a null decode result never reaches Contains.
        Boolean isOk = isResponseOk(json);

        long timestamp = 0;
        long servertimestamp = 0;

        if (isOk && json.Contains("payload"))
        {
            Hashtable results = (Hashtable)json["payload"];

            if (results.Contains("server") && long.TryParse(results["server"].ToString(), out servertimestamp))
            {
                if (results.Contains("latest"))
                {
                    var raw = results["latest"];

                    if (raw != null && !string.IsNullOrEmpty(raw.ToString()) && long.TryParse(raw.ToString(), out timestamp))
                    {
                        lastKnownServerTimestamp = timestamp;
                        if (OnTimestampReceived != null)
                            OnTimestampReceived(true, servertimestamp, timestamp);
                        return;
                    }
                }
            }
        }
        
        if (OnTimestampReceived != null)
            OnTimestampReceived(false, -1, -1);
        return;
    }

    /// <summary>
    /// A transport failure forwards TIMEOUT or NO_CONNECTION to OnGiftSended; a bad timestamp reply
    /// passes an empty string instead.
    /// </summary>
    void OnTimestampReceivedAndSaveAndGift(Boolean succesfull, string data)
    {
		if (!succesfull)
		{
            // ERROR
            if(OnGiftSended!=null)
                OnGiftSended(false, data);
			return;
		}
		
		bool isSuccesfull = false;
        bool isGoodToContinue = false;
        long timestamp = 0;

		CheckData(data, out isSuccesfull, out isGoodToContinue, out timestamp);

        // The timestamp sent is CheckData's out value, which is the "server" value from the reply,
        // not "latest".
        if (isSuccesfull && isGoodToContinue)
			StartUrlRequest("giftItem('" + gigya.GetUserId() + "','" + gigya.GetIdFromName(lastGiftInfo.friendName) + "','" + lastGiftInfo.itemKey + "','" + timestamp + "','" + lastGiftInfo.amount + "')", OnGiftSend);
		else
		{
			if(OnGiftSended!=null)
                OnGiftSended(false, string.Empty);
		}
	}

	/// <summary>
	/// Mirrors the gift path but reports through OnRequestAccepted, passing the raw data in both
	/// failure cases.
	/// </summary>
	void OnTimestampReceivedAndSaveAndAcceptRequest(Boolean succesfull, string data)
	{
		if (!succesfull)
		{
			if (OnRequestAccepted != null)
				OnRequestAccepted(false, data);
			return;
		}
		
		bool isSuccesfull = false;
        bool isGoodToContinue = false;
        long timestamp = 0;
		
		CheckData(data, out isSuccesfull, out isGoodToContinue, out timestamp);
		
		if (isSuccesfull && isGoodToContinue)
		{
			StartUrlRequest("acceptRequest('" + lastTradeTransaction.transactionId + "', '" + gigya.GetUserId() + "','" + timestamp + "')", OnRequestAcceptedCompleet);
		}
		else
		{
			// ERROR
			if (OnRequestAccepted != null)
				OnRequestAccepted(false, data);
		}
	}

	/// <summary>
	/// isGoodToContinue becomes true only when the reply is OK, the payload has a parseable
	/// "server" and a "latest" key that is either empty or parseable. Example: server "900", latest
	/// "" gives newTimeStamp 900, saves and continues; server "900", latest "abc" still sets
	/// newTimeStamp to 900 but neither saves nor continues. A missing "latest" key also stops the
	/// flow.
	/// </summary>
	void CheckData(string data, out bool isSuccesfull, out bool isGoodToContinue, out long newTimeStamp)
	{
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		isSuccesfull = this.isResponseOk(json);

		isGoodToContinue = false;
		newTimeStamp = 0;
		// Used only to check that "latest" parses; its value is discarded.
		long timestamp = 0;

		if (isSuccesfull)
		{
			if (json.Contains("payload"))
			{
				Hashtable results = (Hashtable)json["payload"];

				if (results.Contains("server"))
				{
					// timestamp for savegame
					if (long.TryParse(results["server"].ToString(), out newTimeStamp))
					{
						if (results.Contains("latest"))
						{
							var raw = results["latest"];
							if (raw != null && !string.IsNullOrEmpty(raw.ToString()))
							{
								// timestamp for gift
								if (long.TryParse(raw.ToString(), out timestamp))
								{
									lastTransactionTimeStamp = newTimeStamp;
									// Both saves finish being requested before the caller sends
									// the follow-up call, so the follow-up call only goes out
									// after a save.
									GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
									GRPCore.Instance.saveGameManager.SaveGameToCloud();

									isGoodToContinue = true;
								}
							}
							else
							{
								// no transactions are done yet! Still use the servertimestamp, but only save the game
								lastTransactionTimeStamp = newTimeStamp;
								GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
								GRPCore.Instance.saveGameManager.SaveGameToCloud();
								
								isGoodToContinue = true;
							}
						}
					}
				}
			}
		}
	}

    public void PostUserAnalytics()
    {
        string uniqueId = SystemInfo.deviceUniqueIdentifier;
        // device is always "android", so the "undefined" check below always passes.
        string device = "android";
        string language = Application.systemLanguage.ToString();

        if (device != "undefined")
			StartUrlRequest("postUserAnalytics('" + uniqueId + "','" + device + "','" + language + "')", OnUserAnalyticsPosted);
    }

    public void PostUserPurchase(int purchasePackId)
    {
        string uniqueId = SystemInfo.deviceUniqueIdentifier;

        StartUrlRequest("postUserPurchase('" + uniqueId + "','" + purchasePackId + "')", OnUserPurchasePosted);
    }

    /// <summary>
    /// Failures are only logged, and only at log level 1 or above; nothing is retried.
    /// </summary>
    void OnUserAnalyticsPosted(Boolean succesfull, string data)
    {
        if (DebugMaster.LOGS_LEVEL >= 1 && !succesfull)
			Debug.LogError("postUserAnalytics failed. Data: " + data);
    }

    void OnUserPurchasePosted(Boolean succesfull, string data)
    {
        if (DebugMaster.LOGS_LEVEL >= 1 && !succesfull)
			Debug.LogError("postUserPurchase failed. Data: " + data);
    }

	/// <summary>
	/// On an OK reply, looks up the gift by the payload "id" in receivedGifts and removes it. A
	/// missing or unparseable id stays 0 and so can only match a transaction whose id is 0. The
	/// event may carry a null transaction even when isOk is true.
	/// </summary>
	void OnGiftReceivedCompleet(Boolean succesfull, string data)
	{
		TradeTransaction result = null;
		
		if (!succesfull)
		{
			// ERROR
			if (OnGiftAccepted != null)
				OnGiftAccepted(false, result);
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		Boolean isOk = this.isResponseOk(json);

		// The lookup and removal happen only when there is a subscriber, so with none,
		// receivedGifts is left unchanged.
		if (OnGiftAccepted != null)
		{
			if (isOk)
			{
				if (json.Contains("payload"))
				{
					int acceptedGiftId = 0;
					
					Hashtable results = (Hashtable)json["payload"];
					if (results.Contains("id"))
					{
						int tempInt = 0;
						if (int.TryParse((string)results["id"], out tempInt))
						{
							acceptedGiftId = tempInt;
						}
					}
					
					result = receivedGifts.Find((TradeTransaction item) => item.transactionId == acceptedGiftId);
					if (result != null)
					{
						receivedGifts.Remove(result);
					}
				}
			}
			
			OnGiftAccepted(isOk, result);
		}
	}

	/// <summary>
	/// On success, the event gets the friend's name from lastGiftInfo, not data from the reply.
	/// </summary>
	void OnGiftSend(Boolean succesfull, string data)
	{
		if (!succesfull)
		{
			// ERROR
			if (OnGiftSended != null)
				OnGiftSended(false, data);
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		Boolean succesfullGift = this.isResponseOk(json);
		
		if (OnGiftSended != null)
			OnGiftSended(succesfullGift, lastGiftInfo.friendName);
	}

	void OnTransActionsReceived(Boolean succesfull, string data)
	{
		// The list is cleared first, so subscribers receive an empty list on any failure.
		receivedGifts.Clear();
		
		if (!succesfull)
		{
			if (OnGiftReceived != null)
				OnGiftReceived(false, receivedGifts);

			// ERROR
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		if (this.isResponseOk(json))
		{
			if (json.Contains("payload"))
			{
				// Here the payload is read as an array of objects, whereas the other handlers read
				// it as a single object.
				ArrayList Jarray = (ArrayList)json["payload"];
				
				for (int i = 0; i < Jarray.Count; i++)
				{
					Hashtable container = (Hashtable)Jarray[i];
					
					TradeTransaction transaction = new TradeTransaction();
					if (container.Contains("sid")) // itemkey(gift)
					{
						transaction.storeKey = (string)container["sid"];
					}
					// Gifts read "outgoing_amount", while requests read "ingoing_amount".
					if (container.Contains("outgoing_amount"))  // amount
					{
						int tempInt = 0;
						if (int.TryParse((string)container["outgoing_amount"], out tempInt))
						{
							transaction.amount = tempInt;
						}
					}
					if (container.Contains("id")) //_id
					{
						int tempInt = 0;
						if (int.TryParse((string)container["id"], out tempInt))
						{
							transaction.transactionId = tempInt;
						}
					}

					if (container.Contains("sender_id"))
					{
						transaction.fromUserName = gigya.GetNameFriendNameFromId((string)container["sender_id"]);
					}

					// Entries with no resolvable sender name or no "sid" are dropped silently.
					if (transaction.fromUserName != null && transaction.storeKey != null)
					{
						receivedGifts.Add(transaction);
					}
				}
			}
		}
		
		// Success is taken from the reply's error field alone, so an OK reply with no payload
		// yields true and an empty list.
		if (OnGiftReceived != null)
			OnGiftReceived(isResponseOk(json), receivedGifts);
	}

	void OnRequestSend(Boolean succesfull, string data)
	{
		if (!succesfull)
		{
			// ERROR
			if (OnRequestSended != null)
				OnRequestSended(false, data);
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		
		if (OnRequestSended != null)
			OnRequestSended(isResponseOk(json), lastGiftInfo.friendName);
	}

	/// <summary>
	/// Reports true only when the returned id is found in receivedRequests, so GetMyRequests must
	/// have filled the list first. Replies to denials also arrive here.
	/// </summary>
	void OnRequestAcceptedCompleet(Boolean succesfull, string data)
	{
		TradeTransaction result = null;
		
		if (!succesfull)
		{
			// ERROR
			if (OnRequestAccepted != null)
				OnRequestAccepted(false, string.Empty);
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		Boolean isOk = this.isResponseOk(json);
		
		if (OnRequestAccepted != null)
		{
			if (isOk)
			{
				if (json.Contains("payload"))
				{
					int acceptedGiftId = 0;
					
					Hashtable results = (Hashtable)json["payload"];
					if (results.Contains("id"))
					{
						int tempInt = 0;
						if (int.TryParse((string)results["id"], out tempInt))
						{
							acceptedGiftId = tempInt;
						}
					}
					
					result = receivedRequests.Find((TradeTransaction item) => item.transactionId == acceptedGiftId);
					if (result != null)
					{
						receivedRequests.Remove(result);
						// The matched request is removed before the event fires, so subscribers
						// see the list without it.
						OnRequestAccepted(true, result.fromUserName);
					}
					else
						OnRequestAccepted(false, string.Empty);
				}
				else
					OnRequestAccepted(false, string.Empty);
			}
			else
			{
				OnRequestAccepted(false, string.Empty);
			}
		}
	}

	private void OnRequestsReceived(Boolean succesfull, string data)
	{
		// Same parsing as OnTransActionsReceived, except that it reads "ingoing_amount" and marks
		// each kept entry as a request.
		receivedRequests.Clear();
		
		if (!succesfull)
		{
			if (OnRequestReceived != null)
				OnRequestReceived(false, receivedRequests);
			
			// ERROR
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		if (this.isResponseOk(json))
		{
			if (json.Contains("payload"))
			{
				ArrayList Jarray = (ArrayList)json["payload"];
				
				for (int i = 0; i < Jarray.Count; i++)
				{
					Hashtable container = (Hashtable)Jarray[i];
					
					TradeTransaction transaction = new TradeTransaction();
					if (container.Contains("sid")) // itemkey(gift)
					{
						transaction.storeKey = (string)container["sid"];
					}
					if (container.Contains("ingoing_amount"))  // amount
					{
						int tempInt = 0;
						if (int.TryParse((string)container["ingoing_amount"], out tempInt))
						{
							transaction.amount = tempInt;
						}
					}
					if (container.Contains("id")) //_id
					{
						int tempInt = 0;
						if (int.TryParse((string)container["id"], out tempInt))
						{
							transaction.transactionId = tempInt;
						}
					}
					if (container.Contains("sender_id")) //userId
					{
						transaction.fromUserName = gigya.GetNameFriendNameFromId((string)container["sender_id"]);
					}

					if (transaction.fromUserName != null && transaction.storeKey != null)
					{
						transaction.isRequest = true;
						receivedRequests.Add(transaction);
					}
				}
			}
		}

		if (OnRequestReceived != null)
			OnRequestReceived(isResponseOk(json), receivedRequests);
	}

	/// <summary>
	/// The event carries only the OK flag; the payload is not read.
	/// </summary>
	void OnBlacklistremoved(Boolean succesfull, string data)
	{
		if (!succesfull)
		{
			if (OnRemovedFromBlacklist != null)
				OnRemovedFromBlacklist(false);
			
			// ERROR
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		Boolean result = isResponseOk(json);
		
		if (OnRemovedFromBlacklist != null)
		{
			OnRemovedFromBlacklist(result);
		}
	}

	void OnBlacklistAdded(Boolean succesfull, string data)
	{
		
		if (!succesfull)
		{
			if (OnAddedToBlacklist != null)
				OnAddedToBlacklist(false);
			
			// ERROR
			return;
		}
		
		Hashtable json = (Hashtable)MiniJSON.JsonDecode(data);
		Boolean result = isResponseOk(json);
		
		if (OnAddedToBlacklist != null)
		{
			OnAddedToBlacklist(result);
		}
	}

	/* PUBLIC METHODS */
	public void ClearGiftsAndRequests()
	{
		receivedGifts.Clear();
		receivedRequests.Clear();
	}

	/// <summary>
	/// Starts the URL request
	/// </summary>
	/// <param name="parameters">Parameters.</param>
	/// <param name="responseCallback">First bool: If the response was Ok (200). Second string: Data</param>
	public void StartUrlRequest(string parameters, ServerResponseHandler responseCallback)
	{
		if (DebugMaster.LOGS_LEVEL >= 3)
			Debug.Log("StartUrlRequest: " + parameters);

        // The coroutine runs on the social networking manager's MonoBehaviour, so it stops if that
        // object is disabled or destroyed.
        GRPCore.Instance.socialNetworkingManager.StartCoroutine(LoadDataFromUrl(parameters, responseCallback));
	}

	/* COROUTINES */
	IEnumerator LoadDataFromUrl(string parameters, ServerResponseHandler responseCallback)
	{
        // Accumulates Time.deltaTime between end-of-frame yields; at 60 frames per second, 5
        // seconds is about 300 frames. Time.deltaTime is scaled, so a time scale of 0 stops the
        // timer.
        float waitingTime = 0;

        WWWForm form = new WWWForm();

        // The flag decides whether the call string goes encrypted in field "x" or plain in field
        // "y"; it is read again when the reply is decoded.
        if (GRPCore.Instance.debugMaster.SendGiftingEncrypted)
        {
            parameters = EncryptParameters(parameters);
            form.AddField("x", parameters);
        }
        else
        {
            form.AddField("y", parameters);
        }

        WWW www = new WWW(baseUrl, form);

        while (!www.isDone)
        {
            waitingTime += Time.deltaTime;
            if( waitingTime > timeOutTime)
            {
                // Breaking out leaves www not done, which leads to the TIMEOUT callback below.
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        if (www.isDone)
        {
            if (responseCallback != null)
            {
                // An empty body counts as no connection even when the request finished; any
                // non-empty body is passed on as success, and isResponseOk in the handler judges
                // the content.
                if (string.IsNullOrEmpty(www.text))
                {
                    responseCallback(false, NO_CONNECTION); // failed to get response
                }
                else
                {
                    if (GRPCore.Instance.debugMaster.SendGiftingEncrypted)
                    {
                        if (DebugMaster.LOGS_LEVEL >= 3)
                            Debug.Log("LoadDataFromUrl: " + DecryptData(www.text));

                        responseCallback(true, DecryptData(www.text));
                    }
                    else
                    {
                        if (DebugMaster.LOGS_LEVEL >= 3)
                            Debug.Log("LoadDataFromUrl: " + www.text);

                        responseCallback(true, www.text);
                    }
                }
            }
        }
        else
        {
            if (responseCallback != null)
                responseCallback(false, TIMEOUT);
        }
    }

	/* PRIVATE METHODS */
	private bool isResponseOk(Hashtable response)
	{
		// True only when the decoded object has an "error" key whose text is exactly "OK"; a null
		// object or a missing key gives false.
		if (response != null)
			if (response.Contains("error"))
        		if (response["error"].ToString() == "OK")
					return true;
		
		return false;
	}

    private string EncryptParameters(string parameters)
    {
        // EncryptParameters and DecryptData must use the same key and IV pair, so that replies
        // decode with the pair the requests were encrypted with.
        string result = Encrypt.EncryptRJ256("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_IV", parameters);
        return result;
    }

    private string DecryptData(string data)
    {
        string result = Encrypt.DecryptRJ256("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_IV", data);
        return result;
    }

    /// <summary>
    /// Must run before any request, since until then baseUrl is empty; it also posts the device
    /// analytics straight away.
    /// </summary>
    public void init()
    {
        baseUrl = GRPCore.Instance.debugMaster.GetActiveGiftingUrl();

        PostUserAnalytics();
    }
}
