/*
 * Each late update, turns the object to face the main camera, then pitches it ninety degrees about
 * its own X axis.
 */
using UnityEngine;

public class BillboardPlane : MonoBehaviour {

    void LateUpdate() {
        Vector3 targetDir = Camera.main.transform.position - transform.position;
        transform.rotation = Quaternion.LookRotation(targetDir, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
    }
}
