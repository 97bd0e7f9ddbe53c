// Stand-in for the Java class com.ixvovex.baseapp.GigyaBinding (the app's native Gigya plug-in): sign-in, friends, leaderboard, game actions, data store, wall posts; answers with UnitySendMessage.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

namespace GigyaStandIn
{
	/// <summary>
	/// The Java side of Gigya, as AndroidBinding calls it: each static method below is a method of the Java class, with the
	/// same name and parameters. Nothing leaves this machine: the accounts, the session and what the game stores are kept by
	/// GigyaCloud in a folder. A call is served at once (so what the game stores is kept even if it quits right after) and
	/// answers as the plug-in does, with UnitySendMessage to the SocialNetworkingManager object, delivered on the main thread
	/// from the frame loop (NativeMainThread):
	///   loginStarted(provider), facebookLoginSucceeded(user json), facebookLogoutSucceeded(""), newUidAcquired(uid),
	///   friendsAcquired({"friends":[...]}), highscoresAcquired({"users":[...]}), actionsAcquired({"actions":[...]}),
	///   saveGameAcquired(text), metaDataAcquired(text), scoreDataAcquired({"userScoresDataAndroid":text}),
	///   blueDataAcquired({"userBlueData":text}), requestSucceeded(gigya method), requestFailedWithError("method,code,message").
	/// login shows Gigya's provider choice over the game (drawn by the native host, modal); a provider button signs the
	/// player in with that provider, Cancel answers the cancelled login. Tests may choose with ChooseProvider/CancelLogin.
	/// </summary>
	[AndroidJavaStandIn("com.ixvovex.baseapp.GigyaBinding")]
	public static class GigyaNative
	{
		/// <summary>The object the plug-in sends its answers to.</summary>
		public const string Receiver = "SocialNetworkingManager";

		// Gigya error codes the answers use
		const int CanceledCode = 200001, UnauthorizedCode = 403005, NotFoundCode = 404000, ServerErrorCode = 500001;

		/// <summary>Test switch: the next login (after the provider is chosen) fails with a server error. Used once.</summary>
		public static bool FailNextLogin;

		/// <summary>The API key init was given, null before.</summary>
		public static string ApiKey { get; private set; }

		static readonly object gate = new object();
		static LoginDialog dialog;

		sealed class LoginDialog
		{
			internal string title;
			internal List<string> providers;
		}

		#region Java methods
		public static void init(string apiKey)
		{
			ApiKey = apiKey;
			// the host that delivers the answers and draws the login dialog, made now, on the main thread, before the menus
			NativeMainThread.EnsureHost();
			Run(() => Debug.Log("[Gigya stand-in] init (API key " + apiKey + "), data in " + GigyaCloud.Folder));
		}

		/// <summary>Shows the provider choice; providers is a comma separated list (e.g. "facebook,googleplus,twitter").</summary>
		public static void login(string providers, string title)
		{
			Run(() =>
			{
				List<string> offered = new List<string>();
				foreach (string p in (providers ?? string.Empty).Split(','))
					if (p.Trim().Length > 0) offered.Add(p.Trim());
				if (offered.Count == 0)
				{
					Fail("login", ServerErrorCode, "No login provider given");
					return;
				}
				dialog = new LoginDialog { title = string.IsNullOrEmpty(title) ? "Login" : title, providers = offered };
				NativeMainThread.EnsureHost();
				Debug.Log("[Gigya stand-in] login: choose a provider (" + string.Join(", ", offered) + ") or Cancel");
			});
		}

		/// <summary>Signs in again with the session kept from an earlier login; fails when there is none.</summary>
		public static void autoLogin()
		{
			Run(() =>
			{
				string uid = GigyaCloud.SessionUid;
				JsonObject account = uid != null ? GigyaCloud.FindAccount(uid) : null;
				if (account == null)
				{
					Fail("autoLogin", UnauthorizedCode, "No session");
					return;
				}
				string provider = GigyaCloud.SessionProvider;
				Send("loginStarted", provider);
				Send("facebookLoginSucceeded", UserJson(account, provider));
			});
		}

