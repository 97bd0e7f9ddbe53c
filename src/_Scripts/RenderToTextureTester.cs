/*
 * Drives a RenderToTextureViewer from the keyboard. Keys cycle through the store library's
 * airplanes, buildings, airports and miscellaneous items, buy or sell the active item, or disable
 * the viewer. Start sizes the capture to the screen. OnGUI draws the result at full size and gives
 * the viewer the whole screen as its drag rectangle. Airplane and misc activations start a
 * coroutine that saves a screenshot and then activates the next misc item, so one key press keeps
 * capturing misc items in a chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RenderToTextureTester : MonoBehaviour 
{
	
	#region MEMBERS
	private RenderToTextureViewer viewer;
	private int idxBuildings;
	private int idxAirplanes;
	private int idxMisc;
	private int idxAirports;
	private int idxBuy;
	#endregion
	
	#region MONOBEHAVIOUR
	private void Start()
	{
		viewer = (RenderToTextureViewer)GameObject.FindObjectOfType(typeof(RenderToTextureViewer));
		viewer.captureWidth = Screen.width;
		viewer.captureHeight = Screen.height;
	}
	
	private void OnGUI()
	{
		if (viewer == null)
			return;
		
		RenderTexture result = viewer.GetResult();
		if (result != null)
		{
			GUI.DrawTexture(new Rect(0f, 0f, result.width, result.height), result);
		}
		
		viewer.SetDragRect(new Rect(0f, 0f, Screen.width, Screen.height));
	}
	
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Space))
		{
			ActivateNextAirplane();
			return;
		}
		
		if(Input.GetKeyUp(KeyCode.RightShift))
		{
			ActivateNextBuilding();
            return;
		}
		
		if(Input.GetKeyUp(KeyCode.Backspace))
		{
			ActivateNextAirport();
            return;
		}
		
		if(Input.GetKeyUp(KeyCode.A))
		{
			ActivateNextMisc();
            return;
		}



        if (Input.GetKeyUp(KeyCode.Return))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                // The parity of idxBuy flips the flag on every press, whether buying or selling:
                // the first press passes true, the next false.
                viewer.SellActiveItem((idxBuy % 2) == 0);
                idxBuy++;
            }
            else
            {
                viewer.BuyActiveItem((idxBuy % 2) == 0);
                idxBuy++;
            }

            return;
        }


        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if(DebugMaster.LOGS_LEVEL >= 3) 
                Debug.Log("Escape key captured from Render to Texture Tester");
            
            viewer.Disable();
            return;
        }
	}
	
	#endregion

    private void ActivateNextAirplane()
    {
        AEStoreLibrary storeLibrary = (AEStoreLibrary)GameObject.FindObjectOfType(typeof(AEStoreLibrary));

        if (storeLibrary != null)
        {
            // Uses the index before advancing it, then wraps to 0 at the end, so items are visited
            // in order and the cycle restarts. The list must not be empty.
            AEStoreItem storeItem = storeLibrary.Airplanes[this.idxAirplanes];
            idxAirplanes++;

            if (idxAirplanes >= storeLibrary.Airplanes.Count)
            {
                idxAirplanes = 0;
            }

            viewer.ActivateStoreItem(AEStoreItemType.Airplanes, storeItem.VisualIdentifier, false);

            StartCoroutine(WaitAndCapture(storeItem.Title));
        }
    }


    private void ActivateNextMisc()
    {
        AEStoreLibrary storeLibrary = (AEStoreLibrary)GameObject.FindObjectOfType(typeof(AEStoreLibrary));

        if (storeLibrary != null)
        {
            AEStoreItem storeItem = storeLibrary.Miscellaneous[this.idxMisc];
            idxMisc++;

            if (idxMisc >= storeLibrary.Miscellaneous.Count)
            {
                idxMisc = 0;

                if(DebugMaster.LOGS_LEVEL >= 3) 
                    Debug.Log("LOOPED THROUGH ALL MISC");
            }

            viewer.ActivateStoreItem(AEStoreItemType.Miscellaneous, storeItem.VisualIdentifier, false);

            StartCoroutine(WaitAndCapture(storeItem.Title));
        }
    }


    /// <summary>
    /// Waits two seconds before capturing, then moves on to the next misc item.
    /// </summary>
    private IEnumerator WaitAndCapture(string name)
    {
        yield return new WaitForSeconds(2f);

        // Slashes in titles become underscores so that each title stays a single file name.
        name = name.Replace('/', '_');

        Application.CaptureScreenshot("C:/TestScreenshots/" + name + ".png");

        if(DebugMaster.LOGS_LEVEL >= 3) 
            Debug.Log("Captured screenshot");

        this.ActivateNextMisc();
    }

    private void ActivateNextBuilding() 
	{
		AEStoreLibrary storeLibrary = (AEStoreLibrary)GameObject.FindObjectOfType(typeof(AEStoreLibrary));
		
		if (storeLibrary != null)
		{
			AEStoreItem storeItem = storeLibrary.Buildings[this.idxBuildings];
			this.idxBuildings++;
			
			if (this.idxBuildings >= storeLibrary.Buildings.Count)
				this.idxBuildings  =0;
			
			// The flag is the parity of the already advanced index: the first building passes
			// false, the second true.
			viewer.ActivateStoreItem(AEStoreItemType.Buildings, storeItem.VisualIdentifier
				, (this.idxBuildings % 2) == 0);
		}
	}
	
	private void ActivateNextAirport()
	{
		AEStoreLibrary storeLibrary = (AEStoreLibrary)GameObject.FindObjectOfType(typeof(AEStoreLibrary));
		
		if (storeLibrary != null)
		{
			AEStoreItem storeItem = storeLibrary.Airports[this.idxAirports];
			this.idxAirports++;
			
			if (this.idxAirports >= storeLibrary.Airports.Count)
				this.idxAirports = 0;
			
			viewer.ActivateStoreItem(AEStoreItemType.Airports, storeItem.VisualIdentifier
				, (this.idxAirports % 2) == 0);
		}
	}

}
