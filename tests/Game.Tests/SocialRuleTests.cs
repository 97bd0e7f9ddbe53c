/*
 * Checks the rules behind sign-in, check-ins, score levels and badges, starting from the menu that
 * SocialSession boots to. Landmark tests set the device location and read the BlueSquareManager
 * callback. Rewards, levels and badges are checked through the game's singletons and what is drawn
 * on screen.
 */
using System;
using System.Linq;
using GigyaStandIn;
using RALTAVEL.BlueSquare;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the rules of sign-in, check-ins, score levels and badges
	public class SocialRuleTests : SocialSession
	{
		// the landmark BlueSquareManager finds at that device location, null when none is in range
		static BlueSquareLandmark ScanAt(float latitude, float longitude)
		{
			UnityHost.Location(latitude, longitude);
			// found is read only after a second of engine time, so a landmark reported by the
			// callback within that second is returned; if no call comes, the result stays null.
			BlueSquareLandmark found = null;
			GRPCore.Instance.blueSquareManager.FindLandmarks((status, location, landmark, available, error) => found = landmark);
			UnityHost.Seconds(1);
			return found;
		}

		[Fact]
		public void ACancelledOrFailedLoginShowsItsMessage()
		{
			TapOn("Login button");
			TapOn("Cancel");
			UnityHost.Frames(3);
			Assert.True(Shows("Oops something went wrong Operation canceled"));
			TapOn("Ok");

			StartNewGame();
			GigyaNative.FailNextLogin = true;
			TapOn("interface_login_avatar");
			TapOn("Facebook");
			UnityHost.Frames(3);
			Assert.True(Shows("Oops something went wrong General Server Error"));
			Assert.False(Gigya.isLoggedIn);
		}

		[Fact]
		public void ALandmarkIsFoundOnlyWithinItsArea()
		{
			Assert.Null(ScanAt(48.8784f, 2.2945f));               // 2 km from the Eiffel Tower: a building's area is 1 km
			Assert.Equal("PAR", ScanAt(48.8634f, 2.2945f).landmarkKey); // 0.6 km
			Assert.Equal("AMS", ScanAt(52.3605f, 4.7683f).landmarkKey); // 5.6 km from Schiphol: an airport's area is 7.5 km
			Assert.Null(ScanAt(52.3905f, 4.7683f));               // 8.9 km
		}

		[Fact]
		public void ASpoofedLocationIsRefused()
		{
			// Here the refusal needs both the Android platform and a listed package. The refusal
			// title ends with that package name, and no check-in is stored.
			Application.platform = RuntimePlatform.Android; // a phone, with a fake-GPS app installed
			AndroidDevice.InstalledPackages.Add("com.lexa.fakegps");
			UnityHost.Location(48.8584f, 2.2945f);
			TapOn("My checkins button");
			UnityHost.Seconds(2);
			TapOn("Scan location button");
			UnityHost.Seconds(2);
			Assert.True(Shows("Title checkin spoofcom.lexa.fakegps"));
			Assert.False(Shows("Checkin now button"));
			Assert.Empty(GRPCore.Instance.blueSquareManager.GetCheckins());
		}

		// a refused scan leaves the check-in map's marker where the last scan put it
		[Fact]
		public void ASpoofedScanKeepsTheLastKnownLocation()
		{
			UnityHost.Location(40f, -30f); // the Atlantic: no landmark
			TapOn("My checkins button");
			UnityHost.Seconds(2);
			TapOn("Scan location button");
			UnityHost.Seconds(2);
			// Exactly one location marker must be drawn. Its rectangle after the plain Atlantic
			// scan is the reference, compared again after the refused scan and a trip back through
			// Home.
			Rect atlantic = Drawn("checkin_locationpoint").Single().Rect;
			Application.platform = RuntimePlatform.Android;
			AndroidDevice.InstalledPackages.Add("com.lexa.fakegps");
			TapOn("Scan location button");
			UnityHost.Seconds(2);
			TapOn("Home");
			UnityHost.Seconds(2);
			TapOn("My checkins button");
			UnityHost.Seconds(2);
			Assert.Equal(atlantic, Drawn("checkin_locationpoint").Single().Rect);
		}

		[Fact]
		public void ACheckinAndItsRewardCountOnce()
		{
			BlueSquareManager blueSquare = GRPCore.Instance.blueSquareManager;
			BlueSquareLandmark schiphol = blueSquare.GetLandmarkByKey("AMS");
			Assert.True(blueSquare.Checkin(schiphol, new GpsLocation(52.31f, 4.77f)));
			// A second check-in at the same landmark is refused.
			Assert.False(blueSquare.Checkin(schiphol, new GpsLocation(52.31f, 4.77f)));

			StartNewGame();
			int credits = AMCore.Instance.inventoryData.Credits;
			UnityHost.Seconds(3);
			// The check-in grants 10000 credits once a new game has run three seconds. After Save
			// and exit and Continue, the total must be unchanged, so the reward is not paid again.
			Assert.Equal(credits + 10000, AMCore.Instance.inventoryData.Credits);
			TapOn("Unlock reward");
			UnityHost.Seconds(2);
			SaveAndExit();

			ContinueGame();
			UnityHost.Seconds(3);
			Assert.Equal(credits + 10000, AMCore.Instance.inventoryData.Credits);
			Assert.False(Shows("Unlock reward"));
		}

		[Fact]
		public void HoopsReachTheScoreLevelsAtTheirThresholdsAndUnlockTheirBadges()
		{
			Func<int> level = () => ScoreManager.Instance.scoreSaveData.scores.Single(s => s.identifier == "hoops_cleared").high;
			// Levels are read from the high value of the hoops_cleared score: 49 hoops give level
			// 0, the 50th gives 1, and 100 in all give 2.
			for (int i = 0; i < 49; i++) ScoreManager.Instance.clearedHoops();
			Assert.Equal(0, level());
			ScoreManager.Instance.clearedHoops();
			Assert.Equal(1, level());
			for (int i = 0; i < 50; i++) ScoreManager.Instance.clearedHoops();
			Assert.Equal(2, level());

			TapOn("My badges button");
			UnityHost.Seconds(2);
			Assert.True(Shows("badges_secondofficer") && Shows("badges_firstofficer"));
			Assert.False(Shows("badges_captain"));
		}

		[Fact]
		public void TheRedEyeBadgeComesAfterFourHoursOfPlay()
		{
			StartNewGame();
			UnityHost.Seconds(11);
			Assert.DoesNotContain("redEye", ScoreManager.Instance.getCompletedAchievementsActions());

			var logins = ScoreManager.Instance.scoreSaveData.loginDates;
			// The first 11 seconds show that the badge does not come from a fresh session; it
			// appears only after the latest login date is moved back.
			logins[logins.Count - 1] = DateTime.Now.AddHours(-4.5); // the session began four and a half hours ago
			UnityHost.Seconds(11);
			Assert.Contains("redEye", ScoreManager.Instance.getCompletedAchievementsActions());
			Assert.True(Shows("Unlocked badge title")); // the badge popup, done, leaves its corner note
		}
	}
}
