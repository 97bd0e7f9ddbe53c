// Stand-in for the native plug-ins' way back into Unity (UnitySendMessage from the Java side): answers queued and delivered on the main thread from the frame loop.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace GigyaStandIn
{
	/// <summary>
	/// The Java side of a device works beside the game and answers with UnitySendMessage, which Unity delivers on the main
	/// thread in a later frame. Here the stand-ins queue their messages; a hidden object (NativeHost, kept across scenes)
	/// delivers them in its Update, on the main thread, at the earliest in the frame of the call that caused them.
	/// UnityHost.Reset destroys the host, which drops what was still queued.
	/// </summary>
	public static class NativeMainThread
	{
		static readonly object gate = new object();
		static readonly List<Action> queue = new List<Action>();
		static NativeHost host;
		static Thread mainThread;

		/// <summary>What a Java plug-in's UnitySendMessage does: a message to the components of the named object, delivered
		/// on the main thread in the host's next Update.</summary>
		public static void SendMessage(string objectName, string method, string arg)
		{
			Post(() =>
			{
				Debug.Log("[native] UnitySendMessage(" + objectName + ", " + method + ", " + Short(arg) + ")");
				UnityHost.SendMessage(objectName, method, arg);
			});
		}

		/// <summary>Runs the work on the main thread in the host's next Update.</summary>
		public static void Post(Action work)
		{
			lock (gate) queue.Add(work);
			EnsureHost();
		}

		/// <summary>Messages and work queued, not yet run.</summary>
		public static int Pending { get { lock (gate) return queue.Count; } }

		internal static string Short(string s)
		{
			if (s == null) return "null";
			return s.Length <= 100 ? s : s.Substring(0, 100) + "... (" + s.Length + " chars)";
		}

		// the host is made on the main thread (the thread of the first native call, which is the game's Awake of its Gigya)
		internal static void EnsureHost()
		{
			if (host != null) return;
			if (mainThread != null && mainThread != Thread.CurrentThread) return;
			GameObject go = new GameObject("NativePluginStandIns");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			host = go.AddComponent<NativeHost>();
		}

		internal static void HostAwake(NativeHost h)
		{
			host = h;
			mainThread = Thread.CurrentThread;
		}

		internal static void HostDestroyed(NativeHost h)
		{
			if (host != h) return;
			host = null;
			mainThread = null;
			lock (gate) queue.Clear();
			GigyaNative.ResetNativeState();
		}

		internal static void RunQueued()
		{
			Action[] work;
			lock (gate)
			{
				work = queue.ToArray();
				queue.Clear();
			}
			foreach (Action w in work)
			{
				try { w(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	/// <summary>The hidden object that runs the native side's queue each frame and draws its dialogs over the game.</summary>
	public sealed class NativeHost : MonoBehaviour
	{
		void Awake() { NativeMainThread.HostAwake(this); }

		void Update() { NativeMainThread.RunQueued(); }

		void OnGUI() { GigyaNative.DrawLoginDialog(); }

		void OnDestroy() { NativeMainThread.HostDestroyed(this); }
	}
}
