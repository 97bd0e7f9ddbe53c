using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

/**
 * The GameScene: the globe ("world layer") and the airport ("layer 2") with the HUD. AMCore and its groups find
 * these objects by type, the prefab pools by name, the rest by the names the code looks for.
 * Game data the inspector held ships as XML in Resources/Data (SharedInfoLibrary, AEStoreLibrary, WorldData).
**/
public static partial class GameStart
{
	// the areas of the airport layer, each with a main slot and upgrade slots (terminals also have gate slots)
	static readonly string[] AirportAreas = { "area_runway_1", "area_runway_2", "area_terminal_1", "area_terminal_2", "area_atc",
		"area_maintenance_hangar", "area_parking_lot", "area_commercial_center", "area_service_center", "area_security_center",
		"area_fire_station", "area_transit_center", "area_large_1", "area_small_1", "area_small_2" };

	static void BuildGameScene()
	{
		// AMCore locates this scene's objects anew; the objects of the scenes kept loaded (GRPCore's services) stay as they are
		AMCore.SetDirty();
		HashSet<MonoBehaviour> kept = new HashSet<MonoBehaviour>(Object.FindObjectsOfType<MonoBehaviour>());

		// camera: the world camera flies around the globe, the airport camera over the airport
		Camera camera = Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = GlobeHelper.GetLongLatPosition(40f, 10f).normalized * 250f; // above Europe, looking at the globe
		camera.transform.rotation = Quaternion.LookRotation(-camera.transform.position);
		camera.gameObject.AddComponent<AudioListener>();
		camera.gameObject.AddComponent<WorldCameraController>().DebugGestures = false; // no gesture debug window
		camera.gameObject.AddComponent<AirportCameraController>().SlotsLayerMask = LayerMask.GetMask("Slots");
		camera.gameObject.AddComponent<WeatherShaderManager>();

		// world layer: the globe (land and water, on the Earth layer the taps hit), its atmosphere, vegetation and airports
		GameObject world = Child("WorldLayer");
		GameObject globe = Child("Globe", world.transform);
		globe.layer = LayerMask.NameToLayer("Earth");
		globe.AddComponent<SphereCollider>().radius = 100f;
		Mesh(Child("land", globe.transform));
		Mesh(Child("water", globe.transform));
		Child("earthVegetatie", world.transform);
		Child("AirportComponents", world.transform);
		AtmosphereController atmosphere = Add<AtmosphereController>("Atmosphere", world.transform);
		Set(atmosphere, "earth", globe.transform);
		Set(atmosphere, "spacePlaneTransform", Mesh(Child("SpacePlane", atmosphere.transform)).transform);
		Set(atmosphere, "hoverPlaneTransform", Mesh(Child("HoverPlane", atmosphere.transform)).transform);
		DayNightManager dayNight = Add<DayNightManager>("DayNight", world.transform);
		dayNight.sun = Child("Sun", dayNight.transform).transform;
		dayNight.moon = Child("Moon", dayNight.transform).transform;
		dayNight.spaceDust = Child("SpaceDust", dayNight.transform).transform;
		camera.GetComponent<WorldCameraController>().cameraFarClippingTarget = globe.transform;
		GameObject misc = Child("Misc"); // the world airplanes

		// airport layer: the airport with its areas and slots, its ground traffic and scenery
		GameObject airportLayer = Child("AirportLayer");
		Airport airport = Add<Airport>("Airport", airportLayer.transform);
		airport.gameObject.AddComponent<AStarManager>();
		for (int i = 0; i < AirportAreas.Length; i++)
		{
			GameObject area = Child(AirportAreas[i], airport.transform);
			area.transform.localPosition = new Vector3((i % 5 - 2) * 400f, 0f, (i / 5 - 1) * 400f);
			List<string> slots = new List<string> { "slot_main", "slot_upgrade_1", "slot_upgrade_2", "slot_upgrade_3" };
			if (AirportAreas[i].StartsWith(Area.AREA_TYPE_TERMINAL))
				slots.AddRange(new[] { "slot_gate_1", "slot_gate_2" });
			for (int j = 0; j < slots.Count; j++)
			{
				GameObject slot = Child(slots[j], area.transform);
				slot.transform.localPosition = j == 0 ? Vector3.zero : new Vector3((j % 2 == 0 ? 1 : -1) * 120f, 0f, (j - 3) * 60f);
				GameObject view = Child("view", slot.transform);
				view.transform.localPosition = Vector3.zero;
				view.layer = LayerMask.NameToLayer("Slots");
				view.AddComponent<BoxCollider>().size = new Vector3(100f, 10f, 100f);
				view.SetActive(false);
			}
		}
		ModularAirportManager environments = Add<ModularAirportManager>("ModularAirportManager", airportLayer.transform);
		// the ground life: people are the drone manager's particles (emitted by the manager alone), cars the vehicle pool's prefabs
		L2DroneManager drones = Add<ParticleSystem>("L2DroneManager", airportLayer.transform).gameObject.AddComponent<L2DroneManager>();
		drones.GetComponent<ParticleSystem>().enableEmission = false;
		drones.cars = Enumerable.Range(1, 10).Select(i => Prefab("l2_vehicles/l2_Car" + i)).ToArray();
		// their paths: L2DroneNodes kept in the L2NodeLibrary as their data, as the editor baked them (the nodes go on Start). A road in
		// front of the terminal area, cars coming in at its entry door and leaving at its exit; at each terminal and gate a door people
		// come out of and go into, and a public node before it, joined to the public nodes in reach (the terminal's gates)
		L2NodeLibrary library = Add<L2NodeLibrary>("L2NodeLibrary", airportLayer.transform);
		L2DroneNode roadExit = DroneNode(library.transform, new Vector3(800f, 0f, -640f), true);
		L2DroneNode roadMiddle = DroneNode(library.transform, new Vector3(200f, 0f, -640f), false, roadExit);
		L2DroneNode roadEntry = DroneNode(library.transform, new Vector3(-400f, 0f, -640f), true, roadMiddle);
		roadExit.exitOnly = true;
		foreach (L2DroneNode road in new[] { roadEntry, roadMiddle, roadExit })
			road.carNode = true;
		foreach (string type in new[] { "terminalOld", "terminalModern", "terminalGateOld", "terminalGateModern" })
		{
			Transform building = Child(type, library.transform).transform; // the building's own place
			L2DroneNode door = DroneNode(building, new Vector3(0f, 0f, -40f), true);
			door.nodes.Add(DroneNode(building, new Vector3(0f, 0f, -80f), false, door));
			door.nodes[0].publicNode = true;
			door.nodes[0].searchRange = 250f;
		}
		List<int> nodeIDs = new List<int>();
		L2DroneNode[] nodes = library.GetComponentsInChildren<L2DroneNode>();
		foreach (L2DroneNode node in nodes)
			node.data = new L2DroneNodeData(node, nodeIDs);
		foreach (L2DroneNode node in nodes)
		{
			node.data.TransferData();
			if (node.carNode)
				library.airportNodes.Add(node.data);
			else
			{
				node.data.entityType = (AirportEntityType)Enum.Parse(typeof(AirportEntityType), node.transform.parent.name);
				library.airportEntityNodeList.Add(node.data);
			}
		}
		// the scenery each airport gets and the ground of each era, spawned by the ModularAirportManager (templates kept hidden)
		Transform templates = Child("EnvironmentTemplates", environments.transform).transform;
		environments.sceneryEnvironment = Child("Scenery", templates).transform;
		foreach (Era era in Enum.GetValues(typeof(Era)))
			environments.EraInformation.Add(new ModularAirportEraPairData { era = era, airportGround = Child("AirportGround_" + era, templates).transform });
		templates.gameObject.SetActive(false);
		// the ground traffic's A* grid (40-unit cells over the airport), the point of each slot planes taxi to, and the
		// walkable zones: the taxiway between the first two rows, the aprons of the first row (runways, terminals) and the hangar's
		AStarManager ground = airport.GetComponent<AStarManager>();
		ground.cellSize = 40f;
		ground.numCols = 60;
		ground.numRows = 30;
		foreach (Transform slot in airport.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("slot")).ToList())
			Child("dummy_grid", slot).transform.localPosition = Vector3.zero;
		Transform walkable = Child("WalkableZones", airportLayer.transform).transform;
		List<Vector4> zones = new List<Vector4> { new Vector4(0f, -200f, 2000f, 80f), new Vector4(-800f, 0f, 320f, 320f) }; // center x, z, size x, z
		for (int i = 0; i < 5; i++)
			zones.Add(new Vector4((i - 2) * 400f, -400f, 320f, 320f));
		foreach (Vector4 zone in zones)
		{
			GameObject taxiway = GameObject.CreatePrimitive(PrimitiveType.Cube);
			Object.DestroyImmediate(taxiway.GetComponent<Collider>());
			taxiway.name = "Taxiway";
			taxiway.tag = "walkableArea";
			taxiway.transform.parent = walkable;
			taxiway.transform.position = new Vector3(zone.x, 0f, zone.y);
			taxiway.transform.localScale = new Vector3(zone.z, 1f, zone.w);
		}
		// the runways' prefabs (blank art) with the points planes land from and to, and take off from and to, along the runway
		foreach (AirportEntityType runwayType in Enum.GetValues(typeof(AirportEntityType)).Cast<AirportEntityType>().Where(t => t.ToString().StartsWith("runway")))
		{
			GameObject runway = Resources.Load("Prefabs/l2_airport_buildings/l2_building_" + runwayType) as GameObject; // as the pool loads it
			if (runway.transform.FindChild("dummy_runway_start") != null)
				continue;
			Child("dummy_runway_start_land", runway.transform).transform.localPosition = new Vector3(-400f, 150f, 0f);
			Child("dummy_runway_end", runway.transform).transform.localPosition = new Vector3(140f, 0f, 0f);
			Child("dummy_runway_start", runway.transform).transform.localPosition = new Vector3(-140f, 0f, 0f);
			Child("dummy_runway_end_depart", runway.transform).transform.localPosition = new Vector3(400f, 150f, 0f);
		}
		Add<LogWindow>("LogWindow", airportLayer.transform); // the airport's warnings

