/*
 * Gives interface code named access to its textures and image names, fetching each texture from a
 * TextureResourceLoader that the constructor finds in the scene. Each Texture2D property performs
 * a fresh keyed lookup through the loader's indexer on every read, so nothing is cached here and
 * whatever the loader returns is handed straight back. The string fields hold only names, and
 * nothing in this class turns them into textures. Some names get
 * DictionaryDeserializer.GetImageSuffix() appended, either once when the instance is built or on
 * every read. That timing decides whether a later change of suffix is seen.
 */
using UnityEngine;

public class InterfaceGUILibrary
{
		/// <summary>
		/// Set once in the constructor and never reassigned. Every texture property dereferences
		/// it, so it must not be null by the time any of them is read.
		/// </summary>
		private TextureResourceLoader textureLibrary;
	
		/// <summary>
		/// Field initializers, including the two GetImageSuffix calls, run before this body. A
		/// TextureResourceLoader must already be active in the scene. If FindObjectOfType finds
		/// none it returns null, and the first texture property read then throws
		/// NullReferenceException. The string fields never touch the loader and stay usable either
		/// way.
		/// </summary>
		public InterfaceGUILibrary()
		{
				// FindObjectOfType returns a UnityEngine.Object, hence the cast. If several
				// loaders exist, whichever one Unity returns is the one used for the whole
				// lifetime of this instance.
				textureLibrary = (TextureResourceLoader)Object.FindObjectOfType(typeof(TextureResourceLoader));
		}
	
