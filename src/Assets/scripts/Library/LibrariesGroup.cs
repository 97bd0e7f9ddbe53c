/*
 * Groups scene components and prefab pools into plain holder classes, so other code reaches each
 * area through one object. Each constructor fills its fields once, mostly through
 * GameObjectHelper.FindHiddenObjectOfType lookups by type, so objects created after construction
 * are not picked up. PrefabPoolsGroup instead picks pools by exact GameObject name, and
 * LibrariesGroup builds its PrefabPoolsGroup and InterfaceGUILibrary with new instead of finding
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JalteVex.RALTAVEL.AMCore {
	public class LibrariesGroup
	{
		/// <summary>
		/// A new pool group is built here, so every LibrariesGroup runs its own pool search at
		/// construction time.
		/// </summary>
		public PrefabPoolsGroup prefabs;
		public SharedInfoLibrary sharedInfo;
		public FXLibrary fx;
		public WorldEventLibrary worldEvents;
		public AirportGUILibrary airportGUI;
		public AEStoreLibrary storeLibrary;
		public InterfaceGUILibrary interfaceGUI;

		public LibrariesGroup()
		{
			prefabs = new PrefabPoolsGroup();
			sharedInfo = GameObjectHelper.FindHiddenObjectOfType<SharedInfoLibrary>();	
			fx = GameObjectHelper.FindHiddenObjectOfType<FXLibrary>();
			worldEvents = GameObjectHelper.FindHiddenObjectOfType<WorldEventLibrary>();
			airportGUI = GameObjectHelper.FindHiddenObjectOfType<AirportGUILibrary>();
			storeLibrary = GameObjectHelper.FindHiddenObjectOfType<AEStoreLibrary>();
			// Apart from prefabs, this is the one member created with new rather than found in the
			// scene.
			interfaceGUI = new InterfaceGUILibrary();
		}
	}

	public class PrefabPoolsGroup
	{
		public PrefabPool worldAirplanePool;
		public PrefabPool airportAirplanePool;
		public PrefabPool airportVehiclePool;
		public PrefabPool airportEntitiePool;
		public PrefabPool storeAirplanePool;
		public PrefabPool storeMiscPool;
		
		public PrefabPoolsGroup()
		{
			// The search runs once and is copied into a List, so each pool below is picked from
			// the same set.
			List<PrefabPool> allPools = new List<PrefabPool>(GameObjectHelper.FindHiddenObjectsOfType<PrefabPool>());
			// Find returns the first pool whose name matches exactly, case included, and null when
			// none does, so a renamed pool object leaves its field null.
			worldAirplanePool = allPools.Find(item => item.name == "WorldAirplanePool");
			airportAirplanePool = allPools.Find(item => item.name == "AirportAirplanePool");
			airportVehiclePool = allPools.Find(item => item.name == "AirportVehiclePool");
			airportEntitiePool = allPools.Find(item => item.name == "AirportEntitiePool");
			storeAirplanePool = allPools.Find(item => item.name == "StoreAirplanePool");
			storeMiscPool = allPools.Find(item => item.name == "StoreMiscPool");		
		}
	}

	public class WorldEventsGroup
	{
		public WorldEventManager manager;
		public SuckAirportVisualizer suckAirportVisualizer;
		public SuckAirplaneVisualizer suckAirplaneVisualizer;
		public HurricaneCountermeasureManager hurricaneCountermeasures;

		/// <summary>
		/// Each field is found by type alone; which object is returned when several exist depends
		/// on GameObjectHelper.
		/// </summary>
		public WorldEventsGroup()
		{
			manager = GameObjectHelper.FindHiddenObjectOfType<WorldEventManager>();
			suckAirportVisualizer = GameObjectHelper.FindHiddenObjectOfType<SuckAirportVisualizer>();
			suckAirplaneVisualizer = GameObjectHelper.FindHiddenObjectOfType<SuckAirplaneVisualizer>();
			hurricaneCountermeasures = GameObjectHelper.FindHiddenObjectOfType<HurricaneCountermeasureManager>();
		}
	}

	public class SettingsGroup
	{
		public WaveGeneratorSettings waveGenerator;
		public FinancialSettings financial;
		public PassengerStateSettings passengerState;
		public AirplaneStateSettings airplaneState;
		public HumanActivitySettings humanActivity;
		public GameStatsSettings gameStats;
		
		/// <summary>
		/// References to the settings components are taken once here, so readers use those same
		/// instances for the life of this group.
		/// </summary>
		public SettingsGroup()
		{
			waveGenerator = GameObjectHelper.FindHiddenObjectOfType<WaveGeneratorSettings>();
			financial = GameObjectHelper.FindHiddenObjectOfType<FinancialSettings>();
			passengerState = GameObjectHelper.FindHiddenObjectOfType<PassengerStateSettings>();
			airplaneState = GameObjectHelper.FindHiddenObjectOfType<AirplaneStateSettings>();
			humanActivity = GameObjectHelper.FindHiddenObjectOfType<HumanActivitySettings>();
			gameStats = GameObjectHelper.FindHiddenObjectOfType<GameStatsSettings>();
		}
	}


	public class VisualizersGroup
	{
		public WorldAirportIcons	worldAirportIcons;
		public PassengerConnectionVisualizer passengerConnections;
		public PassengerBoosterVisualizer passengerBooster;
		public GlobeVisualStateHandler globeStateHandler;
		public AirportHighlighter airportHighlighter;
		public WorldActivityNotifier worldActivityNotifier;
		
		public VisualizersGroup()
		{
			worldAirportIcons = GameObjectHelper.FindHiddenObjectOfType<WorldAirportIcons>();				
			passengerConnections = GameObjectHelper.FindHiddenObjectOfType<PassengerConnectionVisualizer>();
			passengerBooster = GameObjectHelper.FindHiddenObjectOfType<PassengerBoosterVisualizer>();
			airportHighlighter = GameObjectHelper.FindHiddenObjectOfType<AirportHighlighter>();
			globeStateHandler = GameObjectHelper.FindHiddenObjectOfType<GlobeVisualStateHandler>();
			// SetWorldLayerEnabled checks this field for null before use, so code there copes with
			// a lookup that found nothing.
			worldActivityNotifier = GameObjectHelper.FindHiddenObjectOfType<WorldActivityNotifier>();
		}
	}
}
