/*
 * Moves a drone from node to node at constant speed, picking a random neighbour at each arrival
 * and destroying itself at a door node or a node with no usable neighbours.
 */
using UnityEngine;
using System.Collections.Generic;

public class l2Drone : MonoBehaviour {
    L2DroneNode lastNode;
    L2DroneNode targetNode;
    Vector3 targetVector;
    public float movementSpeed;
    float lerpAmount;
    Vector3 lastPos;
    Vector3 tarPos;
    float lerpIncrement = 1;
    public void Init(L2DroneNode spawnNode, float speed){
        movementSpeed = speed;
        lastNode = spawnNode;
        SelectNextNode();
    }
    void SelectNextNode(){
        List<L2DroneNode> nodes = lastNode.nodes;
        // Only the first entry is checked for null.
        if(nodes.Count == 0 || nodes[0] == null){
            Kill();
            return;
        }
        int randomPick = Random.Range(0,nodes.Count);
        targetNode = nodes[randomPick];
        targetVector = targetNode.transform.position;
        lastPos = lastNode.transform.position;
        tarPos = targetNode.transform.position;
        // Scaling by the inverse distance gives constant speed: at distance 12 and movementSpeed
        // 6, lerpAmount grows by 0.5 per second and arrival takes 2 seconds.
        lerpIncrement = 1 / Vector3.Distance(lastPos, tarPos);
    }


	void Update () {
        lerpAmount += lerpIncrement * movementSpeed * Time.deltaTime;
        transform.position = Vector3.Lerp(lastPos, tarPos, lerpAmount);
        // Vector3.Lerp clamps to the target, and resetting to 0 drops any overshoot past 1.
        if(lerpAmount >=1){
            lerpAmount = 0;
            lastNode = targetNode;
            if(lastNode.door){
                Kill();
                return;
            }
            SelectNextNode(); 
        }
    }

    public void Kill(){
        Destroy(this.gameObject);
    }
}