		/// <summary>
		/// Both border keys carry no suffix, so they resolve to the same assets whatever suffix is
		/// active.
		/// </summary>
		public Texture2D timeline_border{get{return textureLibrary["border"]; }}
		public Texture2D timeline_border_cheat { get { return textureLibrary["border_cheat"]; } }
		/// <summary>
		/// Holds a name rather than a texture. This field and the string fields below are plain
		/// values that this class never looks up.
		/// </summary>
		[HideInInspector] public string timeline_white_background = "history_text_background";
	/// <summary>
	/// The suffix is read once, while the field initializers run during construction. A suffix
	/// change afterwards does not reach this value, unlike the about_ properties, which call
	/// GetImageSuffix on each read. The @ prefix changes nothing here because the literal contains
	/// no escapes.
	/// </summary>
	[HideInInspector] public string timeline_historical_missing_photo = @"missing_photo" + DictionaryDeserializer.GetImageSuffix();
		/// <summary>
		/// Year fields store just the year digits as the name. A year may also have photo fields,
		/// numbered photo1, photo2 and so on when there are several.
		/// </summary>
		[HideInInspector] public string timeline_historical_1919 = "1919";
		/// <summary>
		/// The photo number is part of the field name only; the stored value is the full image
		/// name, and the two are not derived from each other.
		/// </summary>
		[HideInInspector] public string timeline_historical_1919_photo1 = "1919_Queen-Wilhelminia";
		[HideInInspector] public string timeline_historical_1919_photo2 = "1920_Albert-Plesman";
		[HideInInspector] public string timeline_historical_1920 = "1920";
		[HideInInspector] public string timeline_historical_1920_photo = "1920_mei_-Eerste-RALTAVEL--piloot-bij-de-DH16";
		[HideInInspector] public string timeline_historical_1921 = "1921";
		[HideInInspector] public string timeline_historical_1921_photo = "1921_jan_-opening-ticket-office-leidseplein";
		[HideInInspector] public string timeline_historical_1922 = "1922";
		[HideInInspector] public string timeline_historical_1923 = "1923";
		[HideInInspector] public string timeline_historical_1924 = "1924";
		[HideInInspector] public string timeline_historical_1925 = "1925";
		[HideInInspector] public string timeline_historical_1926 = "1926";
		[HideInInspector] public string timeline_historical_1927 = "1927";
		[HideInInspector] public string timeline_historical_1928 = "1928";
		[HideInInspector] public string timeline_historical_1929 = "1929";
		[HideInInspector] public string timeline_historical_1930 = "1930";
		[HideInInspector] public string timeline_historical_1930_photo = "1930_Josephine-Baker-with-Pilots-duimelaar-and-FrijnsRALTAVEL-520690";
		[HideInInspector] public string timeline_historical_1931 = "1931";
		[HideInInspector] public string timeline_historical_1931_photo = "1931_jan_Departures-board-at-Schiphol";
		[HideInInspector] public string timeline_historical_1932 = "1932";
		[HideInInspector] public string timeline_historical_1933 = "1933";
		[HideInInspector] public string timeline_historical_1934 = "1934";
		[HideInInspector] public string timeline_historical_1934_photo = "1934_vertrek-Snip";
		[HideInInspector] public string timeline_historical_1935 = "1935";
		[HideInInspector] public string timeline_historical_1936 = "1936";
		/// <summary>
		/// These three age names sit among the year entries but carry no year. Field order in the
		/// class has no effect on any value.
		/// </summary>
		[HideInInspector] public string timeline_historical_global_age = "global_age";
		[HideInInspector] public string timeline_historical_jet_age = "jet_age";
		[HideInInspector] public string timeline_historical_modern_age = "modern_age";
		[HideInInspector] public string timeline_historical_1937 = "1937";
		[HideInInspector] public string timeline_historical_1937_photo = "1937_RALTAVEL-53549_Douglas-DC-3-destination-Jakarta";
		[HideInInspector] public string timeline_historical_1938 = "1938";
		[HideInInspector] public string timeline_historical_1938_photo = "1938_jan_Platform-construction-Schiphol--concrete-replaced-grass";
		[HideInInspector] public string timeline_historical_1939 = "1939";
		[HideInInspector] public string timeline_historical_1939_photo = "1939_jan_Air-Traffic-Control-SPL";
		[HideInInspector] public string timeline_historical_1940 = "1940";
		[HideInInspector] public string timeline_historical_1941 = "1941";
		[HideInInspector] public string timeline_historical_1942 = "1942";
		[HideInInspector] public string timeline_historical_1943 = "1943";
		[HideInInspector] public string timeline_historical_1944 = "1944";
		[HideInInspector] public string timeline_historical_1945 = "1945";
		[HideInInspector] public string timeline_historical_1946 = "1946";
		[HideInInspector] public string timeline_historical_1946_photo = "1946_start-of-scheduled--service-between-AMS-NYC_RALTAVEL-4171-NY-1946";
		[HideInInspector] public string timeline_historical_1947 = "1947";
		[HideInInspector] public string timeline_historical_1947_photo = "1947_-RALTAVEL-freight-poster-designed-by-Peiter-van-der-Maade";
		[HideInInspector] public string timeline_historical_1948 = "1948";
		[HideInInspector] public string timeline_historical_1949 = "1949";
		[HideInInspector] public string timeline_historical_1950 = "1950";
		[HideInInspector] public string timeline_historical_1951 = "1951";
		[HideInInspector] public string timeline_historical_1951_photo = "1951_arrival-of-Prins-Bernhard-from-South-AmericaRALTAVEL-601840-PRBernhard";
		/// <summary>
		/// From here to the end of the block the entries are image names with no matching plain
		/// year field beside them.
		/// </summary>
		[HideInInspector] public string timeline_historical_1954_photo = "1954-boarding-a-convair-liner513248";
		[HideInInspector] public string timeline_historical_1955_photo1 = "1955_RALTAVEL-771-3";
		[HideInInspector] public string timeline_historical_1955_photo2 = "1955_RALTAVEL-7698";
		[HideInInspector] public string timeline_historical_1955_photo3 = "1955_RALTAVEL-Solex-1950";
		[HideInInspector] public string timeline_historical_1956_photo1 = "1956_RALTAVEL-609627";
		[HideInInspector] public string timeline_historical_1956_photo2 = "1956_RALTAVEL-position";
		[HideInInspector] public string timeline_historical_1956_photo3 = "1956-RALTAVEL-7110";
		[HideInInspector] public string timeline_historical_1958_photo = "1958_-DC&-over-North-PoleRALTAVEL-Noordpool";
		[HideInInspector] public string timeline_historical_1960_photo = "1960_RALTAVEL-Ingrid-Bergman-1960";
		[HideInInspector] public string timeline_historical_1961_photo = "1961_-a-cow-boarding-a-Douglas-DC-7619351";
		[HideInInspector] public string timeline_historical_1965_photo = "1965_RALTAVEL-gina-Lollobrigida";
		[HideInInspector] public string timeline_historical_1967_photo1 = "1967_Boarding-adouglas-DC8RALTAVEL-999-2";
		[HideInInspector] public string timeline_historical_1967_photo2 = "1967-instappen-DC-8";
		[HideInInspector] public string timeline_historical_1969_photo1 = "1969_RALTAVEL-New-Look";
		[HideInInspector] public string timeline_historical_1969_photo2 = "1969_promo-for-Douglas-DC8-cateringRALTAVEL-catering-DC-8";
		[HideInInspector] public string timeline_historical_1970_photo = "1970_RALTAVEL-uniformsRALTAVEL-MAI9481";
		[HideInInspector] public string timeline_historical_1975_photo = "1975_SchipholRALTAVEL-632189";
		[HideInInspector] public string timeline_historical_1976_photo1 = "1976_-A-flight-Simulator-as-cargo_RALTAVEL-3199-747-c";
		[HideInInspector] public string timeline_historical_1976_photo2 = "1976_DC-9";
		/// <summary>
		/// The field name follows no year pattern, but the value is an ordinary image name like its
		/// neighbours.
		/// </summary>
		[HideInInspector] public string timeline_historical_19__ = "RALTAVEL-Uiver-523175";
		[HideInInspector] public string timeline_historical_1989_photo = "1989_arrival-of-747_400RALTAVEL-89214";


