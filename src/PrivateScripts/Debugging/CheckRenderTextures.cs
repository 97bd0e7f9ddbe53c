/*
 * Debug overlay: after one second it logs every RenderTexture Unity has loaded, then on each GUI
 * pass draws those matching the screen size as 128-pixel thumbnails. A coroutine refills the
 * shared array at the end of every frame.
 */
using UnityEngine;
using System.Collections;

public class CheckRenderTextures : MonoBehaviour {

	RenderTexture[] renderTextures ;


	// Use this for initialization
    IEnumerator Start () {
        // Starts the endless refresh loop alongside Start, so OnGUI sees an up-to-date array on
        // every frame.
        StartCoroutine(waitForEndOfFrame());
        yield return new WaitForSeconds(1.0f) ;
        yield return new WaitForEndOfFrame();

        // create extra render texture because unity destroyes a rendertexture after not using it for a short while
        Graphics.SetRenderTarget(new RenderTexture(Screen.width, Screen.height, 0)) ;

        CollectRenderTextures() ;

        if (DebugMaster.LOGS_LEVEL >= 3)
            Debug.Log("CheckRenderTextures: " + renderTextures.Length) ;
		foreach (RenderTexture texture in renderTextures){
            if (DebugMaster.LOGS_LEVEL >= 3)
                Debug.Log("\t" + texture.name + ", " + texture.IsCreated() + ", w: " + texture.width + ", h: " + texture.height) ;
		}
	}

    IEnumerator waitForEndOfFrame() {
        while (true) {
            yield return new WaitForEndOfFrame() ;
            CollectRenderTextures() ;
        }
    }

    void CollectRenderTextures() {
        renderTextures = (RenderTexture[])Resources.FindObjectsOfTypeAll(typeof(RenderTexture)) ;
    }

	void OnGUI () {
        if (renderTextures == null)
            return ;

		// A very low depth puts this GUI above other OnGUI layers.
		GUI.depth = -1000000;
		int scrollX = 0 ;
		int scrollY = 0 ;
        int i = renderTextures.Length;
		// Walks the array backwards. On a 1920-wide screen, 15 thumbnails fit per row: after the
		// 15th, scrollX reaches 1950 (> 1920) and wraps.
		while (--i > -1) {
            if(renderTextures[i].width != Screen.width || renderTextures[i].height != Screen.height) {
				continue ;
			}
            
            Graphics.DrawTexture(new Rect(scrollX, scrollY, 128, 128), renderTextures[i]);
			scrollX += 130;
			
			if (scrollX > Screen.width){
				scrollX = 0;
				scrollY += 130;
			}
		}
	}
}
