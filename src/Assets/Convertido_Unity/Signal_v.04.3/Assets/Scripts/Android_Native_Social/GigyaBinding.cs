/*
 * Static forwarding layer from game code to the social service's Android plugin calls in
 * AndroidBinding. Each method passes its arguments unchanged to one native call. Any exception is
 * caught and logged with its stack trace when DebugMaster.LOGS_LEVEL is 1 or higher, so callers
 * get no return value or error. notifyAction is the only method with its own rule: it checks the
 * static GameificationEnabled switch before calling the native layer.
 */
using System;
using UnityEngine;
public static class GigyaBinding
{
	/// <summary>
	/// Read only by notifyAction; setting it to false stops actions from reaching the native layer.
	/// </summary>
	public static bool GameificationEnabled = true;

	/// <summary>
	/// Passes the service key to the native side; no other method in this class checks whether it
	/// was called.
	/// </summary>
	public static void init(string gigyaKey)
	{
		try
		{
			AndroidBinding._gigyaInit(gigyaKey);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void login(string loginProvider, string loginTitle)
	{
		try
		{
			AndroidBinding._gigyaLogin(loginProvider, loginTitle);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// With no argument this opts the user in.
	/// </summary>
	public static void setOptIn(bool optin = true)
	{
		try
		{
			AndroidBinding._gigyaSetOptIn(optin);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void logout()
	{
		try
		{
			AndroidBinding._gigyaLogout();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void loadGame()
	{
		try
		{
			AndroidBinding._gigyaLoadGame();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void loadScoreData()
	{
		try
		{
			AndroidBinding._gigyaLoadScoreData();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void saveScoreData(string scoreData)
	{
		try
		{
			AndroidBinding._gigyaSaveScore(scoreData);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// The isMetaData flag is passed through unchanged, so the native call decides how to store the
	/// data.
	/// </summary>
	public static void saveGame(string saveGame, bool isMetaData)
	{
		try
		{
			AndroidBinding._gigyaSaveGame(saveGame, isMetaData);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void setStatus(string statusText)
	{
		try
		{
			AndroidBinding._gigyaSetStatus(statusText);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// The default false is passed when no argument is given.
	/// </summary>
	public static void getFriends(bool isSiteUser = false)
	{
		try
		{
			AndroidBinding._gigyaGetFriends(isSiteUser);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// Logs in with the uid passed in; setSiteUID below sends a uid through a different native
	/// call.
	/// </summary>
	public static void loginThroughUid(string uid)
	{
		try
		{
			AndroidBinding._gigyaLoginThroughUid(uid);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// When gamification is disabled the action is dropped without any native call, and a warning
	/// is logged only at log level 2 or higher.
	/// </summary>
	public static void notifyAction(string actionName)
	{
		if (GigyaBinding.GameificationEnabled)
		{
			try
			{
				AndroidBinding._gigyaNotifyAction(actionName);
			}
			catch (Exception ex)
			{
				if (DebugMaster.LOGS_LEVEL >= 1)
				{
					Debug.LogError(ex.Message + ex.StackTrace);
				}
			}
		}
		else if (DebugMaster.LOGS_LEVEL >= 2)
		{
			Debug.LogWarning("Gameification is disabled");
		}
	}

	/// <summary>
	/// Scope, total, friend count and self flag go to the native call in the same order with no
	/// checks, so a negative or zero total reaches it as given.
	/// </summary>
	public static void getHighscores(string scope, int total, int numFriends, bool includeSelf)
	{
		try
		{
			AndroidBinding._gigyaGetHighscores(scope, total, numFriends, includeSelf);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void loadMetaData()
	{
		try
		{
			AndroidBinding._gigyaLoadMetaData();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// The nine strings are forwarded in the same order, so callers must match the native parameter
	/// order exactly.
	/// </summary>
	public static void postToWall(string title, string description, string usermessage, string subtitle, string linkback, string actionLink, string mediaSource, string mediaRef, string mediaType)
	{
		try
		{
			AndroidBinding._gigyaWallPost(title, description, usermessage, subtitle, linkback, actionLink, mediaSource, mediaRef, mediaType);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// Unlike the other methods, this uses the native request-dialog call, which has no service
	/// prefix.
	/// </summary>
	public static void requestAFriend(string text)
	{
		try
		{
			AndroidBinding._sendRequestDialog(text);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void saveBluesquareData(string squareData)
	{
		try
		{
			AndroidBinding._gigyaSaveBluesquare(squareData);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void loadBluesquareData()
	{
		try
		{
			AndroidBinding._gigyaLoadBluesquare();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void getActions()
	{
		try
		{
			AndroidBinding._gigyaGetActions();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void setSiteUID(string uid)
	{
		try
		{
			AndroidBinding._gigyaSetUid(uid);
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// Relies on the native side to restore a session; nothing is returned here to show whether it
	/// worked.
	/// </summary>
	public static void AutoLogin()
	{
		try
		{
			AndroidBinding._gigyaAutoLogin();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}
}