		/// <summary>
		/// Unlock names start here. Most values repeat the field-name tail after timeline_, apart
		/// from the _plus_photo entries.
		/// </summary>
		[HideInInspector] public string timeline_unlock_constellation = "unlock_constellation";
		[HideInInspector] public string timeline_unlock_convair = "unlock_convair";
		[HideInInspector] public string timeline_unlock_fokker_VII = "unlock_fokker_VII";
		[HideInInspector] public string timeline_unlock_fokker_VIII = "unlock_fokker_VIII";
		[HideInInspector] public string timeline_unlock_dch9b = "unlock_dch9b";
		/// <summary>
		/// Each _plus_photo value joins a number and an unlock name with a '+'. The string is
		/// stored whole, and nothing here splits it.
		/// </summary>
		[HideInInspector] public string timeline_unlock_dc2_plus_photo = "1935+unclock_dc2";
		[HideInInspector] public string timeline_unlock_dc6_plus_photo = "1946+unlock_dc6";
		[HideInInspector] public string timeline_unlock_constellation_plus_photo = "1947+unlock_constellation";
		[HideInInspector] public string timeline_unlock_convair_plus_photo = "1948+unlock_convair";
		[HideInInspector] public string timeline_unlock_dc8_plus_photo = "1960+unlock_dc8";
		[HideInInspector] public string timeline_unlock_dc10_plus_photo = "1970+unlock_dc10";
		[HideInInspector] public string timeline_unlock_737 = "unlock_737";
		[HideInInspector] public string timeline_unlock_747 = "unlock_747";
		[HideInInspector] public string timeline_unlock_767 = "unlock_767";
		[HideInInspector] public string timeline_unlock_777 = "unlock_777";
		[HideInInspector] public string timeline_unlock_787 = "unlock_787";
		[HideInInspector] public string timeline_unlock_789 = "unlock_789";
		[HideInInspector] public string timeline_unlock_a310 = "unlock_a310";
		[HideInInspector] public string timeline_unlock_a330 = "unlock_a330";
		[HideInInspector] public string timeline_unlock_dc2 = "unlock_dc2";
		[HideInInspector] public string timeline_unlock_dc6 = "unlock_dc6";
		[HideInInspector] public string timeline_unlock_dc8 = "unlock_dc8";
		[HideInInspector] public string timeline_unlock_dc10 = "unlock_dc10";
		[HideInInspector] public string timeline_unlock_embrear = "unlock_embrear";
		/// <summary>
		/// These six lack the timeline_ prefix, and their values do not mirror their field names,
		/// so match assets by the value, not the name.
		/// </summary>
		[HideInInspector] public string unlock_new_plane = "unlock_new";
		[HideInInspector] public string unlock_new_location = "unlock_city";
		[HideInInspector] public string unlock_new_age_global = "global_age_sticker";
		[HideInInspector] public string unlock_new_age_jet = "jet_age_sticker";
		[HideInInspector] public string unlock_new_age_pioneer = "pioneer_age_sticker";
        [HideInInspector] public string unlock_new_age_modern = "modern_age_sticker";


		/// <summary>
		/// Tutorial textures use two-digit numbered keys rather than descriptive ones, so the link
		/// between each image and its role exists only in these getters. Changing a key changes the
		/// image every reader of that property gets.
		/// </summary>
		public Texture2D tutorial_RALTAVEL_logo { get { return textureLibrary["01"]; } }
		public Texture2D tutorial_advisors { get { return textureLibrary["02"]; } }
		public Texture2D tutorial_1919 { get { return textureLibrary["03"]; } }
		public Texture2D tutorial_RALTAVEL_credits { get { return textureLibrary["04"]; } }
		public Texture2D tutorial_advisors_destination { get { return textureLibrary["05"]; } }
		public Texture2D tutorial_AMS { get { return textureLibrary["06"]; } }
		public Texture2D tutorial_AMS_cursor { get { return textureLibrary["07"]; } }
		public Texture2D tutorial_build_btn{ get { return textureLibrary["08"]; } }
		public Texture2D tutorial_gate { get { return textureLibrary["09"]; } }
		public Texture2D tutorial_buildlist { get { return textureLibrary["10"]; } }
		public Texture2D tutorial_London { get { return textureLibrary["11"]; } }
		public Texture2D tutorial_airplane_icons { get { return textureLibrary["13"]; } }
		public Texture2D tutorial_airplane_btn { get { return textureLibrary["14"]; } }

