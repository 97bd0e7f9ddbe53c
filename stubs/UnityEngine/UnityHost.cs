// Unity engine stand-in: the host side (frame loop, scene hook, reset, messages from native plug-ins, editor context menus and inspector, what plays), used by the player and the tests; nothing in src/ calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		// the scenes of the build, in build order
		public static readonly string[] SceneNames = { "ResolutionChanger", "MainMenu", "LoadScene", "GameScene" };
		// given a scene name, creates that scene's objects (the game's start)
		public static Action<string> SceneHook;
		public static float FrameDeltaTime = 1f / 30f;
		public static bool QuitRequested { get; private set; }
		public static bool EchoLog = true;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static event Action<LogType, string> LogWritten;

		static string projectRoot;
		public static string ProjectRoot
		{
			get
			{
				if (projectRoot == null)
				{
					string dir = AppContext.BaseDirectory;
					while (dir != null && !File.Exists(Path.Combine(dir, "src", "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
					projectRoot = dir ?? typeof(UnityHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "UnityProjectRoot").Value;
				}
				return projectRoot;
			}
			set { projectRoot = value; Resources.Reset(); }
		}

		// back to a fresh engine: no objects, time zero, no input; persistent data in the given folder
		public static void Reset(string persistentDataPath = null)
		{
			Scene.Clear();
			Object.ResetAssets();
			Time.Reset();
			Application.Reset();
			AndroidDevice.Reset();
			Resources.Reset();
			ResetInput();
			ResetRender();
			if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
			PlayerPrefs.Reload();
			Log.Clear();
			Exceptions.Clear();
			audioDescribed = 0;
			QuitRequested = false;
		}

		// loads a scene at once, as the engine does at launch
		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			Application.FinishLevelLoad();
		}

		public static void Frame()
		{
			Time.Advance(FrameDeltaTime);
			InputBeginFrame();
			Lifecycle.StartPending();
			Lifecycle.Call("FixedUpdate");
			Lifecycle.Call("Update");
			Lifecycle.RunInvokes();
			Lifecycle.RunCoroutines(false);
			Lifecycle.StartPending();
			Lifecycle.Call("LateUpdate");
			Lifecycle.RunOnGUI();
			Lifecycle.RunCoroutines(true);
			Scene.ProcessDestroys();
			Application.FinishLevelLoad();
			InputEndFrame();
		}
		public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
		public static void Seconds(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameDeltaTime))); }
		// plays frames until the queued input has been played, and one more
		public static void PlayInput() { do Frame(); while (InputPending && !QuitRequested); Frame(); }

		public static IEnumerable<GameObject> AllObjects(bool includeInactive = true) { return Scene.Roots().SelectMany(r => r.Descendants(includeInactive)); }

		public static string DescribeScene()
		{
			StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
			foreach (GameObject root in Scene.Roots()) Describe(root, 0, sb);
			return sb.ToString();
		}
		static void Describe(GameObject go, int depth, StringBuilder sb)
		{
			sb.Append(new string(' ', depth * 2)).Append(go.name).Append(go.activeSelf ? "" : " (inactive)").Append(": ");
			sb.Append(string.Join(", ", go.Live.Where(c => !(c is Transform)).Select(c => c is ParticleSystem ps ? "ParticleSystem (" + ps.particles.Count + " particles)" : c.GetType().Name))).Append('\n');
			foreach (Transform child in go.transform.ChildList) Describe(child.gameObject, depth + 1, sb);
		}

		// what the audio sources played since the last call (AudioSource.PlayLog), then each source playing now with its volume
		static int audioDescribed;
		public static string DescribeAudio()
		{
			StringBuilder sb = new StringBuilder("audio played:\n");
			List<AudioSource.PlayRecord> log = AudioSource.PlayLog;
			for (int i = Math.Min(audioDescribed, log.Count); i < log.Count; i++) sb.Append("  ").Append(log[i]).Append('\n');
			audioDescribed = log.Count;
			sb.Append("audio playing:\n");
			foreach (AudioSource s in Scene.Find(typeof(AudioSource), false).Cast<AudioSource>().Where(s => s.isPlaying && s.enabled))
				sb.Append("  ").Append(s.clip.name).Append(" on ").Append(s.gameObject.name).Append(" vol ")
					.Append(s.volume.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)).Append(s.loop ? " loop" : "").Append(s.mute ? " muted" : "").Append('\n');
			return sb.ToString();
		}

		// what a native plug-in's UnitySendMessage does: a message to every component of the named object
		public static bool SendMessage(string objectName, string method, string arg)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) { Debug.LogError("[UnityHost] SendMessage: no object " + objectName); return false; }
			bool received = false;
			foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToArray()) received |= Messages.Send(mb, method, arg ?? "");
			return received;
		}

		// runs a [ContextMenu] command on the live component of that type, as the editor does
		public static bool RunContextMenu(string typeName, string command)
		{
			foreach (Component c in Scene.Find(typeof(Component), true).Cast<Component>().Where(c => c.GetType().Name == typeName))
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						foreach (CustomAttributeData a in m.CustomAttributes)
						{
							if (a.AttributeType.Name != "ContextMenu" && a.AttributeType.Name != "ContextMenuAttribute") continue;
							string item = a.ConstructorArguments.Count > 0 ? a.ConstructorArguments[0].Value as string : null;
							if (!SameWords(item, command) && m.Name != command) continue;
							// a command with optional parameters runs with their defaults
							object[] args = m.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
							Messages.Call(m.IsStatic ? null : c, m, args);
							return true;
						}
					}
			}
			Debug.LogError("[UnityHost] No context menu " + command + " on a " + typeName + " in the scene");
			return false;
		}

		// a menu item named by its words (the player's command line keeps one space between words)
		static bool SameWords(string a, string b)
		{
			return a != null && b != null && string.Join(" ", a.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) == string.Join(" ", b.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
		}

		// sets a field (or a property such as `enabled`) of the live component of that type, as the editor's inspector does
		// (a static field: the setting of its class, as a developer sets it in code); the value is read as the member's type
		// (bool, number, string, enum)
		public static bool SetField(string typeName, string member, string value)
		{
			Component c = Scene.Find(typeof(Component), true).Cast<Component>().FirstOrDefault(x => x.GetType().Name == typeName);
			if (c == null) { Debug.LogError("[UnityHost] No " + typeName + " in the scene"); return false; }
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = c.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsLiteral) { f.SetValue(f.IsStatic ? null : c, ParseValue(f.FieldType, value)); return true; }
				PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { p.SetValue(p.GetSetMethod(true).IsStatic ? null : c, ParseValue(p.PropertyType, value)); return true; }
			}
			Debug.LogError("[UnityHost] No field " + member + " on " + typeName);
			return false;
		}
		static object ParseValue(Type type, string value)
		{
			if (type.IsEnum) return Enum.Parse(type, value, true);
			return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static void ApplicationPause(bool paused) { Lifecycle.Broadcast("OnApplicationPause", paused); Lifecycle.Broadcast("OnApplicationFocus", !paused); }
		public static void Quit()
		{
			if (QuitRequested) return;
			Lifecycle.Broadcast("OnApplicationQuit");
			QuitRequested = true;
		}

		internal static void ReportException(Exception e)
		{
			Exceptions.Add(e);
			WriteLog(LogType.Exception, e);
		}

		internal static void WriteLog(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Warning) text = "Warning: " + text;
			else if (type == LogType.Error) text = "Error: " + text;
			else if (type == LogType.Exception) text = "Exception: " + text;
			lock (Log) Log.Add(text);
			if (EchoLog) Console.WriteLine(text);
			LogWritten?.Invoke(type, text);
		}
	}
}
