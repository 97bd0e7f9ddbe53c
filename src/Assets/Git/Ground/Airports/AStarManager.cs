/*
 * Runs ground traffic for one airport: it builds a cell grid for A* pathfinding, marks cells
 * walkable from the bounds of tagged zone objects, and keeps pooled airplane objects in step with
 * the world airplane data. Initialize must run after Awake has found the Airport, and in its own
 * order: the grid first, then the walkable zones that write into it, then the airplanes whose
 * runway and gate assignments call findPath on it. Airplane controller events add, retarget or
 * remove planes as their states change. Each frame, Update places every plane from its state and
 * StatePosition and sets its audio pan and volume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class AStarManager : MonoBehaviour
{
	/// <summary>
	/// When set, Update draws the grid lines every frame and findPath leaves cube markers along
	/// each path it finds.
	/// </summary>
	public bool DrawGridOnUpdate;
	/// <summary>
	/// When set, OnGUI draws a box above each airplane showing its ID, state, progress, gate and
	/// runway.
	/// </summary>
	public bool DrawAirplaneStates;
	/// <summary>
	/// World size of one square cell; every grid-to-world and world-to-grid conversion below scales
	/// by it.
	/// </summary>
	public float cellSize;
	public int numCols;
	public int numRows;
	public string templateWalkableZonesPath = "Prefabs/l2_airport/airport_WalkableZones";
	/// <summary>
	/// World x,z of the grid centre. InitAStarGrid turns it into the corner offsets gridOffsetX and
	/// gridOffsetY.
	/// </summary>
	public Vector2 gridOffset = Vector2.zero;
	
	/// <summary>
	/// World x of the corner of column 0. Cell col spans gridOffsetX + col * cellSize up to one
	/// cellSize further, and its centre adds cellSize / 2.
	/// </summary>
	private float gridOffsetX;
	private float gridOffsetY;
	/// <summary>
	/// Height at which DrawGrid draws its debug lines.
	/// </summary>
	private float gridHeight = 200f;
	private Grid grid;
	private AStar aStar;
	
	private Airport airport;
	/// <summary>
	/// Y used as ground level for every placed or moving airplane. Nothing in this class assigns
	/// it, so it holds 0.
	/// </summary>
	private float airplaneGroundPosition;
	
	public List<L2Airplane> airplanes = new List<L2Airplane>();
	private List<L2Vehicle> vehicles = new List<L2Vehicle>();
	
	private List<GameObject> pathMarkers = new List<GameObject>();
	private Vector2 mouseStartPosition = Vector2.zero;
	
	private List<GameObject> walkableZonesInBuildings = new List<GameObject>();
	/// <summary>
	/// IDs of hangars handed out by getClosestMaintenance since the list was last reset, so the
	/// same hangar is not chosen twice in a row.
	/// </summary>
	private List<int> lastAssignedHangars = new List<int>();
	
	#region events
	private void Awake()
	{
		airport = GetComponent<Airport>();
	}

	private void OnDestroy()
	{
		// Passes false, so the pooled airplanes are not returned from here; only the lists, the A*
		// object and the grid are cleared.
		Dispose(false);
	}
	#endregion

	#region initialization
	/// <summary>
	/// The three steps depend on this order: zones write into the grid, and the airplane
	/// assignments path across it.
	/// </summary>
	public void Initialize(bool spawnAirplanes)
	{
		InitAStarGrid();
		
		InitWalkableZones(templateWalkableZonesPath);
		
		CreateAirplanesAndVehicles(spawnAirplanes);
	}

	private void InitAStarGrid()
	{
		aStar = new AStar();
		
		grid = new Grid(numCols, numRows);
		
		// Centres the grid on gridOffset. With numCols 100, cellSize 10 and gridOffset.x 0,
		// gridOffsetX is -500, so column 0 spans -500 to -490 and column 99 spans 490 to 500.
		gridOffsetX = gridOffset.x - (numCols * cellSize) / 2f;
		gridOffsetY = gridOffset.y - (numRows * cellSize) / 2f;
	}
	#endregion

	#region GUI methods
	private void OnGUI()
	{
		if (DrawAirplaneStates)
		{
			GUI.depth = -10000;
			
			if (airplanes != null && airplanes.Count > 0)
			{
				foreach (var airplane in airplanes)
				{
					Vector2 p = Camera.main.WorldToScreenPoint(airplane.transform.position);
					// Screen points count y from the bottom while GUI rects count it from the top,
					// so y is flipped; the 200 by 100 box is centred over the plane, with its
					// bottom edge at the plane's screen point.
					Rect rect = new Rect(p.x - 100, Screen.height - p.y - 100, 200, 100);
					
					GUI.Box(rect, string.Empty);
					GUILayout.BeginArea(rect);
					
					GUILayout.Label("ID: " + airplane.myAirplaneWO.ID);
					GUILayout.Label("state: " + airplane.myAirplaneWO.State + "\t " + airplane.myAirplaneWO.StatePosition);
					GUILayout.Label("AirplanesNeedsDropoff: " + airplane.myAirplaneWO.AirplanesNeedsDropoff);
					GUILayout.Label("CurrentGateID: " + airplane.myAirplaneWO.CurrentGateID);
					GUILayout.Label("CurrentRunwayID: " + airplane.myAirplaneWO.CurrentRunwayID);
					
					GUILayout.EndArea();
				}
			}
		}
	}
	#endregion
	
	#region Airplanes
	private void OnEnable()
	{
		// Each handler added here is removed again in OnDisable, so a disabled manager gets no
		// airplane events.
		AMCore.Instance.controllers.airplanes.OnAirplaneStateChanged += OnAirplaneStateChanged;
		AMCore.Instance.controllers.airplanes.AfterAirplaneRemoved += OnAirplaneRemoved;
	}

	private void OnDisable()
	{
		// remove references for state
		if (AMCore.Instance.controllers.airplanes != null)
		{
			AMCore.Instance.controllers.airplanes.OnAirplaneStateChanged -= OnAirplaneStateChanged;
			AMCore.Instance.controllers.airplanes.AfterAirplaneRemoved -= OnAirplaneRemoved;
		}
	}

	private void OnAirplaneRemoved(WorldObject sender)
	{
		if (sender is AirplaneWO)
		{
			removeAirplane(sender as AirplaneWO);
		}
	}
	#endregion

	#region walkable zones
	private void InitWalkableZones(string walkableZonePath)
	{
		// create zone walkable round airport
		var go = Instantiate(Resources.Load(walkableZonePath) as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
		
		// read generated data
		walkableZonesInBuildings.Clear();
		// Collects every object in the scene tagged walkableArea, not only those from the template
		// just instantiated.
		walkableZonesInBuildings = new List<GameObject>(GameObject.FindGameObjectsWithTag("walkableArea"));
		
		List<Vector4> walkableAreas = new List<Vector4>();
		foreach (var item in walkableZonesInBuildings)
		{
			// xmin, xmax, ZMin, ZMax
			walkableAreas.Add(new Vector4(item.transform.renderer.bounds.min.x, item.transform.renderer.bounds.max.x, item.transform.renderer.bounds.min.z, item.transform.renderer.bounds.max.z));
		}
		
		// remove the object
		Destroy(go);

		// write to grid		
		for (int col = 0; col < grid.numCols; col++)
		{
			for (int row = 0; row < grid.numRows; row++)
			{
				// Uses the cell's lower corner, not its centre.
				float xPos = gridOffsetX + grid.nodes[col, row].x * cellSize;
				float zPos = gridOffsetY + grid.nodes[col, row].y * cellSize;
				
				foreach (var item in walkableAreas)
				{
					// The lower bounds are widened by one cellSize so a cell whose corner lies
					// just below an area but which reaches into it still counts. With an area from
					// x 0 to 30 and cellSize 10, corners at -10, 0, 10, 20 and 30 pass.
					if ((xPos >= item.x - cellSize)
						&& (xPos <= item.y)
						&& (zPos >= item.z - cellSize)
						&& (zPos <= item.w))
					{
						// Cells are only ever set to true here; a cell that matches no area keeps
						// the walkable value Grid gave it.
						grid.nodes[col, row].walkable = true;
					}
				}
			}
		}
	}
	#endregion
	
	#region create
	private void CreateAirplanesAndVehicles(bool spawnAirplanes)
	{
		List<AirplaneWO> planes = AMCore.Instance.worldData.airplanes;
		AirportWO ap = AMCore.Instance.gameLayerManager.currentAirportWorldObject;
		
		airplanes.Clear();
		lastAssignedHangars.Clear();
		
		if (spawnAirplanes)
		{
			// read airplanes
			foreach (AirplaneWO a in planes)
			{
				// Planes heading here spawn in flight or on the runway. Planes already here spawn
				// at their gate, hangar or on a taxi path, and passing true as the third argument
				// first places them at the fixed spawn point. Planes in any other state, or linked
				// to neither airport, are skipped.
				if (a.CurrentDestinationKey == ap.Key)
				{
					if (a.State == AirplaneState.taxiToMaintenance)
					{
						assignDestinationEntityToPlane(addAirplane(a, true), AirportEntityFunction.maintenance, true);
					}
					else if (a.State == AirplaneState.isLanding)
					{
						// Landing planes are shown and placed at the runway's landing start, while
						// flying and descending planes are added hidden.
						assignRunwayToPlane(addAirplane(a, true), true);
					}
					else if (a.State == AirplaneState.isFlying)
					{
						assignRunwayToPlane(addAirplane(a, false), true);
					}
					else if (a.State == AirplaneState.isDescending)
					{
						assignRunwayToPlane(addAirplane(a, false), true);
					}
					else
					{
						// all other states. do not spawn
					}
				}
				else if (a.CurrentAirportKey == ap.Key)
				{
					if (a.State == AirplaneState.taxiToMaintenance)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.maintenance, true);
					}
					else if (a.State == AirplaneState.atDropOff)
					{
						// The last argument chooses placing the plane at the entity (true, for
						// planes already parked) or pathing to it from its current cell (false,
						// for planes still taxiing).
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.gate, true);
					}
					else if (a.State == AirplaneState.taxiToDropOff)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.gate, false);
					}
					else if (a.State == AirplaneState.taxiToGate)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.gate, false);
					}
					else if (a.State == AirplaneState.atGate)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.gate, true);
					}
					else if (a.State == AirplaneState.atMaintenance)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.maintenance, true);
					}
					else if (a.State == AirplaneState.atDeicing)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.maintenance, true);
					}
					else if (a.State == AirplaneState.taxiToMaintenance)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.maintenance, false);
					}
					else if (a.State == AirplaneState.taxiToDeicing)
					{
						assignDestinationEntityToPlane(addAirplane(a, true, true), AirportEntityFunction.maintenance, false);
					}
					else if (a.State == AirplaneState.taxiToRunway)
					{
						assignRunwayToPlane(addAirplane(a, true, true), false);
					}
					else if (a.State == AirplaneState.isDeparting)
					{
						assignRunwayToPlane(addAirplane(a, true), false);
					}
					else
					{
						// all other states. do not spawn
					}
				}
				else
				{
					// do not spawn for this level
				}
				
			}
		}
	}
	
	private void OnAirplaneStateChanged(AirplaneWO sender, AirplaneState oldState, AirplaneState targetState)
	{
		// Events are ignored unless the airport layer is the one on screen.
		if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
		{
			if (sender.CurrentAirportKey == AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key)
			{
				// airplane which is here now
				var airplaneToChange = AirplaneExistsOnAirport(sender);
				
				if (airplaneToChange != null)
				{
					// activate ground traffic only when near
					
					if (targetState == AirplaneState.taxiToMaintenance)
					{
						assignDestinationEntityToPlane(airplaneToChange, AirportEntityFunction.maintenance, false);
						airplaneToChange.SetVisible(true);
					}
					
					else if (targetState == AirplaneState.taxiToDropOff)
					{
						assignDestinationEntityToPlane(airplaneToChange, AirportEntityFunction.gate, false);
						airplaneToChange.SetVisible(true);
					}
					else if (targetState == AirplaneState.atDropOff || targetState == AirplaneState.atGate)
					{
						assignDestinationEntityToPlane(airplaneToChange, AirportEntityFunction.gate, true);
						airplaneToChange.SetVisible(true);
					}
					else if (targetState == AirplaneState.atDeicing || targetState == AirplaneState.atMaintenance)
					{
						assignDestinationEntityToPlane(airplaneToChange, AirportEntityFunction.maintenance, true);
						airplaneToChange.SetVisible(true);
					}
					else if (targetState == AirplaneState.taxiToGate)
					{
						assignDestinationEntityToPlane(airplaneToChange, AirportEntityFunction.gate, false);
						airplaneToChange.SetVisible(true);
					}
					else if (targetState == AirplaneState.taxiToDeicing || targetState == AirplaneState.taxiToMaintenance)
					{
						assignDestinationEntityToPlane(airplaneToChange, AirportEntityFunction.maintenance, false);
						airplaneToChange.SetVisible(true);
					}
					else if (targetState == AirplaneState.taxiToRunway)
					{
						assignRunwayToPlane(airplaneToChange, false);
						airplaneToChange.SetVisible(true);
					}
					else if (targetState == AirplaneState.isFlying)
					{
						// A plane at this airport that switches to isFlying has left, so it goes
						// back to the pool.
						removeAirplane(sender);
					}
				}
			}
			else if (sender.CurrentDestinationKey == AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key)
			{
				// airplane coming to this airport
				// currently at another airport or in transit to this airport
				var airplaneToChange = AirplaneExistsOnAirport(sender);
				
				// target landing
				if (targetState == AirplaneState.isDescending)
				{
					// An incoming plane may have no object yet, so it is created on demand: hidden
					// while descending, then shown once landing.
					if (airplaneToChange == null) // if not found, create new plane
						airplaneToChange = addAirplane(sender, false);
					
					assignRunwayToPlane(airplaneToChange, true);
					airplaneToChange.SetVisible(false);
				}
				else if (targetState == AirplaneState.isLanding)
				{
					if (airplaneToChange == null) // if not found, create new plane
						airplaneToChange = addAirplane(sender, true);
					
					assignRunwayToPlane(airplaneToChange, true);
					airplaneToChange.SetVisible(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null when a plane with the same ID is already in the list or the pool yields
	/// nothing; the assign methods return early on null, so callers can chain them without checks.
	/// </summary>
	public L2Airplane addAirplane(AirplaneWO airplaneWO, bool show, bool spawnInWalkablePoint = false)
	{
		if (AirplaneExistsOnAirport(airplaneWO) != null)
			return null;
		
		GameObject go = AMCore.Instance.libraries.prefabs.airportAirplanePool.Fetch(airplaneWO.Key, true);
		
		if (go == null)
			return null;
		
		L2Airplane airplane = go.GetComponent<L2Airplane>();
		
		if (airplane == null)
			airplane = go.AddComponent<L2Airplane>();
		
		if (spawnInWalkablePoint)
		{
			// Every plane spawned this way starts at the same fixed world point, and startPosition
			// stores its grid cell.
			go.transform.position = new Vector3(546, airplaneGroundPosition, -468); // temp coords
			
			// get grid point for position
			airplane.startPosition = getTransformGridPoint(go.transform);
		}
		
		// Visibility is set before myAirplaneWO is linked.
		airplane.SetVisible(show);
		
		airplane.myAirplaneWO = airplaneWO;	
		
		airplanes.Add(airplane);
		
		return airplane;
	}
	
	private L2Airplane AirplaneExistsOnAirport(AirplaneWO airplaneWO)
	{
		// Matches by world-object ID, so at most one scene plane is expected per world airplane.
		var plane = airplanes.Find(item => item.myAirplaneWO.ID == airplaneWO.ID);
		if (plane != null)
			return plane;
		
		return null;
	}
	
	public void assignRunwayToPlane(L2Airplane airplane, bool isLanding)
	{
		if (airplane == null)
			return;
		
		// find the entity marked as runway
		AirportEntity randomRunwayEntity = airport.entities.Find(item => item.airportEntityWO.ID == airplane.myAirplaneWO.CurrentRunwayID);
		if (randomRunwayEntity == null)
		{
			if (DebugMaster.LOGS_LEVEL >= 2)
				Debug.LogWarning("TARGET RUNWAY NOT FOUND!!! " + airplane.myAirplaneWO.CurrentRunwayID);
			
			randomRunwayEntity = getRandomEntity(AirportEntityFunction.runway);
		}
		
		if (randomRunwayEntity == null)
			return;
		
		// find start and end point markers
		airplane.currentRunway = randomRunwayEntity.transform;
		
		if (isLanding)
		{
			// Landing uses the landing-start and runway-end child markers. The plane is placed at
			// the start, and startPosition takes the cell of the end, where the roll-out finishes
			// and taxiing would begin.
			airplane.currentRunwayStart = randomRunwayEntity.transform.FindChild("dummy_runway_start_land");
			airplane.currentRunwayEnd = randomRunwayEntity.transform.FindChild("dummy_runway_end");
			
			if (airplane.currentRunwayStart != null)
				airplane.myTransform.position = airplane.currentRunwayStart.position;
			
			airplane.startPosition = getTransformGridPoint(airplane.currentRunwayEnd);
		}
		else
		{
			// Departing uses the other pair of markers and plans a taxi path from the plane's
			// current cell to the runway start; the takeoff roll itself is drawn by
			// handleAirplanes.
			airplane.currentRunwayStart = randomRunwayEntity.transform.FindChild("dummy_runway_start");
			airplane.currentRunwayEnd = randomRunwayEntity.transform.FindChild("dummy_runway_end_depart");
			
			if (airplane.currentRunwayStart != null)
			{
				Vector2 d = getTransformGridPoint(airplane.currentRunwayStart);
				airplane.path = findPath(getTransformGridPoint(airplane.transform), d);
			}
		}
	}

	/// <summary>
	/// useFunction: Maintenance, Gate
	/// </summary>
	public void assignDestinationEntityToPlane(L2Airplane airplane, AirportEntityFunction entityFunction, bool spawnAtEntity = false)
	{
		if (airplane == null)
			return;
		
		AirportEntity targetEntity = null;
		
		if (entityFunction == AirportEntityFunction.gate)
		{
			// A CurrentGateID of -1 means no gate is assigned, so the random fallback below
			// chooses one.
			if (airplane.myAirplaneWO.CurrentGateID != -1)
			{
				targetEntity = airport.entities.Find(item => item.airportEntityWO.ID == airplane.myAirplaneWO.CurrentGateID);
				
				if (targetEntity == null && DebugMaster.LOGS_LEVEL >= 1)
					Debug.LogError("airplane.myAirplaneWO.CurrentGateID could not be found in Entities: " + airplane.myAirplaneWO.CurrentGateID + "!!!");
			}
		}
		else if (entityFunction == AirportEntityFunction.runway)
		{
			// This branch only logs; targetEntity stays null, so a random runway is chosen below.
			AirportEntity targetEntityRunway = airport.entities.Find(item => item.airportEntityWO.ID == airplane.myAirplaneWO.CurrentRunwayID);
			
			if (targetEntityRunway == null && DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError("airplane.myAirplaneWO.CurrentRunwayID could not be found in Entities: " + airplane.myAirplaneWO.CurrentRunwayID + "!!!");
		}
		else if (entityFunction == AirportEntityFunction.maintenance)
		{
			targetEntity = getClosestMaintenance(airplane);
		}
		
		// Every function falls back to a random entity of the same kind when no specific one was
		// found.
		if (targetEntity == null)
			targetEntity = getRandomEntity(entityFunction);

		// The target is the slot's dummy_grid marker, and the parked states in handleAirplanes
		// ease the plane toward it.
		airplane.destinationEntity = getAirportEntityGridDummy(targetEntity);
		
		if (spawnAtEntity == false)
		{
			// If no entity or marker exists, the destination falls back to cell (0,0).
			var dest = getAirportEntityGridPoint(targetEntity);
			airplane.path = findPath(getTransformGridPoint(airplane.transform), dest);
		}
		else
		{
			if (airplane.destinationEntity != null)
			{
				// Placed at ground height but turned to the marker's full rotation.
				airplane.myTransform.position = new Vector3(airplane.destinationEntity.position.x, airplaneGroundPosition, airplane.destinationEntity.position.z);
				airplane.myTransform.rotation = airplane.destinationEntity.rotation;
			}
		}
	}
	#endregion

	#region update
	private void Update()
	{
		handleAirplanes();
		
		if (DrawGridOnUpdate)
			DrawGrid();
	}

	private void handleAirplanes()
	{
		// Capping the step at 0.1 s keeps the dt * 5 easing factors at 0.5 or below, so a long
		// frame cannot overshoot a target.
		float dt = Mathf.Clamp(Time.deltaTime, 0, 0.1f);
		
		// moves along path
		foreach (var plane in airplanes)
		{
			// The position before this frame's move, used further down to find how far the plane
			// moved.
			var pos = plane.transform.position;
			
			if (plane.myAirplaneWO.State == AirplaneState.isFlying)
			{
				plane.SetVisible(false);
				
				if (plane.markedForDeletion)
				{
					removeAirplane(plane.myAirplaneWO);
					// The list has just changed, so the loop stops; planes after this one are
					// skipped until the next frame.
					break;
				}
			}
			else if (plane.myAirplaneWO.State == AirplaneState.isLanding)
			{
				if (plane.currentRunwayStart != null)
				{
					Vector3 startPos = plane.currentRunwayStart.position;
					Vector3 endPos = plane.currentRunwayEnd.position;
					
					// StatePosition is the progress through the current state; here the eased
					// value runs the plane from landing start to runway end.
					float t2 = MathHelper.EaseOutQ(plane.myAirplaneWO.StatePosition, 0f, 1f, 1f);
					
					Vector3 n = Vector3.Lerp(startPos, endPos, t2);
					
					float dipCorrectionGround = 0;
					float dipCorrectionStart = 0.3f; // start dipping earlier
					if (plane.myAirplaneWO.StatePosition > dipCorrectionStart)
						dipCorrectionGround = (plane.myAirplaneWO.StatePosition - dipCorrectionStart) * 300;
					
					n.y -= dipCorrectionGround;
					n.y = Mathf.Clamp(n.y, airplaneGroundPosition, float.MaxValue);
					
					plane.myTransform.position = n;
					
					
					if (plane != null && plane.transform != null && plane.currentRunway != null && plane.currentRunway.parent != null)
					{
						float angleX = plane.currentRunwayEnd.position.x - plane.myTransform.position.x;
						float angleY = plane.currentRunwayEnd.position.z - plane.myTransform.position.z;
						
						// Turns the x,z direction into a yaw where 0 faces +z: a target straight
						// ahead on +z gives atan2 90, so -90 + 90 = 0, and one on +x gives 0 + 90
						// = 90.
						float newRot = -Mathf.Atan2(angleY, angleX) * Mathf.Rad2Deg + 90;
						
						plane.myTransform.rotation = Quaternion.Euler(new Vector3(plane.myTransform.eulerAngles.x, newRot, plane.myTransform.eulerAngles.z));
					}
				}
			}
			else if (plane.myAirplaneWO.State == AirplaneState.isDeparting)
			{
				if (plane.currentRunwayStart != null)
				{
					Vector3 startPos = new Vector3(plane.currentRunwayStart.position.x, airplaneGroundPosition, plane.currentRunwayStart.position.z);
					Vector3 endPos = new Vector3(plane.currentRunwayEnd.position.x, airplaneGroundPosition, plane.currentRunwayEnd.position.z);
					
					// The quintic ease-in keeps the roll slow at first and fast near the end.
					float t2 = MathHelper.EaseInQuint(plane.myAirplaneWO.StatePosition, 0f, 1f, 1f);
					
					Vector3 n = Vector3.Lerp(startPos, endPos, t2);
					
					float startTakeoffDiff = 0.77f;
					if (plane.myAirplaneWO.StatePosition > startTakeoffDiff)
						n.y += (plane.myAirplaneWO.StatePosition - startTakeoffDiff) * 650;
					
					plane.myTransform.position = n;
					
					float angleX = plane.currentRunwayEnd.position.x - plane.myTransform.position.x;
					float angleY = plane.currentRunwayEnd.position.z - plane.myTransform.position.z;
					
					float newRot = -Mathf.Atan2(angleY, angleX) * Mathf.Rad2Deg + 90;
					
					plane.myTransform.rotation = Quaternion.Euler(new Vector3(plane.myTransform.eulerAngles.x, newRot, plane.myTransform.eulerAngles.z));
				}
			}
			else if (plane.myAirplaneWO.State == AirplaneState.atGate
				|| plane.myAirplaneWO.State == AirplaneState.atDropOff
				|| plane.myAirplaneWO.State == AirplaneState.atMaintenance
				|| plane.myAirplaneWO.State == AirplaneState.atDeicing)
			{
				if (plane.destinationEntity != null)
				{
					// Parked planes ease about a quarter to halfway (dt * 5) toward the marker
					// each frame instead of snapping.
					plane.myTransform.position = Vector3.Lerp(plane.myTransform.position, new Vector3(plane.destinationEntity.position.x, airplaneGroundPosition, plane.destinationEntity.position.z), dt * 5);
					plane.myTransform.rotation = Quaternion.Slerp(plane.myTransform.rotation, plane.destinationEntity.rotation, dt * 5);
				}
			}
			else if (plane.myAirplaneWO.State == AirplaneState.taxiToMaintenance
				|| plane.myAirplaneWO.State == AirplaneState.taxiToGate
				|| plane.myAirplaneWO.State == AirplaneState.taxiToMaintenance
				|| plane.myAirplaneWO.State == AirplaneState.taxiToDeicing
				|| plane.myAirplaneWO.State == AirplaneState.taxiToRunway
				|| plane.myAirplaneWO.State == AirplaneState.taxiToDropOff
				)
			{
				if (plane.path != null)
				{
					var listCount = plane.path.Count;
					
					if (listCount > 0)
					{
						// The expression comes out as progress * node count. With 10 nodes and
						// progress 0.42 the index is 4; at progress 1 it equals the count, the
						// check below fails, and the plane stops moving.
						plane.currentPathIndex = (int)(plane.myAirplaneWO.StatePosition * listCount / listCount * listCount);
						
						if (plane.currentPathIndex < listCount)
						{
							// top movement percent
							
							float targetXPos = (cellSize / 2f) + gridOffsetX + plane.path[plane.currentPathIndex].x * cellSize;
							float targetZPos = (cellSize / 2f) + gridOffsetY + plane.path[plane.currentPathIndex].y * cellSize;
							
							Vector3 targetPos = new Vector3(targetXPos, airplaneGroundPosition, targetZPos);
							
							float angleX = targetXPos - plane.myTransform.position.x;
							float angleY = targetZPos - plane.myTransform.position.z;
							
							float newRot = -Mathf.Atan2(angleY, angleX) * Mathf.Rad2Deg + 90;
							
							// The fraction of the way between the previous node and the current
							// one: with progress 0.42 and 10 nodes, 4.2 - 4 = 0.2.
							float st = (plane.myAirplaneWO.StatePosition % listCount) * listCount - plane.currentPathIndex;
							
							// bottom pos
							Vector3 botPos = new Vector3(plane.myTransform.position.x, airplaneGroundPosition, plane.myTransform.position.z);
							
							// At the first node there is no previous node, so the leg starts from
							// the plane's own position.
							if (plane.currentPathIndex > 0)
								botPos = new Vector3((cellSize / 2f) + gridOffsetX + plane.path[plane.currentPathIndex - 1].x * cellSize, airplaneGroundPosition, (cellSize / 2f) + gridOffsetY + plane.path[plane.currentPathIndex - 1].y * cellSize);
							
							Vector3 pp2 = Vector3.Lerp(botPos, targetPos, st);
							// lerp towards new
							plane.myTransform.position += (pp2 - plane.myTransform.position) * 0.5f;
							plane.myTransform.rotation = Quaternion.Slerp(plane.myTransform.rotation, Quaternion.Euler(new Vector3(plane.myTransform.eulerAngles.x, newRot, plane.myTransform.eulerAngles.z)), dt * 7.5f);
						}
					}
				}
			}
			else if (plane.myAirplaneWO.State == AirplaneState.isDescending)
			{
				plane.SetVisible(false);
			}
			
			// AUDIO
			
			// just show audio for close planes
			float maxAudiblePlaneDistance = 750;
			float distance = Vector3.Distance(plane.transform.position, Camera.main.transform.position);
			// Volume falls linearly with camera distance and is then scaled to 10%: at 375 units
			// it is 0.05, and at 750 or more it is 0.
			float volume = 1.0f - Mathf.Clamp(distance / maxAudiblePlaneDistance, 0f, 1f);
			volume *= 0.1f;
			
			Vector3 directionToTarget = (new Vector3(plane.transform.position.x, 1f, plane.transform.position.z) - new Vector3(Camera.main.transform.position.x, 1f, Camera.main.transform.position.z));
			directionToTarget.Normalize();
			// Both points are flattened to one height, so pan comes from the horizontal bearing
			// alone: -1 fully left of the camera, 1 fully right.
			float panDirection = Vector3.Dot(directionToTarget, Camera.main.transform.right);
			panDirection = Mathf.Clamp(panDirection, -1f, 1f);
			
			// Horizontal distance moved this frame. It is eased into easedPitch, which is kept
			// between -2 and 2.
			float awayFromTarget = Vector3.Distance(new Vector3(pos.x, 1f, pos.z), new Vector3(plane.transform.position.x, 1f, plane.transform.position.z));
			
			plane.easedPitch = Mathf.Lerp(plane.easedPitch, awayFromTarget, Time.deltaTime * 5f);
			plane.easedPitch = Mathf.Clamp(plane.easedPitch, -2f, 2.0f);
			
			var as2 = plane.transform.audio;
			if (as2 != null)
			{
				as2.pan = panDirection;
				as2.volume = volume;
			}
		}
	}
	#endregion

	#region path
	public List<Node> findPath(Vector2 origin, Vector2 dest)
	{
		// A start on the goal skips A* and returns just that one node.
		if (origin == dest)
		{
			List<Node> n = new List<Node>();
			n.Add(grid.getNode((int)origin.x, (int)origin.y));
			return n;
		}
		
		grid.setStartNode((int)origin.x, (int)origin.y);
		grid.setEndNode((int)dest.x, (int)dest.y);
		
		// Start and end nodes are stored on the shared grid, so each search replaces the previous
		// endpoints.
		var pathCreated = aStar.findPath(grid, -1);
		
		if (pathCreated)
		{
			if (DrawGridOnUpdate)
			{
				// delete old path markers
				foreach (var item in pathMarkers)
				{
					Destroy(item);
				}
				pathMarkers.Clear();
				
				pathMarkers = new List<GameObject>();
				
				foreach (var node in aStar.path)
				{
					var go1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
					go1.transform.localScale *= 10f;
	
					go1.transform.position = new Vector3((cellSize / 2f) + gridOffsetX + node.x * cellSize, 10f, (cellSize / 2f) + gridOffsetY + node.y * cellSize);
					
					go1.renderer.material.shader = null;
					
					pathMarkers.Add(go1);
				}
			}
			
			// On failure null is returned; planes given a null path skip the taxi step in
			// handleAirplanes and stay where they are.
			return aStar.path;
		}
		else
		{
			if (DebugMaster.LOGS_LEVEL >= 2)
				Debug.LogWarning("NO PATH FOUND");
			
			if (DrawGridOnUpdate)
				Debug.DrawLine(getScreenToWorldCoordinates(origin), getScreenToWorldCoordinates(dest));
		}
		
		return null;
	}
	#endregion
	
	#region coordinates
	/// <summary>
	/// screenCoords to x,y positions based on grid
	/// </summary>
	public Vector3 getScreenToWorldCoordinates(Vector2 screenCoords)
	{
		Vector3 pos = Vector3.zero;
		
		// where does the raycast intersect our plane
		RaycastHit hit;
		
		// Casts only against layer 8 and accepts only a hit on the object named CameraRefPlane;
		// anything else returns Vector3.zero.
		int layerMask = 1 << 8;
		
		// fix to airport layer
		Ray ray = Camera.main.ScreenPointToRay(screenCoords);
		
		if (Physics.Raycast(ray, out hit, 100000, layerMask))
		{
			if (hit.collider.transform.name == "CameraRefPlane")
			{
				pos = hit.point;
			}
		}
		
		return pos;
	}
	
	public Vector2 getAirportEntityGridPoint(AirportEntity ae)
	{
		if (ae == null || ae.mySlot == null)
			return Vector2.zero;
		
		Transform curMarker = ae.mySlot.FindChild("dummy_grid");
		if (curMarker != null)
		{
			// Same rounding and clamping as getTransformGridPoint, applied to the slot's
			// dummy_grid marker. A missing entity, slot or marker gives cell (0,0).
			int curXPos = MathHelper.RoundToInt((curMarker.position.x - gridOffsetX) / cellSize);
			curXPos = Mathf.Clamp(curXPos, 0, numCols - 1);
			
			int curYPos = MathHelper.RoundToInt((curMarker.position.z - gridOffsetY) / cellSize);
			curYPos = Mathf.Clamp(curYPos, 0, numRows - 1);
			
			return new Vector2(curXPos, curYPos);
		}
		
		return Vector2.zero;
	}
	
	public Transform getAirportEntityGridDummy(AirportEntity ae)
	{
		if (ae == null || ae.mySlot == null)
			return null;
		
		Transform curMarker = ae.mySlot.FindChild("dummy_grid");
		if (curMarker != null)
		{
			return curMarker;
		}
		
		return null;
	}
	
	public Vector2 getTransformGridPoint(Transform t)
	{
		if (t == null)
			return Vector2.zero;
		
		// Positions outside the grid are clamped to the edge: with gridOffsetX -500 and cellSize
		// 10, x = -600 gives -10, which clamps to column 0.
		int curXPos = MathHelper.RoundToInt((t.position.x - gridOffsetX) / cellSize);
		curXPos = Mathf.Clamp(curXPos, 0, numCols - 1);
		
		int curYPos = MathHelper.RoundToInt((t.position.z - gridOffsetY) / cellSize);
		curYPos = Mathf.Clamp(curYPos, 0, numRows - 1);
		
		return new Vector2(curXPos, curYPos);
	}

	public Vector2 getRandomWalkablePos()
	{
		if (grid == null)
			return Vector2.zero;
		
		int cols = grid.numCols;
		int rows = grid.numRows;
		
		var rand = new System.Random();
		int count = cols * rows;
		
		// Takes at most cols * rows - 1 random samples, repeats allowed, and returns (0,0) if none
		// hit a walkable cell.
		while (--count > 0)
		{
			int x = rand.Next(cols);
			int z = rand.Next(rows);
			
			if (grid[x, z].walkable)
			{
				return new Vector2(x, z);
			}
		}
		
		return Vector2.zero;
	}

	public AirportEntity getRandomEntity(AirportEntityFunction function)
	{
		// Shuffles a copy, so the airport's own entity order is left alone while the choice among
		// matches stays random.
		List<AirportEntity> temp = new List<AirportEntity>(airport.entities);
		temp.Shuffle();
		
		foreach (var item in temp)
		{
			if (item.airportEntityWO != null && item.airportEntityWO.myData != null
			    && item.airportEntityWO.mySharedInfo.EntityFunction == function)
			{
				return item;
			}
		}
		
		return null;
	}

	public AirportEntity getClosestMaintenance(L2Airplane airplane)
	{
		AirportEntity targetEntity = null;
		
		float minDist = float.MaxValue;
		Vector3 airplanePos = airplane.transform.position;
		
		// all hangars
		List<AirportEntity> hangarEntities = airport.entities.FindAll(item => item.airportEntityWO.mySharedInfo.EntityFunction == AirportEntityFunction.maintenance);
		
		// if all used, clear last used
		if (lastAssignedHangars.Count >= hangarEntities.Count)
			lastAssignedHangars.Clear();
		
		foreach (var hangar in hangarEntities)
		{
			// hangar was used as last one
			if (lastAssignedHangars.Contains(hangar.airportEntityWO.ID))
				continue;
			
			// Squared distance orders hangars the same as true distance without a square root.
			var curDist = (hangar.transform.position - airplanePos).sqrMagnitude;
			
			// test position to plane
			if (curDist < minDist)
			{
				minDist = curDist;
				targetEntity = hangar;
			}
		}
		
		// temp save last target
		if (targetEntity != null)
			lastAssignedHangars.Add(targetEntity.airportEntityWO.ID);
		
		return targetEntity;
	}
	#endregion
	
	#region dispose
	public void Dispose(bool returnObjectsToPool = true)
	{
		walkableZonesInBuildings.Clear();
		
		// Walks every world airplane; removeAirplane ignores those with no object in this scene.
		if (returnObjectsToPool)
		{
			List<AirplaneWO> planes = AMCore.Instance.worldData.airplanes;
			foreach (AirplaneWO a in planes)
			{
				removeAirplane(a);
			}
		}
		
		foreach (var item in vehicles)
		{
			// Vehicles are always returned to the pool, whatever the argument.
			PrefabPool.ReturnToPool(item, true);
		}
		
		vehicles.Clear();
		pathMarkers.Clear();
		airplanes.Clear();
		
		if (aStar != null)
			aStar.Dispose();
		
		aStar = null;
		
		if (grid != null)
			grid.Dispose();
		
		grid = null;
	}
	
	public void removeAirplane(AirplaneWO airplaneWO)
	{
		// Matches by ID, returns the object to the pool and drops it from the list; an unknown
		// plane is ignored.
		var planeToDispose = airplanes.Find(item => item.myAirplaneWO.ID == airplaneWO.ID);
		
		if (planeToDispose != null)
		{
			PrefabPool.ReturnToPool(planeToDispose.gameObject, true);
			airplanes.Remove(planeToDispose);
		}
	}
	#endregion
	
	#region debug methods
	private void DrawGrid()
	{
		if (grid != null && grid.nodes != null)
		{
			Node node;
			Node[,] nodes = grid.nodes;
			
			int numIndexA = nodes.GetLength(0);
			int numIndexB = nodes.GetLength(1);
			
			for (int col = 0; col < numIndexA; col++)
			{
				for (int row = 0; row < numIndexB; row++)
				{
					node = nodes[col, row];
					
					float xPos = gridOffsetX + node.x * cellSize;
					float xPos2 = xPos + cellSize;
					float zPos = gridOffsetY + node.y * cellSize;
					float zPos2 = zPos + cellSize;
					
					Color w = new Color(1f, 1f, 1f, 0.25f);
					
					// Unwalkable cells get a red cross and a fully opaque outline; walkable cells
					// get only a faint outline at 25% alpha.
					if (!node.walkable)
					{
						Debug.DrawLine(new Vector3(xPos, gridHeight, zPos), new Vector3(xPos2, gridHeight, zPos2), Color.red);
						Debug.DrawLine(new Vector3(xPos, gridHeight, zPos2), new Vector3(xPos2, gridHeight, zPos), Color.red);
						w.a = 1f;
					}
					
					Debug.DrawLine(new Vector3(xPos, gridHeight, zPos), new Vector3(xPos2, gridHeight, zPos), w);
					Debug.DrawLine(new Vector3(xPos, gridHeight, zPos2), new Vector3(xPos2, gridHeight, zPos2), w);
					Debug.DrawLine(new Vector3(xPos, gridHeight, zPos), new Vector3(xPos, gridHeight, zPos2), w);
					Debug.DrawLine(new Vector3(xPos2, gridHeight, zPos), new Vector3(xPos2, gridHeight, zPos2), w);
				}
			}
		}
	}
	
	private void HandleTestPath()
	{
		// Each click plans a path from the previous click's cell to this one; the first starts
		// from cell (0,0).
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 pos = getScreenToWorldCoordinates(Input.mousePosition);
			
			// get grid position
			
			int curX = (int)((pos.x - gridOffsetX) / cellSize);
			int curY = (int)((pos.z - gridOffsetY) / cellSize);
			
			findPath(mouseStartPosition, new Vector2(curX, curY));
			
			mouseStartPosition = new Vector2(curX, curY);
		}
	}
	#endregion
}
