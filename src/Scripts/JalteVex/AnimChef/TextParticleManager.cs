/*
 * Spawns a floating text label at a given transform's position. It creates an empty GameObject
 * there, adds a TextParticle with the given text and delay, and makes the text red on request.
 * When a smoke-puff prefab is loaded, it also attaches a copy of it.
 */
using UnityEngine;
using System;

public static class TextParticleManager
{
	/**
	 * Generate a TextParticle which will be a rising, transparent label
	 */
    public static void AddTextParticle(Transform referenceTransform, string txt, float delay, bool makeRed, float yOfset = 10f)
    {     
        GameObject tpBearer = new GameObject();
        tpBearer.transform.position = referenceTransform.position;
        TextParticle tp = tpBearer.AddComponent<TextParticle>();
        tp.labelText = txt;
		tp.delay = delay;
		
		if(makeRed) {
			tp.labelColor = Color.red;
		}
		
		// found here to avoid NPE
		if(AMCore.Instance.libraries.fx.SmokePuffParticles != null )
		{
	        GameObject smokePrefabInstance = (GameObject)UnityEngine.Object.Instantiate(AMCore.Instance.libraries.fx.SmokePuffParticles);
	        // The smoke is parented to the label's bearer, so it follows the bearer and is
	        // destroyed with it.
	        smokePrefabInstance.transform.parent = tp.transform;
	        smokePrefabInstance.transform.localPosition = Vector3.zero;
	        smokePrefabInstance.transform.localRotation = Quaternion.identity;
		}
    }
}
