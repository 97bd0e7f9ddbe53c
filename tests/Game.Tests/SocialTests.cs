using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GigyaStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the social jobs from the main menu (and into the game): login, sharing, score, leaderboard, fleet, check-ins, extras, analytics
	public class SocialTests : SocialSession
	{
		[Fact]
		public void LoginShowsTheProfileAsksForTheNewsletterAndLogoutEndsIt()
		{
			TapOn("Login button");
			TapOn("Facebook");
			UnityHost.Seconds(2);
			Assert.True(Gigya.isLoggedIn);
			Assert.True(Shows("social_label_facebook"));
			Assert.True(Shows("Subscribe torbetra msg"));
			TapOn("Yes");
			Assert.True(GigyaCloud.ReadState(PlayerUid)["optIn"].GetValue<bool>());

			// Tapping the provider label of the signed-in profile asks whether to log out;
			// answering Yes returns the menu to its Login button.
			TapOn("social_label_facebook");
			Assert.True(Shows("Logout choice msg"));
			TapOn("Yes");
			UnityHost.Seconds(1);
			Assert.False(Gigya.isLoggedIn);
			Assert.True(Shows("Login button"));
		}

		[Fact]
		public void ABadgeIsSharedOnTheWallWithItsTextAndLink()
		{
			Login();
			ScoreManager.Instance.addPoints("eras_unlocked"); // the first era, as a new game gives it
			TapOn("My badges button");
			UnityHost.Seconds(2);
			TapOn("Badge_Area_Pioneerage");
			UnityHost.Seconds(1);
			TapOn("Share button");
			UnityHost.Seconds(1);
			TapOn("Sharing button fb");
			UnityHost.Seconds(1);

			Assert.True(Shows("Sharing succesfull"));
			// The share must produce exactly one wall post, carrying the game title, the badge
			// text and the link back.
			JsonObject post = GigyaCloud.ReadList(PlayerUid, GigyaCloud.WallPosts).Single();
			Assert.Equal("Aviation empire", post["title"].ToString());
			Assert.Equal("Achievement eras unlocked title1", post["subtitle"].ToString());
			Assert.Equal("https://social.example/game-page", post["linkBack"].ToString());
		}

		[Fact]
		public void PassingAFriendsScoreInTheGameOffersToShareIt()
		{
			Login();
			TapOn("My friends button"); // the friends league brings the friends' points: Jordan 320, Avery 1450
			UnityHost.Seconds(3);
			StartNewGame();
			while (ScoreManager.Instance.getTotalHighScore() < 320)
				ScoreManager.Instance.addPoints("eras_unlocked"); // 60 points each: 300 -> 360 passes Jordan
			UnityHost.Frames(2);
			// Passing the friend's score must log this analytics event and bring up the Facebook
			// share button.
			Assert.True(Analytics("doEvent(PlayerAction, Open share window, Score beated, 0)"));
			Assert.True(Shows("Sharing button fb"));
		}

		[Fact]
		public void ScoresShowOnTheScoreScreenAndComeBackFromTheEncryptedFile()
		{
			ScoreManager.Instance.addPoints("airplanes_bought");
			ScoreManager.Instance.addPoints("airplanes_bought");
			int total = ScoreManager.Instance.getTotalHighScore();
			Assert.True(total > 0);
			UnityHost.Quit();
			// After quitting, the score identifier must not appear as plain text in score_data.
			// After a relaunch, the total is read back and shown on the score screen.
			Assert.DoesNotContain("airplanes_bought", File.ReadAllText(Path.Combine(DataPath, "score_data")));

			Relaunch();
			Assert.Equal(total, ScoreManager.Instance.getTotalHighScore());
			TapOn("My score");
			UnityHost.Seconds(2);
			Assert.True(Shows("Score overview" + total));
		}

		// the rows come ranked from Gigya; the screen lists them with the player's own row on top
		[Fact]
		public void TheWorldLeagueListsThePlayersWithTheirOwnRowOnTop()
		{
			Login();
			TapOn("World league button");
			UnityHost.Seconds(3);
			// Top gives the y of the last drawn item with that texture, so a smaller value means
			// the player's row is drawn above the 9800 row.
			Assert.True(Top("You") < Top("9800"));
			Assert.True(Shows("Kim") && Shows("Avery") && Shows("Jordan"));
		}

		[Fact]
		public void MyAirplanesListsTheSavedFleetAndNothingWithoutASave()
		{
			TapOn("My airplanes button");
			UnityHost.Seconds(2);
			Assert.True(Shows("Airplane type"));
			// Without a saved game only the list header is drawn, with no airplane type.
			Assert.False(Shows("Douglas DC-2"));

			StartNewGame();
			AMCore.Instance.inventoryData.AddAirplane("DC2");
			SaveAndExit();
			TapOn("RankingWindow_closeWindow"); // the menu's ad, shown on the first visit with a saved game
			TapOn("My airplanes button");
			UnityHost.Seconds(2);
			Assert.True(Shows("Douglas DC-2"));
		}

		[Fact]
		public void ACheckinAtALandmarkRewardsTheNextGame()
		{
			UnityHost.Location(48.8584f, 2.2945f); // the Eiffel Tower
			TapOn("My checkins button");
			UnityHost.Seconds(2);
			TapOn("Scan location button");
			UnityHost.Seconds(2);
			Assert.True(Shows("Title checkin landmark Paris"));
			TapOn("Checkin now button");
			UnityHost.Seconds(1);
			Assert.True(Shows("Title checkin congrats Paris"));

			StartNewGame();
			UnityHost.Seconds(3);
			// The reward from the menu check-in appears in the next new game, and the Paris
			// airport is already owned.
			Assert.True(Shows("Unlock reward Paris Charles de Gaulle"));
			Assert.True(AMCore.Instance.worldData.GetAirportByKey("PAR").Owned);
		}

		[Fact]
		public void MenuExtrasPlayTheIntroShowCreditsOpenFacebookAndAskForAReviewOnce()
		{
			TapOn("Play intro");
			// The intro is checked through the host log, which records the movie call with its
			// file name.
			Assert.Contains(UnityHost.Log, l => l.Contains("Handheld.PlayFullScreenMovie(\"raltavel_intro_1280_720.mp4\""));
			Tap(1895, 1066); // Credits, at its right end: the text texture of Play intro overlaps the rest of it
			UnityHost.Frames(2);
			Assert.True(Shows("Credits intro text"));
			TapOn("Home");
			UnityHost.Frames(2);
			Assert.False(Shows("Credits intro text"));
			TapOn("fb_logo");
			Assert.Contains("https://www.facebook.com/YOUR_FACEBOOK_APP_ID", Application.openedUrls);

			StartNewGame();
			// Starting a game issues exactly one review request, and no RateThisApp object remains
			// afterwards.
			Assert.Equal(1, EtceteraAndroid.ReviewRequestCount);
			Assert.Null(Object.FindObjectOfType<RateThisApp>());
		}

		[Fact]
		public void MoreGamesOpensTheAdWhoseLinkOpensTheStoreAndTheMenuCountsItsVisits()
		{
			TapOn("Jet ad link text");
			TapOn("Ad_AEP");
			Assert.Contains("https://play.google.com/store/apps/details?id=com.example.aep", Application.openedUrls);
			// Following the ad's link opens the store page and closes the ad.
			Assert.False(Shows("Ad_AEP"));

			StartNewGame();
			SaveAndExit();
			Assert.True(Shows("Ad_AEP")); // by itself on the first visit with a saved game, then on every fourth
			Relaunch();
			// After a relaunch the ad stays hidden, and the visit counter in PlayerPrefs reads 1.
			Assert.False(Shows("Ad_AEP"));
			Assert.Equal(1, PlayerPrefs.GetInt("numberOfVisitsSinceAEP"));
		}

		[Fact]
		public void PageVisitsAndTapsReachTheAnalytics()
		{
			Assert.True(Analytics("init()"));
			Assert.True(Analytics("doPageVisit(/Home)"));
			TapOn("My badges button");
			UnityHost.Seconds(2);
			// A tap on My badges logs both a button event and the visit of the badges page.
			Assert.True(Analytics("doEvent(ButtonTap, My Badges, null, 0)"));
			Assert.True(Analytics("doPageVisit(/Home/My Badges/All)"));
		}
	}
}
