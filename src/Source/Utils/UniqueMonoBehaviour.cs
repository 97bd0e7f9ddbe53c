using UnityEngine;

/**
 * A class which only spawns one instance, according to its type, to ensure it's a singelton
**/
public class UniqueMonoBehaviour : MonoBehaviour {
    
	protected virtual void Awake() {
        if (FindObjectsOfType(GetType()).Length > 1) {
			Destroy(gameObject) ;
			return ;
		}

		DontDestroyOnLoad(gameObject) ;
		Init() ;
	}

	protected virtual void Init() {

	}
}
