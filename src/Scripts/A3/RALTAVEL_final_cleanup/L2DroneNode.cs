/*
 * Defines drone path nodes in two forms: L2DroneNode, a scene component whose nodes list links it
 * to neighbouring components, and L2DroneNodeData, a serializable copy that stores those links as
 * integer ids. The first data constructor snapshots a component and claims a unique id, and
 * TransferData then turns its component links into ids, so it can only run once every linked
 * component has its data field set. The second constructor copies data into an entity's world
 * space, MakeConnections relinks data objects by id, and GetData rebuilds a component's settings
 * and links from data.
 */
using UnityEngine;
using System.Collections.Generic;

public class L2DroneNode : MonoBehaviour {
    
    public bool door;
    float countDown;
    [HideInInspector]
    public List<L2DroneNode> nodes = new List<L2DroneNode>();
    public float reSpawnMin = 3;
    public float reSpawnMax = 10;
    public GameObject DroneModel;
    public bool exitOnly;
    public bool areaNode;
    public bool carNode;
    public bool publicNode;
    public L2DroneNodeData data;
    public float droneSpeed = 6;
    public float area = 5;
    public float searchRange = 50;
    public int id;
	/// <summary>
	/// Destroy is deferred to the end of the frame, so the droneSpeed assignment below still runs.
	/// </summary>
	void Start(){
        Destroy(this.gameObject);
        droneSpeed = 6; 
	}
    void Update(){

    }
    /// <summary>
    /// Copies the settings from data, then resolves each id in data.nodeIDs against list and
    /// appends the component on that entry's myNode; ids with no match are skipped, and nodes is
    /// not cleared first.
    /// </summary>
    public void GetData(L2DroneNodeData data, List<L2DroneNodeData> list){
        door = data.door;
        carNode = data.carNode;
        reSpawnMax = data.reSpawnMax;
        reSpawnMin = data.reSpawnMin;
        droneSpeed = data.droneSpeed;
        exitOnly = data.exitOnly;
        area = data.area;
        areaNode = data.areaNode;
        publicNode = data.publicNode;
        searchRange = data.searchRange;
        foreach(int oid in data.nodeIDs){
            L2DroneNodeData wanted = list.Find(item => item.id == oid);
            if(wanted != null){
                nodes.Add(wanted.myNode.GetComponent<L2DroneNode>());
            }
        }
    }
    /// <summary>
    /// Unity's overloaded == reports destroyed components as null, so this also catches neighbours
    /// that were destroyed; removal is done in a second loop because a List cannot be changed while
    /// foreach walks it.
    /// </summary>
    public void Purge(){
        List<L2DroneNode> killList = new List<L2DroneNode>(); 
        foreach(L2DroneNode item in nodes){
            if(item == null){
                Debug.Log("Empty node found!");
                killList.Add(item);
                continue;
            }  
        }
        foreach(L2DroneNode item in killList){
            nodes.Remove(item);
            Debug.Log("Removing empty node");
        }
    }
}
[System.Serializable]
public class L2DroneNodeData{
    public List<L2DroneNodeData> nodes = new List<L2DroneNodeData>();
    public List<int> nodeIDs = new List<int>();
    public float reSpawnMin = 3;
    public float reSpawnMax =10;
    public bool door;
    float countDown;
    public float droneSpeed = 2;
    public GameObject DroneModel;
    public bool exitOnly;
    public bool areaNode;
    public bool carNode;
    public bool publicNode;
    public float area = 5;
    public float searchRange = 50;
    public Vector3 position = new Vector3(0, 0, 0);
    public Vector3 localPosition = new Vector3(0, 0, 0);
    List<L2DroneNode> oldNodes;
    public GameObject myNode;
    public int id;
    public AirportEntityType entityType;
    
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so ids fall in 0..499999; retrying until
    /// ids lacks the value and then adding it keeps ids unique across all data built with the same
    /// list.
    /// </summary>
    public L2DroneNodeData(L2DroneNode incNode, List<int> ids){
        id = Random.Range(0, 500000);
        while(ids.Contains(id)){
            id = Random.Range(0,500000);
        }
        ids.Add(id);
        door = incNode.door;
        reSpawnMax = incNode.reSpawnMax;
        reSpawnMin = incNode.reSpawnMin;
        droneSpeed = incNode.droneSpeed;
        exitOnly = incNode.exitOnly;
        area = incNode.area;
        areaNode = incNode.areaNode;
        carNode = incNode.carNode;
        publicNode = incNode.publicNode;
        searchRange = incNode.searchRange;
        // position ends up in the parent's local space (left at zero when there is no parent),
        // while localPosition holds the world position.
        if(incNode.transform.parent != null){
            position = incNode.transform.parent.InverseTransformPoint(incNode.transform.position);
        }
        localPosition = incNode.transform.position;
        oldNodes = incNode.nodes;
    }
    /// <summary>
    /// nodeIDs is assigned by reference, so this copy and incNode share one list; position is then
    /// taken as local to WO and converted to world space.
    /// </summary>
    public L2DroneNodeData(L2DroneNodeData incNode, AirportEntity WO){
        id = incNode.id;
        door = incNode.door;
        droneSpeed = incNode.droneSpeed;
        exitOnly = incNode.exitOnly;
        area = incNode.area;
        areaNode = incNode.areaNode;
        carNode = incNode.carNode;
        publicNode = incNode.publicNode;
        searchRange = incNode.searchRange;
        position = incNode.position;
        nodeIDs = incNode.nodeIDs;
        position = WO.transform.TransformPoint(position);
    }
    /// <summary>
    /// Uses oldNodes, which only the first constructor sets, and clears it afterwards, so this runs
    /// once per snapshot.
    /// </summary>
    public void TransferData(){
        nodeIDs.Clear();
        foreach(L2DroneNode node in oldNodes){
            nodeIDs.Add(node.data.id);
        }
        oldNodes.Clear();
    }
    /// <summary>
    /// Appends the entry from incNodes whose id matches each stored id, skipping ids with no match;
    /// nodes is not cleared first.
    /// </summary>
    public void MakeConnections(List<L2DroneNodeData> incNodes){
        foreach(int i in nodeIDs){
            L2DroneNodeData wanted = incNodes.Find(item => item.id == i);
            if(wanted != null){
                nodes.Add(wanted);
            }
        }
    }
}
