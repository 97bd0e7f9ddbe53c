// Stand-in for the game's gifting server (the interface.php that SocialTradingManager posts to): gifts and requests between players, kept in memory, served over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GiftingStandIn
{
	/// <summary>
	/// The game posts one call a request, as the form field "y" (or "x": the call encrypted as SocialTradingManager
	/// encrypts it, then the answer is encrypted too), written like a function call: giftItem('from','to','DC3','stamp','1').
	/// The answer is json: {"error":"OK","payload":...}, or {"error":"reason"} when the call is refused.
	/// Calls served, as the game makes them:
	///   getTimestamp(uid)                          payload {server: now, latest: the player's last gift or accepted request, or null}
	///   giftItem(from, to, storeKey, stamp, n)     a gift, pending until the receiver answers
	///   requestItem(from, to, storeKey, n)         a request of from to to, pending until to answers
	///   checkGifts(uid) / getRequest(uid)          the player's pending gifts [{id, sid, outgoing_amount, sender_id}] /
	///                                              requests [{id, sid, ingoing_amount, sender_id}]
	///   receiveGift(id, uid[, 'false'])            the receiver takes the gift, or sends it back to its sender; once
	///   acceptRequest(id, uid, stamp[, 'false'])   the asked player gives the item (a gift to the requester), or declines; once
	///   addToBlacklist(uid) / removeFromBlacklist(uid)   a blacklisted player can't send gifts
	///   postUserAnalytics(device, os, language) / postUserPurchase(device, pack)   recorded
	/// </summary>
	public sealed class GiftingServer : IDisposable
	{
		/// <summary>The host of DebugMaster's gifting URL, https://gifting.example/interface.php.</summary>
		public const string GameHost = "https://gifting.example";
		public const string PathName = "/interface.php";
		// SocialTradingManager's key and IV of the encrypted calls; Encrypt.EncryptRJ256 pads them as below
		const string EncryptionKey = "YOUR_ENCRYPTION_KEY";
		const string EncryptionIv = "YOUR_ENCRYPTION_IV";

		/// <summary>Print each call and its answer on the console (the player does; the tests don't).</summary>
		public static bool Echo;

		sealed class Trade
		{
			internal int id;
			internal bool isRequest;
			internal string from, to, storeKey;
			internal int amount;
			internal string state = "pending";
		}

		readonly HttpListener listener;
		readonly object gate = new object();
		readonly List<Trade> trades = new List<Trade>();
		readonly Dictionary<string, string> latest = new Dictionary<string, string>();
		readonly HashSet<string> blacklist = new HashSet<string>();
		readonly List<string> analytics = new List<string>();
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		long lastStamp;

		public int Port { get; }
		public string Url { get { return "http://127.0.0.1:" + Port + PathName; } }
		/// <summary>What postUserAnalytics and postUserPurchase recorded, one call a line.</summary>
		public IReadOnlyList<string> Analytics { get { lock (gate) return analytics.ToArray(); } }

		GiftingServer(HttpListener listener, int port)
		{
			this.listener = listener;
			Port = port;
			Task.Run(Serve);
		}

		/// <summary>
		/// Starts serving on 127.0.0.1, on a free port the system hands out, and points the game's gifting host at it for
		/// this process: the engine stand-in's WWW reads the map from UNITY_WWW_HOST_MAP.
		/// </summary>
		public static GiftingServer Start()
		{
			for (int attempt = 1; ; attempt++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (attempt < 10) // another process took the port meanwhile
				{
					listener.Close();
					continue;
				}
				GiftingServer server = new GiftingServer(listener, port);
				Environment.SetEnvironmentVariable("UNITY_WWW_HOST_MAP", GameHost + "=http://127.0.0.1:" + port);
				Say("serving " + server.Url + " (UNITY_WWW_HOST_MAP: " + GameHost + " goes here)");
				return server;
			}
		}

		public void Dispose()
		{
			try { listener.Stop(); listener.Close(); }
			catch (ObjectDisposedException) { }
		}

		/// <summary>Posts a call as another player's game would (e.g. a friend sending a gift) and returns the answer.</summary>
		public string Post(string call)
		{
			FormUrlEncodedContent form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("y", call) });
			using (HttpResponseMessage response = client.PostAsync(Url, form).GetAwaiter().GetResult())
				return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync().ConfigureAwait(false); }
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
				try { Answer(context); }
				catch (Exception e) { Say("error: " + e.Message); }
				finally { context.Response.Close(); }
			}
		}

		void Answer(HttpListenerContext context)
		{
			if (context.Request.Url.AbsolutePath != PathName)
			{
				context.Response.StatusCode = 404;
				return;
			}
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}

			string answer;
			string call;
			bool encrypted = form.TryGetValue("x", out call);
			if (encrypted) call = Decrypt(call);
			else form.TryGetValue("y", out call);
			if (call == null) answer = Refuse("no call");
			else answer = Run(call);
			Say(call + " -> " + answer);

			byte[] bytes = Encoding.UTF8.GetBytes(encrypted ? Crypt(answer) : answer);
			context.Response.ContentType = encrypted ? "text/plain" : "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		static readonly Regex CallPattern = new Regex(@"^\s*(\w+)\s*\((.*)\)\s*$", RegexOptions.Singleline);
		static readonly Regex ArgPattern = new Regex(@"'([^']*)'|([^,\s']+)");

		/// <summary>Runs one call and returns its json answer.</summary>
		public string Run(string call)
		{
			Match m = CallPattern.Match(call);
			if (!m.Success) return Refuse("not a call");
			List<string> a = new List<string>();
			foreach (Match arg in ArgPattern.Matches(m.Groups[2].Value))
				a.Add(arg.Groups[1].Success ? arg.Groups[1].Value : arg.Groups[2].Value);
			string name = m.Groups[1].Value;
			if (a.Count < MinArgs(name)) return Refuse(name + ": too few arguments");

			lock (gate)
			{
				switch (name)
				{
					case "getTimestamp":
						string last;
						latest.TryGetValue(a[0], out last);
						return Ok(new JsonObject { ["server"] = Now(), ["latest"] = last });
					case "giftItem":
						if (blacklist.Contains(a[0])) return Refuse("blacklisted");
						if (string.IsNullOrEmpty(a[1])) return Refuse("no receiver");
						latest[a[0]] = a[3];
						return Ok(Id(Add(false, a[0], a[1], a[2], a[4])));
					case "requestItem":
						if (string.IsNullOrEmpty(a[1])) return Refuse("no receiver");
						return Ok(Id(Add(true, a[0], a[1], a[2], a[3])));
					case "checkGifts":
						return Ok(Pending(false, a[0], "outgoing_amount"));
					case "getRequest":
						return Ok(Pending(true, a[0], "ingoing_amount"));
					case "receiveGift":
					{
						Trade gift = Find(false, a[0], a[1]);
						if (gift == null) return Refuse("no such gift");
						bool taken = a.Count < 3 || a[2] != "false";
						gift.state = taken ? "accepted" : "declined";
						if (!taken) Add(false, gift.to, gift.from, gift.storeKey, gift.amount.ToString()); // sent back
						return Ok(Id(gift));
					}
					case "acceptRequest":
					{
						Trade request = Find(true, a[0], a[1]);
						if (request == null) return Refuse("no such request");
						bool given = a.Count < 4 || a[3] != "false";
						request.state = given ? "accepted" : "declined";
						if (given)
						{
							latest[a[1]] = a[2];
							Add(false, request.to, request.from, request.storeKey, request.amount.ToString());
						}
						return Ok(Id(request));
					}
					case "addToBlacklist":
						blacklist.Add(a[0]);
						return Ok(null);
					case "removeFromBlacklist":
						blacklist.Remove(a[0]);
						return Ok(null);
					case "postUserAnalytics":
					case "postUserPurchase":
						analytics.Add(call.Trim());
						return Ok(null);
					default:
						return Refuse("unknown call " + name);
				}
			}
		}

		static int MinArgs(string name)
		{
			switch (name)
			{
				case "giftItem": return 5;
				case "requestItem": return 4;
				case "acceptRequest": return 3;
				case "receiveGift": case "postUserPurchase": return 2;
				default: return 1;
			}
		}

		Trade Add(bool isRequest, string from, string to, string storeKey, string amount)
		{
			int n;
			Trade trade = new Trade { id = trades.Count + 1, isRequest = isRequest, from = from, to = to, storeKey = storeKey, amount = int.TryParse(amount, out n) ? n : 1 };
			trades.Add(trade);
			return trade;
		}

		// a pending gift or request addressed to uid
		Trade Find(bool isRequest, string id, string uid)
		{
			return trades.Find(t => t.isRequest == isRequest && t.id.ToString() == id.Trim() && t.to == uid && t.state == "pending");
		}

		JsonArray Pending(bool isRequest, string uid, string amountName)
		{
			JsonArray list = new JsonArray();
			foreach (Trade t in trades)
				if (t.isRequest == isRequest && t.to == uid && t.state == "pending")
					list.Add(new JsonObject { ["id"] = t.id.ToString(), ["sid"] = t.storeKey, [amountName] = t.amount.ToString(), ["sender_id"] = t.from });
			return list;
		}

		static JsonObject Id(Trade t) { return new JsonObject { ["id"] = t.id.ToString() }; }

		// server time in seconds, never the same twice
		string Now()
		{
			lastStamp = Math.Max(lastStamp + 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			return lastStamp.ToString();
		}

		static string Ok(JsonNode payload)
		{
			JsonObject answer = new JsonObject { ["error"] = "OK" };
			if (payload != null) answer["payload"] = payload;
			return answer.ToJsonString();
		}

		static string Refuse(string reason) { return new JsonObject { ["error"] = reason }.ToJsonString(); }

		// the encryption of SocialTradingManager's calls: AES-256-CBC, key and IV zero padded or cut, base64
		static Aes CreateAes()
		{
			Aes aes = Aes.Create();
			aes.Key = Fit(EncryptionKey, 32);
			aes.IV = Fit(EncryptionIv, 16);
			return aes;
		}

		static byte[] Fit(string text, int length)
		{
			byte[] result = new byte[length];
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			Array.Copy(bytes, result, Math.Min(length, bytes.Length));
			return result;
		}

		static string Crypt(string text)
		{
			using (Aes aes = CreateAes())
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV, PaddingMode.PKCS7));
		}

		static string Decrypt(string text)
		{
			try
			{
				using (Aes aes = CreateAes())
					return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV, PaddingMode.PKCS7));
			}
			catch (Exception e) when (e is FormatException || e is CryptographicException) { return null; }
		}

		static void Say(string message)
		{
			if (Echo) Console.WriteLine("[Gifting stand-in] " + message);
		}
	}
}
