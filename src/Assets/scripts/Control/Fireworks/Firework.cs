using UnityEngine;

public class Firework : MonoBehaviour
{
	private float counter = 0f;
	
	public float lifetime = 6.0f;
	
	void Start(){        
	}
    
	// Update is called once per frame
	void Update () {
		counter+=Time.deltaTime;
		
		if(counter>=lifetime){
			Destroy(this.gameObject);
		}
	}
}
