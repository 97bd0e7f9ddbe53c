/*
 * Hands out the airport HUD's textures by string key from one TextureResourceLoader, which is
 * fetched from GRPCore on first use and then kept. Single textures are properties whose key is the
 * property's own name. Sets are TextureSet objects that GetSet creates once per name and caches;
 * each lookup through a set builds the key from the set name and the item, then asks the loader.
 * The airplane and building card getters check ContainsPathKey before indexing and fall back to
 * the generic card picture. Nothing is cached per texture, so every access asks the loader again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 	The textures of the airport HUD (cards, timeline, ranking window, stats icons, ...), loaded by key from the
/// 	TextureResourceLoader just in time. A texture's key is the name of its property; a texture of a set is
/// 	keyed by the set's name and the item, e.g. happinessIcons[HappinessClassification.happy] is "happinessIcons_happy".
/// </summary>
public class AirportGUILibrary : MonoBehaviour
{
	/// <summary>
	/// 	A set of textures by item, e.g. one icon per classification.
	/// </summary>
	public class TextureSet<TKey>
	{
		/// <summary>
		/// The owning library; the set reads through its textureLibrary, so every set shares the
		/// same lazily fetched loader.
		/// </summary>
		private AirportGUILibrary library;
		/// <summary>
		/// Prefix of every key in the set; it is also the set's cache key in the library's sets
		/// dictionary.
		/// </summary>
		private string name;
		/// <summary>
		/// Used only by Count and ContainsKey. The indexer never checks it, so an item outside the
		/// list still builds a key string and goes to the loader.
		/// </summary>
		private List<TKey> keys;

		/// <summary>
		/// The keys are copied into a new list, so a later change to the caller's sequence (such as
		/// the levels array built for the ice icons) leaves the set unchanged.
		/// </summary>
		public TextureSet(AirportGUILibrary library, string name, IEnumerable<TKey> keys)
		{
			this.library = library;
			this.name = name;
			this.keys = new List<TKey>(keys);
		}

		public Texture2D this[TKey key]
		{
			// The item is turned into text with ToString, so an enum item gives its value name and
			// an int gives its digits: item 3 of iceLevelIcons reads "iceLevelIcons_3".
			get { return library.textureLibrary[name + "_" + key]; }
		}

		public int Count
		{
			get { return keys.Count; }
		}

		public bool ContainsKey(TKey key)
		{
			// Answers from the key list given when the set was first built, using List.Contains
			// with default equality; it does not ask whether the loader has the texture.
			return keys.Contains(key);
		}
	}

	//number of ice level icons (0 = no ice)
	public int iceLevelCount = 5;

	/// <summary>
	/// Null until the first read of textureLibrary; after that, every property and set reads
	/// through this one instance.
	/// </summary>
	private TextureResourceLoader _textureLibrary;
	/// <summary>
	/// Holds every set by name. Values are typed object because the sets differ in TKey; GetSet
	/// casts them back.
	/// </summary>
	private Dictionary<string, object> sets = new Dictionary<string, object>();

	private TextureResourceLoader textureLibrary
	{
		get
		{
			// While GRPCore has no loader yet, this stays null and each later read tries again.
			// Once a loader is stored, it is never fetched again.
			if (_textureLibrary == null)
			{
				_textureLibrary = GRPCore.Instance.textureLoader;
			}
			return _textureLibrary;
		}
	}

	// plain colours and the airport name label
	public Texture2D AirportNameLabelBG { get { return textureLibrary["AirportNameLabelBG"]; } }
	/// <summary>
	/// Each property is a fresh loader lookup whose key matches the property name, so renaming a
	/// property here means renaming its texture key too.
	/// </summary>
	public Texture2D Black_2x2 { get { return textureLibrary["Black_2x2"]; } }
	public Texture2D Red_2x2 { get { return textureLibrary["Red_2x2"]; } }
	public Texture2D Transparent_2x2 { get { return textureLibrary["Transparent_2x2"]; } }

	// layer and airport navigation buttons
	public Texture2D Button_Airplane { get { return textureLibrary["Button_Airplane"]; } }
	public Texture2D Button_Airplane_Down { get { return textureLibrary["Button_Airplane_Down"]; } }
	public Texture2D Button_Airport { get { return textureLibrary["Button_Airport"]; } }
	public Texture2D Button_Airport_Down { get { return textureLibrary["Button_Airport_Down"]; } }
	public Texture2D Button_NextAirport { get { return textureLibrary["Button_NextAirport"]; } }
	public Texture2D Button_NextAirport_Down { get { return textureLibrary["Button_NextAirport_Down"]; } }
	public Texture2D Button_PreviousAirport { get { return textureLibrary["Button_PreviousAirport"]; } }
	public Texture2D Button_PreviousAirport_Down { get { return textureLibrary["Button_PreviousAirport_Down"]; } }
	public Texture2D Button_Sluiten { get { return textureLibrary["Button_Sluiten"]; } }
	public Texture2D Button_Sluiten_Down { get { return textureLibrary["Button_Sluiten_Down"]; } }
	public Texture2D Button_World { get { return textureLibrary["Button_World"]; } }
	public Texture2D Button_World_Down { get { return textureLibrary["Button_World_Down"]; } }

	// advisor buttons
	public Texture2D advisorButtonBackground { get { return textureLibrary["advisorButtonBackground"]; } }
	public Texture2D advisorButtonBackground_big { get { return textureLibrary["advisorButtonBackground_big"]; } }

	// card graphics used when an airplane or destination has none of its own
	public Texture2D cardGraphic_Destinations_default { get { return textureLibrary["cardGraphic_Destinations_default"]; } }
	public Texture2D cardGraphic_Generic_default { get { return textureLibrary["cardGraphic_Generic_default"]; } }

	// fly minigame
	public Texture2D FlyGameFingerArea { get { return textureLibrary["FlyGameFingerArea"]; } }
	public Texture2D FlyMinigameHudBkg { get { return textureLibrary["FlyMinigameHudBkg"]; } }

	// help screen
	public Texture2D HelpScreen_page1 { get { return textureLibrary["HelpScreen_page1"]; } }
	public Texture2D HelpScreen_page2 { get { return textureLibrary["HelpScreen_page2"]; } }
	public Texture2D HelpScreen_page3 { get { return textureLibrary["HelpScreen_page3"]; } }

	// message balloon
	public Texture2D message_top { get { return textureLibrary["message_top"]; } }
	public Texture2D message_centre { get { return textureLibrary["message_centre"]; } }
	public Texture2D message_buttom { get { return textureLibrary["message_buttom"]; } }
	public Texture2D message_counter { get { return textureLibrary["message_counter"]; } }
	public Texture2D message_pijl { get { return textureLibrary["message_pijl"]; } }

	// connection info
	public Texture2D Passengers_Waiting { get { return textureLibrary["Passengers_Waiting"]; } }
	public Texture2D Planes_On_Connection { get { return textureLibrary["Planes_On_Connection"]; } }

	// ranking window
	public Texture2D RankingWindow_background { get { return textureLibrary["RankingWindow_background"]; } }
	public Texture2D RankingWindow_changeEmpty { get { return textureLibrary["RankingWindow_changeEmpty"]; } }
	public Texture2D RankingWindow_tabButton1 { get { return textureLibrary["RankingWindow_tabButton1"]; } }
	public Texture2D RankingWindow_tabButton1_Down { get { return textureLibrary["RankingWindow_tabButton1_Down"]; } }
	public Texture2D RankingWindow_tabButton2 { get { return textureLibrary["RankingWindow_tabButton2"]; } }
	public Texture2D RankingWindow_tabButton2_Down { get { return textureLibrary["RankingWindow_tabButton2_Down"]; } }
	public Texture2D RankingWindow_tabButton3 { get { return textureLibrary["RankingWindow_tabButton3"]; } }
	public Texture2D RankingWindow_tabButton3_Down { get { return textureLibrary["RankingWindow_tabButton3_Down"]; } }
	public Texture2D RankingWindow_wentDown { get { return textureLibrary["RankingWindow_wentDown"]; } }
	public Texture2D RankingWindow_wentUp { get { return textureLibrary["RankingWindow_wentUp"]; } }

	// store world map
	public Texture2D Store_storeMapOfTheWorld { get { return textureLibrary["Store_storeMapOfTheWorld"]; } }
	public Texture2D Store_storeMapOfTheWorldDot { get { return textureLibrary["Store_storeMapOfTheWorldDot"]; } }

	// timeline
	public Texture2D timelineAdvisor { get { return textureLibrary["timelineAdvisor"]; } }
	public Texture2D timelineBackground { get { return textureLibrary["timelineBackground"]; } }
	public Texture2D timelineConnector { get { return textureLibrary["timelineConnector"]; } }
	public Texture2D timelineIconAirplaneOrange { get { return textureLibrary["timelineIconAirplaneOrange"]; } }
	public Texture2D timelineIconAirplaneWhite { get { return textureLibrary["timelineIconAirplaneWhite"]; } }
	public Texture2D timelineIconAirportOrange { get { return textureLibrary["timelineIconAirportOrange"]; } }
	public Texture2D timelineIconAirportWhite { get { return textureLibrary["timelineIconAirportWhite"]; } }
	public Texture2D timelineIconCrownOrange { get { return textureLibrary["timelineIconCrownOrange"]; } }
	public Texture2D timelineIconCrownWhite { get { return textureLibrary["timelineIconCrownWhite"]; } }
	public Texture2D timelineIconMoneyOrange { get { return textureLibrary["timelineIconMoneyOrange"]; } }
	public Texture2D timelineIconMoneyWhite { get { return textureLibrary["timelineIconMoneyWhite"]; } }
	public Texture2D timelineItemButton { get { return textureLibrary["timelineItemButton"]; } }
	public Texture2D timelineItemButtonSelected { get { return textureLibrary["timelineItemButtonSelected"]; } }
	public Texture2D timelineItemButtonUncompleet { get { return textureLibrary["timelineItemButtonUncompleet"]; } }
	public Texture2D timelineItemClose { get { return textureLibrary["timelineItemClose"]; } }
	public Texture2D timelineItemPartLeft { get { return textureLibrary["timelineItemPartLeft"]; } }
	public Texture2D timelineItemPartMid { get { return textureLibrary["timelineItemPartMid"]; } }
	public Texture2D timelineItemPartRight { get { return textureLibrary["timelineItemPartRight"]; } }
	public Texture2D timelineItemPartSelector { get { return textureLibrary["timelineItemPartSelector"]; } }
	public Texture2D timelineItemPointer { get { return textureLibrary["timelineItemPointer"]; } }
	public Texture2D timelineItemQuestionmark { get { return textureLibrary["timelineItemQuestionmark"]; } }
	public Texture2D timelineItemSelector { get { return textureLibrary["timelineItemSelector"]; } }
	public Texture2D timelineLine { get { return textureLibrary["timelineLine"]; } }
	public Texture2D timelineProgress { get { return textureLibrary["timelineProgress"]; } }

	// warning signs
	public Texture2D warning_01 { get { return textureLibrary["warning_01"]; } }
	public Texture2D warning_02 { get { return textureLibrary["warning_02"]; } }
	public Texture2D warning_03 { get { return textureLibrary["warning_03"]; } }
	public Texture2D warning_04 { get { return textureLibrary["warning_04"]; } }
	// sets by name
	public TextureSet<string> abilityIcons { get { return GetSet("abilityIcons", new string[] { "connection" }); } }
	/// <summary>
	/// GetSet builds a new key array on every read, but after the first read the cached set is
	/// returned and this array is not used.
	/// </summary>
	public TextureSet<string> advisors { get { return GetSet("advisors", new string[] { "1", "2" }); } }
	/// <summary>
	/// These item names only feed Count and ContainsKey; lookups by any other name still go to the
	/// loader with buttons_cards_ plus that name.
	/// </summary>
	public TextureSet<string> buttons_cards { get { return GetSet("buttons_cards", new string[] { "expand", "expand_down", "expand_open", "expand_open_down", "fly", "fly_down", "remove", "remove_down", "sellPlane", "sellPlaneDown", "use", "use_down" }); } }
	public TextureSet<string> buttons_confirmation { get { return GetSet("buttons_confirmation", new string[] { "ok", "cancel" }); } }
	public TextureSet<string> cardBackgrounds { get { return GetSet("cardBackgrounds", new string[] { "normal_collapsed_parent", "normal_collapsed_child", "normal_collapsed_unused", "normal_expanded_parent", "normal_expanded_child", "normal_expanded_unused", "normal_expanded_confirm_parent", "normal_expanded_confirm_child", "normal_expanded_confirm_unused" }); } }
	public TextureSet<string> flight_chart_graphics { get { return GetSet("flight_chart_graphics", new string[] { "backgroundLeft", "backgroundMid", "backgroundRight", "cityBlue", "cityOrange", "conectionBlue", "conectionOrange", "dotGrey", "dotOrange", "fuelIcon", "lineGrey", "lineOrange", "moneyGreen", "moneyRed" }); } }
	public TextureSet<string> specialIcons { get { return GetSet("specialIcons", new string[] { "seats", "airplanesInvolved" }); } }

	// sets by classification
	public TextureSet<HappinessClassification> filterButtons_happiness { get { return GetSet("filterButtons_happiness", (HappinessClassification[])Enum.GetValues(typeof(HappinessClassification))); } }
	public TextureSet<LandingCapacityClassification> filterButtons_landing { get { return GetSet("filterButtons_landing", (LandingCapacityClassification[])Enum.GetValues(typeof(LandingCapacityClassification))); } }
	public TextureSet<MaintenanceClassification> filterButtons_maintenance { get { return GetSet("filterButtons_maintenance", (MaintenanceClassification[])Enum.GetValues(typeof(MaintenanceClassification))); } }
	public TextureSet<PopularityClassification> filterButtons_popularity { get { return GetSet("filterButtons_popularity", (PopularityClassification[])Enum.GetValues(typeof(PopularityClassification))); } }
	public TextureSet<HappinessClassification> happinessIcons { get { return GetSet("happinessIcons", (HappinessClassification[])Enum.GetValues(typeof(HappinessClassification))); } }
	public TextureSet<DistanceClassification> haulIcons { get { return GetSet("haulIcons", (DistanceClassification[])Enum.GetValues(typeof(DistanceClassification))); } }
	public TextureSet<LandingCapacityClassification> landingIcons { get { return GetSet("landingIcons", (LandingCapacityClassification[])Enum.GetValues(typeof(LandingCapacityClassification))); } }
	/// <summary>
	/// The _buff sets are all keyed by UpgradeClassification; separate set names keep their cache
	/// entries and texture keys apart from the base icon sets.
	/// </summary>
	public TextureSet<UpgradeClassification> landingIcons_buff { get { return GetSet("landingIcons_buff", (UpgradeClassification[])Enum.GetValues(typeof(UpgradeClassification))); } }
	public TextureSet<LuxuryClassification> luxuryIcons { get { return GetSet("luxuryIcons", (LuxuryClassification[])Enum.GetValues(typeof(LuxuryClassification))); } }
	public TextureSet<UpgradeClassification> luxuryIcons_buff { get { return GetSet("luxuryIcons_buff", (UpgradeClassification[])Enum.GetValues(typeof(UpgradeClassification))); } }
	public TextureSet<MaintenanceClassification> maintenanceIcons { get { return GetSet("maintenanceIcons", (MaintenanceClassification[])Enum.GetValues(typeof(MaintenanceClassification))); } }
	public TextureSet<MoneyMakingClassification> moneyMakerIcons { get { return GetSet("moneyMakerIcons", (MoneyMakingClassification[])Enum.GetValues(typeof(MoneyMakingClassification))); } }
	public TextureSet<PopularityClassification> popularityIcons { get { return GetSet("popularityIcons", (PopularityClassification[])Enum.GetValues(typeof(PopularityClassification))); } }
	public TextureSet<UpgradeClassification> popularityIcons_buff { get { return GetSet("popularityIcons_buff", (UpgradeClassification[])Enum.GetValues(typeof(UpgradeClassification))); } }
	public TextureSet<HealthClassification> repairIcons { get { return GetSet("repairIcons", (HealthClassification[])Enum.GetValues(typeof(HealthClassification))); } }
	public TextureSet<UpgradeClassification> repairIcons_buff { get { return GetSet("repairIcons_buff", (UpgradeClassification[])Enum.GetValues(typeof(UpgradeClassification))); } }
	public TextureSet<SpeedClassification> speedIcons { get { return GetSet("speedIcons", (SpeedClassification[])Enum.GetValues(typeof(SpeedClassification))); } }

	// ice on an airplane, from 0 (none) to iceLevelCount - 1
	public TextureSet<int> iceLevelIcons
	{
		get
		{
			// iceLevelCount is read only on the first access, because later accesses return the
			// cached set: with 5, the items are 0 to 4. Changing the field later leaves Count as
			// it was. A negative count makes the array creation throw OverflowException.
			int[] levels = new int[iceLevelCount];
			for (int i = 0; i < levels.Length; i++)
			{
				levels[i] = i;
			}
			return GetSet("iceLevelIcons", levels);
		}
	}

	/// <summary>
	/// 	The card picture of an airplane type ("Graphic_Airplane_" + key), the unused variant for airplanes that are
	/// 	not in service; the generic card picture when there is none.
	/// </summary>
	public Texture2D GetAirplaneCardGraphic(string airplaneKey, AirplaneState state)
	{
		// A null or empty key skips both lookups and returns the generic card picture.
		if (!string.IsNullOrEmpty(airplaneKey))
		{
			string key = "Graphic_Airplane_" + airplaneKey;
			// The unused variant is used only when the state is unused and the loader has that
			// key. For an unused airplane whose type has no _unused texture, the base picture is
			// checked next.
			if (state == AirplaneState.unused && textureLibrary.ContainsPathKey(key + "_unused"))
			{
				return textureLibrary[key + "_unused"];
			}
			// Reached for airplanes in any state other than unused, and for unused airplanes whose
			// type has no unused variant.
			if (textureLibrary.ContainsPathKey(key))
			{
				return textureLibrary[key];
			}
		}
		// Also reached when the airplane type has no picture of its own at all.
		return cardGraphic_Generic_default;
	}

	/// <summary>
	/// 	The card picture of a building type ("Graphic_Building_" + type); the generic card picture when there is none.
	/// </summary>
	public Texture2D GetBuildingCardGraphic(AirportEntityType buildingType)
	{
		// The enum value's name is appended, so the key is Graphic_Building_ followed by that
		// name.
		string key = "Graphic_Building_" + buildingType;
		if (textureLibrary.ContainsPathKey(key))
		{
			return textureLibrary[key];
		}
		return cardGraphic_Generic_default;
	}

	/// <summary>
	/// The first call for a name fixes that set's keys; keys passed in later calls for the same
	/// name are ignored.
	/// </summary>
	private TextureSet<TKey> GetSet<TKey>(string name, IEnumerable<TKey> keys)
	{
		object set;
		// Sets are looked up by name only. If one name were ever used with two different TKey
		// types, the cast at the return would throw InvalidCastException.
		if (!sets.TryGetValue(name, out set))
		{
			set = new TextureSet<TKey>(this, name, keys);
			// Add is used rather than the indexer, and it cannot fail on a duplicate because the
			// name was just found missing.
			sets.Add(name, set);
		}
		// The stored value was created as TextureSet<TKey> for this name, so the cast succeeds as
		// long as the name keeps its original TKey.
		return (TextureSet<TKey>)set;
	}
}
