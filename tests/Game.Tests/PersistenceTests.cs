/*
 * Round-trips game data through two save paths. A SaveGamePackage is encoded by
 * PersistableDataEncoder, written to XML and decoded back. A UserIapData object is written as an
 * encrypted XML file by SerializeAndEncryptHelper into the data folder. The first test checks
 * plain values, a field left out of saving, and that a passenger shared by the world and an
 * airplane comes back as one object. The second checks that the file text hides its values and
 * that the wrong key yields null.
 */
using System.Collections.Generic;
using System.IO;
using JalteVex.Garvavik;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// saving: a savegame package through the Garvavik encoder, its XML and back; encrypted files only open with their key
	public class PersistenceTests : WorldTest
	{
		[Fact]
		public void ASavegameComesBackFromItsXmlWithItsValuesAndSharedObjects()
		{
			AirportWO airport = Airport("AMS");
			Airport("LHR");
			airport.Owned = true;
			airport.IsDisabled = true;
			airport.Connections.Add(new ConnectionData("AMS", "LHR") { priceIndicator = TicketPriceIndicator.vip });
			AirplaneWO airplane = Airplane("small", "AMS", "LHR");
			airplane.State = AirplaneState.isFlying;
			airplane.RouteInterruptedStartPos = new Vector3(1.5f, -2f, 3.25f);
			airplane.DestinationKeys = new List<string> { "AMS", "LHR" };
			PassengerWO passenger = Passenger(87.5f, 2);
			world.passengers.Add(passenger);
			airplane.airplanePassengers.Add(passenger);
			SaveGamePackage package = new SaveGamePackage { GameTime = 1234.5f, currentEra = Era.Jet, worldData = world, purchaseHistory = new List<string> { "credits_1" } };

			string xml = XmlPackageSerializer.SerializeDataPackage(PersistableDataEncoder.EncodeDataPackage(package));
			SaveGamePackage loaded = (SaveGamePackage)PersistedDataDecoder.DecodeDataPackage(XmlPackageSerializer.DeserializeDataPackage(xml));

			// An empty ErrorLog means the decoder met nothing it could not restore.
			Assert.Equal(string.Empty, PersistedDataDecoder.ErrorLog);
			Assert.Equal(1234.5f, loaded.GameTime);
			Assert.Equal(Era.Jet, loaded.currentEra);
			Assert.Equal(new[] { "credits_1" }, loaded.purchaseHistory);
			AirportWO loadedAirport = loaded.worldData.airports[0];
			Assert.Equal(airport.ID, loadedAirport.ID);
			Assert.True(loadedAirport.Owned);
			// IsDisabled was set true, but since it is not saved it loads as false.
			Assert.False(loadedAirport.IsDisabled); // not [Savable]
			Assert.Equal(TicketPriceIndicator.vip, loadedAirport.Connections[0].priceIndicator);
			AirplaneWO loadedAirplane = loaded.worldData.airplanes[0];
			Assert.Equal(AirplaneState.isFlying, loadedAirplane.State);
			Assert.Equal("LHR", loadedAirplane.CurrentDestinationKey);
			Assert.Equal(airplane.RouteInterruptedStartPos, loadedAirplane.RouteInterruptedStartPos);
			Assert.Equal(new[] { "AMS", "LHR" }, loadedAirplane.DestinationKeys);
			PassengerWO loadedPassenger = loaded.worldData.passengers[0];
			Assert.Equal(87.5f, loadedPassenger.Happiness);
			// The airplane's list holds the very instance in the world's passenger list, so the
			// decoder restored a shared reference.
			Assert.Same(loadedPassenger, loadedAirplane.airplanePassengers[0]);
		}

		[Fact]
		public void AnEncryptedFileLoadsBackWithItsKeyAndIsRefusedOtherwise()
		{
			UserIapData data = new UserIapData { DeviceId = "device-42", StoreIds = new List<string> { "credits_1", "pack_2" }, SaveSystemVersion = 3 };
			// With encryption on, the file is written under this name in DataPath and its values
			// do not appear in plain text.
			Assert.True(SerializeAndEncryptHelper.SerializeAndSaveXML(data, "lipdta", null, true));
			Assert.DoesNotContain("device-42", File.ReadAllText(Path.Combine(DataPath, "lipdta")));

			UserIapData loaded = SerializeAndEncryptHelper.LoadAndDeserializeXML<UserIapData>("lipdta", null, true);
			Assert.Equal("device-42", loaded.DeviceId);
			Assert.Equal(data.StoreIds, loaded.StoreIds);
			Assert.Equal(3, loaded.SaveSystemVersion);

			string secret = SerializeAndEncryptHelper.EncryptData("<score>10</score>", "key one");
			Assert.Equal("<score>10</score>", SerializeAndEncryptHelper.DecryptData(secret, "key one"));
			// Decrypting with a different key returns null instead of throwing.
			Assert.Null(SerializeAndEncryptHelper.DecryptData(secret, "key two"));

			// A file encrypted with another key is refused on load, which returns null.
			File.WriteAllText(Path.Combine(DataPath, "lipdta"), SerializeAndEncryptHelper.EncryptData(SerializeAndEncryptHelper.SerializeXML(data), "another game"));
			Assert.Null(SerializeAndEncryptHelper.LoadAndDeserializeXML<UserIapData>("lipdta", null, true));
		}
	}
}
