using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// assets loaded just in time by key and dropped again; store prices shown in the currency of the device's region
	public class ResourceTests : EngineTest
	{
		readonly CultureInfo culture = CultureInfo.CurrentCulture;

		public override void Dispose()
		{
			SetRegion(culture);
			base.Dispose();
		}

		static void SetRegion(CultureInfo region)
		{
			CultureInfo.CurrentCulture = region;
			region.ClearCachedData();
		}

		[Fact]
		public void AnAssetIsLoadedOnFirstAskByItsFileNameAndDroppedByKey()
		{
			TextureResourceLoader loader = new GameObject("TextureResourceLoader").AddComponent<TextureResourceLoader>();
			loader.resourcePaths = new List<string> { "Textures/GUI/Misc/Black_2X2", "Textures/AE_icon" };

			Assert.True(loader.ContainsPathKey("black_2x2"));
			Assert.False(loader.ContainsPathKey("Textures/AE_icon"));
			Assert.Null(loader.GetAssetByKey("AE_icon", false));
			Assert.Null(loader["no_such_texture"]);

			Texture2D icon = loader["AE_ICON"];
			Assert.Equal("AE_icon", icon.name);
			Assert.Same(icon, loader.GetAssetByKey("ae_icon", false));

			Texture2D black = loader["Black_2X2"];
			loader.DisposeAsset("ae_icon");
			Assert.Null(loader.GetAssetByKey("AE_icon", false));
			Assert.Same(black, loader.GetAssetByKey("Black_2X2", false));

			loader.DisposeAllResources();
			Assert.Null(loader.GetAssetByKey("Black_2X2", false));
			Assert.NotNull(loader["Black_2X2"]);
		}

		[Fact]
		public void PricesAreConvertedToTheRegionsCurrency()
		{
			SetRegion(new CultureInfo("de-DE"));
			CurrencyConverter euro = new CurrencyConverter();
			euro.InitSignMap();
			Assert.Equal("€1.00", euro.ConvertPrice("$1.10"));
			Assert.Equal("€0.89", euro.ConvertPrice("0,89 €"));
			Assert.Equal("€1000.00", euro.ConvertPrice("£720"));
			Assert.Equal("12 XYZ", euro.ConvertPrice("12 XYZ"));

			SetRegion(new CultureInfo("ja-JP"));
			CurrencyConverter yen = new CurrencyConverter();
			yen.InitSignMap();
			Assert.Equal("¥1329", yen.ConvertPrice("€9.99"));
		}
	}
}
