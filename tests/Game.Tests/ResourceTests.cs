/*
 * Builds a texture loader with two resource paths and checks three things: assets are keyed by
 * file name without regard to case, an asset is loaded on its first indexer call, and assets are
 * released one at a time or all at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// assets loaded just in time by key and dropped again
	public class ResourceTests : EngineTest
	{
		[Fact]
		public void AnAssetIsLoadedOnFirstAskByItsFileNameAndDroppedByKey()
		{
			TextureResourceLoader loader = new GameObject("TextureResourceLoader").AddComponent<TextureResourceLoader>();
			loader.resourcePaths = new List<string> { "Textures/GUI/Misc/Black_2X2", "Textures/AE_icon" };

			// Keys come from the file name alone and match regardless of case, so a full path is
			// not a key.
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
	}
}