		/// <summary>Signs the player in by their UID (or the site UID set for them).</summary>
		public static void loginThroughUid(string uid)
		{
			Run(() =>
			{
				JsonObject player = GigyaCloud.Player();
				string playerUid = GigyaCloud.Text(player, "UID");
				string siteUid = GigyaCloud.Text(GigyaCloud.ReadState(playerUid), "siteUID");
				if (uid != playerUid && (siteUid == null || uid != siteUid))
				{
					Fail("login", UnauthorizedCode, "Unknown UID");
					return;
				}
				string provider = GigyaCloud.SessionProvider ?? "site";
				Send("loginStarted", provider);
				if (ConsumeLoginFailure()) return;
				GigyaCloud.SignIn(playerUid, provider);
				Send("facebookLoginSucceeded", UserJson(player, provider));
			});
		}

		public static void logout()
		{
			Run(() =>
			{
				GigyaCloud.SignOut();
				Send("facebookLogoutSucceeded", string.Empty);
			});
		}

		public static void setSiteUID(string uid)
		{
			SignedIn("socialize.setUID", player =>
			{
				GigyaCloud.SetState(player, "siteUID", uid);
				Send("newUidAcquired", uid);
			});
		}

		/// <summary>The newsletter opt-in; kept with the account.</summary>
		public static void setOptIn(bool optIn)
		{
			SignedIn("accounts.setAccountInfo", player =>
			{
				GigyaCloud.SetState(player, "optIn", optIn);
				Debug.Log("[Gigya stand-in] newsletter opt-in of " + player + ": " + optIn);
			});
		}

		public static void setStatus(string statusText)
		{
			SignedIn("socialize.setStatus", player =>
			{
				GigyaCloud.SetState(player, "status", statusText);
				Debug.Log("[Gigya stand-in] status of " + player + ": " + statusText);
			});
		}

		public static void saveGame(string saveGame, bool isMetaData)
		{
			SignedIn("ds.store", player =>
			{
				GigyaCloud.WriteData(player, isMetaData ? GigyaCloud.MetaData : GigyaCloud.SaveGame, saveGame);
				Send("requestSucceeded", "ds.store");
			});
		}

		public static void loadGame()
		{
			LoadData(GigyaCloud.SaveGame, "saveGameAcquired", null);
		}

		public static void loadMetaData()
		{
			LoadData(GigyaCloud.MetaData, "metaDataAcquired", null);
		}

		public static void saveScoreData(string scoreData)
		{
			SignedIn("ds.store", player =>
			{
				GigyaCloud.WriteData(player, GigyaCloud.ScoreData, scoreData);
				Send("requestSucceeded", "ds.store");
			});
		}

		public static void loadScoreData()
		{
			LoadData(GigyaCloud.ScoreData, "scoreDataAcquired", "userScoresDataAndroid");
		}

		public static void saveBluesquareData(string squareData)
		{
			SignedIn("ds.store", player =>
			{
				GigyaCloud.WriteData(player, GigyaCloud.BlueSquareData, squareData);
				Send("requestSucceeded", "ds.store");
			});
		}

		public static void loadBluesquareData()
		{
			LoadData(GigyaCloud.BlueSquareData, "blueDataAcquired", "userBlueData");
		}

