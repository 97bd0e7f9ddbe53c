/*
 * Once, on Start, saves a screenshot named by fileName under Application.persistentDataPath.
 */
using UnityEngine;
 
public class CaptureScreenShot : MonoBehaviour
{
    public string fileName = "ScreenShot.PNG";

    private void Start ()
    {
        Application.CaptureScreenshot(Application.persistentDataPath + "/" + fileName);
    }
}
