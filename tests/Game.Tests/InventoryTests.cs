using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the inventory: an item taken out (to fly or build it, or as a gift) is sold, for part of its store price, only when asked
	public class InventoryTests : WorldTest
	{
		readonly InventoryData inventory;
		readonly FinancialSettings financial;

		public InventoryTests()
		{
			GameObject store = new GameObject("AEStoreLibrary");
			store.SetActive(false); // the inspector fields are set before Awake, as a scene load does
			AEStoreLibrary library = store.AddComponent<AEStoreLibrary>();
			library.Airplanes = new List<AEStoreItem> { new AEStoreItem { Storeid = "small", Itemtype = AEStoreItemType.Airplanes, Price = 1000 } };
			library.Buildings = new List<AEStoreItem> { new AEStoreItem { Storeid = "hangarOld", Itemtype = AEStoreItemType.Buildings, Price = 300 } };
			library.Airports = new List<AEStoreItem>();
			library.Miscellaneous = new List<AEMiscellaneousItem>();
			library.Templates = new List<AETemplateItem>();
			store.SetActive(true);
			inventory = new GameObject("InventoryData").AddComponent<InventoryData>();
			financial = Object.FindObjectOfType<FinancialSettings>();
			AMCore.SetDirty(); // the store library's Awake looked AMCore up before the inventory was there
		}

		[Fact]
		public void RemovingAnItemSellsItOnlyWhenAskedAndNeverMoreThanOwned()
		{
			inventory.AddAirplane("small");
			inventory.AddAirplane("small");
			inventory.AddAirplane("small");
			inventory.AddBuilding(AirportEntityType.hangarOld);
			inventory.AddBuilding(AirportEntityType.hangarOld);

			inventory.RemoveAirplane("small");
			inventory.RemoveBuilding("hangarOld");
			Assert.Equal(2, inventory.Airplanes.Count);
			Assert.Single(inventory.Buildings);
			Assert.Equal(0, inventory.Credits);

			inventory.RemoveAirplane("small", true, 5);
			Assert.Empty(inventory.Airplanes);
			Assert.Equal(Mathf.RoundToInt(1000 * 2 * financial.AirplaneSellPercentage), inventory.Credits);

			inventory.RemoveBuilding("hangarOld", true);
			Assert.Empty(inventory.Buildings);
			Assert.Equal(Mathf.RoundToInt(1000 * 2 * financial.AirplaneSellPercentage + 300 * financial.BuildingSellPercentage), inventory.Credits);
		}
	}
}
