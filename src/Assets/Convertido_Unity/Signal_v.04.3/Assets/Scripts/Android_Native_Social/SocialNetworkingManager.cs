using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the social services of the app (Gigya, Facebook, friend pictures, gifting) and receives the answers of the
/// native Gigya binding: the Java side sends them as messages to this object (UnitySendMessage), this class decodes
/// them and hands them to the events below. Gigya sets these events; screens add their own listeners.
/// </summary>
public class SocialNetworkingManager : UniqueMonoBehaviour
{
	[HideInInspector] public Gigya gigya;
	[HideInInspector] public FacebookCommunicator facebookUrlOpener;
	public PictureUrlLoader pictureLoader;
	public SocialTradingManager socialTradingManager;

	#region Events
	public SocialNetworkingEventHandler startedLogin;
	public SocialNetworkingHashtableEventHandler facebookLogin;
	public SocialNetworkingEventHandler facebookLogout;
	public SocialNetworkingEventHandler newUidSet;
	public SocialNetworkingObjectEventHandler friendsLoaded;
	public SocialNetworkingObjectEventHandler actionsLoaded;
	public SocialNetworkingObjectEventHandler scoresLoaded;
	public SocialNetworkingEventHandler saveGameLoaded;
	public SocialNetworkingEventHandler metaDataLoaded;
	public SocialNetworkingEventHandler scoreDataLoaded;
	public SocialNetworkingEventHandler blueDataLoaded;
	public SocialNetworkingEventHandler requestSucces;
	public SocialNetworkingEventHandler requestFailed;
	#endregion

	protected override void Init()
	{
		pictureLoader = new PictureUrlLoader();

		facebookUrlOpener = GetComponent<FacebookCommunicator>();
		if (facebookUrlOpener == null)
		{
			facebookUrlOpener = gameObject.AddComponent<FacebookCommunicator>();
		}

		gigya = GetComponent<Gigya>();
		if (gigya == null)
		{
			// Gigya registers itself with this manager through GRPCore, which must know this manager by then
			GRPCore.SetDirty();
			gigya = gameObject.AddComponent<Gigya>();
		}

		gigya.generalResponse += onGigyaResponse;
	}

	private void Start()
	{
		// the trading manager listens to gigya and the scene transitions, which are all awake by now
		if (socialTradingManager == null)
		{
			socialTradingManager = new SocialTradingManager();
			socialTradingManager.init();
		}
	}

	private void OnDestroy()
	{
		if (socialTradingManager != null)
		{
			socialTradingManager.Dispose();
			socialTradingManager = null;
		}
	}

	/// <summary>
	/// A login the player asked for failed or was cancelled: the player is told so, with the reason Gigya gave, in the
	/// choice window of the scene shown (the game's HUD or the main menu).
	/// </summary>
	private void onGigyaResponse(GigyaEventTypes type, string status, object result)
	{
		if (type != GigyaEventTypes.Login || status != Gigya.FAILED_STATUS)
		{
			return;
		}

		ChoiceWindow choiceWindow = null;
		if (AMCore.Instance != null && AMCore.Instance.hudManager != null)
		{
			choiceWindow = AMCore.Instance.hudManager.choiceWindow;
		}
		else if (GRPCore.Instance.mainMenu != null)
		{
			choiceWindow = GRPCore.Instance.mainMenu.choiceWindow;
		}

		if (choiceWindow == null)
		{
			return;
		}

		// the failure is "errorCode|errorMessage"
		string[] error = (result != null) ? result.ToString().Split('|') : new string[0];
		string message = DictionaryDeserializer.GetText("OopsSomethingWentWrong");
		if (error.Length > 1)
		{
			message += "\n" + error[1];
		}

		choiceWindow.createChoice(message, DictionaryDeserializer.GetText("Ok"), null, null, null, true);
	}

	#region Native callbacks
	/// <summary>The native login dialog opened.</summary>
	public void loginStarted(string loginType)
	{
		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("SocialNetworkingManager: login started (" + loginType + ")");
		if (startedLogin != null) startedLogin(loginType);
	}

	/// <summary>Logged in; userData is the Gigya user as json.</summary>
	public void facebookLoginSucceeded(string userData)
	{
		Hashtable user = MiniJSON.JsonDecode(userData) as Hashtable;
		if (user == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("SocialNetworkingManager: login data is no json object: " + userData);
			requestFailedWithError("login,0,invalid login data");
			return;
		}

		if (facebookLogin != null) facebookLogin(user);
	}

	public void facebookLogoutSucceeded(string message)
	{
		if (facebookLogout != null) facebookLogout(message);
	}

	/// <summary>The site UID of the user changed.</summary>
	public void newUidAcquired(string uid)
	{
		if (newUidSet != null) newUidSet(uid);
	}

	/// <summary>Friends of the user, as json: {"friends":[{...}, ...]}.</summary>
	public void friendsAcquired(string friendsData)
	{
		List<Hashtable> friends = decodeList(friendsData, "friends");
		if (friendsLoaded != null) friendsLoaded(friends);
	}

	/// <summary>Gigya (gamification) actions of the user, as json: {"actions":[{...}, ...]}.</summary>
	public void actionsAcquired(string actionsData)
	{
		List<Hashtable> actions = decodeList(actionsData, "actions");
		if (actionsLoaded != null) actionsLoaded(actions);
	}

	/// <summary>Leaderboard users, as json: {"users":[{...}, ...]}.</summary>
	public void highscoresAcquired(string scoresData)
	{
		List<Hashtable> users = decodeList(scoresData, "users");
		if (scoresLoaded != null) scoresLoaded(users);
	}

	/// <summary>The cloud save game (base64).</summary>
	public void saveGameAcquired(string saveGame)
	{
		if (saveGameLoaded != null) saveGameLoaded(saveGame);
	}

	/// <summary>The meta data of the cloud save game.</summary>
	public void metaDataAcquired(string metaData)
	{
		if (metaDataLoaded != null) metaDataLoaded(metaData);
	}

	public void scoreDataAcquired(string scoreData)
	{
		if (scoreDataLoaded != null) scoreDataLoaded(scoreData);
	}

	public void blueDataAcquired(string blueData)
	{
		if (blueDataLoaded != null) blueDataLoaded(blueData);
	}

	/// <summary>A Gigya request succeeded; method is the Gigya method name (e.g. "ds.store").</summary>
	public void requestSucceeded(string method)
	{
		if (requestSucces != null) requestSucces(method);
	}

	/// <summary>A Gigya request failed; error is "method,errorCode,errorMessage".</summary>
	public void requestFailedWithError(string error)
	{
		if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("SocialNetworkingManager: request failed: " + error);
		if (requestFailed != null) requestFailed(error);
	}
	#endregion

	/// <summary>
	/// Decodes a json list of objects, given either as the list itself or as the member listKey of an object.
	/// </summary>
	private List<Hashtable> decodeList(string json, string listKey)
	{
		List<Hashtable> result = new List<Hashtable>();

		object decoded = MiniJSON.JsonDecode(json);
		ArrayList list = decoded as ArrayList;
		Hashtable container = decoded as Hashtable;
		if (list == null && container != null && container.Contains(listKey))
		{
			list = container[listKey] as ArrayList;
		}

		if (list == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("SocialNetworkingManager: no '" + listKey + "' list in: " + json);
			return result;
		}

		foreach (object item in list)
		{
			Hashtable entry = item as Hashtable;
			if (entry != null)
			{
				result.Add(entry);
			}
		}

		return result;
	}
}
