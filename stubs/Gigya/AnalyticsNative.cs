// Stand-in for the Java classes com.ixvovex.baseapp.AnalyticsBinding (Google Analytics style tracker) and com.ixvovex.baseapp.QRDownloadBinding: each call is recorded and logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GigyaStandIn
{
	/// <summary>One call the game made to a native plug-in.</summary>
	public sealed class NativeCall
	{
		public readonly string Method;
		public readonly object[] Args;

		public NativeCall(string method, object[] args)
		{
			Method = method;
			Args = args;
		}

		public override string ToString()
		{
			return Method + "(" + string.Join(", ", Array.ConvertAll(Args, a => a == null ? "null" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
		}

		// kept in the list and printed, as the tracker's debug log does
		internal static void Record(List<NativeCall> calls, string tag, string method, params object[] args)
		{
			NativeCall call = new NativeCall(method, args);
			lock (calls) calls.Add(call);
			Debug.Log("[" + tag + "] " + call);
		}
	}

	/// <summary>The analytics tracker: nothing is sent anywhere; each call is kept in Calls and printed with Debug.Log.</summary>
	[AndroidJavaStandIn("com.ixvovex.baseapp.AnalyticsBinding")]
	public static class AnalyticsNative
	{
		/// <summary>Every call so far, oldest first (lock it to read while the game runs on other threads).</summary>
		public static readonly List<NativeCall> Calls = new List<NativeCall>();

		public static void init() { NativeCall.Record(Calls, "Analytics stand-in", "init"); }

		public static void doPageVisit(string page) { NativeCall.Record(Calls, "Analytics stand-in", "doPageVisit", page); }

		public static void doEvent(string category, string action, string label, long value)
		{
			NativeCall.Record(Calls, "Analytics stand-in", "doEvent", category, action, label, value);
		}

		public static void doSocial(string network, string socialAction, string target, string from)
		{
			NativeCall.Record(Calls, "Analytics stand-in", "doSocial", network, socialAction, target, from);
		}

		public static void doTiming(string category, long timeMillis, string name, string label)
		{
			NativeCall.Record(Calls, "Analytics stand-in", "doTiming", category, timeMillis, name, label);
		}

		public static void doPurchase(string transactionID, string affiliation, string category, string name, string sku, long quantity, float price, float tax, float shipping, float revenue)
		{
			NativeCall.Record(Calls, "Analytics stand-in", "doPurchase", transactionID, affiliation, category, name, sku, quantity, price, tax, shipping, revenue);
		}
	}

	/// <summary>The QR code download (saves the app's QR code to the gallery on a device): recorded and printed only.</summary>
	[AndroidJavaStandIn("com.ixvovex.baseapp.QRDownloadBinding")]
	public static class QRDownloadNative
	{
		public static readonly List<NativeCall> Calls = new List<NativeCall>();

		public static void init() { NativeCall.Record(Calls, "QR download stand-in", "init"); }

		public static void downloadQR() { NativeCall.Record(Calls, "QR download stand-in", "downloadQR"); }
	}
}