		/// <summary>
		/// The suffix is fetched on every read, so the about_ textures follow the current
		/// GetImageSuffix value. Different suffixes resolve to different assets, and each suffixed
		/// key must exist in the loader for the property to return its texture.
		/// </summary>
		public Texture2D about_advisor { get { return textureLibrary["about_advisor" + DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_airplane { get { return textureLibrary["about_airplane"+DictionaryDeserializer.GetImageSuffix()]; } }
        public Texture2D about_airplane_list { get { return textureLibrary["about_airplane_list"+DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_building { get { return textureLibrary["about_building"+DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_buttons { get { return textureLibrary["about_buttons"+DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_capacity { get { return textureLibrary["about_capacity"+DictionaryDeserializer.GetImageSuffix()]; } }
        public Texture2D about_flightcard { get { return textureLibrary["about_flightcard"+DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_income { get { return textureLibrary["about_income"+DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_interface { get { return textureLibrary["about_interface"+DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_luxury { get { return textureLibrary["about_luxury"+DictionaryDeserializer.GetImageSuffix()]; } }
        public Texture2D about_maintenance { get { return textureLibrary["about_maintenance"+DictionaryDeserializer.GetImageSuffix()]; } }
		/// <summary>
		/// The key starts with switch_help, not about_switch, so renaming the asset means editing
		/// this string rather than following the property name.
		/// </summary>
		public Texture2D about_switch { get { return textureLibrary["switch_help"+DictionaryDeserializer.GetImageSuffix()]; } }
		public Texture2D about_popularity { get { return textureLibrary["about_popularity"+DictionaryDeserializer.GetImageSuffix()]; } }
        public Texture2D about_selling { get { return textureLibrary["about_selling"+DictionaryDeserializer.GetImageSuffix()]; } }
        public Texture2D about_shop { get { return textureLibrary["about_shop"+DictionaryDeserializer.GetImageSuffix()]; } }
		/// <summary>
		/// No suffix is appended here, so one asset serves whatever suffix is active.
		/// </summary>
		public Texture2D about_upgrade { get { return textureLibrary["about_upgrade"]; } }
		/// <summary>
		/// The key begins with an upper-case A and is passed to the loader exactly as written.
		/// </summary>
		public Texture2D about_zooming { get { return textureLibrary["About_zooming"+DictionaryDeserializer.GetImageSuffix()]; } }
		/// <summary>
		/// These four keys carry no suffix. Each property returns the asset under its key string,
		/// so trace assets by the key, not by the property name.
		/// </summary>
		public Texture2D tutorial_connection { get { return textureLibrary["connection_icons"]; } }
		public Texture2D tutorial_airplane_icons_seperate { get { return textureLibrary["building_icons"]; } }
		public Texture2D tutorial_building_icons_seperate { get { return textureLibrary["airplane_icons"]; } }
		public Texture2D tutorial_terminal_upgrade { get { return textureLibrary["terminal_upgrade"]; } }

		/// <summary>
		/// A fixed key with no suffix, read like the tutorial textures above.
		/// </summary>
		public Texture2D tutorial_exit_airport { get { return textureLibrary["Back_layer_one"]; } }

		/// <summary>
		/// Reward-screen keys differ from their property names, so search by the key string when
		/// tracing where an asset comes from.
		/// </summary>
		public Texture2D rewards_screen_background { get { return textureLibrary["temp_reward_transparent_background"]; } }
		public Texture2D rewards_screen_skip_button { get { return textureLibrary["reward_verder_button"]; } }
		public Texture2D era_end_first { get { return textureLibrary["era_end_first"]; } }

		/// <summary>
		/// The reward card keys share a common prefix and differ only in the last segment.
		/// </summary>
		public Texture2D reward_questionmark { get { return textureLibrary["reward_kaart_unknown"]; } }

		public Texture2D reward_shadow { get { return textureLibrary["reward_kaart_schaduw"]; } }
		public Texture2D reward_credits { get { return textureLibrary["reward_kaart_credits"]; } }
		/// <summary>
		/// Comes from the loader like every other texture rather than being generated, so the asset
		/// must exist under this key.
		/// </summary>
		public Texture2D transparent { get { return textureLibrary["reward_kaart_transparent"]; } }


		public Texture2D choice_background { get { return textureLibrary["choice_background"]; } }
		public Texture2D choice_btn { get { return textureLibrary["choice_btn"]; } }
		public Texture2D help_arrow { get { return textureLibrary["help_arrow"]; } }
		public Texture2D advisor_btn_plane { get { return textureLibrary["advisor_hud_plane"]; } }
		public Texture2D advisor_btn_build { get { return textureLibrary["advisor_hud_build"]; } }
		public Texture2D advisor_btn_exclamation { get { return textureLibrary["advisor_uitroepteken"]; } }
		public Texture2D checkbox { get { return textureLibrary["check_background"]; } }
		public Texture2D checkbox_check { get { return textureLibrary["check_vink"]; } }
		/// <summary>
		/// checklist_background_top reads message_top, the same key as both default button
		/// backgrounds at the end of the class, so replacing that asset changes all three.
		/// </summary>
		public Texture2D checklist_background_middle { get { return textureLibrary["main_menu_uitklap_body"]; } }
		public Texture2D checklist_background_bottom { get { return textureLibrary["main_menu_uitklap_bottom"]; } }
        public Texture2D checklist_background_top { get { return textureLibrary["message_top"]; } }



		/// <summary>
		/// Top-bar textures. Each button state, up or down, has its own key, so a caller picks a
		/// state by choosing the property.
		/// </summary>
		public Texture2D top_bg_body { get { return textureLibrary["top_body"]; } }
		public Texture2D top_bg_procent { get { return textureLibrary["top_procent"]; } }
		public Texture2D top_bg_advisor { get { return textureLibrary["top_advisor"]; } }
		public Texture2D top_bg_geld { get { return textureLibrary["top_geld"]; } }
		/// <summary>
		/// top_geld and top_bg_geld resolve to different keys and therefore different assets.
		/// </summary>
		public Texture2D top_geld { get { return textureLibrary["RALTAVEL_credits"]; } }
		public Texture2D top_btn_pause_up { get { return textureLibrary["btn_pause_up"]; } }
		public Texture2D top_btn_pause_down { get { return textureLibrary["btn_pause_down"]; } }
		public Texture2D top_btn_play_up { get { return textureLibrary["btn_play_up"]; } }
		public Texture2D top_btn_play_down { get { return textureLibrary["btn_play_down"]; } }
		public Texture2D top_btn_fastforward_up { get { return textureLibrary["btn_fastforward_up"]; } }
		public Texture2D top_btn_fastforward_down { get { return textureLibrary["btn_fastforward_down"]; } }
		public Texture2D top_btn_shop { get { return textureLibrary["btn_shop"]; } }
		public Texture2D top_btn_expand { get { return textureLibrary["btn_menu_uitklap"]; } }
		/// <summary>
		/// The two crown icons differ only by the _on_dark ending of the key.
		/// </summary>
		public Texture2D top_btn_logo_seperator { get { return textureLibrary["raltavel_kroon_icon"]; } }
		public Texture2D top_btn_logo_dark { get { return textureLibrary["raltavel_kroon_icon_on_dark"]; } }
		public Texture2D seperator_dot { get { return textureLibrary["seperator_dot"]; } }
		public Texture2D top_btn_main_advisor { get { return textureLibrary["main_advisor"]; } }
		/// <summary>
		/// The negative and positive money indicators map to the red and green keys respectively.
		/// </summary>
		public Texture2D money_indicator_bg_negative { get { return textureLibrary["money_lable_red"]; } }
		public Texture2D money_indicator_bg_positive { get { return textureLibrary["money_lable_green"]; } }
		
		


		/// <summary>
		/// Small and big share one key and always return the same texture. Giving them different
		/// assets means changing a key here.
		/// </summary>
		public Texture2D btn_default_bg_small { get { return textureLibrary["message_top"]; } }
		public Texture2D btn_default_bg_big { get { return textureLibrary["message_top"]; } }
		/// <summary>
		/// Like the missing-photo name, this takes the suffix once during construction and keeps it
		/// for the lifetime of the instance.
		/// </summary>
		[HideInInspector] public string done_stamp = "mission_completed" + DictionaryDeserializer.GetImageSuffix();
}
