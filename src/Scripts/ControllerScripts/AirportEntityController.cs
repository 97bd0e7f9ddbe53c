/*
 * Creates, removes and rebuilds the world objects for airport entities, which are generic
 * entities, terminals and gates, and keeps the airport's and terminal's child lists in step with
 * them. Each create method sets the parent keys, calls Init, adds the object to its parent list,
 * clears the airport's entitiesUpToDate flag and then raises OnAirportEntityCreated. Removal
 * routes by type: gates and terminals go to their own methods, and a terminal removes its gates
 * first. Each removal raises BeforeAirportEntityRemoved, detaches the object from its parent,
 * raises AfterAirportEntityRemoved and then calls Dispose. CreateWOFromEntityData picks the create
 * method from the shared info's EntityFunction and attaches the saved data.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AirportEntityController : BaseController {

	/// <summary>
	/// Raised by all three create methods. An entity built from data therefore raises this event
	/// first, before myData is set, and raises OnAirportEntityCreatedFromData afterwards.
	/// </summary>
	public WorldObjectEvent OnAirportEntityCreated;
	public WorldObjectEvent OnAirportEntityCreatedFromData;
    public WorldObjectEvent BeforeAirportEntityRemoved;
    public WorldObjectEvent AfterAirportEntityRemoved;

    /// <summary>
    /// The limits are checked with &gt;=, so with the value 2 a request for a terminal's third gate
    /// returns null.
    /// </summary>
    public int MaxGatesPerTerminal = 2;
    public int MaxTerminalsPerAirport = 8;
	
	#region override functions
	#endregion

	#region public functions
	/// <summary>
	/// Creates new AirportEntityWO.
	/// </summary>
	public AirportEntityWO CreateNewAirportEntityWO(AirportWO parentAirport, int ID = -1)
	{
		AirportEntityWO wo 			= new AirportEntityWO();


		// An ID of -1 keeps whatever ID the new object already has, and any other value overrides
		// it through SetID.
		if(ID != -1)
			wo.SetID(ID);
		
		wo.ParentAirportKey = parentAirport.Key;
		wo.Init();
		
		// add to collection
		parentAirport.Entities.Add(wo);
		// Every add and remove path in this class clears this flag on the airport to mark its
		// entity set as changed.
		parentAirport.entitiesUpToDate = false;

        if (OnAirportEntityCreated != null)
            OnAirportEntityCreated(wo);

        return wo;
	}

	/// <summary>
	/// Removes the AirportEntity.
	/// </summary>
    public void RemoveAirportEntityWO(AirportEntityWO airportEntitiy)
	{
        if (airportEntitiy == null)
            return;
        
		
		// A second removal call on a disposed entity logs a warning and returns before any event
		// is raised again.
		if(airportEntitiy.isDisposed)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
            {
                Debug.LogWarning("RemoveAirportEntityWO - FIRED TWICE: ALREADY DISPOSED!");
            }

            return;
        }

        // Gates and terminals are handed off before the Before event fires here, so each entity
        // raises its removal events only once. Gates are removed with migration enabled.
        if (airportEntitiy is GateWO)
        {
            RemoveGateWO(airportEntitiy as GateWO, true);
            return;
        }
        
        if (airportEntitiy is TerminalWO)
        {
            RemoveTerminalWO(airportEntitiy as TerminalWO);
            return;
        }

        
        if (BeforeAirportEntityRemoved != null)
            BeforeAirportEntityRemoved(airportEntitiy);

        
        // If the parent airport is gone, only an error is logged, and the After event and Dispose
        // still run.
        if (airportEntitiy.ParentAirport != null)
        {
		    airportEntitiy.ParentAirport.Entities.Remove(airportEntitiy);
		    airportEntitiy.ParentAirport.entitiesUpToDate = false;
        }
        else
        {

            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("RemoveAirportEntityWO: Oeps, parent Airport is most likely already disposed! " + airportEntitiy.ParentAirportKey);
        }

        if (AfterAirportEntityRemoved != null)
            AfterAirportEntityRemoved(airportEntitiy);

		// Dispose comes last, so After listeners still receive an object that has not been
		// disposed.
		airportEntitiy.Dispose();
    }


    // TERMINALS
    
    /// <summary>
    /// Creates new TerminalWO.
    /// </summary>
    public TerminalWO CreateNewTerminalWO(AirportWO parentAirport, int ID = -1)
    {

        if (parentAirport.Terminals.Count >= MaxTerminalsPerAirport)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning(
                    "Airport " + (parentAirport.ID) + " has " + parentAirport.Terminals.Count +
                    " terminals already. The max-per-airport is: " + MaxTerminalsPerAirport);
            
            // Callers must handle null, and CreateWOFromEntityData passes this null straight
            // through.
            return null;
        }

        
        TerminalWO wo = new TerminalWO();
        
        if (ID != -1)
            wo.SetID(ID);


        wo.ParentAirportKey = parentAirport.Key;
        wo.Init();


        // add to collection
        parentAirport.Terminals.Add(wo);
        parentAirport.entitiesUpToDate = false;

        if (OnAirportEntityCreated != null)
            OnAirportEntityCreated(wo);

        return wo;
    }


    /// <summary>
    /// Removes the TerminalWO.
    /// </summary>
    public void RemoveTerminalWO(TerminalWO terminal)
    {
        if (terminal == null)
            return;
        

        if (terminal.isDisposed)
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
            {
                Debug.LogWarning("RemoveTerminalWO - FIRED TWICE: ALREADY DISPOSED!");
            }

            return;
        }

     
        // The terminal's Before event fires before its gates are removed, so the gates' own Before
        // and After events come between the terminal's two events.
        if (BeforeAirportEntityRemoved != null)
            BeforeAirportEntityRemoved(terminal);



        // remove childeren
        int i = terminal.Gates.Count;
        // RemoveGateWO deletes from terminal.Gates, so the loop walks backwards. With 2 gates, i
        // becomes 1 and Gates[1] is removed, then i becomes 0 and Gates[0] is removed, and at -1
        // the loop stops. A forward loop would skip entries as the list shrinks.
        while(--i > -1)
            RemoveGateWO(terminal.Gates[i], true);
        


        if (terminal.ParentAirport != null)
        {
            terminal.ParentAirport.Terminals.Remove(terminal);
            terminal.ParentAirport.entitiesUpToDate = false;
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("RemoveTerminalWO: Oeps, parent Airport  is most likely already disposed! + "+terminal.ParentAirportKey);
        }


        // Passengers are cleared only after the terminal has left the airport's list.
        if (terminal.terminalPassengers != null)
            terminal.terminalPassengers.Clear(true);


        if (AfterAirportEntityRemoved != null)
            AfterAirportEntityRemoved(terminal);

        terminal.Dispose();
    }

    // GATES
    
    /// <summary>
	/// Creates new GateWO.
	/// </summary>
	public GateWO CreateNewGateWO(TerminalWO parentTerminal, int ID = -1)
	{
		
		if(parentTerminal.Gates.Count >= MaxGatesPerTerminal)
		{
			// An over-limit gate is logged as an error at level 1, while an over-limit terminal is
			// only a warning at level 2.
			if(DebugMaster.LOGS_LEVEL >= 1)
				Debug.LogError(
					"Terminal "+(parentTerminal.ID) +" has "+parentTerminal.Gates.Count+
					" gates already. The max-per-terminal is: "+MaxGatesPerTerminal);
			
			return null;
		}

		GateWO wo 			= new GateWO();

		
		if(ID != -1)
			wo.SetID(ID);
		
		// The gate takes its terminal's ID and the terminal's airport key, because only the
		// terminal is passed in.
		wo.ParentTerminalID = parentTerminal.ID;
		wo.ParentAirportKey = parentTerminal.ParentAirportKey;
		wo.Init();
		
		// add to collection
		parentTerminal.Gates.Add(wo);

        // This null check is needed because gate creation reaches the airport only through the
        // terminal.
        if (parentTerminal.ParentAirport != null)
            parentTerminal.ParentAirport.entitiesUpToDate = false;

        if (OnAirportEntityCreated != null)
            OnAirportEntityCreated(wo);

        return wo;
	}

    
	/// <summary>
	/// Removes the Gate.
	/// </summary>
    void RemoveGateWO(GateWO gate, bool migrateGatesIfPossible)
	{
        if (gate == null)
            return;
        
     
        if (gate.isDisposed)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
            {
                Debug.LogError("RemoveGateWO - FIRED TWICE: ALREADY DISPOSED!");
            }

            return;
        }


        if (BeforeAirportEntityRemoved != null)
            BeforeAirportEntityRemoved(gate);

        
        if (gate.ParentAirport != null)
        {
            // Migration is tried only when the airport exists, migration is requested and the gate
            // has a non-empty DestinationKey. In every other case with a live airport,
            // RemoveConnections is called for the airport and destination key pair.
            if(migrateGatesIfPossible 
                && gate.DestinationKey != null 
                && gate.DestinationKey != string.Empty)
            {

                // If the helper rejects the migration, the connection is removed instead, just as
                // if migration had not been requested.
                if (AirportEntitiesStateHelper.CheckIfGateMigrationIsPossible(gate))
                {
                    if (DebugMaster.LOGS_LEVEL >= 3)
                        Debug.Log("Migrating gates...");

                 
                    // Clear old connections:!! some routes and accompanied depending airplanes can be gone without notice (miss clicked remove), the clear check will just get rid of it.
                    // be sure to clear routes first!!                
                    
                    ConnectionData conA, conB;
                    AMCore.Instance.worldData.GetConnectionsByKeys(gate.ParentAirportKey, gate.DestinationKey, out conA, out conB);

                    // Relations are cleared only when connections in both directions are found,
                    // and a one-sided result is left untouched.
                    if (conA != null && conB != null)
                    {
                        conA.ClearRelations();
                        conB.ClearRelations();
                    }
                    

                    // The replacement gate comes from the same airport and inherits the
                    // destination, so the route keeps a gate after this one is disposed.
                    GateWO replacementGate = gate.ParentAirport.GetAvailableGate();
                    replacementGate.DestinationKey = gate.DestinationKey;

                    
                    // airplanes
                    foreach (AirplaneWO aWO in AMCore.Instance.worldData.airplanes)
                    {
                        // Airplanes are matched by gate ID alone, and every airplane parked at the
                        // removed gate moves to the replacement.
                        if (aWO.CurrentGateID == gate.ID)
                        {
                            aWO.CurrentGateID = replacementGate.ID;
                        }
                    }

                    
                    if (DebugMaster.LOGS_LEVEL >= 3)
                        Debug.Log("Migrating gates Complete!!");



                }
                else
                {
                    // remove route
                    AMCore.Instance.controllers.airports.RemoveConnections(gate.ParentAirportKey, gate.DestinationKey, true);


                }
            }
            else
            {

                // remove route
                AMCore.Instance.controllers.airports.RemoveConnections(gate.ParentAirportKey, gate.DestinationKey, true);
            }
		    gate.ParentAirport.entitiesUpToDate = false;

        }
        else
        {

            if (DebugMaster.LOGS_LEVEL >= 2)
            {
                Debug.LogWarning("RemoveGateWO: parentAirport is most likely already disposed! " + gate.ParentAirportKey);
            }
        }

		
        // The terminal detachment runs after the route handling, even when the airport was
        // missing.
        if (gate.ParentTerminal != null)
        {
            // remove from collection
            if (gate.ParentTerminal.Gates.Contains(gate))
            {
                // Contains separates the normal case from a gate whose terminal does not list it,
                // and the second case is only logged.
                gate.ParentTerminal.Gates.Remove(gate);
            }
            else
            {
                if (DebugMaster.LOGS_LEVEL >= 2)
                {
                    Debug.LogWarning("RemoveGateWO: Some fucked-up shit going on here! My parent Terminal does not contain me as a Child!!!");
                }
            }
        }
        else
        {

            if (DebugMaster.LOGS_LEVEL >= 2)
            {
                Debug.LogWarning("RemoveGateWO: Oeps, parentTerminal is most likely already disposed! " + gate.ParentTerminalID);
            }
        }


        if (gate.gatePassengers != null)
            gate.gatePassengers.Clear(true);


        if (AfterAirportEntityRemoved != null)
            AfterAirportEntityRemoved(gate);


		// As with the other removals, Dispose comes after the After event.
		gate.Dispose();
	}
    #endregion


    /// <summary>
    /// Attaches a airport enitity component to a world object.
    /// </summary>
    public void AttachComponentToWO<T>(AirportEntityWO attachTo) where T : AirportEntityComponent
	{
        // Retrieve game object from airport entitie pool
		GameObject model 	 	= AMCore.Instance.libraries.prefabs.airportEntitiePool.Fetch(attachTo.mySharedInfo.EntityType.ToString(), true);

		// The component is added to a pooled model fetched by the entity type's name. The
		// component then gets the world object, and the world object gets the component, so each
		// holds a reference to the other.
		T airportEntityComponent 	= model.AddComponent<T>();
        
        airportEntityComponent.SetWorldObject(attachTo);

        attachTo.SetComponent(airportEntityComponent as IWorldObjectComponent);
	}


    /// <summary>
    /// Creates a wo for the airport entity data.
    /// </summary>
    /// <returns>The created WO.</returns>
    /// <param name="data">Data.</param>
    /// <param name="parentAirport">Parent airport.</param>

    public AirportEntityWO CreateWOFromEntityData(AirportEntityData data, AirportWO parentAirport)
    {

        AirportEntityWO entityWO = null;
        // The shared info is matched on EntityType, and its EntityFunction decides below which
        // create method builds the object.
        AirportEntitySharedInfo entitySharedInfo = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(delegate(AirportEntitySharedInfo item)
        {
            return item.EntityType == data.airportEntityType;
        });

        switch (entitySharedInfo.EntityFunction)
        {
            case AirportEntityFunction.gate:
                TerminalWO parentTerminal = AirportHelper.GetParentTerminalFromGateData(parentAirport, data);
                // Gate data must resolve to an existing terminal, so terminals have to be created
                // before their gates. Otherwise nothing is created and null is returned.
                if(parentTerminal == null)
                {
                    if(DebugMaster.LOGS_LEVEL >= 1)
                        Debug.LogError(" CreateWOFromEntityData ERROR: GOD DAMN TERMINAL COULD NOT BE FOUND! This gate needs a parent! areaName:" + data.areaName);

                    return null;
                }



                // No ID is passed to the create methods, so the new object keeps the ID it already
                // has instead of one from the data.
                entityWO = CreateNewGateWO(parentTerminal);
                break;
            case AirportEntityFunction.terminal:
                entityWO = CreateNewTerminalWO(parentAirport);
                break;
            default: 
                entityWO = CreateNewAirportEntityWO(parentAirport);
                break;
        }


        // This null comes from a gate or terminal limit being reached.
        if (entityWO == null)
            return null;

        // myData is assigned after OnAirportEntityCreated has already fired, so only listeners of
        // the FromData event see it set.
        entityWO.myData = data;

        if (OnAirportEntityCreatedFromData != null)
            OnAirportEntityCreatedFromData(entityWO);

        return entityWO;
    }
}
