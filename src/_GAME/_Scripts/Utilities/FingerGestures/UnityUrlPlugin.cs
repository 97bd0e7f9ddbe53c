/*
 * Lazily created singleton that only does work on Android. The constructor fetches the current
 * Unity activity and a Java helper class, and GetURL passes the activity to that class's static
 * getActivities. It splits the returned text on newlines, and returns null on other platforms,
 * after a failed setup or when the call throws.
 */
using UnityEngine;
using System;
 
public class UnityUrlPlugin
{
	private static UnityUrlPlugin _instane;
	 
	public static UnityUrlPlugin Instance
	{
		get
	    {
			// Created on first read of Instance, so the Java lookups in the constructor run then.
			if (_instane == null) _instane = new UnityUrlPlugin();
			return _instane;
		}
	}

    private AndroidJavaClass classHandle = null;
	private AndroidJavaObject obj_Activity = null;

	public UnityUrlPlugin()
	{
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

		try
        {
		    using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		    {
		    	obj_Activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		    	classHandle = new AndroidJavaClass("com.you.UnityUrlPlugin");
		    }
		}
        catch(Exception e)
        {
			if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError(e.Message + e.StackTrace);
        }
	}

 	
	public string[] GetURL()
	{
        // Both handles are null off Android or when the constructor caught an exception.
        if(classHandle == null || obj_Activity == null)
        {
            return null;
        }

        try
        {
		    string url = classHandle.CallStatic<string>("getActivities", new object[] { obj_Activity });
			// For example "a\nb" gives two entries, and a trailing newline adds an empty last
			// entry.
			string[] args = url.Split('\n');

		    return args;
        }
        catch(Exception e)
		{
			if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError(e.Message + e.StackTrace);
		}

        return null;
	}
}
