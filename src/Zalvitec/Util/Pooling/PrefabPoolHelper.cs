using UnityEngine;
using System;
using System.Collections.Generic;

public static class PrefabPoolHelper {

	/// <summary>
	/// Gets all components in the specified gameObject or its parents until one is found, that has at least one or more IResettablePoolComponents.
	/// </summary>
	/// <returns>Array of IResettablePoolComponent or null.</returns>
	/// <param name="obj">The GameObject you are looking for IResettablePoolComponents.</param>
	public static IResettablePoolComponent[] GetRessetableComponents( GameObject obj ) {
		
		// Get all Components from the gameObject with MonoBehaviour which also implement IResettablePoolComponent
		List<IResettablePoolComponent> components = new List<IResettablePoolComponent>();
		
		for(Transform trans=obj.transform; components.Count==0 && trans != null; trans = trans.parent) {
			
			// Get all MonoBehaviours
			MonoBehaviour[] monoBehaviours = trans.gameObject.GetComponents<MonoBehaviour>();
			if(monoBehaviours != null && monoBehaviours.Length > 0) {
				foreach (MonoBehaviour mono in monoBehaviours) 
				{
					if (mono as IResettablePoolComponent != null)
					{
						components.Add(mono as IResettablePoolComponent);
					}
				}
			}			
		}
		
		if(components.Count == 0)
			return null;
		
		return components.ToArray();
	}
	
	/// <summary>
	/// Returns the gameObject to its AssignedPrefabPool (if it has one),
	/// by calling MonoBehaviour.ReturnToPool().
	/// </summary>
	/// <param name="component">The GameObject the component is attached to, which is to be returned to its own prefabpool.</param>
	/// <param name="destroyIfStoreFailes">If set to <c>true</c> and storing the GameObject to its AssignedPrefabPool failed, the GameObject will be destroyed.</param>
	public static void ReturnToPool( MonoBehaviour component, bool destroyIfStoreFailes = true ) {
		ReturnToPool(component.gameObject, destroyIfStoreFailes);
	} // ReturnToPool()
	
	/// <summary>
	/// Returns the gameObject to its AssignedPrefabPool (if it has one),
	/// by calling GameObject.ReturnToPool().
	/// </summary>
	/// <param name="gameObject">The GameObject, which is to be returned to its own prefabpool.</param>
	/// <param name="destroyIfStoreFailes">If set to <c>true</c> and storing the GameObject to its AssignedPrefabPool failed, the GameObject will be destroyed.</param>
	public static void ReturnToPool( GameObject gameObject, bool destroyIfStoreFailes = true ) {
		bool success = false;
		IResettablePoolComponent[] result = GetRessetableComponents(gameObject);
		success = (result != null);
		
		if (success)
		{
			foreach (IResettablePoolComponent item in result) {
				if (!item.ReturnToPool()) {
					success = false;
				}
			}
		}
		
		if(!success) 
		{
			// No stored AssignedPrefabPool found!
			Debug.LogError("Could not return GameObject/Component! -> No \"IResettablePoolComponent\" found! " +gameObject.name, gameObject);
			
			// Destroy the underlying gameObject if wanted
			if(destroyIfStoreFailes) {
				if(!Application.isPlaying) {
					GameObject.DestroyImmediate( gameObject );
				}
				else {
					GameObject.Destroy( gameObject );
				}
			}
		}
		
	} // ReturnToPool()
}
