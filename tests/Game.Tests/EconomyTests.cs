using System.Collections.Generic;
using System.Linq;
using GiftingStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the economy: the inventory bar, the in-game store, real-money purchases, gifts between friends, the compensation gift
	public class EconomyTests : GameSession
	{
		const string Player = "standin_player_0001", Avery = "standin_friend_0001";

		public override void Dispose()
		{
			// Billing goes back to unsupported, so the next test starts without products.
			GoogleIAB.TestOnlyBillingSupported(null);
			base.Dispose();
		}

		static InventoryData Inventory { get { return AMCore.Instance.inventoryData; } }
		static StorePopup Store { get { return AMCore.Instance.hudManager.storePopup; } }

		// the store of the first airplane (DH9B), through the inventory bar's Airplanes card and DH9B's shop button
		static void OpenStoreOfFirstAirplane()
		{
			Tap(1242, 646);
			UnityHost.Seconds(2);
			Tap(120, 570);
			UnityHost.Seconds(2);
			Tap(290, 690);
			UnityHost.Seconds(1);
		}

		// the device sells every item of StoreManager's list (the test's own call: Google Play billing with products)
		static void BillingWithProducts()
		{
			GoogleIAB.TestOnlyBillingSupported(AMCore.Instance.store.manager.StoreItems.ToDictionary(i => i.googleId, i => "€0.89"));
			// A second lets the game take in the billing answer.
			UnityHost.Seconds(1);
		}

		// signs in with the Gigya stand-in's login dialog, from the HUD's login button
		static void LogIn()
		{
			Tap(32, 32);
			UnityHost.Seconds(1);
			Tap(640, 256); // Facebook
			UnityHost.Seconds(3);
		}

		[Fact]
		public void InventoryBarBrowsesFiltersAndHandsItemsToTheRouteWizardAndThePlacement()
		{
			StartNewGame(true);
			Inventory.AddAirplane("DH9B");
			Tap(1242, 646);
			UnityHost.Seconds(2);
			Assert.True(AMCore.Instance.hudManager.inventoryBar.isOpen);
			Assert.True(Shows("Airplanes card") && Shows("Airports card") && Shows("Buildings card") && Shows("Miscellaneous card") && Shows("Gifts card"));

			Tap(120, 570);
			UnityHost.Seconds(2);
			Assert.True(Shows("De Havilland DH.9B") && Shows("Fokker F.VII"));
			TapOn("Yours"); // the filter of the owned airplanes
			UnityHost.Seconds(2);
			// Filter 0 is "Yours".
			Assert.Equal(0, AMCore.Instance.hudManager.inventoryBar.currentFilterIdx);
			Assert.True(Shows("De Havilland DH.9B"));
			Assert.False(Shows("Fokker F.VII"));

			Tap(206, 692); // DH9B's use button: the route wizard takes the airplane
			UnityHost.Seconds(1);
			Assert.True(AMCore.Instance.routeWizard.isEnabled);
			// The wizard is cancelled so it doesn't take the taps that follow.
			AMCore.Instance.routeWizard.CancelWizard();
			UnityHost.Seconds(2);

			Tap(42, 572); // back to the root cards, then closed
			UnityHost.Seconds(2);
			Assert.Equal(InventoryBar.InventoryContentType.Root, AMCore.Instance.hudManager.inventoryBar.currentContentType);
			Tap(42, 572);
			UnityHost.Seconds(2);
			Assert.False(AMCore.Instance.hudManager.inventoryBar.isOpen);

			// in an airport the inventory opens on the buildings, and "use" asks the airport to place the building
			Inventory.AddBuilding("hangarOld");
			// The airport is entered by selecting it in code rather than through the HUD.
			AMCore.Instance.worldInputManager.SelectAndGotoAirport(AMCore.Instance.worldData.airports.Find(a => a.Key == "AMS"), "test");
			UnityHost.Seconds(8);
			Tap(1242, 646);
			UnityHost.Seconds(2);
			Assert.Equal(InventoryBar.InventoryContentType.Buildings, AMCore.Instance.hudManager.inventoryBar.currentContentType);
			TapOn("Yours");
			UnityHost.Seconds(2);
			Tap(206, 692);
			UnityHost.Seconds(1);
			// "use" only asks the airport to place the type; the request is kept as
			// requestedEntityType.
			Assert.Equal(AirportEntityType.hangarOld, Object.FindObjectOfType<Airport>().requestedEntityType);
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void StoreBuysOneOrSeveralForCreditsAndSellsBackAfterConfirmation()
		{
			StartNewGame(true);
			int credits = Inventory.Credits;
			OpenStoreOfFirstAirplane();
			Assert.True(Store.isOpen && Shows("Buy for credits 1000"));
			Assert.Equal(300, AMCore.Instance.store.renderToTextureViewer.GetResult().width); // the 3D preview's viewport

			TapOn("Buy for credits");
			Assert.Equal(credits - 1000, Inventory.Credits);
			// Exactly one DH9B after one buy.
			Assert.Single(Inventory.Airplanes, "DH9B");

			TapOn("Buy multiple");
			TapOn("+");
			TapOn("+");
			TapOn("Yes");
			// Buy multiple starts at one, and two "+" taps make three, so four DH9B in all and
			// 4000 credits spent.
			Assert.Equal(credits - 4000, Inventory.Credits);
			Assert.Equal(4, Inventory.Airplanes.Count(a => a == "DH9B"));

			// selling asks first, and pays the airplane's sell share of its price
			int sellPrice = Mathf.RoundToInt(1000 * AMCore.Instance.settings.financial.AirplaneSellPercentage);
			TapOn("Sell item");
			Assert.True(Shows("Sell for game money " + sellPrice));
			// Nothing is sold until the confirmation.
			Assert.Equal(4, Inventory.Airplanes.Count);
			TapOn("Yes");
			Assert.Equal(credits - 4000 + sellPrice, Inventory.Credits);
			Assert.Equal(3, Inventory.Airplanes.Count);

			// the store also opens from the HUD (its debug buttons) on a random item of a category
			TapOn("Button_Sluiten");
			Assert.False(Store.isOpen);
			// The debug flag is set before the tap that reads it.
			GRPCore.Instance.debugMaster.OpenShopAtRandomItemDebugButton = true;
			Tap(60, 125); // "Airports"
			Assert.True(Store.isOpen && Shows("Buy pack"));
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void TheMoneyIndicatorOfABuySlidesOffTheScreenBeforeItGoes()
		{
			StartNewGame(true);
			OpenStoreOfFirstAirplane();
			TapOn("Buy for credits");
			TapOn("Button_Sluiten");
			Rect last = new Rect();
			for (int i = 0; i < 300; i++)
			{
				UnityHost.Frame();
				foreach (UnityHost.DrawItem item in Drawn("MoneyIndicatorIcon_Red_Single_-1000"))
					last = item.Rect;
			}
			// The rect kept is the last one drawn in 300 frames. The icon's name carries the
			// amount, -1000.
			Assert.True(last.width > 0 && last.xMax < last.width / 2, "last drawn at x " + last.x); // most of it past the left edge when it goes
		}

		[Fact]
		public void TheStoreSellsNothingForMoreCreditsThanThePlayerHas()
		{
			StartNewGame(false);
			// A game started with false has no credits, so 2500 is all there is: two airplanes at
			// 1000 leave 500.
			Inventory.changeCredits(2500);
			OpenStoreOfFirstAirplane();
			TapOn("Buy multiple");
			TapOn("+");
			TapOn("+");
			TapOn("+");
			// Three "+" taps would make four, but the count stops at the two that 2500 pays for.
			Assert.True(Shows("2x De Havilland DH.9B"));
			TapOn("Yes");
			Assert.Equal(500, Inventory.Credits);
			Assert.Equal(2, Inventory.Airplanes.Count);

			TapOn("Buy for credits"); // greyed out now: refused
			Assert.Equal(500, Inventory.Credits);
			Assert.Equal(2, Inventory.Airplanes.Count);
		}

		[Fact]
		public void RealMoneyPurchasesFailUnpaidAndATestPurchaseIsGrantedOnceAndRecorded()
		{
			StartNewGame(false);
			OpenStoreOfFirstAirplane();
			Assert.True(Shows("Buy for money disabled")); // no billing on this machine
			TapOn("Buy for money disabled");
			Assert.Empty(Inventory.Airplanes);

			BillingWithProducts();
			Store.Open();
			UnityHost.Seconds(1);
			TapOn("Buy xfor price"); // Store_Buy_Real: the billing answers unpaid
			UnityHost.Seconds(1);
			Assert.Empty(Inventory.Airplanes);
			Assert.Equal(0, Inventory.Credits);

			// The purchase is granted with no credits spent and saved with the device's ID.
			GoogleIAB.TestOnlyCompletePurchase("aviationempire.dh9b");
			UnityHost.Seconds(1);
			Assert.Equal(new[] { "DH9B" }, Inventory.Airplanes);
			Assert.Equal(0, Inventory.Credits);
			UserIapData history = IapLoaderHelper.LoadIapData(new[] { typeof(UserIapData) });
			Assert.Equal(new[] { "DH9B" }, history.StoreIds);
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, history.DeviceId);
			Assert.Empty(UnityHost.Exceptions);
		}

		[Fact]
		public void AnAirportPackBuysTheAirportAndBuildsTheTemplate()
		{
			StartNewGame(false);
			BillingWithProducts();
			Store.Open("PAR", StorePopupView.Info);
			UnityHost.Seconds(1);
			TapOn("Buy pack");
			TapOn("Pioneer airport");
			UnityHost.Seconds(1);
			// The pack's airport is recorded before payment, but it is owned only once the
			// purchase completes.
			Assert.Equal("PAR", PlayerPrefs.GetString("UpgradableAirport"));
			AirportWO paris = AMCore.Instance.worldData.airports.Find(a => a.Key == "PAR");
			Assert.False(paris.Owned); // unpaid

			GoogleIAB.TestOnlyCompletePurchase("aviationempire.template_pioneer_runway");
			// Twenty seconds let the template's buildings be placed.
			UnityHost.Seconds(20);
			Assert.True(paris.Owned);
			List<AirportEntityType> built = paris.GetAllAirportEntities(true).Select(e => e.myData.airportEntityType).ToList();
			foreach (AirportEntityType type in new[] { AirportEntityType.runwaySand, AirportEntityType.terminalOld, AirportEntityType.terminalVIPLoungeOld, AirportEntityType.controlTowerOld, AirportEntityType.hangarOld })
				Assert.Contains(type, built);
			Assert.Empty(UnityHost.Exceptions);
		}
			[Fact]
		public void FriendsGiveGiftsThroughTheGiftingServer()
		{
			using (GiftingServer server = GiftingServer.Start())
			{
				// The gift waits on the server before the game starts.
				server.Post("giftItem('" + Avery + "','" + Player + "','DC2','0','1')"); // Avery's game sends a gift
				StartNewGame(true);
				LogIn(); // the gift popups ask the server at sign-in
				Assert.True(Shows("present_hud_plane"));

				// a gift to a friend from the store: the picker shows the Gigya friends
				OpenStoreOfFirstAirplane();
				TapOn("Buy for credits");
				TapOn("Send agift");
				TapOn("Gift item");
				UnityHost.Seconds(2);
				Assert.True(Shows("Avery") && Shows("Jordan"));
				Tap(347, 243); // Avery
				TapOn("Button_Ok");
				UnityHost.Seconds(2);
				Assert.True(Shows("Gift has ben send Avery Airfield"));
				// The bought airplane left the inventory as the gift.
				Assert.Empty(Inventory.Airplanes);
				// The server now holds Avery's incoming gift, DH9B.
				Assert.Contains("\"sid\":\"DH9B\"", server.Post("checkGifts('" + Avery + "')"));
				TapOn("Ok");
				TapOn("Button_Sluiten");

				// Avery's gift: the popup opens the inventory's gifts, and accepting puts it in the inventory
				TapOn("present_hud_plane");
				UnityHost.Seconds(2);
				Assert.True(Shows("Gift from Avery Airfield"));
				Tap(206, 692); // Open
				UnityHost.Seconds(2);
				Assert.Equal(new[] { "DC2" }, Inventory.Airplanes);
				Assert.True(Shows("Received gift text Avery Airfield 1 Douglas DC-2"));
				Assert.Empty(UnityHost.Exceptions);
			}
		}

		// a friend asks for two airplanes, the player owns one: helping out gives that one and pays for the other only
		[Fact]
		public void HelpingOutWithAMissingItemPaysForWhatIsMissing()
		{
			using (GiftingServer server = GiftingServer.Start())
			{
				// Avery asks the player for two DH9B.
				server.Post("requestItem('" + Avery + "','" + Player + "','DH9B','2')");
				StartNewGame(true);
				Inventory.AddAirplane("DH9B");
				int credits = Inventory.Credits;
				LogIn();
				TapOn("request_hud_plane");
				UnityHost.Seconds(2);
				TapOn("Open button");
				UnityHost.Seconds(1);
				TapOn("Help out");
				UnityHost.Seconds(1);
				// One is owned and one is missing, at 1000 credits.
				Assert.True(Shows("Gift missing items 1 1000 De Havilland DH.9B"));
				TapOn("Yes");
				UnityHost.Seconds(3);
				Assert.Equal(credits - 1000, Inventory.Credits);
				Assert.Empty(Inventory.Airplanes);
				// Both airplanes reached Avery: the owned one and the paid one.
				Assert.Contains("\"outgoing_amount\":\"2\"", server.Post("checkGifts('" + Avery + "')"));
			}
		}

		// the server is asked again every two minutes: the gift alert stays one, and goes with the gift
		[Fact]
		public void TheGiftAlertStaysOneThroughThePollsAndGoesWithTheGift()
		{
			using (GiftingServer server = GiftingServer.Start())
			{
				server.Post("giftItem('" + Avery + "','" + Player + "','DC2','0','1')");
				StartNewGame(true);
				LogIn();
				// 125 seconds pass one two-minute poll after sign-in (120 seconds).
				UnityHost.Seconds(125);
				// The poll must not add a second alert for the same gift.
				Assert.Single(Drawn("present_hud_plane"));
				TapOn("present_hud_plane");
				UnityHost.Seconds(2);
				Tap(206, 692); // Open
				UnityHost.Seconds(2);
				Assert.Equal(new[] { "DC2" }, Inventory.Airplanes);
				Assert.False(Shows("present_hud_plane"));
			}
		}

		[Fact]
		public void TheCompensationGiftComesOnceToAGameSavedBeforeIt()
		{
			StartNewGame(false);
			Assert.Empty(Inventory.Airplanes); // new games have had it
			// An empty value marks the compensation as not yet received.
			Inventory.sufferingPlayerGiftReceived = string.Empty; // as a game saved before the compensation
			// The game is saved and reloaded so the check runs when a save is continued.
			GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
			UnityHost.Seconds(10);

			ContinueGame();
			UnityHost.Seconds(5);
			Assert.Equal(new[] { "DC3" }, Inventory.Airplanes); // the airplane of the first era
			Assert.Equal(SufferingRewardManager.nameReward, Inventory.sufferingPlayerGiftReceived);
			Assert.True(Shows("Sorry popup title"));

			// After a second save and continue, the gift is not given again: still one DC3 and no
			// popup.
			GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
			UnityHost.Seconds(10);
			ContinueGame();
			UnityHost.Seconds(5);
			Assert.Equal(new[] { "DC3" }, Inventory.Airplanes);
			Assert.False(Shows("Sorry popup title"));
			Assert.Empty(UnityHost.Exceptions);
		}
	}
}
