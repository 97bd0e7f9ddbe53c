using System;
using System.IO;
using System.Linq;
using GigyaStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// saving and loading a game: the settings' Save, Continue, the backup of a broken save, the triggers, the cloud through Gigya
	public class SaveGameTests : GameSession
	{
		/// <summary>
		/// This is the path of the save file that Continue reads.
		/// </summary>
		string ResumeFile { get { return Path.Combine(DataPath, SaveGameManager.SavePackageKey_Resume); } }

		static SaveGameMetaData MetaData()
		{
			return GRPCore.Instance.saveGameManager.GetSaveGameMetaData(SaveGameManager.SavePackageKey_Resume);
		}

		// what a saved game must bring back: money, inventory, purchases, airports, routes, airplanes on them, objective
		static string World()
		{
			WorldData world = AMCore.Instance.worldData;
			return "credits " + AMCore.Instance.inventoryData.Credits
				+ " | inventory " + string.Join(",", AMCore.Instance.inventoryData.Airplanes)
				+ " | bought " + string.Join(",", AMCore.Instance.store.manager.BoughtItems)
				+ " | owned " + string.Join(",", world.airports.Where(a => a.Owned).Select(a => a.Key))
				+ " | routes " + string.Join(",", world.GetAllConnections().Select(c => c.StartKey + ">" + c.DestinationKey))
				+ " | airplanes " + string.Join(",", world.airplanes.Select(p => p.ID + ":" + p.Key + "[" + string.Join(">", p.DestinationKeys) + "]"))
				+ " | objective " + AMCore.Instance.objectiveManager.getCurrentObjective().ID;
		}

		// buys an airplane in the store, as its Buy button does
		static void Buy(string airplane)
		{
			// Find returns null for an id not in the library, so a wrong name fails here rather
			// than in Buy.
			AMCore.Instance.store.manager.Buy(AMCore.Instance.store.library.Airplanes.Find(i => i.Storeid == airplane).Storeid);
			UnityHost.Frames(2);
		}

		// settings cog, then its Save button (SP_save)
		static void SaveFromSettings()
		{
			// The five frames let the settings menu open before its Save button is tapped.
			Tap(1290, 80);
			UnityHost.Frames(5);
			Tap(100, 360);
			UnityHost.Seconds(1);
		}

		[Fact]
		public void TheSettingsSaveIsWhatContinueBringsBack()
		{
			StartNewGame(true);
			Buy("FVII");
			Buy("DH9B");
			MakeRouteThroughTheWizard("DH9B", "AMS", "LON");
			Tap(1290, 80); // the cog pauses the game: nothing changes until the save is made
			UnityHost.Frames(5);
			string saved = World();
			// Game time is read before the save so the loaded time can be compared with it.
			float savedTime = GameTime.GlobalGameTime;
			Tap(100, 360);
			UnityHost.Seconds(1);
			Assert.Contains("inventory FVII |", saved);
			Assert.Contains("routes AMS>LON,LON>AMS", saved);
			Assert.Contains(":DH9B[AMS>LON]", saved);

			SaveGameMetaData meta = MetaData();
			Assert.Equal(150000 - 2500 - 1000, meta.Credits);
			// One airplane sits in the inventory (FVII) and one flies the route (DH9B).
			Assert.Equal(1, meta.AmountOfInventoryAirplanes);
			Assert.Equal(1, meta.AmountOfWorldAirplanes);

			AMCore.Instance.inventoryData.changeCredits(5000); // not saved: lost by leaving without saving
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
			UnityHost.Seconds(10);
			Assert.True(Shows("Continue game button"));
			// My airplanes lists the fleet of the save's meta data: the airplane on the route and the one in the inventory
			Assert.Equal(new[] { "DH9B:1:4", "FVII:1:10" }, MetaData().planeMetaData.Select(p => p.planeKey + ":" + p.numberOfPlanes + ":" + p.numberOfSeats).OrderBy(p => p));

			ContinueGame();
			Assert.Equal(saved, World());
			// Game time keeps running after the load, so up to 5 s past the saved time is
			// accepted.
			Assert.InRange(GameTime.GlobalGameTime, savedTime, savedTime + 5f);
		}

		[Fact]
		public void ACutOffSaveLoadsTheBackup()
		{
			StartNewGame(true);
			Buy("FVII");
			SaveFromSettings();
			string backedUp = World();
			Buy("DH9B");
			SaveFromSettings(); // the save before this one becomes the backup
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
			UnityHost.Seconds(10);

			byte[] save = File.ReadAllBytes(ResumeFile);
			// Keeping only the first half of the bytes breaks the resume file.
			File.WriteAllBytes(ResumeFile, save.Take(save.Length / 2).ToArray());
			ContinueGame();

			Assert.Equal(SceneTransitionManager.SceneName_GameScene, Application.loadedLevelName);
			Assert.Equal(backedUp, World());
			// Loading the backup also copies it over the resume file, so the two are byte for byte
			// equal.
			Assert.Equal(File.ReadAllBytes(Path.Combine(DataPath, SaveGameManager.SavePackageKey_Backup)), File.ReadAllBytes(ResumeFile));
		}

		[Fact]
		public void AutoSaveSavesEveryIntervalOnlyWhileTheSettingIsOn()
		{
			// With a 60 s interval there is no save at 30 s and one by 65 s.
			GRPCore.Instance.saveGameManager.AutoSaveInterval = 60;
			StartNewGame(true);
			float start = MetaData().GlobalGameTime;
			UnityHost.Seconds(30);
			Assert.Equal(start, MetaData().GlobalGameTime);
			UnityHost.Seconds(35);
			float autoSaved = MetaData().GlobalGameTime;
			Assert.True(autoSaved > start);

			Settings.SetData(Settings.AutoSaveKey, false);
			try
			{
				// This runs past a whole interval, so a save would have shown if one had been
				// made.
				UnityHost.Seconds(65);
				Assert.Equal(autoSaved, MetaData().GlobalGameTime);
			}
			finally
			{
				// The setting is restored in finally, so it is on again even when the assert
				// fails.
				Settings.SetData(Settings.AutoSaveKey, true);
			}
		}

		[Fact]
		public void GoingToTheBackgroundOrQuittingSavesTheGame()
		{
			StartNewGame(true);
			Buy("FVII");
			// Pausing the app saves the game, and quitting does so again with the second airplane.
			UnityHost.ApplicationPause(true);
			Assert.Equal(1, MetaData().AmountOfInventoryAirplanes);
			UnityHost.ApplicationPause(false);
			Buy("DH9B");
			UnityHost.Quit();
			Assert.Equal(2, MetaData().AmountOfInventoryAirplanes);
		}

		[Fact]
		public void TheCloudSyncUploadsTheSaveAndAnotherDeviceContinuesIt()
		{
			StartNewGame(true);
			Buy("FVII");
			Buy("DH9B");
			MakeRouteThroughTheWizard("DH9B", "AMS", "LON");
			string saved = World();
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(true); // save & exit
			UnityHost.Seconds(10);

			MainMenuGigyaHelper.Instance.loginToGigya();
			UnityHost.Frames(2);
			Assert.True(GigyaNative.ChooseProvider("facebook"));
			UnityHost.Seconds(2);
			Assert.True(GRPCore.Instance.socialNetworkingManager.gigya.isLoggedIn);

			// Home's Sync: nothing in the cloud yet, so this device's save goes up
			MainMenuGigyaHelper.Instance.loadMetaData();
			UnityHost.Seconds(5);
			string uid = GigyaCloud.SessionUid;
			// The cloud holds the save file's bytes as base64 and its meta data file as text.
			Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(ResumeFile)), GigyaCloud.ReadData(uid, GigyaCloud.SaveGame));
			Assert.Equal(File.ReadAllText(ResumeFile + SaveGameManager.MetaDataSuffix), GigyaCloud.ReadData(uid, GigyaCloud.MetaData));

			// another device: no save of its own, Sync brings the cloud game and resumes it
			foreach (string file in Directory.GetFiles(DataPath, "saveGame_*")) File.Delete(file);
			MainMenuGigyaHelper.Instance.loadMetaData();
			PlayUntilInWorld();
			Assert.Equal(saved, World());
		}
	}
}
