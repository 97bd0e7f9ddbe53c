/*
 * Wraps the Gigya native binding as a request queue for a Unity scene. Callers submit typed
 * requests through sendGigyaEvent, which records one pending GigyaEvent per type and forwards it
 * to GigyaBinding. The binding's callbacks, registered on the social networking manager in Awake,
 * match replies back to pending entries. Matched, timed-out or offline results become
 * GigyaCompletedEvents, which Update hands to generalResponse one per frame. A three-bit
 * loadingStatus tracks the bluesquare, actions and friends loads after a login and fires
 * onFinishLoadingData once all three have reported; the class also caches the user, friend list
 * and profile picture for lookups.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Gigya : MonoBehaviour {
	/// <summary>
	/// One bit per post-login load: blue is 1, actions 2, friends 4. They are ORed into
	/// loadingStatus on success or failure, and all three together equal completedMask (7).
	/// </summary>
	private const uint blueMask = 0x01;
	private const uint actiMask = 0x02;
	private const uint frieMask = 0x04;
	private const uint completedMask = 0x07;

	/// <summary>
	/// Bit set of the post-login loads that have reported. It is reset to 0 by onLoginStarted and
	/// after every finishLoadingData call. Example: friends then bluesquare gives 4 then 5, and
	/// actions makes it 7, which triggers finishLoadingData.
	/// </summary>
	private uint loadingStatus;

	/// <summary>
	/// Hashtable received in onLogin and cleared on logout; GetUserId and the profile picture code
	/// read its "UID" key.
	/// </summary>
	public Hashtable user = null;

	[HideInInspector]
	public bool isLoggedIn = false;
	[HideInInspector]
	public loginPlatform loginProvider = loginPlatform.None;

	[HideInInspector]
	public bool lockedInput=false;


	/// <summary>
	/// Returned in place of real ids by the lookup methods whenever LocalGiftTesting is on.
	/// </summary>
	private string testUid = "TEST_USER_UID_PLACEHOLDER";

	/// <summary>
	/// Replaced wholesale by onFriendsLoaded; onLeaderboardSucces adds "pointsTotal" entries into
	/// these same hashtables.
	/// </summary>
	public List<Hashtable> friends;
	public Texture2D profilePicture;

	/// <summary>
	/// At most one entry per GigyaEventTypes value, because sendGigyaEvent rejects a type that is
	/// already pending; entries leave on a matching callback, on timeout in Update, or when the
	/// list is cleared.
	/// </summary>
	private List<GigyaEvent> pendingEvents;
	/// <summary>
	/// Results waiting to be passed to generalResponse; additions and removals are made while
	/// holding a lock on this list.
	/// </summary>
	private List<GigyaCompletedEvent> completedEvents;
	public GigyaGeneralEventHandler generalResponse;

	public GigyaUIDChanged OnNewUid;

	public GigyaFinishLoadingData onFinishLoadingData;

	/// <summary>
	/// Status strings put into completed events; Update compares against FAILED_STATUS to run the
	/// extra failure handlers.
	/// </summary>
	public static string SUCCES_STATUS = "Succesfull";
	public static string FAILED_STATUS = "Failed";

	public static string PROVIDERS = "facebook,googleplus,twitter,renren,sina";

	void Awake() {
		this.isLoggedIn = false;
		this.pendingEvents = new List<GigyaEvent>();
		this.completedEvents = new List<GigyaCompletedEvent>();
		this.loginProvider = loginPlatform.None;

		// Each assignment replaces whatever handler the manager held for that callback, so only
		// the latest Gigya instance receives binding results.
		GRPCore.Instance.socialNetworkingManager.facebookLogin = new SocialNetworkingHashtableEventHandler(onLogin);
		GRPCore.Instance.socialNetworkingManager.friendsLoaded = new SocialNetworkingObjectEventHandler(onFriendsLoaded);
		GRPCore.Instance.socialNetworkingManager.saveGameLoaded = new SocialNetworkingEventHandler(onSaveGameLoaded);
		GRPCore.Instance.socialNetworkingManager.facebookLogout = new SocialNetworkingEventHandler(onLogout);
		GRPCore.Instance.socialNetworkingManager.metaDataLoaded = new SocialNetworkingEventHandler(onMetaDataLoaded);
		GRPCore.Instance.socialNetworkingManager.requestFailed = new SocialNetworkingEventHandler(onRequestFailed);
		GRPCore.Instance.socialNetworkingManager.requestSucces = new SocialNetworkingEventHandler(onRequestSucces);
		GRPCore.Instance.socialNetworkingManager.scoresLoaded = new SocialNetworkingObjectEventHandler(onLeaderboardSucces);
		GRPCore.Instance.socialNetworkingManager.scoreDataLoaded = new SocialNetworkingEventHandler(onScoresLoaded);
		GRPCore.Instance.socialNetworkingManager.blueDataLoaded = new SocialNetworkingEventHandler(onBlueLoaded);
		GRPCore.Instance.socialNetworkingManager.actionsLoaded = new SocialNetworkingObjectEventHandler(onActionsLoaded);
		GRPCore.Instance.socialNetworkingManager.newUidSet = new SocialNetworkingEventHandler(onNewUid);
		GRPCore.Instance.socialNetworkingManager.startedLogin = new SocialNetworkingEventHandler(onLoginStarted);

		GigyaBinding.init(GRPCore.Instance.debugMaster.GetActiveGigyaKey());

		internetChecker = new InternetConnectivityChecker(this);
	}

	private void onNewUid(string message = "") {
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("On new UID: Message is " + message);
		if (OnNewUid != null) OnNewUid(message);
	}
	
	
	/// <summary>
	/// Falls back to testUid under LocalGiftTesting, otherwise to an empty string, when no user is
	/// logged in or the user has no "UID".
	/// </summary>
	public string GetUserId() {
		if(user != null && user.Contains("UID")) {
			return user["UID"].ToString();
		} else {
			if (GRPCore.Instance.debugMaster.LocalGiftTesting) {
				return this.testUid;
			} else {
				return string.Empty;
			}
		}
	}

	public string GetFriendByIndex(int index) {
		// An index past the end, or a friend without "UID", takes the same fallback as GetUserId.
		if(friends != null && friends.Count > index  && friends[index].Contains("UID")) {
			return friends[index]["UID"].ToString();
		} else {
			if (GRPCore.Instance.debugMaster.LocalGiftTesting) {
				return this.testUid;
			} else {
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Returns the UID of the first friend whose nickname matches exactly. Under LocalGiftTesting,
	/// testUid is returned even when a match was found.
	/// </summary>
	public string GetIdFromName(string friendName) {
		string retVal = string.Empty;

		if (friends != null) {
			for (int i = 0; i < friends.Count; i++) {
				Hashtable friend = friends[i];
				if (friend.Contains("nickname") && friend["nickname"].ToString() == friendName && friend.Contains("UID")) {
					retVal = friend["UID"].ToString();
					break;
				}
			}
		}

		if (GRPCore.Instance.debugMaster.LocalGiftTesting) {
			return this.testUid;
		} else {
			return retVal;
		}
	}

	/// <summary>
	/// Reverse lookup of GetIdFromName; gives "Unknown" rather than empty when no friend has this
	/// UID or the match lacks a nickname.
	/// </summary>
	public string GetNameFriendNameFromId(string friendID) {
		string retVal = "Unknown";

		if (friends != null) {
			for (int i = 0; i < friends.Count; i++) {
				Hashtable friend = friends[i];
				if (friend.Contains("UID") && friend["UID"].ToString() == friendID && friend.Contains("nickname")) {
					retVal = friend["nickname"].ToString();
					break;
				}
			}
		}

		return retVal;
	}

	/// <summary>
	/// Returns the first exact nickname match's thumbnailURL, or an empty string.
	/// </summary>
	public string GetFriendPictureUrlFromName(string friendName) {
		string retVal = string.Empty;

		if (friends != null) {
			for (int i = 0; i < friends.Count; i++) {
				Hashtable friend = friends[i];
				if (friend.Contains("nickname") && friend["nickname"].ToString() == friendName && friend.Contains("thumbnailURL")) {
					retVal = friend["thumbnailURL"].ToString();
					break;
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// Convenience overload with no input lock and a 60 second timeout. A call such as
	/// sendGigyaEvent(GetFriends, "true") binds here, because a string cannot fill the bool
	/// parameter of the other overload.
	/// </summary>
	public bool sendGigyaEvent(GigyaEventTypes eventType, params string[] parameters) {
		return sendGigyaEvent(eventType, false, 60.0f, parameters);
	}

	public bool sendGigyaEvent(GigyaEventTypes eventType, bool lockInput = false, float waitAmountOfSec = 60.0f, params string[] parameters) {
		// Requests pass only when Gigya is enabled and the user is logged in; Login and AutoLogin
		// always pass so a session can be started.
		if ( (GRPCore.Instance.debugMaster.usingGigya && isLoggedIn) || eventType == GigyaEventTypes.Login || eventType == GigyaEventTypes.AutoLogin ) {
			// When offline, the queue is reset instead: a successful Logout result is queued, the
			// logged-in flag drops, every pending request is discarded and reachabilityChanged is
			// told which request triggered it.
			if(!InternetConnectivityChecker.InternetReachable) {
				if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Gigya: Cannot call: " + eventType + ", because of reachbility");

				lock (completedEvents) {
					completedEvents.Add(new GigyaCompletedEvent(GigyaEventTypes.Logout,SUCCES_STATUS, "No WiFi internet connection available"));
				}

				this.isLoggedIn = false;
				this.pendingEvents.Clear();
				if(this.reachabilityChanged != null) this.reachabilityChanged(false,eventType);

				return false;
			}

			// Only one request per type may be in flight; a second one is logged and refused with
			// false.
			GigyaEvent gEvent = pendingEvents.Find(
				delegate(GigyaEvent item)
				{
					return item.type == eventType;
				}
			);

			if (gEvent == null) {
				if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("GIGYA: " + GetInstanceID() + ", event: " + eventType + " added to pending");
				GigyaEvent newEvent = new GigyaEvent(eventType, waitAmountOfSec, lockInput, parameters);
				// The entry is added before handleEvent runs, so a callback raised during the
				// binding call can already find and complete it.
				pendingEvents.Add(newEvent);
				handleEvent(newEvent);

				checkLockInput();

				return true;
			} else {
				if (DebugMaster.LOGS_LEVEL >= 2) {
					Debug.LogWarning("Gigya: Event of type: " + eventType + " not called already pending");
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Recomputes lockedInput from scratch: true while any pending request asked for an input lock,
	/// false once none does. It is called after every change to pendingEvents.
	/// </summary>
	private void checkLockInput()
	{
		foreach(GigyaEvent e in pendingEvents)
		{
			if(e.lockInput)
			{
				lockedInput = true;
				

				return;
			}
		}
		lockedInput = false;

	}

	public void Update() {
		// Walks the list backwards so RemoveAt(i) on a timed-out entry does not shift entries that
		// are still to be visited.
		int i = this.pendingEvents.Count;
		while( (i-=1) > -1 ) {
			GigyaEvent pE = this.pendingEvents[i];
			pE.updateTime(Time.deltaTime);

			// A request that outlives its wait time is turned into a failed completed event by
			// handleFailedEvent and dropped from the queue.
			if(pE.exceededWaitTime) {
				if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("TIMEOUT GIGYA EVENT: " + GetInstanceID() + ",removed: " + pE.type + " took to long");
				handleFailedEvent(pE);
				this.pendingEvents.RemoveAt(i);
				checkLockInput();
			}
		}

		// Only the oldest completed event is dispatched per frame; with three queued results,
		// generalResponse sees them over three frames in arrival order.
		if(completedEvents != null && completedEvents.Count > 0) {
			lock(completedEvents) {
				GigyaCompletedEvent gce = completedEvents[0];
				if(generalResponse != null) {
					if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("Executing event from row: gce._type: "+gce._type+", gce._status: "+gce._status);
					generalResponse(gce._type, gce._status, gce._data);

					// The three post-login loads also need their loadingStatus bit set on failure,
					// which the handlers below do after generalResponse has seen the result.
					if(gce._status == FAILED_STATUS) {
						//some special development has to be handled manually
						switch(gce._type) {
							case GigyaEventTypes.GetFriends:
								onFriendsFailed(gce._data);
								break;
							case GigyaEventTypes.GetActions:
								onActionsFailed(gce._data);
								break;
							case GigyaEventTypes.LoadBluesquareData:
								onBlueFailed(gce._data);
								break;
						}
					}
				}
				else {
					if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Executing event ERROR : generalResponse == null");
				}
				// The event is removed even when no generalResponse is attached, so undispatched
				// results are dropped rather than retried.
				completedEvents.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Maps each request type to its binding call, logging an analytics "start" event first. The
	/// parameters array must carry the entries each case reads; GetHighscores expects four: a
	/// string, two integers and a boolean as text.
	/// </summary>
	private void handleEvent(GigyaEvent currentEvent) {
		switch(currentEvent.type) {
		case GigyaEventTypes.Login:
			AnalyticsBinding.doSocial("Gigya", "Login (Manual)");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Login (Manual)","start");
			
			GigyaBinding.login(currentEvent.parameters[0], currentEvent.parameters[1]);
			break;
		case GigyaEventTypes.AutoLogin:
			AnalyticsBinding.doSocial("Gigya", "Login (Auto)");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Login (Auto)","start");
			
			GigyaBinding.AutoLogin();
			break;
		case GigyaEventTypes.Logout:
			AnalyticsBinding.doSocial("Gigya", "Logout (Manual)");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Logout (Manual)","start");

			// The logged-in flag drops before the binding is asked to log out; a timeout of this
			// request sets it back in handleFailedEvent.
			this.isLoggedIn = false;
			GigyaBinding.logout();
			break;
		case GigyaEventTypes.LoadGame:
			AnalyticsBinding.doSocial("Gigya", "Cloud game - Load");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Cloud game - Load","start");

			GigyaBinding.loadGame();
			break;
		case GigyaEventTypes.SaveGame:
			AnalyticsBinding.doSocial("Gigya", "Cloud game - Save");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Cloud game - Save","start");
			
			GigyaBinding.saveGame(currentEvent.parameters[0], false);
			break;
		case GigyaEventTypes.LoadMetaData:
			AnalyticsBinding.doSocial("Gigya", "Metadata - Load");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Metadata - Load","start");

			GigyaBinding.loadMetaData();
			break;
		case GigyaEventTypes.SaveMetaData:
			AnalyticsBinding.doSocial("Gigya", "Metadata - Save");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Metadata - Save","start");

			GigyaBinding.saveGame(currentEvent.parameters[0], true);
			break;

		case GigyaEventTypes.LoadScoreData:
			AnalyticsBinding.doSocial("Gigya", "Score data - Load");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Score data - Load","start");
            
			GigyaBinding.loadScoreData();
			break;
		case GigyaEventTypes.SaveScoreData:
			AnalyticsBinding.doSocial("Gigya", "Metadata - Save");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Metadata - Save","start");

			GigyaBinding.saveScoreData(currentEvent.parameters[0]);
			break;
		case GigyaEventTypes.GetFriends:
			AnalyticsBinding.doSocial("Gigya", "Get friends");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Get friends","start");
			
			bool extended = false;
			// Only the exact string "true" requests the extended friend list; any other value asks
			// for the plain one.
			if (currentEvent.parameters[0] == "true") {
				extended = true;
			}
			GigyaBinding.getFriends(extended);
			break;
		case GigyaEventTypes.GetHighscores:
			AnalyticsBinding.doSocial("Gigya", "Get highscores");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Get highscores","start");
			
			if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("Get highscores with parameters: " + currentEvent.parameters[0] + ", " + Convert.ToInt32(currentEvent.parameters[1]) + ", " + Convert.ToInt32(currentEvent.parameters[2]) + ", " + Convert.ToBoolean(currentEvent.parameters[3]));
            GigyaBinding.getHighscores(currentEvent.parameters[0], Convert.ToInt32(currentEvent.parameters[1]), Convert.ToInt32(currentEvent.parameters[2]),Convert.ToBoolean(currentEvent.parameters[3]));
			break;
		case GigyaEventTypes.SaveBluesquareData:
			AnalyticsBinding.doSocial("Gigya", "Bluesquare - Save");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Bluesquare - Save","start");

			GigyaBinding.saveBluesquareData(currentEvent.parameters[0]);
			break;
		case GigyaEventTypes.LoadBluesquareData:
			AnalyticsBinding.doSocial("Gigya", "Bluesquare - Load");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Bluesquare - Load","start");
			
			GigyaBinding.loadBluesquareData();
			break;
		// PostToWall only registers the pending entry here; makeWallPost makes the binding call
		// itself.
		case GigyaEventTypes.PostToWall:
			break;
		case GigyaEventTypes.NotifyAction:
			AnalyticsBinding.doSocial("Gigya", "Badges - Register action");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Badges - Register action","start");
			
			GigyaBinding.notifyAction(currentEvent.parameters[0]);
			break;
		case GigyaEventTypes.GetActions:
			AnalyticsBinding.doSocial("Gigya", "Badges - Get all");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Badges - Get all","start");
			
			GigyaBinding.getActions();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// True while a request of this type is pending or its result still waits in completedEvents
	/// for dispatch by Update.
	/// </summary>
	public bool IsActiveCall(GigyaEventTypes eventType) {
		
		GigyaEvent gEvent = pendingEvents.Find(
			delegate(GigyaEvent item) {
			return item.type == eventType;
		}
		);
		
		if(gEvent != null) {
			return true;
		}
		
		GigyaCompletedEvent gEvent2 = completedEvents.Find(
			delegate(GigyaCompletedEvent item) {
			return item._type == eventType;
		}
		);
		
		if(gEvent2 != null) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Builds the timeout result with data "0|server time out", the same code|message shape
	/// handleRequests produces for binding failures.
	/// </summary>
	private void handleFailedEvent(GigyaEvent currentEvent) {
		lock(completedEvents) {
			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("[GIGYA] Gigya event TIMED OUT");
			completedEvents.Add(new GigyaCompletedEvent(currentEvent.type, FAILED_STATUS, "0|server time out"));
			
			// A Logout that never answered restores the logged-in flag, undoing the change
			// handleEvent made when the request was sent.
			if(currentEvent.type == GigyaEventTypes.Logout) {
				isLoggedIn = true;
			}
			
			// A timed-out post-login load ends the loading phase at once with failure, which also
			// resets loadingStatus to 0.
			if(currentEvent.type == GigyaEventTypes.LoadBluesquareData || currentEvent.type == GigyaEventTypes.GetActions || currentEvent.type == GigyaEventTypes.GetFriends) {
				if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("[GIGYA] Failed event " + currentEvent.type);
				finishLoadingData(false);
			}
		}
	}

	/// <summary>
	/// Completes the pending request of the given type with the callback's data. With nothing
	/// pending of that type, no result is queued and the current pending types are only logged.
	/// </summary>
	private void handleSuccesfullEvent(GigyaEventTypes type, object data) {
		GigyaEvent gEvent = pendingEvents.Find(
			delegate(GigyaEvent item)
			{
				return item.type == type;
			}
		);
		if (gEvent != null) {
			pendingEvents.Remove(gEvent);
			
			checkLockInput();
			
			lock(completedEvents) {
				completedEvents.Add(new GigyaCompletedEvent(type, SUCCES_STATUS, data));
			}
		} else {
			string pendingTmpString = string.Empty;
			foreach(GigyaEvent eve in pendingEvents) {
				pendingTmpString += "\n" + eve.type.ToString();
			}
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("GIGYA: " + GetInstanceID() + ",Event type not found : " + type + ", count: " + pendingEvents.Count + "\n" + pendingTmpString);
		}
	}

	private InternetConnectivityChecker internetChecker;

	public GigyaReachabilityChange reachabilityChanged;

//Callbacks
	private void onActionsFailed(object data) {
		// Failure still counts as reported, so a failed load cannot keep the loading phase open;
		// once all three bits are set, the phase ends with failure.
		loadingStatus |= actiMask;
		if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("On actions failed. (" + data.ToString() + ") Status is " + loadingStatus);
		if(loadingStatus == completedMask) finishLoadingData(false);
	}
	
	private void onBlueFailed(object data) {
		loadingStatus |= blueMask;
		if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("On bluesquare failed. (" + data.ToString() + ") Status is " + loadingStatus);
		if(loadingStatus == completedMask) finishLoadingData(false);
	}

	private void onFriendsFailed(object data) {
		loadingStatus |= frieMask;
		if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("On friends failed. (" + data.ToString() + ") Status is " + loadingStatus);
		if(loadingStatus == completedMask) finishLoadingData(false);
	}

	/// <summary>
	/// Completes GetActions only; its loadingStatus bit is set through finishMergingActions
	/// instead.
	/// </summary>
	private void onActionsLoaded(object result) {
		handleSuccesfullEvent(GigyaEventTypes.GetActions, result);
	}
    
	private void onScoresLoaded(string message = "") {
		handleSuccesfullEvent(GigyaEventTypes.LoadScoreData, message);
	}
    
	private void onSaveGameLoaded(string saveGame) {
		handleSuccesfullEvent(GigyaEventTypes.LoadGame, saveGame);
	}
    
	private void onBlueLoaded(string message = "") {
		// Marks the bluesquare load before completing its request, so finishLoadingData can fire
		// ahead of the GetFriends or other results in the queue.
		loadingStatus |= blueMask;
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("On bluesquare loaded. Status is " + loadingStatus);
		if(loadingStatus == completedMask) finishLoadingData(true);

		handleSuccesfullEvent(GigyaEventTypes.LoadBluesquareData, message);
	}
	
    private void onFriendsLoaded(object friend) {
		// The callback object is expected to be a List of Hashtables; it replaces the cached
		// friend list before the loading bit is set.
		this.friends = (List<Hashtable>)friend;
		
		loadingStatus |= frieMask;
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("On friends loaded. Status is " + loadingStatus);
		if(loadingStatus == completedMask) finishLoadingData(true);
		
        handleSuccesfullEvent(GigyaEventTypes.GetFriends, friend);
	}
    
    /// <summary>
    /// Runs for both manual and automatic logins. Only whichever of the two is pending gets a
    /// result; the other handleSuccesfullEvent call just logs that its type was not found.
    /// </summary>
    private void onLogin(Hashtable user) {
		this.isLoggedIn = true;
		this.user = user;
		
		
		if(user.Contains("loginProvider")) {
			if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("onLogin @ Gigya @ " + user["loginProvider"].ToString());
			// A provider string not listed here leaves loginProvider at its previous value.
			switch(user["loginProvider"].ToString()) {
			case "facebook":
				this.loginProvider = loginPlatform.Facebook; break;
			case "googleplus":
				this.loginProvider = loginPlatform.GooglePlus; break;
			case "twitter":
				this.loginProvider = loginPlatform.Twitter; break;
			case "renren":
				this.loginProvider = loginPlatform.RenRen; break;
			case "qq":
				this.loginProvider = loginPlatform.QQ; break;
			case "sina":
				this.loginProvider = loginPlatform.Sina; break;
			}
			
			AnalyticsBinding.doSocial("Gigya: " + loginProvider.ToString(), "Login - Done");
			AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Login","done");
			
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction,"Logged in",this.loginProvider.ToString());
		}

		handleSuccesfullEvent(GigyaEventTypes.Login, user);
		handleSuccesfullEvent(GigyaEventTypes.AutoLogin, user);

		// Each login starts the extended friends load, which supplies the friends bit of
		// loadingStatus.
		sendGigyaEvent(GigyaEventTypes.GetFriends, "true");

	}
    
    private void onLogout(string message) {
		this.isLoggedIn = false;
		this.user = null;
		this.profilePicture = null;

		// The Logout result is queued before the rest of the pending requests are discarded.
		handleSuccesfullEvent(GigyaEventTypes.Logout, null);

		pendingEvents.Clear();

	}
    
    private void onMetaDataLoaded(string metaString) {
		handleSuccesfullEvent(GigyaEventTypes.LoadMetaData, metaString);
    }
    
    /// <summary>
    /// Binding failures and successes both arrive as comma-separated text whose first field names
    /// the remote method; handleRequests routes them.
    /// </summary>
    private void onRequestFailed(string reason) {
		handleRequests(false, reason);
	}
    
    private void onRequestSucces(string method) {
		handleRequests(true, method);
	}

	/// <summary>
	/// Merges leaderboard points into the cached friend list before completing GetHighscores with
	/// the raw result.
	/// </summary>
	private void onLeaderboardSucces(object result) {
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("onLeaderboardSucces (getTopUsers)");
        List<Hashtable> users = (List<Hashtable>)result;
        if (users == null) {
            if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Score hashes is null!");
            return;
        }
        for (int i = 0; i < users.Count; i++) {
            Hashtable score = users[i];

            if (score == null) {
                if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Score is null. Let's go to next score!");
                continue;
            }
            string uid = String.Empty;
            if (score.Contains("UID")) {
                uid = (string)score["UID"];
            }
            //I need to attach my score manually
            int score1337 = 0;
            // Takes pointsTotal from achievements whose challengeID is "_default"; if several
            // match, the last one wins. Example: two such entries with 120 and 300 give 300.
            if (score.Contains("achievements")) {
                ArrayList achievements = (ArrayList)score["achievements"];

                
                if (achievements != null) {
                    foreach (Hashtable achievement in achievements) {
                        if (achievement.Contains("challengeID") && (string)achievement["challengeID"] == "_default" && achievement.Contains("pointsTotal")) {
                            score1337 = Convert.ToInt32(achievement["pointsTotal"]);
                        }
                    }
                }
            }

            //Find my friends existing data and paste the score inside it
            if (friends != null) {
                for (int j = 0; j < friends.Count; j++) {
                    Hashtable friend = friends[j];
                    if (friend.Contains("UID") && uid == (string)friend["UID"]) {
                        if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("Friend has pointsTotal? -> " + friend.Contains("pointsTotal"));
                        // A friend that already has a pointsTotal keeps it; the value is added
                        // only once per friend hashtable.
                        if (!friend.Contains("pointsTotal")) {
                            friend.Add("pointsTotal", score1337);
                        }
                        break;
                    }
                }
            } else {
                Debug.LogWarning("Friends list is null");
            }
        }
        handleSuccesfullEvent(GigyaEventTypes.GetHighscores, result);
    }
    
    /// <summary>
    /// Maps the remote method name in the first comma field to the pending request it answers, logs
    /// success or failure analytics, and queues the result. Method names not handled here complete
    /// nothing.
    /// </summary>
    private void handleRequests(bool succesfull, string data) {
		string[] splitted = data.Split(',');
		GigyaEventTypes type = GigyaEventTypes.GetActions;
		GigyaEvent gEvent = null;
		// A failure string is expected to carry at least three comma fields, because the second
		// and third are joined as "code|message" for the failed result.
		switch(splitted[0]) {
		case "logout":
			if(succesfull) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Logout","success");
			}
			else {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Logout","failed");
			}
			
			gEvent = pendingEvents.Find(delegate(GigyaEvent item) { return item.type == GigyaEventTypes.Login;  });
			break;
		case "login":
			gEvent = pendingEvents.Find(delegate(GigyaEvent item) { return item.type == GigyaEventTypes.Login; });
			break;
		case "autoLogin":
			if(succesfull) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Login (Auto)","success");
			}
			else {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Login (Auto)","failed");
			}
			
			gEvent = pendingEvents.Find(delegate(GigyaEvent item) { return item.type == GigyaEventTypes.AutoLogin; });
			break;
		case "ds.store":
			if(succesfull) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Cloud game - Save","success");
			}
			else {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Cloud game - Save","failed");
			}

			// One storage reply can answer any of the four save types; the first matching entry in
			// pending order is the one completed.
			gEvent = pendingEvents.Find(
				delegate(GigyaEvent item) { 
					return item.type == GigyaEventTypes.SaveGame 
						|| item.type == GigyaEventTypes.SaveMetaData 
						|| item.type == GigyaEventTypes.SaveScoreData
						|| item.type == GigyaEventTypes.SaveBluesquareData; 
				}
			);
			break;
		case "ds.get":
			if(succesfull) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Cloud game - Load","success");
			}
			else { 
				if(DebugMaster.LOGS_LEVEL >= 3) Debug.LogError("Gigya::handleRequests - Cloud game loading went wrong (1)");
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Cloud game - Load","failed");
			}
			gEvent = pendingEvents.Find(
				delegate(GigyaEvent item) { 
					return item.type == GigyaEventTypes.LoadGame
						|| item.type == GigyaEventTypes.LoadMetaData 
						|| item.type == GigyaEventTypes.LoadScoreData
						|| item.type == GigyaEventTypes.LoadBluesquareData; 
				}
			);
			break;
		case "socialize.getFriendsInfo":
			if(succesfull) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Get friends","success");
			}
			else {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Get friends","failed");
			}
			gEvent = pendingEvents.Find(
				delegate(GigyaEvent item) { 
					return item.type == GigyaEventTypes.GetFriends; 
				}
			);
			break;

		case "gm.getChallengeStatus":
			gEvent = pendingEvents.Find(
				delegate(GigyaEvent item)
				{
					return item.type == GigyaEventTypes.LoadGame || item.type == GigyaEventTypes.LoadMetaData;
				}
			);
			break;

		case "gm.notifyAction":
			if(succesfull) {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Badges - Register action","success");
			}
			else {
				// A failed action registration turns off gamification in the binding from then on.
				GigyaBinding.GameificationEnabled = false;
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Badges - Register action","failed");
				if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("GigyaBinding.GameificationEnabled = false");
			}
			gEvent = pendingEvents.Find(
				delegate(GigyaEvent item) { 
					return item.type == GigyaEventTypes.NotifyAction; 
				}
			);
			break;
		case "socialize.publishUserAction":
			if(succesfull) {
				AnalyticsBinding.doSocial("Gigya: " + loginProvider.ToString(),"Share placed (network)",this.loginProvider.ToString());
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction,"Share placed (network)",this.loginProvider.ToString());
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Share placed (success)","success");
			}
			else {
				AnalyticsBinding.doEvent(AnalyticsEventTypes.SocialEvent,"Share placed (success)","failed");
			}
			
			gEvent = pendingEvents.Find(
				delegate(GigyaEvent item) { 
					return item.type == GigyaEventTypes.PostToWall; 
				}
			);
			break;
		default:
			break;
		}
		
		if(gEvent != null) {
			// The queued result takes the matched entry's own type, so ds.store can complete
			// SaveMetaData as well as SaveGame.
			type = gEvent.type;
			pendingEvents.Remove(gEvent);
			
			checkLockInput();

			lock(completedEvents) {
				if(succesfull) {
					completedEvents.Add(new GigyaCompletedEvent(type, SUCCES_STATUS, null));
				}
				else {
					if(DebugMaster.LOGS_LEVEL >= 3) Debug.LogError("Gigya::handleRequests - Cloud game loading went wrong (2)");
					
					completedEvents.Add(new GigyaCompletedEvent(type, FAILED_STATUS, splitted[1]+"|"+splitted[2]));
				}
			}
		}
	}

	/// <summary>
	/// Returns false only for the code "404000"; every other code, including an empty one, gives
	/// true.
	/// </summary>
	private bool importantEnoughToThrowUserMessage(string errorcode) {
		if(errorcode == "404000") {
			return false;
		}
		return true;
	}

	/// <summary>
	/// A new login attempt starts the post-login tracking from zero.
	/// </summary>
	public void onLoginStarted(string type) {
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("On login started (gigya)");
		loadingStatus = 0;
	}

	/// <summary>
	/// Notifies onFinishLoadingData and resets loadingStatus, whether all three bits were set or a
	/// failure or timeout ended the phase early.
	/// </summary>
	public void finishLoadingData(bool success) {
		if(DebugMaster.LOGS_LEVEL >= 3) {
			if(!success) {
				Debug.LogError("Failed loading data");
			} else {
				if(loadingStatus != completedMask) Debug.LogError("loadingStatus != completedMask");
				Debug.Log("All data loaded");
			}
		}

		if (onFinishLoadingData != null) onFinishLoadingData(success);
		loadingStatus = 0;
	}

	/// <summary>
	/// The success path for the actions bit, called from outside this class once actions are
	/// merged; it may complete the loading phase.
	/// </summary>
	public void finishMergingActions() {
		loadingStatus |= actiMask;
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("On actions loaded. Status is " + loadingStatus);
		if(loadingStatus == completedMask) finishLoadingData(true);		
	}

	/// <summary>
	/// Parses resultData's string form as JSON with MiniJSON and returns the value under key as a
	/// string, or null when the key is absent.
	/// </summary>
	public string getStringForObect(object resultData, string key) {
		Hashtable ht = (Hashtable)MiniJSON.JsonDecode(resultData.ToString());

		if(ht.Contains(key)) {
			return ht[key].ToString();
		} else {
			return null;
		}
	}

	public void makeWallPost(string title, string usermessage,string description,string subtitle,string linkback,string actionLink,string mediaSource,string mediaRef,string mediaType) {
		// Only one wall post at a time. The pending entry gives it the usual timeout and lets the
		// "socialize.publishUserAction" reply complete it.
		GigyaEvent pending = this.pendingEvents.Find(delegate(GigyaEvent item) { return item.type == GigyaEventTypes.PostToWall; });
		
		if(pending == null) {
			sendGigyaEvent(GigyaEventTypes.PostToWall);

			AnalyticsBinding.doSocial("Gigya: " + loginProvider.ToString(),"Share (content)",subtitle);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction,"Share (content)",subtitle);

			GigyaBinding.postToWall(title,description,usermessage,subtitle,linkback,actionLink,mediaSource,mediaRef,mediaType);
		}
	}

	/// <summary>
	/// Coroutine form of the dispatch in Update: every half second it passes the oldest completed
	/// event to generalResponse and removes it, without the extra failure handlers.
	/// </summary>
	IEnumerator handleResponses() {
		while(true) {
			if(completedEvents != null && completedEvents.Count > 0) {
				lock(completedEvents) {
					GigyaCompletedEvent gce = completedEvents[0];
					if(generalResponse != null) {
						if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("General response for type: "+gce._type+", status: "+gce._status);
							generalResponse(gce._type, gce._status, gce._data);
					}
					completedEvents.RemoveAt(0);
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void LoadProfilePicture(string url,GigyaThumbnailLoaded callBack,string userId = "") {
		// A ".gif" URL is answered at once with the "Ava_inlog" texture from the texture loader,
		// without downloading.
		if(url.EndsWith(".gif")) {
			if (callBack != null) callBack(GRPCore.Instance.textureLoader["Ava_inlog"],userId);
		} else {
			//only if we have a picture and we have it loaded
			if (userId == string.Empty || userId == user["UID"].ToString()) {
				if (profilePicture == null) {
					// Started on the social networking manager, so the download runs as that
					// object's coroutine.
					GRPCore.Instance.socialNetworkingManager.StartCoroutine(LoadPicture(url, callBack,userId));
				} else if(callBack != null) {
					callBack(profilePicture,userId);
				}
			} else {
				GRPCore.Instance.socialNetworkingManager.StartCoroutine(LoadPicture(url, callBack,userId));
			}
        }
    }

    private IEnumerator LoadPicture(string url, GigyaThumbnailLoaded callBack,string userId = "") {
        // LoadImage replaces these 50x50 placeholder dimensions with the downloaded image's size.
        Texture2D thumb = new Texture2D(50,50);
        WWW www = new WWW(url);
        yield return www;
        thumb.LoadImage(www.bytes);
		//bogus textures are not a fan of comparing to null
		if(thumb.isBogus()) {
			thumb = GRPCore.Instance.mainMenuGuiLib.facebookDefaultPicture;
		}
		// Only the user's own picture is cached; pictures for other ids go straight to the
		// callback.
		if (userId == string.Empty || userId == user["UID"].ToString()) profilePicture = thumb;
		if (callBack != null) callBack(thumb,userId);
    }
}
