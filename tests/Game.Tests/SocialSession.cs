using System.Linq;
using System.Reflection;
using GigyaStandIn;
using UnityEngine;

namespace Game.Tests
{
	// a fresh launch of the app on a 1920x1080 screen (where the menu's home buttons all fit), booted to the main menu
	public abstract class SocialSession : GameSession
	{
		protected const string PlayerUid = "standin_player_0001"; // the player of the Gigya stand-in's accounts

		/// <summary>
		/// All the social tests run on this screen size.
		/// </summary>
		protected SocialSession() : base(1920, 1080) { }

		protected static Gigya Gigya { get { return GRPCore.Instance.socialNetworkingManager.gigya; } }

		protected static float Top(string name)
		{
			// The last draw of a texture is the one on screen, and a smaller y means higher up.
			return UnityHost.LastDrawList.Last(d => d.Texture == name).Rect.y;
		}

		// login from the menu with Facebook in the stand-in's dialog; the newsletter question answered No
		protected static void Login()
		{
			TapOn("Login button");
			TapOn("Facebook");
			UnityHost.Seconds(2);
			TapOn("No");
			UnityHost.Seconds(1);
		}

		protected static bool Analytics(string call)
		{
			// The call text must match exactly, and the lock guards the shared list while it is
			// read.
			lock (AnalyticsNative.Calls) return AnalyticsNative.Calls.Any(c => c.ToString() == call);
		}

		// Escape in the game, then Save and exit: back in the main menu
		protected static void SaveAndExit()
		{
			UnityHost.Key(KeyCode.Escape);
			UnityHost.PlayInput();
			UnityHost.Frames(3);
			TapOn("Save and exit button");
			// The wait gives the scene change back to the menu time to finish.
			UnityHost.Seconds(10);
		}
	}
}
