/*
 * Debug helper. The space key toggles drawing of testResult at the top left of the screen. Turning
 * drawing on also starts the StewardessBadge animation on testSprite, if the sprite has one.
 */
using UnityEngine;

public class SpriteUtilityTester : MonoBehaviour {
	public RenderTexture testResult;
	public SpriteRenderer testSprite;

	Element2D element;

	private bool doRender = false;

	void Start () {
	}

	void Update () {
		if(Input.GetKeyUp(KeyCode.Space)) {
			doRender = !doRender;
			StewardessBadge renderer = testSprite.GetComponent<StewardessBadge>();
			if(renderer != null && doRender) {
				renderer.StartAnimation();
			}
		}
	}

	void OnGUI() {
		if(doRender && testResult != null) {
			GUI.DrawTexture(new Rect(0f, 0f, testResult.width, testResult.height), testResult);
		}
	}
}