		/// <summary>The player's friends; siteUsersOnly leaves out those who don't play.</summary>
		public static void getFriends(bool siteUsersOnly)
		{
			SignedIn("socialize.getFriendsInfo", player =>
			{
				JsonArray friends = new JsonArray();
				foreach (JsonObject friend in GigyaCloud.Friends())
				{
					bool siteUser = friend["isSiteUser"] != null && friend["isSiteUser"].GetValue<bool>();
					if (siteUsersOnly && !siteUser) continue;
					string uid = GigyaCloud.Text(friend, "UID");
					string picture = GigyaCloud.PictureUrl(uid);
					friends.Add(new JsonObject
					{
						["UID"] = uid,
						["isSiteUser"] = siteUser,
						["isSiteUID"] = siteUser, // a friend who plays has a site UID (the game's gifting picks these)
						["nickname"] = GigyaCloud.Text(friend, "nickname"),
						["firstName"] = GigyaCloud.Text(friend, "firstName"),
						["lastName"] = GigyaCloud.Text(friend, "lastName"),
						["loginProvider"] = GigyaCloud.Text(friend, "loginProvider"),
						["photoURL"] = picture,
						["thumbnailURL"] = picture,
					});
				}
				Send("friendsAcquired", Ok(new JsonObject { ["friends"] = friends }));
			});
		}

		/// <summary>
		/// The leaderboard: scope "friends" (the friends) or "world" (everyone known), with the player when includeSelf,
		/// ranked by points, at most total rows. Friends and others have the points accounts.json gives them; the player
		/// has the points of their stored game actions.
		/// </summary>
		public static void getHighscores(string scope, int total, int numFriends, bool includeSelf)
		{
			SignedIn("gm.getTopUsers", player =>
			{
				List<KeyValuePair<JsonObject, string>> rows = new List<KeyValuePair<JsonObject, string>>();
				foreach (JsonObject friend in GigyaCloud.Friends()) rows.Add(new KeyValuePair<JsonObject, string>(friend, "friend"));
				if (scope != "friends")
					foreach (JsonObject other in GigyaCloud.Others()) rows.Add(new KeyValuePair<JsonObject, string>(other, "user"));
				if (includeSelf) rows.Add(new KeyValuePair<JsonObject, string>(GigyaCloud.FindAccount(player), "self"));

				List<JsonObject> users = new List<JsonObject>();
				foreach (KeyValuePair<JsonObject, string> row in rows)
				{
					string uid = GigyaCloud.Text(row.Key, "UID");
					int points = row.Value == "self" ? GigyaCloud.PlayerPoints(uid)
						: (row.Key["pointsTotal"] != null ? row.Key["pointsTotal"].GetValue<int>() : 0);
					users.Add(new JsonObject
					{
						["UID"] = uid,
						["name"] = GigyaCloud.Text(row.Key, "nickname"),
						["photoURL"] = GigyaCloud.PictureUrl(uid),
						["type"] = row.Value,
						["achievements"] = new JsonArray(new JsonObject { ["challengeID"] = "_default", ["pointsTotal"] = points }),
					});
				}
				users.Sort((a, b) => Points(b).CompareTo(Points(a)));
				JsonArray ranked = new JsonArray();
				for (int i = 0; i < users.Count && (total <= 0 || i < total); i++)
				{
					users[i]["rank"] = i + 1;
					ranked.Add(users[i]);
				}
				Send("highscoresAcquired", Ok(new JsonObject { ["users"] = ranked }));
			});
		}

