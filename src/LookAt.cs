/*
 * Turns this transform toward the target on each render, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAt : MonoBehaviour {

    public Transform target;

    void OnRenderObject() {
        if (target != null) {
            transform.LookAt( target );
        }
    }
}
