/*
 * Moves flying drones, drawn as particles, and cars, drawn as spawned objects, along graphs of
 * nodes around an airport. L2DroneData holds one mover's walk: a segment from lastPos to tarPos
 * that lerpAmount covers from 0 to 1, after which SelectNextNode picks a random neighbour, or sets
 * killMe at a door or a dead end. L2DroneManager builds the graphs, with car nodes at Start and
 * per-building copies as buildings appear. Each Update it spawns on timers, steps particle i with
 * droneData[i] and each car through carDict, then removes killed movers. Leaving the airport layer
 * clears everything, and entering it rescans buildings and pre-spawns cars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Walk state shared by drones and cars; the manager reads the positions, lerpAmount and killMe
/// each frame, and only drones use row.
/// </summary>
public class L2DroneData{
    public L2DroneNodeData lastNode;
    public L2DroneNodeData targetNode;
    public float movementSpeed;
    public float lerpAmount;
    public float lerpIncrement = 1;
	public int row=1;
    public Vector3 lastPos;
    public Vector3 tarPos;
    public bool killMe;
	public float lifeTime = 4;
	public Quaternion targetRotation;
	public bool rotationDone;

    public L2DroneData(L2DroneNodeData spawnNode){
		// Integer Random.Range excludes its maximum, so row is 1 or 2.
		row = Random.Range(1,3);
        movementSpeed = spawnNode.droneSpeed;
        lastNode = spawnNode;
        // Car nodes are placed by localPosition and all other nodes by world position;
        // SelectNextNode uses the same rule for targets.
        if(spawnNode.carNode){
            lastPos = spawnNode.localPosition;
        } else{
            lastPos = spawnNode.position;
        }
        // targetNode is still null here, so SelectNextNode takes its else branch and picks the
        // first target from the spawn node.
        SelectNextNode();  
    }

    /// <summary>
    /// Called when a segment is done (lerpAmount &gt;= 1): the old target becomes the start, and a
    /// new random neighbour becomes the target. lerpAmount restarts at 0.
    /// </summary>
    public void SelectNextNode(){
        // Before the reassignment below, lastNode is the node just left, so keeping it lets the
        // loop further down avoid turning straight back.
        L2DroneNodeData oldNode = lastNode;
        lerpAmount = 0;
        if(targetNode != null){
            lastNode = targetNode;
            lastPos = tarPos;
            // Reaching a door ends the walk; the method returns without picking a new target, and
            // the manager removes the mover on the same frame.
            if(lastNode.door){
                killMe = true;
                return;
            }   
        } else{
            if(lastNode == null){
                return;
            }
            if(lastNode.carNode){
                lastPos = lastNode.localPosition;
            } else{
                lastPos = lastNode.position;
            }
        }

        int randomPick;
        List<L2DroneNodeData> availableNodes = lastNode.nodes;
        // A node with no outgoing links is a dead end, so the mover is killed instead of stalling.
        if(availableNodes.Count == 0){
            killMe = true;
            return;
        }
        randomPick = Random.Range(0,availableNodes.Count);
        targetNode = availableNodes[randomPick];
        // Redraws while the pick is the node just left, but only when there is another choice; a
        // single link back is still taken.
        while(oldNode == targetNode && availableNodes.Count >1){
            randomPick = Random.Range(0,availableNodes.Count);
            targetNode = availableNodes[randomPick];
        }
        Vector3 positionVector = targetNode.localPosition;
        if(!targetNode.carNode){
            positionVector = targetNode.position;
        }

        // Area nodes scatter the target in a square on x and z with y kept; with area 2 at
        // (10,0,5) the target lands in x 8..12, z 3..7.
        if(targetNode.areaNode){
            tarPos = new Vector3(positionVector.x + Random.Range(-targetNode.area, targetNode.area), positionVector.y, positionVector.z + Random.Range(-targetNode.area, targetNode.area));
        } else {
            tarPos = positionVector;
        }
		// LookRotation needs a non-zero direction, so a zero-length segment keeps the previous
		// targetRotation.
		if(tarPos - lastPos != Vector3.zero){
			targetRotation = Quaternion.LookRotation (tarPos - lastPos);
		}

        // The inverse length makes lerpAmount advance at a constant world speed: a 20-unit segment
        // gives 0.05, so at speed 2 it takes 10 seconds at time scale 1.
        lerpIncrement = 1 / Vector3.Distance(lastPos, tarPos);
		rotationDone = false;
    }
}

public class L2DroneManager : MonoBehaviour {
    /// <summary>
    /// Door nodes of buildings that are not exit-only; drones spawn here, and the count also sets
    /// spawn rates and maxDrones.
    /// </summary>
    List<L2DroneNodeData> entryNodes = new List<L2DroneNodeData>();
    List<L2DroneNodeData> carNodes = new List<L2DroneNodeData>();
    /// <summary>
    /// Car nodes that are doors and not exit-only, used as car spawn points in Update.
    /// </summary>
    List<L2DroneNodeData> carEntryNodes = new List<L2DroneNodeData>();
    /// <summary>
    /// Public building nodes, linked to one another across buildings by ScanPublicNodes.
    /// </summary>
    List<L2DroneNodeData> publicNodes = new List<L2DroneNodeData>();
    public int maxDrones = 100;
    public int maxCars = 60;
    ParticleSystem ps;
    /// <summary>
    /// Entry i drives particle i, so SpawnDrone emits one particle and adds one entry together.
    /// </summary>
    List<L2DroneData> droneData = new List<L2DroneData>();
    List<L2DroneData> carData = new List<L2DroneData>();
    Dictionary<GameObject, L2DroneData> carDict = new Dictionary<GameObject, L2DroneData>();
    /// <summary>
    /// The node copies made for each building; used to remove them and to skip buildings already
    /// handled.
    /// </summary>
    Dictionary<AirportEntity, List<L2DroneNodeData>> entityDict = new Dictionary<AirportEntity, List<L2DroneNodeData>>();
    public GameObject[] cars;
    List<GameObject> allCars = new List<GameObject>();
    List<L2DroneData> destroyList = new List<L2DroneData>();
    List<GameObject> carKillList = new List<GameObject>();
	int animRows = 2;
	float animLife = 4;
	int animCycles = 2;

    float spawnTimer;
    float carSpawnTimer;
    public bool DronesEnabled = true;
    /// <summary>
    /// With the defaults this is (4 / 2) / 2 = 1 second.
    /// </summary>
    float animTimePerCycle;
    bool doneDisable = false;
    public float carSpeedMultiplier =10;

    Airport airport;
    L2NodeLibrary library;

	/// <summary>
	/// Set by the creation event and handled on the next Update; 0 means nothing pending.
	/// </summary>
	int newBuildingID;

    bool showIDs;
    /// <summary>
    /// Shared with the coroutine, which reads it before its first yield.
    /// </summary>
    float routineDelay;

	void Start(){
        transform.Translate(0,-100,0);
        library = GameObjectHelper.FindHiddenObjectOfType<L2NodeLibrary>();
		animTimePerCycle = ( animLife  / animRows ) / animCycles;
		ps = GetComponent<ParticleSystem>();
        airport = GameObjectHelper.FindHiddenObjectOfType<Airport>();
        // Only car nodes are taken from the library here, and they are linked only among
        // themselves.
        foreach(L2DroneNodeData item in library.airportNodes){
            if(item.carNode){
                carNodes.Add(item);
                if(item.door && !item.exitOnly){
                    carEntryNodes.Add(item);
                }
            }
        }
        foreach(L2DroneNodeData node in carNodes){
            node.MakeConnections(carNodes);
        }
        // The matching unsubscriptions are in OnDestroy.
        AMCore.Instance.controllers.airportEntities.OnAirportEntityCreated += HandleBuildingSpawn;
        AMCore.Instance.controllers.airportEntities.BeforeAirportEntityRemoved += HandleBuildingDestroy;
        AMCore.Instance.gameLayerManager.OnChangeLayerComplete += HandleLayerChangeComplete;
        AMCore.Instance.gameLayerManager.OnExitGameLayer += HandleLayerChangeStart;
    }

    void OnDestroy () {
        if (AMCore.Instance.controllers.airportEntities != null) {
            AMCore.Instance.controllers.airportEntities.OnAirportEntityCreated -= HandleBuildingSpawn;
            AMCore.Instance.controllers.airportEntities.BeforeAirportEntityRemoved -= HandleBuildingDestroy;
        }
        if (AMCore.Instance.gameLayerManager != null) {
            AMCore.Instance.gameLayerManager.OnChangeLayerComplete -= HandleLayerChangeComplete;
            AMCore.Instance.gameLayerManager.OnExitGameLayer -= HandleLayerChangeStart;
        }

    }
    
    void OnGUI(){
    }
	void Update () {
        if(Input.GetKeyDown(KeyCode.A)){
            showIDs =!showIDs;
        }
        // The creation event only gives a world object, so its AirportEntity is found by ID and
        // handled after a 0.4 second delay.
        if(newBuildingID!=0){
            AirportEntity[] foundEntities = GameObjectHelper.FindHiddenObjectsOfType<AirportEntity>();
            foreach(AirportEntity item in foundEntities){
                if(item.airportEntityWO.ID == newBuildingID){
                    HandleBuildingSpawn(item, .4f);
                    break;
                }
            }
            newBuildingID = 0;
        }
        if(DronesEnabled){
            // More entry nodes make drones spawn faster (each adds 0.035 per frame) and cars
            // slower, since the car increment is divided by that count.
            spawnTimer += Time.deltaTime + 0.035f * entryNodes.Count;
            carSpawnTimer += Time.deltaTime + 0.035f / entryNodes.Count;
            // At TimeScale 2 the threshold is 0.5, so spawning keeps pace with game speed.
            if(spawnTimer >= 1/GameTime.TimeScale){
                int totalPU = GameStatsHelper.GetCurrent_AirportTotalPassengerUnits(AMCore.Instance.gameLayerManager.currentAirportWorldObject);
                // With 10 entry nodes and 90 passenger units: 90/30*10 = 30, so maxDrones = 10 - 2
                // + 30 = 38 and maxCars = 38 / 5 = 7.
                maxDrones = (int)(entryNodes.Count - 2 + Mathf.Clamp(totalPU/30f*entryNodes.Count, 0,150));
                maxCars = maxDrones / 5;
                // The timer resets only on a spawn, so while at the cap it keeps growing and a
                // drone spawns as soon as room opens.
                if(entryNodes.Count > 0 && ps.particleCount < maxDrones){
                    L2DroneNodeData randomNode = entryNodes[Random.Range(0, entryNodes.Count)];
                   SpawnDrone(randomNode);
                    spawnTimer = 0;
                }
            }
            if(carSpawnTimer >= 1/GameTime.TimeScale){
                if(carEntryNodes.Count > 0 && cars.Length > 0 && allCars.Count < maxCars){
                    SpawnCar(carEntryNodes[Random.Range(0, carEntryNodes.Count)]);
                    carSpawnTimer = 0;
                }
            }

            // Particles are copied out, edited and written back with SetParticles below.
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
            int newCount = ps.GetParticles(particles);
            for(int i = 0; i< newCount; i++){
                // Particles without a matching data entry are left as they are.
                if(i >= droneData.Count){
                    continue;
                }
                L2DroneData currentData = droneData[i];
                if(currentData.lastNode == null || currentData.targetNode == null){
                    currentData.killMe = true;
                    particles[i].lifetime = 0;
                    destroyList.Add(currentData);
                    continue;
                }
                // Position is set from the current progress before it advances, so the particle
                // shows this frame's start of the step.
                particles[i].position = Vector3.Lerp(currentData.lastPos, currentData.tarPos, currentData.lerpAmount);
                if(!GameTime.IsPaused){
                    currentData.lerpAmount += currentData.lerpIncrement * Time.deltaTime * currentData.movementSpeed *GameTime.TimeScale;
                    // Keeps the remaining lifetime in a window set by row, so the particle never
                    // expires while walking; with 1-second cycles, row 1 stays between 1.1 and 2
                    // and row 2 between 2.1 and 3, jumping back to 1.9 or 2.9.
                    if(particles[i].lifetime <= animTimePerCycle + animTimePerCycle * (currentData.row-1) +0.1f){
                        particles[i].lifetime = animTimePerCycle + animTimePerCycle * currentData.row - 0.1f;
                    }
                    if(particles[i].lifetime >= animTimePerCycle + animTimePerCycle * currentData.row){
                        particles[i].lifetime = animTimePerCycle + animTimePerCycle * currentData.row - 0.1f;
                    }
                }
                else{
                    // While the game is paused, the frame time is added back so the lifetime does
                    // not run down.
                    particles[i].lifetime +=Time.deltaTime;
                }
                if(currentData.lerpAmount >=1){
                    currentData.SelectNextNode();
                }
                if(currentData.killMe){
					// A zero lifetime removes the particle when the array is written back; its
					// data is dropped after the loop.
					particles[i].lifetime = 0;
                    destroyList.Add(currentData);
                }
            }

            ps.SetParticles(particles, newCount);

            //cars
            foreach(GameObject car in allCars){
                L2DroneData data = carDict[car];
                if(!GameTime.IsPaused){
                    // Cars share drone walking but move carSpeedMultiplier times faster.
                    data.lerpAmount += data.lerpIncrement * Time.deltaTime * data.movementSpeed * carSpeedMultiplier *GameTime.TimeScale;
                }
                car.transform.position = Vector3.Lerp(data.lastPos, data.tarPos, data.lerpAmount);
				
				// Turns at up to 180 degrees per second, scaled by game speed, until the car faces
				// its target within 0.1 degrees.
				if(!data.rotationDone){
					car.transform.rotation = Quaternion.RotateTowards(car.transform.rotation, data.targetRotation,180f*Time.deltaTime*GameTime.TimeScale);
					if(Vector3.Angle (data.tarPos- car.transform.position, car.transform.forward) < 0.1f){
						data.rotationDone = true;
					}
				}
				if(data.lerpAmount >=1){
                    data.SelectNextNode();
                }
                if(data.killMe){
                    carKillList.Add(car);
                }
            }
            // Removal waits until after the loop because allCars cannot change while being
            // enumerated.
            if(carKillList.Count > 0){
                foreach(GameObject kill in carKillList){
                    carData.Remove(carDict[kill]);
                    carDict.Remove(kill);
                    allCars.Remove(kill);
                    GameObject.Destroy(kill);
                }
                carKillList = new List<GameObject>(); 
            }

            if(destroyList.Count >0){
                foreach(L2DroneData item in destroyList){
                    droneData.Remove(item);
                }
                destroyList = new List<L2DroneData>();
            } 
        } else{
            // Runs once per disable; HandleLayerChangeStart resets doneDisable so the next disable
            // cleans up again.
            if(!doneDisable){
                doneDisable =true;
                while(allCars.Count > 0){
                    Destroy(allCars[0]);
                    allCars.RemoveAt(0);
                }
                droneData.Clear();
                carData.Clear();
                allCars.Clear();
                carDict.Clear();
                foreach(GameObject kill in carKillList){
                    carData.Remove(carDict[kill]);
                    carDict.Remove(kill);
                    allCars.Remove(kill);
                    GameObject.Destroy(kill);
                }
                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[0];
                ps.SetParticles(particles, 0); 

            }  
        }
    }
    /// <summary>
    /// Adds nodes for airport entities not yet in entityDict; does nothing if the airport has no
    /// entities.
    /// </summary>
    public void ScanForBuildings(){
        Airport airport = GameObjectHelper.FindHiddenObjectOfType<Airport>();
        List<AirportEntity> entityList =  airport.entities;
        if(entityList.Count == 0){
            return;
        }
        foreach(AirportEntity item in entityList){
            if(!entityDict.ContainsKey(item)){
                HandleBuildingSpawn(item);
            }
        }
    }
    void HandleBuildingSpawn(WorldObject entity){
		newBuildingID = entity.ID;
    }

    /// <summary>
    /// The delay goes through routineDelay, which the coroutine reads right away when started.
    /// </summary>
    public void HandleBuildingSpawn (AirportEntity entity, float delay = 0) {
        routineDelay = delay;
        StartCoroutine("HandleBuildingSpawnRoutine", entity);
    }

    public IEnumerator HandleBuildingSpawnRoutine(AirportEntity entity){
		if(routineDelay > 0){
			yield return new WaitForSeconds(routineDelay);
		}
        AirportEntityType type = entity.airportEntityWO.myData.airportEntityType;

        // Entity types with no node templates get no nodes and are not recorded in entityDict.
        if(library.entityNodes.ContainsKey(type)){
            List<L2DroneNodeData> newList = new List<L2DroneNodeData>();
            foreach(L2DroneNodeData data in library.entityNodes[type]){
                L2DroneNodeData newNode = new L2DroneNodeData(data, entity);
                newList.Add(newNode);
                if(newNode.door && !newNode.exitOnly){
                    entryNodes.Add(newNode);
                }
                if(newNode.publicNode){
                    publicNodes.Add(newNode);
                }
            }
            // Links are made only within this building; public nodes are then linked across
            // buildings by ScanPublicNodes.
            foreach(L2DroneNodeData data in newList){
                data.MakeConnections(newList);
            }
            ScanPublicNodes();
            // Dictionary.Add throws on a key already present; ScanForBuildings checks ContainsKey
            // before calling.
            entityDict.Add(entity, newList);
        }
    }
    /// <summary>
    /// Unregisters a removed building's nodes: doors leave entryNodes, and public nodes leave
    /// publicNodes and every remaining public node's link list.
    /// </summary>
    void HandleBuildingDestroy(WorldObject entity){
        AirportEntityWO newEntity = (AirportEntityWO)entity;
        foreach (KeyValuePair<AirportEntity, List<L2DroneNodeData>> pair in entityDict){
            if(pair.Key.airportEntityWO == newEntity){
                // Walks backwards over the building's own list.
                for(int i = pair.Value.Count -1; i > -1; i--){
                   if(pair.Value[i].door){
                       entryNodes.Remove(pair.Value[i]); 
                   }
                    if(pair.Value[i].publicNode){
                        publicNodes.Remove(pair.Value[i]);
                        foreach(L2DroneNodeData item in publicNodes){
                            if(item.nodes.Contains(pair.Value[i])){
                                item.nodes.Remove(pair.Value[i]);
                            }
                        }
                    }
                }
                entityDict.Remove(pair.Key);
                // Returning right after removing the key stops the foreach, which cannot continue
                // over a changed dictionary.
                return;
            }
        }
    }

    /// <summary>
    /// On entering the airport layer, building nodes are rebuilt and maxCars cars are placed at
    /// once.
    /// </summary>
    void HandleLayerChangeComplete (GameLayerType layerType) {
        if (layerType == GameLayerType.airport) {
            DronesEnabled = true;
            ScanForBuildings();
            ps.Play();
            PreSpawnCars();
        }
    }

    public void PreSpawnCars(){
        int spawned =0;
        int totalPU = GameStatsHelper.GetCurrent_AirportTotalPassengerUnits(AMCore.Instance.gameLayerManager.currentAirportWorldObject);
        maxDrones = (int)(entryNodes.Count - 2 + Mathf.Clamp(totalPU/30f*entryNodes.Count, 0,150));
        maxCars = maxDrones / 5;
        // Cars start on any car node, not only entry nodes, so they begin spread across the
        // network.
        for(int i = maxCars; i > 0; i--){
            SpawnCar(carNodes[Random.Range(0,carNodes.Count)]);
            spawned +=1;
        }
    }
	
    /// <summary>
    /// Only the first exit while enabled clears; the disable branch in Update then runs on the next
    /// frame.
    /// </summary>
    void HandleLayerChangeStart (GameLayerType layerType) {
        if (layerType == GameLayerType.airport) {
            if(DronesEnabled){
                DronesEnabled = false;
                doneDisable = false;
                ClearAll();
            }
        }
    }
    public void ClearAll(){
        foreach(GameObject car in allCars){
            Destroy(car);
        }
        publicNodes.Clear();
        entryNodes.Clear();
        entityDict.Clear();
        carData.Clear();
        droneData.Clear();
        allCars.Clear();
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[0];
        ps.SetParticles(particles, 0);
    }
    /// <summary>
    /// Each pair is checked, with links one-way by each node's own searchRange; the Contains check
    /// stops duplicate links on repeated scans.
    /// </summary>
    void ScanPublicNodes(){
        foreach(L2DroneNodeData node in publicNodes){
            foreach(L2DroneNodeData other in publicNodes){
                if(other != node && Vector3.Distance(node.position, other.position) < node.searchRange && !node.nodes.Contains(other)){
                    node.nodes.Add(other);
                }
            }
        }
    }
    void SpawnDrone(L2DroneNodeData spawnNode){
        // Emitting and adding together keeps droneData aligned with particle order.
        ps.Emit(1);
        L2DroneData newData = new L2DroneData(spawnNode);
        droneData.Add(newData);
    }
    void SpawnCar(L2DroneNodeData spawnNode){
        L2DroneData newData = new L2DroneData(spawnNode);
        int rand = Random.Range(0, cars.Length);
        GameObject po = GameObject.Instantiate(cars[rand], spawnNode.localPosition, Quaternion.identity) as GameObject;
        // The car starts facing its first segment, so the turning in Update starts from that
        // heading.
        po.transform.rotation = Quaternion.LookRotation(newData.tarPos - newData.lastPos);
        carData.Add(newData);
        allCars.Add(po);
        carDict.Add(po, newData);
    }
}
