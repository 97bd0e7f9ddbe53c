// The host's part of the Unity stand-in: a console player that starts the game headless and plays frames, driven by commands from a script file or standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace UnityPlayer
{
	public static class Program
	{
		const string Usage = "commands: frames N | seconds S | click X Y | drag X1 Y1 X2 Y2 [X3 Y3 ...] | pinch D | key NAME | tilt X Y Z | location LAT LON | send OBJECT METHOD [ARG] | menu TYPE COMMAND | set TYPE FIELD VALUE | seed N | pause | resume | screen | scene | audio | quit";

		public static int Main(string[] args)
		{
			// the player is the Android device the game is built for
			Application.platform = RuntimePlatform.Android;
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--size" && i + 1 < args.Length)
				{
					string[] wh = args[++i].Split('x');
					Screen.SetResolution(int.Parse(wh[0]), int.Parse(wh[1]), true);
				}
				else script = args[i];
			}
			// the native plug-ins' stand-ins (Gigya, analytics, QR download): loaded, so the engine's Java bridge finds them
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GigyaStandIn.GigyaNative).TypeHandle);
			// the game's gifting server, on a free port of this machine; DebugMaster's gifting host is mapped to it for this run,
			// unless UNITY_WWW_HOST_MAP already maps it (a second player joins the first one's)
			GiftingStandIn.GiftingServer.Echo = true;
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_WWW_HOST_MAP"))) GiftingStandIn.GiftingServer.Start();
			// the game's start: builds the objects of the scene the engine loads
			UnityHost.SceneHook = GameStart.BuildScene;
			UnityHost.LoadScene(UnityHost.SceneNames[0]);
			UnityHost.Frame();

			TextReader input = script != null ? new StreamReader(script) : Console.In;
			string line;
			while (!UnityHost.QuitRequested && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				try { Run(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)); }
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
				{
					Console.WriteLine("[player] bad command: " + e.Message + "\n" + Usage);
				}
			}
			UnityHost.Quit();
			return 0;
		}

		static readonly string[] ShippedSettings = { "LocalIapTesting", "LocalGiftTesting", "EnableRealCash" };

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// the points X1 Y1 X2 Y2 ... after the command
		static Vector2[] Points(string[] a)
		{
			if (a.Length < 5 || a.Length % 2 == 0) throw new ArgumentException("a drag takes two or more points");
			Vector2[] path = new Vector2[(a.Length - 1) / 2];
			for (int i = 0; i < path.Length; i++) path[i] = new Vector2(F(a[1 + 2 * i]), F(a[2 + 2 * i]));
			return path;
		}

		static void Run(string[] a)
		{
			switch (a[0])
			{
				case "frames": UnityHost.Frames(int.Parse(a[1])); break;
				case "seconds": UnityHost.Seconds(F(a[1])); break;
				case "click": UnityHost.Click(F(a[1]), F(a[2])); UnityHost.PlayInput(); break;
				case "drag": UnityHost.Drag(Points(a)); UnityHost.PlayInput(); break;
				case "pinch": UnityHost.Pinch(F(a[1])); UnityHost.PlayInput(); break;
				case "key": UnityHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); UnityHost.PlayInput(); break;
				case "tilt": UnityHost.Tilt(F(a[1]), F(a[2]), F(a[3])); UnityHost.Frame(); break;
				case "location": UnityHost.Location(F(a[1]), F(a[2])); UnityHost.Frame(); break;
				case "send": UnityHost.SendMessage(a[1], a[2], a.Length > 3 ? string.Join(" ", a, 3, a.Length - 3) : ""); UnityHost.Frame(); break;
				case "menu": UnityHost.RunContextMenu(a[1], string.Join(" ", a, 2, a.Length - 2)); UnityHost.Frame(); break;
				case "set":
					// the purchase and gifting switches stay as the game ships them: billing answers unpaid
					if (Array.IndexOf(ShippedSettings, a[2]) >= 0) { Console.WriteLine("[player] " + a[2] + " stays as shipped"); break; }
					UnityHost.SetField(a[1], a[2], string.Join(" ", a, 3, a.Length - 3)); UnityHost.Frame(); break;
				case "seed": UnityEngine.Random.seed = int.Parse(a[1]); break;
				case "pause": UnityHost.ApplicationPause(true); UnityHost.Frame(); break;
				case "resume": UnityHost.ApplicationPause(false); UnityHost.Frame(); break;
				case "screen": Console.Write(UnityHost.DescribeScreen()); break;
				case "scene": Console.Write(UnityHost.DescribeScene()); break;
				case "audio": Console.Write(UnityHost.DescribeAudio()); break;
				case "quit": UnityHost.Quit(); break;
				default: Console.WriteLine("[player] unknown command " + a[0] + "\n" + Usage); break;
			}
		}
	}
}
