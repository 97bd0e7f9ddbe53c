/*
 * Forwards C# calls over JNI to static methods of three Java classes, with one group of public
 * wrappers for each class. Each wrapper passes its arguments unchanged and in order to callJava,
 * together with a fixed Java method name. The C# parameter order must therefore match the Java
 * method's. callJava creates an AndroidJavaClass the first time a class name is used and keeps it
 * in javaClasses, so later calls reuse it. None of the wrappers return a value; any answer has to
 * come back some other way.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The JNI bridge to the Java side of the app: Gigya (login, cloud saves, scores, friends, actions), analytics and
/// the QR code download. GigyaBinding, AnalyticsBinding and QRDownloadBinding are the C# facades over it; they
/// catch and log what goes wrong here. Answers of the Java side come back as messages to the SocialNetworkingManager.
/// Every call goes through callJava.
/// </summary>
public static class AndroidBinding
{
	/// <summary>
	/// Each class name is this prefix plus the class, e.g. GIGYA_CLASS is the prefix followed by
	/// "GigyaBinding".
	/// </summary>
	private const string JAVA_PACKAGE = "com.ixvovex.baseapp.";
	private const string GIGYA_CLASS = JAVA_PACKAGE + "GigyaBinding";
	private const string ANALYTICS_CLASS = JAVA_PACKAGE + "AnalyticsBinding";
	private const string QR_CLASS = JAVA_PACKAGE + "QRDownloadBinding";

	/// <summary>
	/// A static cache shared by all wrappers, keyed by full Java class name. Nothing in this class
	/// ever removes an entry.
	/// </summary>
	private static Dictionary<string, AndroidJavaClass> javaClasses = new Dictionary<string, AndroidJavaClass>();

	/// <summary>
	/// Calls a static method of a Java class of the app.
	/// </summary>
	private static void callJava(string javaClass, string method, params object[] args)
	{
		AndroidJavaClass bridge;
		// On the first call for a class the bridge is created and stored, so there is at most one
		// AndroidJavaClass per class name.
		if (!javaClasses.TryGetValue(javaClass, out bridge))
		{
			bridge = new AndroidJavaClass(javaClass);
			javaClasses.Add(javaClass, bridge);
		}

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("AndroidBinding: " + javaClass + "." + method);

		// The arguments go through as an object array. C# bool, int, long and float map to Java
		// primitives, so the Java method must take those exact types.
		bridge.CallStatic(method, args);
	}

	#region Gigya
	public static void _gigyaInit(string gigyaKey)
	{
		callJava(GIGYA_CLASS, "init", gigyaKey);
	}

	public static void _gigyaLogin(string loginProvider, string loginTitle)
	{
		callJava(GIGYA_CLASS, "login", loginProvider, loginTitle);
	}

	public static void _gigyaAutoLogin()
	{
		callJava(GIGYA_CLASS, "autoLogin");
	}

	public static void _gigyaLoginThroughUid(string uid)
	{
		callJava(GIGYA_CLASS, "loginThroughUid", uid);
	}

	public static void _gigyaLogout()
	{
		callJava(GIGYA_CLASS, "logout");
	}

	public static void _gigyaSetUid(string uid)
	{
		callJava(GIGYA_CLASS, "setSiteUID", uid);
	}

	public static void _gigyaSetOptIn(bool optin)
	{
		// Sent as a Java boolean.
		callJava(GIGYA_CLASS, "setOptIn", optin);
	}

	public static void _gigyaSetStatus(string statusText)
	{
		callJava(GIGYA_CLASS, "setStatus", statusText);
	}

	public static void _gigyaLoadGame()
	{
		callJava(GIGYA_CLASS, "loadGame");
	}

	public static void _gigyaSaveGame(string saveGame, bool isMetaData)
	{
		// The same Java method serves both the save game and its meta data; the flag says which.
		callJava(GIGYA_CLASS, "saveGame", saveGame, isMetaData);
	}

	public static void _gigyaLoadMetaData()
	{
		callJava(GIGYA_CLASS, "loadMetaData");
	}

	public static void _gigyaLoadScoreData()
	{
		callJava(GIGYA_CLASS, "loadScoreData");
	}

	public static void _gigyaSaveScore(string scoreData)
	{
		callJava(GIGYA_CLASS, "saveScoreData", scoreData);
	}

	public static void _gigyaLoadBluesquare()
	{
		callJava(GIGYA_CLASS, "loadBluesquareData");
	}

	public static void _gigyaSaveBluesquare(string squareData)
	{
		callJava(GIGYA_CLASS, "saveBluesquareData", squareData);
	}

	public static void _gigyaGetFriends(bool isSiteUser)
	{
		callJava(GIGYA_CLASS, "getFriends", isSiteUser);
	}

	public static void _gigyaGetHighscores(string scope, int total, int numFriends, bool includeSelf)
	{
		// Sends the scope string, two ints and a bool, in that order.
		callJava(GIGYA_CLASS, "getHighscores", scope, total, numFriends, includeSelf);
	}

	public static void _gigyaNotifyAction(string actionName)
	{
		callJava(GIGYA_CLASS, "notifyAction", actionName);
	}

	public static void _gigyaGetActions()
	{
		callJava(GIGYA_CLASS, "getActions");
	}

	public static void _gigyaWallPost(string title, string description, string usermessage, string subtitle, string linkback, string actionLink, string mediaSource, string mediaRef, string mediaType)
	{
		// Nine strings, passed positionally; swapping two of them would send the wrong text to the
		// Java side without any error.
		callJava(GIGYA_CLASS, "postToWall", title, description, usermessage, subtitle, linkback, actionLink, mediaSource, mediaRef, mediaType);
	}

	public static void _sendRequestDialog(string text)
	{
		callJava(GIGYA_CLASS, "sendRequestDialog", text);
	}
	#endregion

	#region Analytics
	public static void _doAnalyticsInit()
	{
		callJava(ANALYTICS_CLASS, "init");
	}

	public static void _doAnalyticsPageVisit(string page)
	{
		callJava(ANALYTICS_CLASS, "doPageVisit", page);
	}

	public static void _doAnalyticsEvent(string category, string action, string label, long value)
	{
		// value is sent as a Java long.
		callJava(ANALYTICS_CLASS, "doEvent", category, action, label, value);
	}

	public static void _doAnalyticsSocial(string network, string socialAction, string target, string from)
	{
		callJava(ANALYTICS_CLASS, "doSocial", network, socialAction, target, from);
	}

	public static void _doAnalyticsTiming(string category, long timeMillis, string name, string label)
	{
		// timeMillis is a long and comes second, between category and name.
		callJava(ANALYTICS_CLASS, "doTiming", category, timeMillis, name, label);
	}

	public static void _doAnalyticsPurchase(string transactionID, string affiliation, string category, string name, string SKU, long quantity, float price, float tax, float shipping, float revenue)
	{
		// quantity goes as a long and the four money values as floats, all after five strings.
		callJava(ANALYTICS_CLASS, "doPurchase", transactionID, affiliation, category, name, SKU, quantity, price, tax, shipping, revenue);
	}
	#endregion

	#region QR code
	/// <summary>
	/// Called before _downloadQR, going by the init method name it sends.
	/// </summary>
	public static void _initQRBinding()
	{
		callJava(QR_CLASS, "init");
	}

	public static void _downloadQR()
	{
		callJava(QR_CLASS, "downloadQR");
	}
	#endregion
}
