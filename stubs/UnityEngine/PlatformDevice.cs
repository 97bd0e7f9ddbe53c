// Unity engine stand-in: device and platform services (SystemInfo, Handheld, Android Java bridge with its stand-in classes and the device behind it, Profiler, SleepTimeout, ...), written from the game's callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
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
			// on a phone the movie player takes the screen: the app pauses until the movie is over, here at once
			if (Application.isMobilePlatform)
			{
				UnityHost.ApplicationPause(true);
				UnityHost.ApplicationPause(false);
			}
			return false;
		}
	}

	/// <summary>Values for Screen.sleepTimeout.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	/// <summary>Thrown when a destroyed or missing object is used.</summary>
	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException() : base("A referenced object is missing.") { }
		public MissingReferenceException(string message) : base(message) { }
	}

	/// <summary>
	/// Names the Java class a static class of a stand-in assembly serves: AndroidJavaClass(javaClassName).CallStatic,
	/// CallStatic&lt;T&gt; and GetStatic reach its public static methods (and fields or properties) of the same name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class AndroidJavaStandInAttribute : Attribute
	{
		public AndroidJavaStandInAttribute(string javaClassName) { JavaClassName = javaClassName; }
		public string JavaClassName { get; private set; }
	}

	// finds the stand-in of a Java class among the assemblies loaded in the process, and calls into it
	internal static class AndroidJavaStandIns
	{
		static readonly object gate = new object();
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
		static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

		internal static Type Find(string javaClassName)
		{
			lock (gate)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					if (scanned.Add(a)) Scan(a);
				Type t;
				return javaClassName != null && classes.TryGetValue(javaClassName, out t) ? t : null;
			}
		}

		// only this assembly (the platform's own classes) and those that reference it can carry the attribute
		static void Scan(Assembly a)
		{
			if (a.IsDynamic) return;
			if (a != typeof(AndroidJavaStandInAttribute).Assembly && !a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")) return;
			Type[] types;
			try { types = a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			foreach (Type t in types)
				foreach (AndroidJavaStandInAttribute at in t.GetCustomAttributes<AndroidJavaStandInAttribute>(false))
					classes[at.JavaClassName] = t;
		}

		// the public static method of that name whose parameters take the arguments, as JNI picks a method by its signature
		internal static MethodInfo Method(Type standIn, string name, object[] args)
		{
			foreach (MethodInfo m in standIn.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (m.Name != name) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length) continue;
				bool fits = true;
				for (int i = 0; i < ps.Length && fits; i++)
					fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (fits) return m;
			}
			return null;
		}

		// a Java exception comes out of the call as it was thrown in the stand-in
		internal static object Invoke(MethodInfo m, object[] args)
		{
			try { return m.Invoke(null, args); }
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}

	/// <summary>
	/// A Java object on the Android side. There is no Java VM here: a class that a stand-in assembly serves (see
	/// AndroidJavaStandInAttribute) answers its static calls from that stand-in; every other call is logged and answers
	/// the default value (null, 0, false), as on a device whose Java side is absent.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string javaClassName;
		// the C# class serving this Java class, or null
		private protected readonly Type standIn;

		public AndroidJavaObject(string className, params object[] args)
		{
			javaClassName = className;
			Note("new AndroidJavaObject", args);
		}
		protected internal AndroidJavaObject(string className, bool isClass)
		{
			javaClassName = className;
			if (isClass) standIn = AndroidJavaStandIns.Find(className);
		}

		public void Call(string methodName, params object[] args) { Note("Call " + methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Note("Call " + methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { CallStandIn(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args)
		{
			object result = CallStandIn(methodName, args);
			return result is T ? (T)result : default(T);
		}
		public T Get<T>(string fieldName) { Note("Get " + fieldName, null); return default(T); }
		public void Set<T>(string fieldName, T val) { Note("Set " + fieldName, new object[] { val }); }
		public T GetStatic<T>(string fieldName)
		{
			if (standIn != null)
			{
				FieldInfo f = standIn.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
				PropertyInfo p = f == null ? standIn.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static) : null;
				if (f != null || p != null)
				{
					object value = f != null ? f.GetValue(null) : p.GetValue(null);
					return value is T ? (T)value : default(T);
				}
				Debug.LogError("[AndroidJava] " + javaClassName + ": the stand-in " + standIn.FullName + " has no static field " + fieldName + " - default answer");
				return default(T);
			}
			Note("GetStatic " + fieldName, null);
			return default(T);
		}
		public void SetStatic<T>(string fieldName, T val) { Note("SetStatic " + fieldName, new object[] { val }); }

		// a static call: to the stand-in when there is one, else logged
		object CallStandIn(string methodName, object[] args)
		{
			if (standIn == null)
			{
				Note("CallStatic " + methodName, args);
				return null;
			}
			if (args == null) args = new object[0];
			MethodInfo m = AndroidJavaStandIns.Method(standIn, methodName, args);
			if (m == null)
			{
				Debug.LogError("[AndroidJava] " + javaClassName + ": the stand-in " + standIn.FullName + " has no static method " + methodName + "(" + Describe(args) + ") - default answer");
				return null;
			}
			return AndroidJavaStandIns.Invoke(m, args);
		}

		protected void Note(string what, object[] args)
		{
			Debug.Log("[AndroidJava] " + javaClassName + ": " + what + "(" + Describe(args) + ") - no Java side here, default answer");
		}

		static string Describe(object[] args)
		{
			return args == null ? "" : string.Join(", ", Array.ConvertAll(args, x => x == null ? "null" : x.ToString()));
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true)
		{
			if (standIn == null) Note("new AndroidJavaClass", null);
		}
	}

	/// <summary>
	/// The Android device the player is, as its Java side answers: the API level of a current device and the packages
	/// installed on it (the game and a few system apps). The host may install more; UnityHost.Reset sets it back.
	/// </summary>
	public static class AndroidDevice
	{
		public const int SdkLevel = 34; // Android 14
		public static readonly List<string> InstalledPackages = new List<string>();

		static AndroidDevice() { Reset(); }

		internal static void Reset()
		{
			InstalledPackages.Clear();
			InstalledPackages.AddRange(new[] { Application.bundleIdentifier, "com.android.settings", "com.android.chrome", "com.android.vending" });
		}
	}

	// android.os.Build.VERSION: the device's API level
	[AndroidJavaStandIn("android.os.Build$VERSION")]
	internal static class AndroidBuildVersion
	{
		public static int SDK_INT { get { return AndroidDevice.SdkLevel; } }
	}

	// Unity's Java player: the activity the game runs in
	[AndroidJavaStandIn("com.unity3d.player.UnityPlayer")]
	internal static class AndroidUnityPlayer
	{
		public static readonly AndroidJavaObject currentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", false);
	}

	/// <summary>Raw JNI calls, on the Java bridge's stand-in classes: a class or field handle is its index in a table, plus one.</summary>
	public static class AndroidJNI
	{
		static readonly List<MemberInfo> handles = new List<MemberInfo>();

		static IntPtr Handle(MemberInfo m)
		{
			if (!handles.Contains(m)) handles.Add(m);
			return new IntPtr(handles.IndexOf(m) + 1);
		}
		static MemberInfo Member(IntPtr handle)
		{
			int i = handle.ToInt32() - 1;
			return i >= 0 && i < handles.Count ? handles[i] : null;
		}

		public static IntPtr FindClass(string name)
		{
			Type standIn = AndroidJavaStandIns.Find(name.Replace('/', '.'));
			if (standIn != null) return Handle(standIn);
			Debug.Log("[AndroidJNI] FindClass(" + name + ") - no such class here");
			return IntPtr.Zero;
		}
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig)
		{
			Type standIn = Member(clazz) as Type;
			MemberInfo field = standIn == null ? null : (MemberInfo)standIn.GetField(name, BindingFlags.Public | BindingFlags.Static) ?? standIn.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
			if (field != null) return Handle(field);
			Debug.Log("[AndroidJNI] GetStaticFieldID(" + name + ", " + sig + ") - no such field here");
			return IntPtr.Zero;
		}
		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID)
		{
			MemberInfo field = Member(fieldID);
			object value = field is FieldInfo ? ((FieldInfo)field).GetValue(null) : field is PropertyInfo ? ((PropertyInfo)field).GetValue(null) : null;
			return value is int ? (int)value : 0;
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
		internal static long HeapBytes { get { return GC.GetTotalMemory(false); } }
	}

	/// <summary>Pre-5.5 profiler API.</summary>
	public static class Profiler
	{
		/// <summary>Bytes of managed heap in use.</summary>
		public static uint usedHeapSize { get { return (uint)Math.Min(ProfilerSamples.HeapBytes, uint.MaxValue); } }
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static void BeginSample(string name) { ProfilerSamples.Begin(name); }
		public static void EndSample() { ProfilerSamples.End(); }
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	// The game imports this namespace (WorldData.cs) but uses none of its types; this keeps the namespace in existence.
	internal static class NamespaceMarker { }
}
