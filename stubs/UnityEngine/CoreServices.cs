// Unity engine stand-in: Time, Application, Debug, PlayerPrefs and Resources, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// No smoothing is done: this is the last deltaTime, where Unity averages it over recent
		/// frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		internal static float levelLoadTime;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledTime += step;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledTime = realtimeSinceStartup = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Application
	{
		static string persistentPath;
		public static string persistentDataPath
		{
			get
			{
				if (persistentPath == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					// When the UNITY_PERSISTENT_DATA_PATH environment variable is set, it chooses
					// the folder; Unity reads no such variable.
					persistentPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "AirportManager");
				}
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
			internal set { persistentPath = value; }
		}
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string unityVersion { get { return "4.6.9f1 (headless stand-in)"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string bundleIdentifier { get { return "com.airportmanager.headless"; } }
		public static string loadedLevelName { get; private set; } = "";
		public static readonly List<string> openedUrls = new List<string>();

		static string pendingLevel;
		static AsyncOperation pendingOperation;

		public static void LoadLevel(string name) { pendingLevel = name; pendingOperation = null; }
		/// <summary>
		/// The scene is loaded whole in FinishLevelLoad at the end of the frame, as for LoadLevel,
		/// so isDone turns true in the frame the load was asked for, unlike Unity, which loads in
		/// the background over several frames.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			pendingLevel = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		// called by the frame loop at the end of a frame: the level load Unity does between frames
		internal static void FinishLevelLoad()
		{
			if (pendingLevel == null) return;
			string name = pendingLevel;
			AsyncOperation op = pendingOperation;
			pendingLevel = null;
			pendingOperation = null;
			foreach (GameObject root in Scene.Roots().ToArray())
				if (!root.keepOnLoad) root.DestroyNow();
			loadedLevelName = name;
			Time.levelLoadTime = Time.time;
			Debug.Log("[UnityHost] Loading scene " + name);
			if (UnityHost.SceneHook != null) Lifecycle.LoadScene(() => UnityHost.SceneHook(name));
			else Debug.LogWarning("[UnityHost] No scene hook: scene " + name + " is empty");
			Lifecycle.Broadcast("OnLevelWasLoaded", Array.IndexOf(UnityHost.SceneNames, name));
			if (op != null) op.isDone = true;
		}

		public static void OpenURL(string url)
		{
			// The address is only recorded in openedUrls and logged; nothing is opened, unlike
			// Unity, which hands it to the system.
			openedUrls.Add(url);
			Debug.Log("[UnityHost] OpenURL " + url);
		}
		public static void Quit() { UnityHost.Quit(); }
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			// A new texture the size of the screen is written, not the rendered frame that Unity
			// captures.
			Texture2D shot = new Texture2D(Screen.width, Screen.height);
			File.WriteAllBytes(path, shot.EncodeToPNG());
			Debug.Log("[UnityHost] CaptureScreenshot " + path);
		}

		internal static void Reset()
		{
			pendingLevel = null;
			pendingOperation = null;
			loadedLevelName = "";
			openedUrls.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { UnityHost.WriteLog(LogType.Log, message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { UnityHost.WriteLog(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { UnityHost.WriteLog(LogType.Error, message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { UnityHost.WriteLog(LogType.Exception, exception); }
		// scene-view gizmo lines: no output
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
	}

	// kept in a text file in persistentDataPath, written on every change
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}
		public static void Save() { File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + Uri.EscapeDataString(kv.Value))); }
		internal static void Reload() { values = null; }

		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		/// <summary>
		/// A value stored by SetString that parses as a whole number is returned here too; Unity
		/// gives the default when the key holds a string.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
	}

	// Files under every folder named Resources in the project's src/; what is missing is a blank placeholder named after its path
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static List<string> roots;
		public static int placeholderSize = 64;

		static IEnumerable<string> Roots
		{
			get
			{
				if (roots == null)
				{
					string src = Path.Combine(UnityHost.ProjectRoot, "src");
					roots = Directory.Exists(src) ? Directory.GetDirectories(src, "Resources", SearchOption.AllDirectories).ToList() : new List<string>();
				}
				return roots;
			}
		}

		static string FindFile(string path)
		{
			foreach (string root in Roots)
			{
				string full = Path.Combine(root, path.Replace('\\', '/'));
				string dir = Path.GetDirectoryName(full);
				if (!Directory.Exists(dir)) continue;
				string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(f => !f.EndsWith(".meta") && !f.EndsWith(".cs"));
				if (file != null) return file;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type;
			if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
			string file = FindFile(path);
			// Unity returns null when no asset matches the path; here a missing asset gives null
			// only under the data folder or for a TextAsset request.
			Object asset = file != null ? FromFile(file, type) : Placeholder(path, type);
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			loaded[key] = asset;
			return asset;
		}

		static Object FromFile(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				return tex;
			}
			if (type != null && type != typeof(TextAsset) && type != typeof(Object)) return Placeholder(file, type);
			return new TextAsset(File.ReadAllText(file));
		}

		static Object Placeholder(string path, Type type)
		{
			if (type == null || type == typeof(Object))
			{
				// by the folder it is in, as the project keeps them
				string p = path.ToLowerInvariant();
				string folder = p.Contains("/") ? p.Substring(0, p.IndexOf('/')) : "";
				if (folder == "data") return null;
				if (folder == "textures") type = typeof(Texture2D);
				else if (p.Contains("prefab")) type = typeof(GameObject);
				else if (folder == "materials") type = typeof(Material);
				else if (folder == "sounds" || p.Contains("clip") || p.Contains("sound") || p.Contains("audio") || p.Contains("music")) type = typeof(AudioClip);
				else type = typeof(Texture2D);
			}
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(GameObject)) return new GameObject(Path.GetFileName(path), true);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(placeholderSize, placeholderSize);
			if (type == typeof(Material)) return new Material(Shader.Find("Diffuse"));
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(Path.GetFileName(path), true);
				return go.AddComponent(type);
			}
			return (Object)Activator.CreateInstance(type, true);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.TypedArray(type, Scene.Find(type, true).Concat(loaded.Values.Where(o => o && type.IsInstanceOfType(o))).Distinct());
		}
		public static void UnloadAsset(Object asset)
		{
			foreach (var kv in loaded.Where(kv => ReferenceEquals(kv.Value, asset)).ToArray()) loaded.Remove(kv.Key);
		}
		/// <summary>
		/// Nothing is unloaded and the operation is done at once, whereas Unity frees assets that
		/// are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		internal static void Reset() { loaded.Clear(); roots = null; }
	}
}
