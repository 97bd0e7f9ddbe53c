/*
 * Groups the serialized entity node data by entityType into a dictionary when the component
 * starts, because Unity does not serialize Dictionary fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class L2NodeLibrary : MonoBehaviour {
    public List<L2DroneNodeData> airportNodes = new List<L2DroneNodeData>();
    public List<L2DroneNodeData> airportEntrynodes = new List<L2DroneNodeData>();
    public List<L2DroneNodeData> airportCarEntryNodes = new List<L2DroneNodeData>();
    public List<L2DroneNodeData> airportEntityNodeList = new List<L2DroneNodeData>();
    public Dictionary<AirportEntityType, List<L2DroneNodeData>> entityNodes = new Dictionary<AirportEntityType, List<L2DroneNodeData>>();

    void Start(){
        // entityNodes is empty until Start runs, and every item is appended, duplicates included.
        foreach(L2DroneNodeData item in airportEntityNodeList){
            if(entityNodes.ContainsKey(item.entityType)){
                entityNodes[item.entityType].Add(item);
            } else{
                entityNodes.Add(item.entityType, new List<L2DroneNodeData>{item});
            }
        }
    }
}
