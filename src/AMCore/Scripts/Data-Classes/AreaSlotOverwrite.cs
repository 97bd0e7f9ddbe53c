/*
 * Serializable data that pairs an entity type with entries matching an area name and a slot name
 * to a building GameObject name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AreaSlotOverwriteData {
    public string matchAreaName;
    public string matchSlotName;
    public string overwriteBuildingGOName;
}

[Serializable]
public class AreaSlotOverwrite {
    public AirportEntityType entityType;
    public List<AreaSlotOverwriteData> overwrites;
}
