/*
 * Handles the main menu's Gigya login, logout and save sync through one lazily created instance.
 * Start subscribes OnGigyaResponse to Gigya's general response event and Stop unsubscribes it.
 * Login, logout and loadMetaData only send events; their results arrive later in OnGigyaResponse,
 * which updates the shared fields and calls back into the main menu. A sync sends LoadMetaData,
 * then OnMetaDataLoaded compares the cloud and local save times and asks the menu to load from or
 * save to the server. The LoadGame or SaveMetaData answer then ends the sync, and most sync
 * answers are acted on only while isSyncing is set.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The main menu's side of Gigya: logging in and out from the menu and synchronising the save game with the cloud.
/// Listens to the Gigya answers while the main menu is shown (between Start and Stop).
/// </summary>
public class MainMenuGigyaHelper
{
	private static MainMenuGigyaHelper _instance;

	public static MainMenuGigyaHelper Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new MainMenuGigyaHelper();
			}
			return _instance;
		}
	}

	//rank of the player in the world league, 0 when unknown
	public int currentRank;

	//meta data of the save game in the cloud, null when not loaded (or there is none)
	public SaveGameMetaData metaDataServer;

	/// <summary>
	/// Raw cloud meta data from the last LoadMetaData answer, kept so a later LoadGame answer can
	/// store it with the downloaded save.
	/// </summary>
	private string metaDataServerString;
	/// <summary>
	/// Stops Start from subscribing twice, which would make every answer run twice.
	/// </summary>
	private bool isListening;
	/// <summary>
	/// Set once LoadMetaData is sent and cleared when the sync ends; while false, LoadMetaData
	/// answers are ignored.
	/// </summary>
	private bool isSyncing;

	/// <summary>
	/// The picture shown for a player without a (loaded) profile picture.
	/// </summary>
	public Texture2D defaultFacebook
	{
		get { return GRPCore.Instance.mainMenuGuiLib.facebookDefaultPicture; }
	}

	public void Start()
	{
		if (isListening)
		{
			return;
		}
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += OnGigyaResponse;
		isListening = true;
	}

	public void Stop()
	{
		if (!isListening)
		{
			return;
		}
		// Stop may run when the manager or gigya is null; isListening is still reset.
		if (GRPCore.Instance.socialNetworkingManager != null && GRPCore.Instance.socialNetworkingManager.gigya != null)
		{
			GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= OnGigyaResponse;
		}
		isListening = false;
		// Clearing this makes a sync answer that arrives after leaving the menu do nothing.
		isSyncing = false;
	}

	public void loginToGigya()
	{
		if (!InternetConnectivityChecker.InternetReachable)
		{
			GRPCore.Instance.mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("NotConnectedMainMenu"), DictionaryDeserializer.GetText("Ok"), null, null, null, true);
			return;
		}

		GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.Login, new string[] { Gigya.PROVIDERS, DictionaryDeserializer.GetText("SocialLoginTitle") });
	}

	public void logoutFromGigya()
	{
		GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.Logout, false, 60f);
	}

	/// <summary>
	/// Starts synchronising the save game: loads the meta data of the cloud save, then keeps the newest of the
	/// cloud save and the save on this device.
	/// </summary>
	public void loadMetaData()
	{
		if (!GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn)
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("MainMenuGigyaHelper: cannot sync, not logged in");
			return;
		}

		// The waiting message appears only if the event was sent; it has no button and is closed
		// by the response branches.
		if (GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.LoadMetaData, true, 60f))
		{
			isSyncing = true;
			GRPCore.Instance.mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("SyncGameMsg"), null, null, null, null, true);
		}
	}

	private void OnGigyaResponse(GigyaEventTypes type, string status, object result)
	{
		MainMenu mainMenu = GRPCore.Instance.mainMenu;
		// Answers that arrive while there is no main menu are dropped.
		if (mainMenu == null)
		{
			return;
		}

		bool succes = status == Gigya.SUCCES_STATUS;

		switch (type)
		{
			case GigyaEventTypes.Login:
			case GigyaEventTypes.AutoLogin:
				if (succes)
				{
					Hashtable user = GRPCore.Instance.socialNetworkingManager.gigya.user;
					string pictureUrl = (user != null && user.Contains("photoURL")) ? user["photoURL"].ToString() : string.Empty;
					// The first argument is true for a manual Login and false for AutoLogin; the
					// picture URL is empty when user or photoURL is missing.
					mainMenu.handleLogin(type == GigyaEventTypes.Login, pictureUrl);
				}
				else if (DebugMaster.LOGS_LEVEL >= 2)
				{
					Debug.LogWarning("MainMenuGigyaHelper: " + type + " failed: " + result);
				}
				break;

			case GigyaEventTypes.Logout:
				if (succes)
				{
					currentRank = 0;
					metaDataServer = null;
					metaDataServerString = null;
					mainMenu.handleLogout();
				}
				break;

			case GigyaEventTypes.LoadMetaData:
				// A failed answer whose result starts with "404000|" still continues the sync,
				// passing null so only the local save is weighed; any other failure closes the
				// waiting message.
				if (isSyncing && (succes || (result != null && result.ToString().StartsWith("404000|"))))
				{
					OnMetaDataLoaded(succes ? result : null);
				}
				else if (isSyncing)
				{
					isSyncing = false;
					mainMenu.choiceWindow.close();
				}
				break;

			case GigyaEventTypes.LoadGame:
				if (succes && result != null && result.ToString() != string.Empty)
				{
					// Stores the base64 save under the resume key, together with the meta data
					// string kept by OnMetaDataLoaded, before resuming.
					GRPCore.Instance.saveGameManager.SaveGigyaBase64String(result.ToString(), metaDataServerString, SaveGameManager.SavePackageKey_Resume);
					mainMenu.startResumeGame(true);
				}
				else if (isSyncing)
				{
					mainMenu.choiceWindow.close();
				}
				isSyncing = false;
				break;

			case GigyaEventTypes.SaveMetaData:
				if (succes)
				{
					// After a successful upload, the local resume meta data is also what the cloud
					// holds.
					metaDataServer = GRPCore.Instance.saveGameManager.GetSaveGameMetaData(SaveGameManager.SavePackageKey_Resume);
				}
				if (isSyncing)
				{
					mainMenu.choiceWindow.close();
				}
				isSyncing = false;
				break;
		}
	}

	private void OnMetaDataLoaded(object result)
	{
		metaDataServerString = (result != null) ? result.ToString() : null;
		metaDataServer = null;

		if (!string.IsNullOrEmpty(metaDataServerString))
		{
			try
			{
				metaDataServer = GRPCore.Instance.saveGameManager.UnpackMetaData(metaDataServerString);
			}
			catch (System.Exception e)
			{
				// Unreadable meta data leaves metaDataServer null, so the sync goes on as if there
				// were no cloud save.
				if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("MainMenuGigyaHelper: cloud meta data unreadable: " + e.Message);
			}
		}

		SaveGameMetaData metaDataLocal = GRPCore.Instance.saveGameManager.GetSaveGameMetaData(SaveGameManager.SavePackageKey_Resume);
		MainMenu mainMenu = GRPCore.Instance.mainMenu;

		// Example: cloud UnixTime 1000 and local 900 loads the cloud game; equal times, or a
		// missing cloud save, upload the device's save instead.
		if (metaDataServer == null && metaDataLocal == null)
		{
			isSyncing = false;
			mainMenu.choiceWindow.close();
			mainMenu.choiceWindow.createChoice(DictionaryDeserializer.GetText("NoCloudNorLocalMsg"), DictionaryDeserializer.GetText("Ok"));
		}
		else if (metaDataLocal == null || (metaDataServer != null && metaDataServer.UnixTime > metaDataLocal.UnixTime))
		{
			if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("MainMenuGigyaHelper: the cloud game is the newest, loading it");
			mainMenu.loadGameFromServer();
		}
		else
		{
			if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("MainMenuGigyaHelper: the game on this device is the newest, saving it to the cloud");
			mainMenu.saveGameToServer();
		}
	}
}