		// managers
		Transform managers = Child("Managers").transform;
		WorldData worldData = Add<WorldData>("WorldData", managers);
		Fill(worldData, "Data/WorldData");
		int id = 0;
		foreach (WorldObject wo in worldData.GetAllWorldObjects())
			wo.SetID(id++);
		Add<GameTimer>("GameTimer", managers);
		Add<InventoryData>("InventoryData", managers);
		Add<WorldPopulator>("WorldPopulator", managers);
		Add<AirportPopulator>("AirportPopulator", managers);
		GameLayerManager layers = Add<GameLayerManager>("GameLayerManager", managers);
		Set(layers, "WorldLayerObjectsToHide", new[] { world, misc });
		Set(layers, "AirportLayerObjectsToHide", new[] { airportLayer });
		Add<WorldInputManager>("WorldInputManager", managers);
		Add<HudManager>("HudManager", managers);
		Add<RouteWizard>("RouteWizard", managers);
		Add<WeatherManager>("WeatherManager", managers);
		Add<ObjectiveManager>("ObjectiveManager", managers);
		Add<ObjectiveInterface>("ObjectiveInterface", managers);
		Add<HistoryManager>("HistoryManager", managers).keepHistory = true; // the flight history the statistics read
		Add<Autoplay>("Autoplay", managers); // the debug autoplayer, idle unless DebugMaster.AutoplayerEnabled
		Add<SufferingRewardManager>("SufferingRewardManager", managers);
		Add<ShaderManager>("ShaderManager", managers);
		Add<FlyAirplane>("FlyAirplane", managers);
		// the minigame's prefabs (blank art): the stunt ring with its ring (the animations it plays as it comes near and as it is
		// flown through) and the sky dome, whose second and third materials scroll (loaded as the minigame loads them)
		GameObject stuntRing = Resources.Load("Prefabs/misc/StuntRing") as GameObject;
		if (stuntRing.GetComponent<FlyAirplaneRing>() == null)
		{
			stuntRing.AddComponent<FlyAirplaneRing>();
			Animation ringAnimation = Mesh(Child("flight_ring", stuntRing.transform)).AddComponent<Animation>();
			ringAnimation.AddClip(new AnimationClip { length = 1f }, "init");
			ringAnimation.AddClip(new AnimationClip { length = 1f }, "end");
		}
		GameObject minigameSky = Resources.Load("Prefabs/misc/MinigameAtmospherePlane") as GameObject;
		if (minigameSky.transform.FindChild("minigame_sky") == null)
			Mesh(Child("minigame_sky", minigameSky.transform)).GetComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };

		// controllers
		Transform controllers = Child("Controllers").transform;
		Add<AirportsController>("AirportsController", controllers);
		Add<AirportEntityController>("AirportEntityController", controllers);
		Add<AirplanesController>("AirplanesController", controllers);
		Add<PassengersController>("PassengersController", controllers);
		Add<WorldAudioController>("WorldAudioController", controllers);
		Add<AirportAudioController>("AirportAudioController", controllers);

		// libraries: the game data, effects, GUI textures and the prefab pools (named as the code finds them)
		Transform libraries = Child("Libraries").transform;
		Fill(Add<SharedInfoLibrary>("SharedInfoLibrary", libraries), "Data/SharedInfoLibrary");
		Add<FXLibrary>("FXLibrary", libraries);
		Add<WorldEventLibrary>("WorldEventLibrary", libraries);
		Add<AirportGUILibrary>("AirportGUILibrary", libraries);
		Pool("WorldAirplanePool", "Prefabs/Airplanes/WorldAirplanes", libraries);
		Pool("AirportAirplanePool", "Prefabs/Airplanes/AirportAirplanes", libraries);
		Pool("AirportVehiclePool", "Prefabs/l2_vehicles", libraries);
		Pool("AirportEntitiePool", "Prefabs/l2_airport_buildings", libraries);
		Pool("StoreAirplanePool", "Prefabs/Airplanes/StoreAirplanes", libraries);
		Pool("StoreMiscPool", "Prefabs/Shop 2.0", libraries);

		// settings
		Transform settings = Child("Settings").transform;
		Add<WaveGeneratorSettings>("WaveGeneratorSettings", settings);
		Add<FinancialSettings>("FinancialSettings", settings);
		Add<PassengerStateSettings>("PassengerStateSettings", settings);
		Add<AirplaneStateSettings>("AirplaneStateSettings", settings).cruisingSpeedClassifications = new[] { 250f, 400f, 600f, 850f, 1100f };
		Add<HumanActivitySettings>("HumanActivitySettings", settings);
		Add<GameStatsSettings>("GameStatsSettings", settings);

		// store: the catalogue, the templates and the 3D viewer of the store items (its emitters, snap points, camera and decors)
		Transform store = Child("Store").transform;
		GameObject storeLibrary = Child("AEStoreLibrary", store);
		storeLibrary.SetActive(false); // the catalogue is set before Awake, which links its items to the shared info
		Fill(storeLibrary.AddComponent<AEStoreLibrary>(), "Data/AEStoreLibrary");
		storeLibrary.SetActive(true);
		Add<StoreTemplateHelper>("StoreTemplateHelper", store);
		RenderToTextureViewer viewer = Add<RenderToTextureViewer>("RenderToTextureViewer", store);
		Transform emitters = Child("ParticleEmitters", viewer.transform).transform;
		Add<ParticleSystem>("SellItemParticleEmitter", emitters);
		Add<ParticleSystem>("BuyItemParticleEmitter", emitters);
		Child("SnapPointAir", viewer.transform);
		Child("SnapPointFloor", viewer.transform);
		Add<Camera>("RenderToTextureCamera", viewer.transform);
		Transform decors = Child("Decors", viewer.transform).transform;
		foreach (string decor in new[] { "AirplaneDefault", "AirplaneUnlocked", "BuildingDefault", "BuildingUnlocked", "AirportsForSale", "AirportsSold", "MiscDefault" })
			Child("Decor_" + decor, decors);

		// world events
		Transform worldEvents = Child("WorldEvents").transform;
		Add<WorldEventManager>("WorldEventManager", worldEvents);
		Add<SuckAirportVisualizer>("SuckAirportVisualizer", worldEvents);
		Add<SuckAirplaneVisualizer>("SuckAirplaneVisualizer", worldEvents);
		Add<HurricaneCountermeasureManager>("HurricaneCountermeasureManager"); // a singleton kept across scenes, on its own

		// visualizers of the world layer
		Transform visualizers = Child("Visualizers").transform;
		Add<WorldAirportIcons>("WorldAirportIcons", visualizers);
		PassengerConnectionVisualizer connections = Add<ParticleSystem>("PassengerConnectionVisualizer", visualizers).gameObject.AddComponent<PassengerConnectionVisualizer>();
		connections.EarthLayerMask = LayerMask.GetMask("Earth");
		connections.GetComponent<ParticleSystemRenderer>().material = new Material(Shader.Find("Particles/Additive")); // the particles of added and removed routes
		connections.SpriteSheet = new PassengerSpriteSheetData { texture = Resources.Load("Art/PassengerDoodles", typeof(Texture2D)) as Texture2D };
		foreach (GateHappinessClassification happiness in Enum.GetValues(typeof(GateHappinessClassification)))
			foreach (GateActivityClassification activity in Enum.GetValues(typeof(GateActivityClassification)))
				connections.SpriteSheet.rows.Add(new DoodleSpriteRowdata { happiness = happiness, activity = activity, rowIndex = connections.SpriteSheet.rows.Count });
		Add<PassengerBoosterVisualizer>("PassengerBoosterVisualizer", visualizers);
		Add<AirportHighlighter>("AirportHighlighter", visualizers);
		Add<GlobeVisualStateHandler>("GlobeVisualStateHandler", visualizers);
		Add<WorldActivityNotifier>("WorldActivityNotifier", visualizers);

		// debug views (disabled: their windows would lie over the HUD) and the debug panel's testers
		Transform debug = Child("Debug").transform;
		Add<GameTimeDebugView>("GameTimeDebugView", debug).enabled = false;
		Add<AirplanesDebugView>("AirplanesDebugView", debug).enabled = false;
		Add<PassengersDebugView>("PassengersDebugView", debug).enabled = false;
		Add<HudDebugPanel>("HudDebugPanel", debug);
		Add<AirportInjector>("AirportInjector", debug);
		Add<ConnectionStressTester>("ConnectionStressTester", debug);
		Add<AirplaneStressTester>("AirplaneStressTester", debug);
		Add<PassengerStressTester>("PassengerStressTester", debug); // with the other testers, for the editor's commands

		// the art the inspector held: blank placeholders
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
			if (!kept.Contains(behaviour))
				Placeholders(behaviour);
	}

	// an empty object
	static GameObject Child(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	// a visible surface: a mesh with a material
	static GameObject Mesh(GameObject go)
	{
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		return go;
	}

	// a node of the ground life's paths at this point of its parent, leading to the next nodes
	static L2DroneNode DroneNode(Transform parent, Vector3 localPosition, bool door, params L2DroneNode[] next)
	{
		L2DroneNode node = Add<L2DroneNode>("L2DroneNode", parent);
		node.transform.localPosition = localPosition;
		node.door = door;
		node.nodes.AddRange(next);
		return node;
	}

	// a prefab pool, named as the code finds it, loading its prefabs from resourceLocation
	static void Pool(string name, string resourceLocation, Transform parent)
	{
		Add<PrefabPool>(name, parent).ResourceLocation = resourceLocation;
	}

	// a prefab the inspector held (a blank placeholder)
	static GameObject Prefab(string name)
	{
		return Resources.Load("Prefabs/" + name, typeof(GameObject)) as GameObject;
	}

	// an inspector field the code keeps private
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	// the empty art fields of a component (textures, materials, shaders, sounds, prefabs) get a blank placeholder named after the field
	static void Placeholders(MonoBehaviour behaviour)
	{
		for (Type t = behaviour.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(behaviour) != null)
					continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(behaviour, Prefab(f.Name));
				else if (f.FieldType == typeof(GameObject[]))
					f.SetValue(behaviour, new[] { Prefab(f.Name) });
				else if (typeof(Texture).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Material) || f.FieldType == typeof(Shader) || f.FieldType == typeof(AudioClip))
					f.SetValue(behaviour, Resources.Load("Art/" + f.Name, f.FieldType));
			}
	}

	// The inspector fields of a component, from a Resources XML file: each element under the root is the field of that
	// name, read by an XmlSerializer of the field's own type. World objects bring what the scene held of them: their
	// [Editable] fields and their buildings (the player's state comes from the savegame).
	static void Fill(Component component, string resourcePath)
	{
		TextAsset asset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("GameStart: missing data " + resourcePath);
			return;
		}
		XmlAttributeOverrides sceneHeld = new XmlAttributeOverrides();
		foreach (Type t in typeof(WorldObject).Assembly.GetTypes().Where(t => typeof(WorldObject).IsAssignableFrom(t)))
			foreach (MemberInfo m in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				if ((m is FieldInfo || m is PropertyInfo) && !m.IsDefined(typeof(Editable), false) && m.Name != "Entities" && m.Name != "Terminals" && m.Name != "Gates")
					sceneHeld.Add(t, m.Name, new XmlAttributes { XmlIgnore = true });
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
		{
			FieldInfo field = component.GetType().GetField(e.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			XmlSerializer reader = new XmlSerializer(field.FieldType, sceneHeld, null, new XmlRootAttribute(e.Name), null);
			field.SetValue(component, reader.Deserialize(new XmlNodeReader(e)));
		}
	}
}
