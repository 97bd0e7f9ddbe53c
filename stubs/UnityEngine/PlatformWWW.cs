// Unity engine stand-in: WWW and WWWForm (downloads from file:// URLs and this machine's servers only; no network), written from the game's callers.
// The setting UNITY_WWW_HOST_MAP ("https://gifting.example=http://127.0.0.1:PORT", pairs split by ';') sends a host of the game to this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// One download, started at construction on a background task. file:// URLs read the file; http(s) requests go
	/// out only to this machine (localhost, 127.0.0.1, ::1); any other host ends at once with the error "no network".
	/// A URL that starts with a host of the environment variable UNITY_WWW_HOST_MAP goes to the host it maps to.
	/// A coroutine may `yield return` it: it is an enumerator that keeps running until isDone.
	/// </summary>
	public class WWW : IEnumerator, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string m_url;
		readonly int m_frame = Time.frameCount; // as in Unity, done no earlier than the next frame
		readonly Task m_fetch;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url) : this(url, (WWWForm)null) { }

		/// <summary>Posts the form's fields to url.</summary>
		public WWW(string url, WWWForm form)
		{
			m_url = url;
			byte[] body = form != null ? form.data : null;
			string contentType = form != null ? form.headers["Content-Type"] : null;
			m_fetch = Task.Run(() => Fetch(body, contentType));
		}

		// from the next frame on, a download of this machine is waited for: the headless frames run far faster than real time,
		// and game time must not run out before this machine's server has answered
		public bool isDone { get { if (Time.frameCount <= m_frame) return false; m_fetch.Wait(); return true; } }
		/// <summary>Null while loading and after success; the failure otherwise.</summary>
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }

		/// <summary>The downloaded bytes as UTF-8 text (without a byte order mark); empty until done.</summary>
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		async Task Fetch(byte[] postData, string contentType)
		{
			try
			{
				Uri uri;
				if (string.IsNullOrEmpty(m_url) || !Uri.TryCreate(Mapped(m_url), UriKind.Absolute, out uri))
				{
					m_error = "malformed URL: " + m_url;
				}
				else if (uri.IsFile)
				{
					if (File.Exists(uri.LocalPath)) m_bytes = File.ReadAllBytes(uri.LocalPath);
					else m_error = "Couldn't open file " + uri.LocalPath;
				}
				else if ((uri.Scheme == "http" || uri.Scheme == "https") && IsThisMachine(uri.Host))
				{
					HttpResponseMessage response;
					if (postData != null)
					{
						ByteArrayContent content = new ByteArrayContent(postData);
						if (contentType != null) content.Headers.TryAddWithoutValidation("Content-Type", contentType);
						response = await client.PostAsync(uri, content).ConfigureAwait(false);
					}
					else response = await client.GetAsync(uri).ConfigureAwait(false);
					using (response)
					{
						m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				else
				{
					m_error = "no network";
				}
			}
			catch (Exception e)
			{
				m_error = e.GetBaseException().Message;
			}
		}

		// the URL with its host replaced as UNITY_WWW_HOST_MAP says ("from=to;from=to"), read at each download
		static string Mapped(string url)
		{
			foreach (string pair in (Environment.GetEnvironmentVariable("UNITY_WWW_HOST_MAP") ?? "").Split(';'))
			{
				int eq = pair.IndexOf('=');
				string from = eq > 0 ? pair.Substring(0, eq).Trim().TrimEnd('/') : null;
				if (from != null && url.StartsWith(from, StringComparison.OrdinalIgnoreCase) && (url.Length == from.Length || "/?#".IndexOf(url[from.Length]) >= 0))
					return pair.Substring(eq + 1).Trim().TrimEnd('/') + url.Substring(from.Length);
			}
			return url;
		}

		static bool IsThisMachine(string host)
		{
			host = host.Trim('[', ']');
			return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) || host == "127.0.0.1" || host == "::1";
		}

		// IEnumerator: a coroutine that yields this WWW waits until the download is done
		bool IEnumerator.MoveNext() { return !isDone; }
		object IEnumerator.Current { get { return null; } }
		void IEnumerator.Reset() { }

		public void Dispose() { }
	}

	/// <summary>Form fields to post with WWW, sent as application/x-www-form-urlencoded.</summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		/// <summary>The encoded request body: name=value pairs joined by '&amp;'.</summary>
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
