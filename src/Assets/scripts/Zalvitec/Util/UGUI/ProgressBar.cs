/*
 * Draws a progress bar in OnGUI inside the rect pos, with depth setting its GUI draw order.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public float progress;

    public Texture2D progressBarOverlay;
    public Texture2D progressBarBG;

    public int depth = -2000;

    public Rect pos = new Rect(0, 0, 1024, 128);

	void OnGUI ()
	{
		GUI.depth = depth;
        // Progress is clamped to 0–1 and scales the width, so 0.25 fills 256 of the default 1024
        // pixels.
        GUI.DrawTexture(new Rect(pos.x, pos.y, pos.width * Mathf.Clamp01(progress), pos.height), progressBarBG);
        GUI.DrawTexture(new Rect(pos.x, pos.y, pos.width, pos.height), progressBarOverlay);
    }
}
