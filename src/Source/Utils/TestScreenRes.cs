using UnityEngine;

public class TestScreenRes : MonoBehaviour {

	public int width 	= 960 ;	
	public int height 	= 540 ;

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(gameObject) ;
	}
		
	// Update is called once per frame
	void Update () {

	}

	void OnGUI() {
		GUI.depth = -100000;
		GUI.Box(new Rect(Screen.width / 2f - width / 2f, Screen.height / 2f - height / 2f, width, height), width + " * " + height) ;
	}
}
