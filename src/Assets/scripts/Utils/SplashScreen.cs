using UnityEngine;
using System.Collections;

/// <summary>
/// The splash picture of the boot scene. ResolutionChanger calls displaySplashImage once the screen resolution is
/// set; the picture fades in, stays for a while, and then the main menu is loaded.
/// </summary>
public class SplashScreen : MonoBehaviour
{
	public Texture2D splashImage;
	public Color backgroundColor = Color.black;
	public float fadeInTime = 0.5f;
	public float displayTime = 2f;
	public int GUIDepth = -1000;

	public bool isDisplaying { get; private set; }

	private float alpha;
	private Texture2D backgroundTexture;

	public void displaySplashImage()
	{
		if (isDisplaying)
		{
			return;
		}

		isDisplaying = true;
		alpha = 0f;

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("SplashScreen: showing " + (splashImage != null ? splashImage.name : "no picture"));

		StartCoroutine(ShowAndLoadMainMenu());
	}

	private IEnumerator ShowAndLoadMainMenu()
	{
		while (alpha < 1f)
		{
			alpha = (fadeInTime > 0f) ? Mathf.Clamp01(alpha + Time.deltaTime / fadeInTime) : 1f;
			yield return null;
		}

		yield return new WaitForSeconds(displayTime);

		// let the splash be drawn once more before the level load stalls the frame
		yield return new WaitForEndOfFrame();

		GRPCore.Instance.sceneTransitionManager.GotoMainMenu(false);
	}

	private void OnGUI()
	{
		if (!isDisplaying)
		{
			return;
		}

		GUI.depth = GUIDepth;

		if (backgroundTexture == null)
		{
			backgroundTexture = new Texture2D(1, 1);
			backgroundTexture.SetPixel(0, 0, backgroundColor);
			backgroundTexture.Apply();
		}
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTexture);

		if (splashImage != null)
		{
			GUI.color = new Color(1f, 1f, 1f, alpha);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), splashImage, ScaleMode.ScaleToFit);
			GUI.color = Color.white;
		}
	}

	private void OnDestroy()
	{
		if (backgroundTexture != null)
		{
			Destroy(backgroundTexture);
		}
	}
}
