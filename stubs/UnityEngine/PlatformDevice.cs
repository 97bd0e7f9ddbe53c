// Unity engine stand-in: device and platform services (SystemInfo, Handheld, Android Java bridge, Profiler, SleepTimeout, ...), written from the game's callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>Facts about this machine. There is no GPU here: the graphics values describe the headless stand-in.</summary>
	public static class SystemInfo
	{
		static string uniqueId;

		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>Memory available to this process, in megabytes.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		/// <summary>Stable per machine: a SHA-1 of the machine id (or of the host name when there is none).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueId == null)
				{
					string source = null;
					foreach (string path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
						if (source == null && File.Exists(path)) source = File.ReadAllText(path).Trim();
					if (string.IsNullOrEmpty(source)) source = Environment.MachineName;
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(source));
					uniqueId = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return uniqueId;
			}
		}

		public static string deviceModel { get { return "Headless stand-in (" + Environment.OSVersion.Platform + ")"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

		public static string graphicsDeviceName { get { return "Headless stand-in renderer (draws nothing)"; } }
		public static string graphicsDeviceVendor { get { return "Unity engine stand-in"; } }
		public static string graphicsDeviceVersion { get { return "Null 1.0 [headless stand-in]"; } }
		/// <summary>Megabytes of video memory the stand-in reports (render textures are only data holders).</summary>
		public static int graphicsMemorySize { get { return 512; } }
		/// <summary>Shader model times ten; 30 = shader model 3.0.</summary>
		public static int graphicsShaderLevel { get { return 30; } }
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	/// <summary>Phone/tablet services. No movie player here: a movie is logged and not played.</summary>
	public static class Handheld
	{
		/// <summary>True when playback starts; here it never does (logged, returns false at once).</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie(\"" + path + "\", " + controlMode + ", " + scalingMode + "): no movie player in the headless stand-in, skipped");
			return false;
		}
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
		}
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full); }
		public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black); }
	}

	/// <summary>Values for Screen.sleepTimeout.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>Thrown when a destroyed or missing object is used.</summary>
	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException() : base("A referenced object is missing.") { }
		public MissingReferenceException(string message) : base(message) { }
		public MissingReferenceException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// A Java object on the Android side. There is no Java VM here: the stand-in behaves like a device whose Java side
	/// is absent - every call is logged and answers the default value (null, 0, false).
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string javaClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			javaClassName = className;
			Note("new AndroidJavaObject", args);
		}
		protected AndroidJavaObject(string className, bool isClass) { javaClassName = className; }

		public void Call(string methodName, params object[] args) { Note("Call " + methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Note("Call " + methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Note("CallStatic " + methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Note("CallStatic " + methodName, args); return default(T); }
		public T Get<T>(string fieldName) { Note("Get " + fieldName, null); return default(T); }
		public void Set<T>(string fieldName, T val) { Note("Set " + fieldName, new object[] { val }); }
		public T GetStatic<T>(string fieldName) { Note("GetStatic " + fieldName, null); return default(T); }
		public void SetStatic<T>(string fieldName, T val) { Note("SetStatic " + fieldName, new object[] { val }); }

		protected void Note(string what, object[] args)
		{
			string a = args == null ? "" : string.Join(", ", Array.ConvertAll(args, x => x == null ? "null" : x.ToString()));
			Debug.Log("[AndroidJava] " + javaClassName + ": " + what + "(" + a + ") - no Java side here, default answer");
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { Note("new AndroidJavaClass", null); }
	}

	/// <summary>Raw JNI calls; without a Java VM they are logged and answer zero.</summary>
	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name)
		{
			Debug.Log("[AndroidJNI] FindClass(" + name + ") - no Java VM here");
			return IntPtr.Zero;
		}
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig)
		{
			Debug.Log("[AndroidJNI] GetStaticFieldID(" + name + ", " + sig + ") - no Java VM here");
			return IntPtr.Zero;
		}
		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID)
		{
			Debug.Log("[AndroidJNI] GetStaticIntField - no Java VM here, 0");
			return 0;
		}
	}

	/// <summary>Profiler samples: each thread keeps its own stack of open samples; closed samples add to per-name totals.</summary>
	internal static class ProfilerSamples
	{
		[ThreadStatic] static Stack<KeyValuePair<string, long>> open;
		static readonly Dictionary<string, double> totalsMs = new Dictionary<string, double>();

		internal static void Begin(string name)
		{
			if (open == null) open = new Stack<KeyValuePair<string, long>>();
			open.Push(new KeyValuePair<string, long>(name, Stopwatch.GetTimestamp()));
		}
		internal static void End()
		{
			if (open == null || open.Count == 0)
			{
				Debug.LogError("Non matching Profiler.EndSample (BeginSample and EndSample count must match)");
				return;
			}
			KeyValuePair<string, long> s = open.Pop();
			double ms = (Stopwatch.GetTimestamp() - s.Value) * 1000.0 / Stopwatch.Frequency;
			lock (totalsMs)
			{
				double t;
				totalsMs.TryGetValue(s.Key, out t);
				totalsMs[s.Key] = t + ms;
			}
		}
		/// <summary>Milliseconds spent in samples of that name so far.</summary>
		internal static double TotalMs(string name)
		{
			lock (totalsMs) { double t; return totalsMs.TryGetValue(name, out t) ? t : 0.0; }
		}
		internal static long HeapBytes { get { return GC.GetTotalMemory(false); } }
	}

	/// <summary>Pre-5.5 profiler API.</summary>
	public static class Profiler
	{
		public static void BeginSample(string name) { ProfilerSamples.Begin(name); }
		public static void BeginSample(string name, Object targetObject) { ProfilerSamples.Begin(name); }
		public static void EndSample() { ProfilerSamples.End(); }
		/// <summary>Bytes of managed heap in use.</summary>
		public static uint usedHeapSize { get { return (uint)Math.Min(ProfilerSamples.HeapBytes, uint.MaxValue); } }
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static void BeginSample(string name) { ProfilerSamples.Begin(name); }
		public static void BeginSample(string name, UnityEngine.Object targetObject) { ProfilerSamples.Begin(name); }
		public static void EndSample() { ProfilerSamples.End(); }
		public static uint usedHeapSize { get { return UnityEngine.Profiler.usedHeapSize; } }
		public static long usedHeapSizeLong { get { return ProfilerSamples.HeapBytes; } }
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	// The game imports this namespace (WorldData.cs) but uses none of its types; this keeps the namespace in existence.
	internal static class NamespaceMarker { }
}
