/*
 * Maps airport entity types to the names of their ambient sound loops, built once when the class
 * is first used. Several types share a name, such as old and modern hangars, terminals and control
 * towers. A type with no entry yields null, so callers have to handle that case.
 */
using UnityEngine;
using System.Collections.Generic;

internal static class SoundEntityLibrary
{
	static Dictionary<AirportEntityType, string> ambienceEnityLibrary;

	static SoundEntityLibrary ()
	{
		// Dictionary.Add throws on a repeated key, so each entity type may appear only once here
		// even when names repeat.
		Dictionary<AirportEntityType, string> dict = new Dictionary<AirportEntityType, string>();
		dict.Add(AirportEntityType.crewCenter, "CrewCentreAmbience");
		dict.Add(AirportEntityType.corporateOffice, "CorporateOfficeAmbience");
		dict.Add(AirportEntityType.fireStation, "FireStationAmbience");
		dict.Add(AirportEntityType.hangarModern, "HangarAmbience");
		dict.Add(AirportEntityType.hangarOld, "HangarAmbience");
		dict.Add(AirportEntityType.parkingLot, "ParkingLotAmbience");
		dict.Add(AirportEntityType.researchLab, "ResearchLabAmbience");
		dict.Add(AirportEntityType.securityCenter, "SecurityAmbience");
		dict.Add(AirportEntityType.terminalModern, "TerminalAmbience");
		dict.Add(AirportEntityType.terminalOld, "TerminalAmbience");
		dict.Add(AirportEntityType.trainStation, "TrainStationAmbience");
		dict.Add(AirportEntityType.transitCenter, "TransitCentreAmbience");
		dict.Add(AirportEntityType.controlTowerModern, "AirTrafficControlAmbience");
		dict.Add(AirportEntityType.controlTowerOld, "AirTrafficControlAmbience");
		dict.Add(AirportEntityType.restaurant, "FastFoodAmbience");
		dict.Add(AirportEntityType.fitnessSpa, "FitnessSpaAmbience");
		dict.Add(AirportEntityType.hotel, "HotelAmbience");
		dict.Add(AirportEntityType.museum, "MuseumAmbience");
		dict.Add(AirportEntityType.spacePort, "SpacePortAmbience");
		dict.Add(AirportEntityType.skatePark, "SkateParkAmbience");
		dict.Add(AirportEntityType.serviceCenter, "ServiceCenterAmbience");
		dict.Add(AirportEntityType.shoppingCenter, "ShoppingCenterAmbience");
		dict.Add(AirportEntityType.theatre, "TheaterAmbience");
		dict.Add(AirportEntityType.themePark, "ThemeParkAmbience");
		
		ambienceEnityLibrary = dict;
	}

	public static string getAmbientSoundByEntity(AirportEntityType entity)
	{
		// For example, hangarOld returns "HangarAmbience", while any type not added above returns
		// null.
		if (ambienceEnityLibrary.ContainsKey(entity)) {
			return ambienceEnityLibrary[entity];
		}

		return null;
	}

}