		/// <summary>A game action (gamification): kept with its points under the "_default" challenge.</summary>
		public static void notifyAction(string actionName)
		{
			SignedIn("gm.notifyAction", player =>
			{
				GigyaCloud.AddToList(player, GigyaCloud.Actions, new JsonObject
				{
					["time"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
					["actionID"] = actionName,
					["points"] = GigyaCloud.ActionPoints(),
					["ip"] = "127.0.0.1",
					["challengeID"] = "_default",
				});
				Send("requestSucceeded", "gm.notifyAction");
			});
		}

		public static void getActions()
		{
			SignedIn("gm.getActionLog", player =>
			{
				JsonArray actions = new JsonArray();
				foreach (JsonObject a in GigyaCloud.ReadList(player, GigyaCloud.Actions)) actions.Add(a.DeepClone());
				Send("actionsAcquired", Ok(new JsonObject { ["actions"] = actions }));
			});
		}

		/// <summary>A post on the player's wall (socialize.publishUserAction); kept in wallposts.json.</summary>
		public static void postToWall(string title, string description, string userMessage, string subtitle, string linkBack, string actionLink, string mediaSource, string mediaRef, string mediaType)
		{
			SignedIn("socialize.publishUserAction", player =>
			{
				GigyaCloud.AddToList(player, GigyaCloud.WallPosts, new JsonObject
				{
					["time"] = DateTime.UtcNow.ToString("o"),
					["provider"] = GigyaCloud.SessionProvider,
					["title"] = title,
					["description"] = description,
					["userMessage"] = userMessage,
					["subtitle"] = subtitle,
					["linkBack"] = linkBack,
					["actionLink"] = actionLink,
					["mediaSource"] = mediaSource,
					["mediaRef"] = mediaRef,
					["mediaType"] = mediaType,
				});
				Debug.Log("[Gigya stand-in] wall post of " + player + ": " + title + " - " + userMessage + " (" + linkBack + ")");
				Send("requestSucceeded", "socialize.publishUserAction");
			});
		}

		/// <summary>The friend request dialog; the request is kept in requests.json, addressed to all friends.</summary>
		public static void sendRequestDialog(string text)
		{
			SignedIn("socialize.sendRequest", player =>
			{
				JsonArray to = new JsonArray();
				foreach (JsonObject friend in GigyaCloud.Friends()) to.Add(GigyaCloud.Text(friend, "UID"));
				GigyaCloud.AddToList(player, GigyaCloud.Requests, new JsonObject { ["time"] = DateTime.UtcNow.ToString("o"), ["text"] = text, ["to"] = to });
				Debug.Log("[Gigya stand-in] friend request of " + player + ": " + text);
			});
		}
		#endregion

		#region The provider choice
		/// <summary>The providers the open login dialog offers, null when no login dialog is open.</summary>
		public static IList<string> LoginDialogProviders { get { return dialog != null ? dialog.providers.AsReadOnly() : null; } }

		/// <summary>Picks a provider in the open login dialog: the player is signed in with it (answered next frame).</summary>
		public static bool ChooseProvider(string provider)
		{
			if (dialog == null || !dialog.providers.Contains(provider)) return false;
			dialog = null;
			Debug.Log("[Gigya stand-in] login with " + provider);
			Run(() =>
			{
				Send("loginStarted", provider);
				if (ConsumeLoginFailure()) return;
				JsonObject player = GigyaCloud.Player();
				GigyaCloud.SignIn(GigyaCloud.Text(player, "UID"), provider);
				Send("facebookLoginSucceeded", UserJson(player, provider));
			});
			return true;
		}

		/// <summary>Closes the open login dialog as its Cancel button does: the login is answered as cancelled.</summary>
		public static bool CancelLogin()
		{
			if (dialog == null) return false;
			dialog = null;
			Debug.Log("[Gigya stand-in] login cancelled");
			Run(() => Fail("login", CanceledCode, "Operation canceled"));
			return true;
		}

		// the dialog over the game, modal: while it is open the game below gets no mouse or touch event
		internal static void DrawLoginDialog()
		{
			LoginDialog shown = dialog;
			if (shown == null) return;
			GUI.depth = -1000;
			const float width = 380f, rowHeight = 48f;
			float height = 60f + (shown.providers.Count + 1) * rowHeight;
			float x = (Screen.width - width) / 2f, y = (Screen.height - height) / 2f;
			GUI.Box(new Rect(x, y, width, height), shown.title);
			for (int i = 0; i < shown.providers.Count; i++)
				if (GUI.Button(new Rect(x + 20f, y + 50f + i * rowHeight, width - 40f, 40f), ProviderName(shown.providers[i])))
					ChooseProvider(shown.providers[i]);
			if (GUI.Button(new Rect(x + 20f, y + 50f + shown.providers.Count * rowHeight, width - 40f, 40f), "Cancel"))
				CancelLogin();
			if (Event.current != null && Event.current.isMouse) Event.current.Use();
		}

		static string ProviderName(string provider)
		{
			switch (provider)
			{
				case "facebook": return "Facebook";
				case "googleplus": return "Google+";
				case "twitter": return "Twitter";
				case "renren": return "RenRen";
				case "sina": return "Sina Weibo";
				case "qq": return "QQ";
				default: return provider;
			}
		}
		#endregion

		// UnityHost.Reset (the host goes away): no dialog, the test switch off
		internal static void ResetNativeState()
		{
			dialog = null;
			FailNextLogin = false;
		}

		static bool ConsumeLoginFailure()
		{
			if (!FailNextLogin) return false;
			FailNextLogin = false;
			Fail("login", ServerErrorCode, "General Server Error");
			return true;
		}

		// the Gigya user object of a login: the account, signed in with that provider
		static string UserJson(JsonObject account, string provider)
		{
			string uid = GigyaCloud.Text(account, "UID");
			string picture = GigyaCloud.PictureUrl(uid);
			string providerUid = provider + "_" + uid;
			JsonObject state = GigyaCloud.ReadState(uid);
			JsonObject user = new JsonObject
			{
				["UID"] = uid,
				["isSiteUser"] = true,
				["isConnected"] = true,
				["isLoggedIn"] = true,
				["isTempUser"] = false,
				["loginProvider"] = provider,
				["loginProviderUID"] = providerUid,
				["isSiteUID"] = state["siteUID"] != null,
				["nickname"] = GigyaCloud.Text(account, "nickname"),
				["firstName"] = GigyaCloud.Text(account, "firstName"),
				["lastName"] = GigyaCloud.Text(account, "lastName"),
				["email"] = GigyaCloud.Text(account, "email"),
				["country"] = GigyaCloud.Text(account, "country"),
				["city"] = GigyaCloud.Text(account, "city"),
				["photoURL"] = picture,
				["thumbnailURL"] = picture,
				["providers"] = provider,
				["identities"] = new JsonArray(new JsonObject
				{
					["provider"] = provider,
					["providerUID"] = providerUid,
					["isLoginIdentity"] = true,
					["nickname"] = GigyaCloud.Text(account, "nickname"),
					["photoURL"] = picture,
					["thumbnailURL"] = picture,
				}),
			};
			Debug.Log("[Gigya stand-in] signed in: " + GigyaCloud.Text(account, "nickname") + " (" + uid + ") with " + provider);
			return Ok(user);
		}

		// a data store item: its text (or {"key": text}) to the answer method, "not found" when never stored
		static void LoadData(string item, string answer, string key)
		{
			SignedIn("ds.get", player =>
			{
				string data = GigyaCloud.ReadData(player, item);
				if (data == null)
				{
					Fail("ds.get", NotFoundCode, "Data not found");
					return;
				}
				Send(answer, key == null ? data : Ok(new JsonObject { [key] = data }));
			});
		}

		// work for the signed-in player (given their UID); without one the request fails as unauthorized
		static void SignedIn(string method, Action<string> work)
		{
			Run(() =>
			{
				string player = GigyaCloud.SessionUid;
				if (player == null)
				{
					Fail(method, UnauthorizedCode, "Unauthorized user");
					return;
				}
				work(player);
			});
		}

		static int Points(JsonObject user)
		{
			return ((JsonArray)user["achievements"])[0]["pointsTotal"].GetValue<int>();
		}

		// a Gigya response: the data plus its status fields
		static string Ok(JsonObject data)
		{
			data["statusCode"] = 200;
			data["errorCode"] = 0;
			data["statusReason"] = "OK";
			return data.ToJsonString(GigyaCloud.Compact);
		}

		// the message text may hold no comma: the game splits the answer on them
		static void Fail(string method, int code, string message)
		{
			Send("requestFailedWithError", method + "," + code + "," + message.Replace(",", ""));
		}

		// the service works at once (on the caller's thread, one call at a time); its answers wait for the main thread
		static void Run(Action work)
		{
			lock (gate) work();
		}

		static void Send(string method, string arg)
		{
			NativeMainThread.SendMessage(Receiver, method, arg);
		}
	}
}
