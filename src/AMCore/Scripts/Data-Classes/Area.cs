/*
 * Describes one airport area as serializable data: its name, a type string from the AREA_TYPE
 * constants, its scene Transform and the slots placed in it. GetTypeList returns all the type
 * constants in one list. Reset rebuilds each slot from its own transform through
 * AirportHelper.CreateSlot. GetAreaIndex reads a number from the end of the name, and GetMainSlot
 * picks the slot marked as main.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class Area {
	public string name; // See prefab_airport_elements.png
	public string type; // Place in library_airportEntitySharedInfo 'Required Area Type' cell (used for main buildings). Example options: area_big, area_small, area_terminal, area_runway, area_transits
	public Transform transform;
	public List<Slot> slots = new List<Slot>();

	public const string AREA_TYPE_AIR_CONTROL_TOWER = "area_atc";
	public const string AREA_TYPE_COMMERCIAL_CENTER = "area_commercial_center";
	public const string AREA_TYPE_MAINTENANCE_HANGAR = "area_maintenance_hangar";
	public const string AREA_TYPE_OFFICE_CENTER = "area_office_center";
	public const string AREA_TYPE_SECURITY_CENTER = "area_security_center";
    public const string AREA_TYPE_SERVICE_CENTER = "area_service_center";
    public const string AREA_TYPE_TERMINAL = "area_terminal";
	public const string AREA_TYPE_TRANSIT_CENTER = "area_transit_center";
	public const string AREA_TYPE_RUNWAY = "area_runway";
    public const string AREA_TYPE_LARGE = "area_large";
    public const string AREA_TYPE_SMALL = "area_small";
    public const string AREA_TYPE_FIRE_STATION = "area_fire_station";
    public const string AREA_TYPE_PARKING_LOT = "area_parking_lot";
	public const string AREA_TYPE_TRAINS = "area_trains";
    public const string AREA_TYPE_CREW_CENTER = "area_crew_center";
    public const string AREA_TYPE_RESEARCH_LAB = "area_research_lab";
    public const string AREA_TYPE_SPACE_PORT = "area_space_port";
    public const string AREA_TYPE_SHOPPING_CENTER = "area_shopping_center";
    public const string AREA_TYPE_THEME_PARK = "area_theme_park";
    public const string AREA_TYPE_MUSEUM = "area_museum";
    public const string AREA_TYPE_FITNESS_SPA = "area_fitness_spa";

    /// <summary>
    /// A new list is built on every call, so a caller that changes it leaves later calls
    /// unaffected; a new type constant only appears here if it is also added below.
    /// </summary>
    public static List<string> GetTypeList() {
		List<string> list = new List<string>();

		list.Add(Area.AREA_TYPE_AIR_CONTROL_TOWER);
		list.Add(Area.AREA_TYPE_COMMERCIAL_CENTER);
		list.Add(Area.AREA_TYPE_MAINTENANCE_HANGAR);
		list.Add(Area.AREA_TYPE_OFFICE_CENTER);
		list.Add(Area.AREA_TYPE_SECURITY_CENTER);
		list.Add(Area.AREA_TYPE_SERVICE_CENTER);
		list.Add(Area.AREA_TYPE_TERMINAL);
		list.Add(Area.AREA_TYPE_TRANSIT_CENTER);
		list.Add(Area.AREA_TYPE_RUNWAY);
        list.Add(Area.AREA_TYPE_LARGE);
        list.Add(Area.AREA_TYPE_SMALL);
        list.Add(Area.AREA_TYPE_FIRE_STATION);
        list.Add(Area.AREA_TYPE_PARKING_LOT);
		list.Add(Area.AREA_TYPE_TRAINS);
        list.Add(Area.AREA_TYPE_CREW_CENTER);
        list.Add(Area.AREA_TYPE_RESEARCH_LAB);
        list.Add(Area.AREA_TYPE_SPACE_PORT);
        list.Add(Area.AREA_TYPE_SHOPPING_CENTER);
        list.Add(Area.AREA_TYPE_THEME_PARK);
        list.Add(Area.AREA_TYPE_MUSEUM);
        list.Add(Area.AREA_TYPE_FITNESS_SPA);

		return list;
	}

	public void Reset(string changeToType = null) {
		// Each entry is replaced by whatever CreateSlot returns for the old slot's transform, with
		// this area as parent, so the list keeps its length and order.
		for (int i = 0; i < slots.Count; i++) {
			slots[i] = AirportHelper.CreateSlot(slots[i].transform, this);
		}
	}

	/// <summary>
	/// Parses the text after the last underscore of name: "area_3" gives 3 and "area_main" gives
	/// -1. A name with no underscore is parsed whole, so "12" gives 12.
	/// </summary>
	public int GetAreaIndex() {
		int val = 0;
		string[] splitted = this.name.Split("_".ToCharArray());
		if (splitted.Length > 0 && int.TryParse(splitted[splitted.Length - 1], out val))
			return val;
		return -1;
	}

    /// <summary>
    /// Returns the first slot whose slotType is main, or null when no slot is.
    /// </summary>
    public Slot GetMainSlot() {
        return slots.Find(item => item.slotType == SlotType.main);
    }
}
