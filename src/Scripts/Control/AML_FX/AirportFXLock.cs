/*
 * Animates a marker that drops onto a point and later lifts away and vanishes. FromObject
 * instantiates the library prefab under a parent and returns its AirportFXLock, adding one if the
 * prefab lacks it. Start orients the object from worldPosition and begins the drop-in, so the
 * caller sets worldPosition and optionally delay before Start runs. UnlockAirport begins the
 * drop-out, which destroys the object once it has shrunk to nothing.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AirportFXLock : MonoBehaviour {

    void Awake() {
        myTransform = transform;
        myGameObject = gameObject;
    }

    void Start() {
        // Forward is perpendicular to both worldPosition and world up, and up points outward from
        // the origin along worldPosition.
        myTransform.rotation = Quaternion.LookRotation(
            Vector3.Cross(worldPosition, Vector3.up),
            worldPosition.normalized);

        StartCoroutine(AnimateDropIn());
    }

    public static AirportFXLock FromObject(Transform parent) {
        GameObject go = (GameObject)Instantiate(AMCore.Instance.libraries.worldEvents.AirportLock,
            Vector3.zero, Quaternion.identity);

        go.transform.parent = parent;

        AirportFXLock fxObj = go.GetComponentInChildren<AirportFXLock>();

        if (fxObj == null)
            fxObj = go.AddComponent<AirportFXLock>();

        return fxObj;
    }

    public Vector3 worldPosition;

    private Transform myTransform;
    private GameObject myGameObject;
    public float delay = 0;

    public void UnlockAirport() {
        StartCoroutine(AnimateDropOut());
    }

    IEnumerator AnimateDropIn() {
        if (delay > 0) {
            // Keeps the object hidden while it waits out the delay.
            if (renderer != null)
                renderer.enabled = false;
            yield return new WaitForSeconds(delay);
            if (renderer != null)
                renderer.enabled = true;

        }

        // Starts 10 units further out along the line from the origin, so a worldPosition of
        // (0,0,5) starts at (0,0,15).
        Vector3 startPos = worldPosition + worldPosition.normalized * 10f;
        myTransform.position = startPos;

        float lerpT = 0;
        while (lerpT < 1) {
            // Dividing by 1.5 makes the move last about 1.5 seconds whatever the frame rate.
            lerpT += Time.deltaTime / 1.5f;
            myTransform.position = Vector3.Lerp(startPos, worldPosition,
                MathHelper.LerpBounce(lerpT, 6, false, false));

            // Scale grows twice as fast as the move and reaches full size halfway, so lerpT 0.25
            // gives scale 0.5.
            float scale = Mathf.Clamp01(lerpT * 2);
            myTransform.localScale = new Vector3(scale, scale, scale);

            yield return new WaitForEndOfFrame();
        }

        myTransform.position = worldPosition;
    }

    IEnumerator AnimateDropOut() {
        if (delay > 0) {

            yield return new WaitForSeconds(delay);

        }


        Vector3 endPos = worldPosition + worldPosition.normalized * 15f;
        myTransform.position = worldPosition;

        float lerpT = 0;
        while (lerpT < 1) {
            lerpT += Time.deltaTime / 1.5f;

            float easeT = MathHelper.EaseInQ(lerpT, 0, 1, 1);

            myTransform.position = Vector3.Lerp(worldPosition, endPos,
                easeT);

            // Scale falls as easeT rises, so the object is gone by the time it is 15 units out.
            float scale = 1 - Mathf.Clamp01(easeT);
            myTransform.localScale = new Vector3(scale, scale, scale);

            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }

}
