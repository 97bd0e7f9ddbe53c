/*
 * Decides which airport entity types the player may build, as a lazily created singleton. init
 * builds one wrapper and one rule per library entry and subscribes to entity create and remove
 * events. updateBuildingWrapperList rewrites each wrapper's lock state in one of two ways. Outside
 * a lock it checks era and dependencies. While a lock started by lockAllBuildingsExcept is active,
 * it checks an allowed list with per-airport quotas, plus sale entries that let sold types be
 * rebuilt. The entity handlers adjust those counters and recompute, and callers read the results
 * through getBuildings, isAirportEntityLocked and getBuildingWrapper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class TechtreeManager{

	/// <summary>
	/// Holds one rule per library entry, carrying its era and dependency types; normalCheck and
	/// getBuildings scan these by era.
	/// </summary>
	private List<TechtreeRule> techtreeRules;
	/// <summary>
	/// Holds one wrapper per library entry; these carry the cached lock state that callers read and
	/// every check rewrites in place.
	/// </summary>
	private List<BuildingWrapper> buildingWrappers;
    private List<TechtreeLock> unlockedBuildings; //All buildings which stay unlocked while the lock is active
    /// <summary>
    /// On these entries maxNumber counts sales not yet rebuilt at the entry's airport, not a build
    /// limit.
    /// </summary>
    private List<TechtreeLock> soldBuildings; //All buildings which were sold during the lock --> Player gets refund
    /// <summary>
    /// True between lockAllBuildingsExcept and removeLock, and selects lockedCheck over
    /// normalCheck.
    /// </summary>
    private bool lockactive;

    private static TechtreeManager _instance;

    public TechtreeManager()
    {
    }
	/// <summary>
	/// Creates and initialises the single instance on first access; the public constructor alone
	/// leaves every list null until init runs.
	/// </summary>
	public static TechtreeManager Instance{
		get {
			if(_instance == null){
		     	_instance = new TechtreeManager ();
				_instance.init();
		  	}
		  	return _instance;
        }
	}

    /// <summary>
    /// Unsubscribing first keeps init from attaching the handlers a second time, which would run
    /// each handler twice per event.
    /// </summary>
    public void ResetToIdentity(){
        //Dispose old building additions
        if (AMCore.Instance.controllers.airportEntities != null)
        {
            AMCore.Instance.controllers.airportEntities.OnAirportEntityCreatedFromData -= addedEntity;
            AMCore.Instance.controllers.airportEntities.BeforeAirportEntityRemoved -= removedEntity;
        }

        //Create new instance
        init();
    }

	private void init(){
        var buildingsFromLibrary = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo;
        // Replacing every list here discards all lock, quota and sale state.
        techtreeRules = new List<TechtreeRule>();
        buildingWrappers = new List<BuildingWrapper>();
        unlockedBuildings = new List<TechtreeLock>();
        soldBuildings = new List<TechtreeLock>();
        lockactive = false;

        //Register for entity removal
        AMCore.Instance.controllers.airportEntities.OnAirportEntityCreatedFromData += addedEntity;
        AMCore.Instance.controllers.airportEntities.BeforeAirportEntityRemoved += removedEntity;

		// Each library entry yields a wrapper and a rule for the same type, so lookups by type in
		// either list find a match for library types.
		foreach (AirportEntitySharedInfo building in buildingsFromLibrary){
			buildingWrappers.Add(new BuildingWrapper(building.EntityType));
			techtreeRules.Add(new TechtreeRule(building.EntityType,building.EraClass,building.dependencies.ToArray()));
		}
	}
	/// <summary>
	/// Refreshes lock state, then returns the wrappers for rules whose era is at or below the
	/// current era, grouped by ascending era; later-era buildings are left out rather than returned
	/// as locked.
	/// </summary>
	public List<BuildingWrapper> getBuildings(bool mainBuildingsOnly = false){
        updateBuildingWrapperList();

		List<BuildingWrapper> UnlockedBuildings = new List<BuildingWrapper>();
		// Eras are compared as ints, so a current era with value 2 gathers eras 0, 1 and 2.
		for (int i = 0; i < (int)AMCore.Instance.gameLayerManager.currentEra+1; i++) {
			foreach(TechtreeRule rule in techtreeRules.FindAll(delegate(TechtreeRule item) {
            	return (int)item._era == i;
			})){
				UnlockedBuildings.Add(buildingWrappers.Find(delegate(BuildingWrapper item) {
					return item._type == rule._buildingInfo.EntityType; //If item's building match rule's building
				}));
			}
		}

		// The filter reads isMainBuilding from each wrapper's library entry and keeps the era
		// order.
		if (mainBuildingsOnly){
			List<BuildingWrapper> mainBuildings = new List<BuildingWrapper>();
            foreach (BuildingWrapper bw in UnlockedBuildings)
            {
				AirportEntitySharedInfo buildingInfo = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(delegate(AirportEntitySharedInfo item) {
					return item.EntityType == bw._type;
				});
				if (buildingInfo.isMainBuilding){
					mainBuildings.Add(bw);
				}
			}
			return mainBuildings;
		}

		return UnlockedBuildings;
	}

	/// <summary>
	/// Every query and every entity event that recomputes goes through here.
	/// </summary>
	public void updateBuildingWrapperList(){
        if (!lockactive){
            normalCheck();
        } else {
            lockedCheck();
        }
    }

    /// <summary>
    /// Checks every wrapper regardless of era, against the allowed list and the sale entries for
    /// the current airport.
    /// </summary>
    private void lockedCheck()
    {
        foreach (BuildingWrapper wrap in buildingWrappers)
        {
            
            //By Default Lock everything
            wrap.islocked = true;
            // Locked is the default; the refund and allowed-list branches below are the only ways
            // out, and checkWrapper can still relock for missing dependencies.
            wrap.reasonWhyLocked = "Locked because of tutorial";

            //Check if the wrap is one of the unlocked ones, by default dont unlock it
            List<TechtreeLock> lokedBuilding = unlockedBuildings.FindAll(delegate(TechtreeLock item){
                return item.building == wrap._type;
            });

            //In case that airport we are trying to build is the one with amount more than 0, reduce the globlal counter and set it as unlocked for the corresponding airport
            TechtreeLock refund = soldBuildings.Find(delegate(TechtreeLock item){
                return item.building == wrap._type && item.airport == AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key;
            });

            // A sale at the current airport unlocks the type whether or not it is on the allowed
            // list, so sold buildings can be rebuilt.
            if (refund != null){
                wrap.islocked = false;
                checkWrapper(techtreeRules.Find(delegate(TechtreeRule item){
                    return item._buildingInfo.EntityType == wrap._type;
                }));
            }
            else if (lokedBuilding.Count != 0)
            {
                // Any one matching entry is enough to unlock, and later entries never relock; an
                // empty airport key matches every airport.
                for (int i = 0; i < lokedBuilding.Count; i++)
                {

                    if (AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key == lokedBuilding[i].airport || lokedBuilding[i].airport == string.Empty)
                    {
                        // A maxNumber of 0 or less means no cap. For example, with maxNumber 2 a
                        // currentNumber of 1 unlocks, while after a second build, 2 leaves it
                        // locked.
                        if (lokedBuilding[i].maxNumber <= 0 || lokedBuilding[i].maxNumber > lokedBuilding[i].currentNumber)
                        {
                            wrap.islocked = false;
                            checkWrapper(techtreeRules.Find(delegate(TechtreeRule item) {
                                return item._buildingInfo.EntityType == wrap._type;
                            }));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only rules of eras up to the current one are checked; wrappers of later eras keep whatever
    /// state they had.
    /// </summary>
    private void normalCheck()
    {
        for (int i = 0; i < (int)AMCore.Instance.gameLayerManager.currentEra + 1; i++)
        {
            foreach (TechtreeRule rule in techtreeRules.FindAll(delegate(TechtreeRule item) {
                return (int)item._era == i;
            }))
            {
                checkWrapper(rule);
            }
        }
    }

	/// <summary>
	/// Looks up the wrapper by the rule's type unless one is passed, and checks dependencies only
	/// against buildings at the current airport.
	/// </summary>
	private void checkWrapper(TechtreeRule rule, BuildingWrapper wrapper = null){
		BuildingWrapper wrap;
		if (wrapper == null){
			wrap = buildingWrappers.Find(delegate(BuildingWrapper item) {
		        return item._type == rule._buildingInfo.EntityType;
		    });
		} else {
			wrap = wrapper;
		}

        if (rule._dependency.Length != 0)
        {
			int missing = rule._dependency.Length;
			List<AirportEntityWO> buildingsInAirport = new List<AirportEntityWO>(ObjectiveHelper.GetBuildings(AMCore.Instance.gameLayerManager.currentAirportWorldObject, rule._dependency));

			// Each found building removes one occurrence from a copy of the dependency list, so a
			// type listed twice needs two such buildings. For example, dependencies A and B with
			// only A built leaves B missing.
			List<AirportEntityType> missingBuildingIds = new List<AirportEntityType>(rule._dependency);
			for (int i = 0; i < buildingsInAirport.Count; i++){
				if (missingBuildingIds.Contains(buildingsInAirport[i].mySharedInfo.EntityType)) {
					missingBuildingIds.Remove(buildingsInAirport[i].mySharedInfo.EntityType);
				}
			}

			if (missingBuildingIds.Count != 0)
			{
				// Builds the text from the rules' full names, joined by commas and ended with a
				// period.
				wrap.reasonWhyLocked = "Missing buildings: ";
				for (int i = 0; i < missingBuildingIds.Count; i++){
					wrap.reasonWhyLocked += techtreeRules.Find(delegate(TechtreeRule item) {
						return item._buildingInfo.EntityType == missingBuildingIds[i];
					})._buildingInfo.FullName;
					if (i != missingBuildingIds.Count-1){
						wrap.reasonWhyLocked += ", ";
					}
				}
				wrap.reasonWhyLocked += ".";

				wrap.islocked = true;
			}
			else
			{
				// On success reasonWhyLocked keeps its old text; only islocked carries the result.
				wrap.islocked = false;
			}
        }
        else
        {
			wrap.islocked = false;
        }
    }

	/// <summary>
	/// Reads the library directly rather than the rules, so the result does not depend on lock
	/// state.
	/// </summary>
	public List<AirportEntityType> GetDependencies(AirportEntityType fromType){
		return AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(delegate(AirportEntitySharedInfo item) {
		        return item.EntityType == fromType;
		    }).dependencies;
	}
	public string GetFullName(AirportEntityType fromType){
		return AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(delegate(AirportEntitySharedInfo item) {
		        return item.EntityType == fromType;
		    }).FullName;
	}
    /// <summary>
    /// Returns to the era and dependency rules; the allowed list and sale entries stay in memory
    /// but are consulted only while a lock is active.
    /// </summary>
    public void removeLock(){
        lockactive = false;
        updateBuildingWrapperList();
    }
    /// <summary>
    /// Starts a lock in which only the given types (and sold types) can be unlocked, optionally
    /// capped and limited to named airports.
    /// </summary>
    public void lockAllBuildingsExcept(AirportEntityType[] unlockBuildings = null, int[] maxNumberToBuild = null, string[] airportNames = null)
    {
        // Replaces any earlier allowed list; sale entries are left untouched.
        unlockedBuildings.Clear();
        //Add all buildings
        if (unlockBuildings != null){
            if (airportNames != null){
                // With airport names, one entry is made per type and airport pair;
                // maxNumberToBuild is indexed by type position, so it needs at least as many items
                // as unlockBuildings.
                for (int j = 0; j < airportNames.Length; j++)
                {
                    for (int i = 0; i < unlockBuildings.Length; i++)
                    {
                        if (maxNumberToBuild != null)
                        {
                            unlockedBuildings.Add(new TechtreeLock(unlockBuildings[i], maxNumberToBuild[i], airportNames[j]));
                        }
                        else
                        {
                            // A cap of 0 counts as unlimited in lockedCheck.
                            unlockedBuildings.Add(new TechtreeLock(unlockBuildings[i],0, airportNames[j]));
                        }
                    }
                }
                
            } else {
                if (maxNumberToBuild != null)
                {
                    for (int i = 0; i < unlockBuildings.Length; i++)
                    {

                        // An empty airport key makes the entry apply at every airport.
                        unlockedBuildings.Add(new TechtreeLock(unlockBuildings[i], maxNumberToBuild[i], string.Empty));

                    }
                }
                else
                {
                    for (int i = 0; i < unlockBuildings.Length; i++)
                    {

                        unlockedBuildings.Add(new TechtreeLock(unlockBuildings[i], int.MaxValue, string.Empty));

                    }
                }
            }
            
        }
        // With null unlockBuildings the list stays empty, so only sold types can unlock.
        lockactive = true;
        updateBuildingWrapperList();
    }

    /// <summary>
    /// Handles an entity about to be removed by recording it as a sale at the current airport, then
    /// updating quotas.
    /// </summary>
    public void removedEntity(WorldObject sender)
    {
        AirportEntityWO AEWO = (AirportEntityWO) sender;

        //Ignore objects we want
        if (AEWO.isDisposed) {
            return;
        }

        TechtreeLock alreadyDestroyed = soldBuildings.Find(delegate(TechtreeLock item) {
                return item != null && item.building == AEWO.mySharedInfo.EntityType && item.airport == AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key;
        });
        // Here maxNumber counts sales; selling two of one type at one airport leaves a single
        // entry with maxNumber 2.
        if (alreadyDestroyed != null) {
            //One more than destroyed
            alreadyDestroyed.maxNumber++;

        } else {
            soldBuildings.Add(new TechtreeLock(AEWO.mySharedInfo.EntityType, 1, AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key)); //One more than destroyed
        }
        // Sales are recorded even without a lock, while the quota change in updateLocked applies
        // only while locked.
        updateLocked(sender, false);     
    }

    /// <summary>
    /// Handles an entity created from data, either consuming a recorded sale or counting it against
    /// the allowed quotas.
    /// </summary>
    public void addedEntity(WorldObject sender)
    {
        AirportEntityWO AEWO = (AirportEntityWO)sender;

        //Ignore objects we want
        if (AEWO.isDisposed)
        {
            return;
        }

        TechtreeLock alreadyDestroyed = soldBuildings.Find(delegate(TechtreeLock item) {
                return item.building == AEWO.mySharedInfo.EntityType && item.airport == AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key;
        });
        if (alreadyDestroyed != null) {

            //Build again, so restore rmaxNumber by adding one and remove current number
            Utils.Log("MaxNumber " + alreadyDestroyed.maxNumber + ", type " + alreadyDestroyed.building, UtilsLogUser.all);
            // Rebuilding consumes the sale. For example, one sale gives maxNumber 1 and
            // currentNumber 0; the rebuild makes them 0 and 1, so 1 >= 0 removes the entry.
            alreadyDestroyed.maxNumber--;
            alreadyDestroyed.currentNumber++;
            if ((alreadyDestroyed.maxNumber < 0 || alreadyDestroyed.currentNumber >= alreadyDestroyed.maxNumber))
            {
                soldBuildings.Remove(alreadyDestroyed);
            }
        } else {
            // Only builds that do not consume a sale count against the allowed quotas.
            updateLocked(sender, true);
        }
    }

    /// <summary>
    /// While locked, adds or subtracts one from the currentNumber of every allowed entry for this
    /// type at the current airport or any airport, then recomputes lock state.
    /// </summary>
    public void updateLocked(WorldObject sender, bool added)
    {
        if (lockactive)
        {
            AirportEntityWO AEWO = (AirportEntityWO)sender;
            //If the type of the added or removed Building matches unlocked buildings add or subtract one from current number
            List<TechtreeLock> up = unlockedBuildings.FindAll(delegate(TechtreeLock item) {
                return item.building == AEWO.mySharedInfo.EntityType;
            });

            if (up.Count != 0)
            {
                for (int i = 0; i < up.Count; i++)
                {
                    // With two entries for one type, one for this airport and one for any airport,
                    // both counters change.
                    if (up[i].airport == AMCore.Instance.gameLayerManager.currentAirportWorldObject.Key || up[i].airport == string.Empty)
                    {
                        if (added)
                        {
                            up[i].currentNumber++;
                        }
                        else
                        {
                            up[i].currentNumber--;
                        }
                    }
                }
            }
            updateBuildingWrapperList();
        }
    }

    /// <summary>
    /// Without update it returns the state left by the last recompute.
    /// </summary>
    public bool isAirportEntityLocked(AirportEntityType buildingType, bool update = false)
    {
        if (update){
            updateBuildingWrapperList();
        }
		BuildingWrapper wrapping = buildingWrappers.Find(delegate(BuildingWrapper item) {
	        return item._type == buildingType;
	    });
		return wrapping.islocked;
    }

	public BuildingWrapper getBuildingWrapper(AirportEntityType buildingType){
		return buildingWrappers.Find(delegate(BuildingWrapper item) {
	        return item._type == buildingType;
	    });
	}
    /// <summary>
    /// Changes only islocked and keeps reasonWhyLocked; the next updateBuildingWrapperList may lock
    /// wrappers again.
    /// </summary>
    public void UnlockAllWrappers(){
        foreach (BuildingWrapper wrap in buildingWrappers)
        {
            wrap.islocked = false;
        }
    }
}
