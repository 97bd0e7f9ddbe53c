// Stand-in for the Gigya service's storage (accounts, friends, sessions, data store, game actions): a folder on this machine under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace GigyaStandIn
{
	/// <summary>
	/// What the Gigya service keeps, in &lt;persistentDataPath&gt;/gigya-standin/:
	///   accounts.json      the accounts it knows: "player" (who signs in), "friends" and "others" (their names and
	///                      leaderboard points), "actionPoints" (points of one game action); copied from the assembly's
	///                      accounts.json on first use
	///   session.json       the signed-in player ({"UID", "provider"}) while signed in, so auto-login finds it next start
	///   users/&lt;UID&gt;/      what the game stores for that player: savegame.txt, metadata.txt, scoredata.txt,
	///                      bluesquare.txt, actions.json, wallposts.json, requests.json, account.json (opt-in, status, site UID)
	///   pictures/&lt;UID&gt;.png the profile pictures (photoURL and thumbnailURL are file:// URLs to them)
	/// </summary>
	public static class GigyaCloud
	{
		public const string FolderName = "gigya-standin";

		// the data store's items of a player
		public const string SaveGame = "savegame.txt";
		public const string MetaData = "metadata.txt";
		public const string ScoreData = "scoredata.txt";
		public const string BlueSquareData = "bluesquare.txt";
		public const string Actions = "actions.json";
		public const string WallPosts = "wallposts.json";
		public const string Requests = "requests.json";
		public const string AccountState = "account.json";

		// json as the plug-in writes it: no escapes beyond what json needs
		internal static readonly JsonSerializerOptions Compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly JsonSerializerOptions indented = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>The folder, made when missing.</summary>
		public static string Folder
		{
			get
			{
				string folder = Path.Combine(Application.persistentDataPath, FolderName);
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		#region Accounts
		/// <summary>accounts.json, copied from the stand-in's own accounts.json when the folder has none.</summary>
		public static JsonObject Accounts()
		{
			string path = Path.Combine(Folder, "accounts.json");
			if (!File.Exists(path))
			{
				using (Stream seed = typeof(GigyaCloud).Assembly.GetManifestResourceStream("GigyaStandIn.accounts.json"))
				using (FileStream copy = File.Create(path))
					seed.CopyTo(copy);
			}
			return (JsonObject)JsonNode.Parse(File.ReadAllText(path));
		}

		public static JsonObject Player() { return (JsonObject)Accounts()["player"]; }

		public static List<JsonObject> Friends() { return Objects(Accounts()["friends"] as JsonArray); }

		/// <summary>Players of the world league who are not friends of the player.</summary>
		public static List<JsonObject> Others() { return Objects(Accounts()["others"] as JsonArray); }

		/// <summary>Points one game action (notifyAction) gives.</summary>
		public static int ActionPoints()
		{
			JsonNode n = Accounts()["actionPoints"];
			return n != null ? n.GetValue<int>() : 10;
		}

		/// <summary>The known account (player, friend or other) with that UID, or null.</summary>
		public static JsonObject FindAccount(string uid)
		{
			JsonObject player = Player();
			if (Text(player, "UID") == uid) return player;
			foreach (JsonObject a in Friends()) if (Text(a, "UID") == uid) return a;
			foreach (JsonObject a in Others()) if (Text(a, "UID") == uid) return a;
			return null;
		}
		#endregion

		#region Session
		/// <summary>UID of the signed-in player, null when nobody is signed in.</summary>
		public static string SessionUid { get { JsonObject s = Session(); return s != null ? Text(s, "UID") : null; } }

		/// <summary>Provider the signed-in player used, null when nobody is signed in.</summary>
		public static string SessionProvider { get { JsonObject s = Session(); return s != null ? Text(s, "provider") : null; } }

		static JsonObject Session()
		{
			string path = Path.Combine(Folder, "session.json");
			return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null;
		}

		public static void SignIn(string uid, string provider)
		{
			JsonObject s = new JsonObject { ["UID"] = uid, ["provider"] = provider, ["since"] = DateTime.UtcNow.ToString("o") };
			File.WriteAllText(Path.Combine(Folder, "session.json"), s.ToJsonString(indented));
		}

		public static void SignOut()
		{
			File.Delete(Path.Combine(Folder, "session.json"));
		}
		#endregion

		#region A player's data
		public static string UserFolder(string uid)
		{
			string folder = Path.Combine(Folder, "users", Safe(uid));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>A stored item of the data store, null when it was never stored.</summary>
		public static string ReadData(string uid, string item)
		{
			string path = Path.Combine(UserFolder(uid), item);
			return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
		}

		public static void WriteData(string uid, string item, string value)
		{
			File.WriteAllText(Path.Combine(UserFolder(uid), item), value ?? string.Empty, Encoding.UTF8);
		}

		/// <summary>A list kept as a json array (actions, wall posts, requests); empty when there is none.</summary>
		public static List<JsonObject> ReadList(string uid, string item)
		{
			string text = ReadData(uid, item);
			return text != null ? Objects(JsonNode.Parse(text) as JsonArray) : new List<JsonObject>();
		}

		public static void AddToList(string uid, string item, JsonObject entry)
		{
			JsonArray list = new JsonArray();
			foreach (JsonObject o in ReadList(uid, item)) list.Add(o.DeepClone());
			list.Add(entry);
			WriteData(uid, item, list.ToJsonString(indented));
		}

		/// <summary>Settings of the player's account (optIn, status, siteUID).</summary>
		public static JsonObject ReadState(string uid)
		{
			string text = ReadData(uid, AccountState);
			return text != null ? (JsonObject)JsonNode.Parse(text) : new JsonObject();
		}

		public static void SetState(string uid, string key, JsonNode value)
		{
			JsonObject state = ReadState(uid);
			state[key] = value;
			WriteData(uid, AccountState, state.ToJsonString(indented));
		}

		/// <summary>Points of the player: those of the game actions stored for them.</summary>
		public static int PlayerPoints(string uid)
		{
			int points = 0;
			foreach (JsonObject a in ReadList(uid, Actions))
			{
				JsonNode p = a["points"];
				if (p != null) points += p.GetValue<int>();
			}
			return points;
		}
		#endregion

		/// <summary>file:// URL of the account's profile picture, a PNG made in pictures/ when missing.</summary>
		public static string PictureUrl(string uid)
		{
			string folder = Path.Combine(Folder, "pictures");
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, Safe(uid) + ".png");
			if (!File.Exists(path))
			{
				// one colour per account, from its UID
				int hash = 17;
				foreach (char c in uid) hash = hash * 31 + c;
				Color color = new Color(0.3f + (hash & 0xff) / 510f, 0.3f + ((hash >> 8) & 0xff) / 510f, 0.3f + ((hash >> 16) & 0xff) / 510f, 1f);
				Texture2D picture = new Texture2D(64, 64);
				Color[] pixels = new Color[64 * 64];
				for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
				picture.SetPixels(pixels);
				picture.Apply();
				File.WriteAllBytes(path, picture.EncodeToPNG());
			}
			return new Uri(path).AbsoluteUri;
		}

		internal static string Text(JsonObject o, string key)
		{
			JsonNode n = o != null ? o[key] : null;
			return n != null ? n.ToString() : null;
		}

		static List<JsonObject> Objects(JsonArray array)
		{
			List<JsonObject> list = new List<JsonObject>();
			if (array != null)
				foreach (JsonNode n in array)
					if (n is JsonObject o) list.Add(o);
			return list;
		}

		// a UID as a file name
		static string Safe(string uid)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in uid) sb.Append(char.IsLetterOrDigit(c) || c == '_' || c == '-' ? c : '_');
			return sb.ToString();
		}
	}
}
