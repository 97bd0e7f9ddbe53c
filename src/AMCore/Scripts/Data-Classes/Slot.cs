using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Slot {
	public string name;		// Must be exactly the same as the slot GameObject in the scene!
	public Area parentArea;
	public bool occupied;	// If true, an entity is occupying this slot. This entity might be base or an upgrade.
	public Transform transform;	// Reference to the Airport GameObject slot Transform
	public GameObject currentEntityGO;	// Reference to the current entity occupying the slot
    public AirportEntityWO currentEntityWO;
    public SlotType slotType;
	public List<AirportEntityType> compatibleBuildings = new List<AirportEntityType>();

	public void Reset() {
		occupied = false;
		currentEntityGO = null;
        currentEntityWO = null;
	}
}
