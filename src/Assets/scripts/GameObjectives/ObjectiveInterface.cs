/*
 * Runs periodic objective and achievement checks on Unity's InvokeRepeating timers, which start in
 * Start, and zeroes the GameTime counters every 120 seconds.
 */
using UnityEngine;

public class ObjectiveInterface : MonoBehaviour
{
    private ObjectiveManager OM;
    private AchievementManager AM;
    /// <summary>
    /// Read only in Start, so changing it afterwards leaves the running timer unchanged.
    /// </summary>
    public float checkObjectiveEvery = 2.0f;
    private float checkAchievementsEvery = 10.0f;
    private float doTimeEventsEvery = 120.0f;
    private bool autoCheck = true;

    private void Start()
    {
		OM = AMCore.Instance.objectiveManager;
        AM = new AchievementManager();
		
		if(autoCheck)
		{
			// InvokeRepeating finds handlers by string name, so renaming one silently stops its
			// timer; a delay of 0 makes the first call run immediately.
			InvokeRepeating("autoCheckObjectives", 0, checkObjectiveEvery);
            InvokeRepeating("autoCheckAchievements", 0, checkAchievementsEvery);
		}
        InvokeRepeating("timingGoogleEvents", 0, doTimeEventsEvery);
    }

    private void autoCheckObjectives()
	{
		OM.autoCheckInvoke();
	}

    private void autoCheckAchievements()
    {
        AM.autoCheckInvoke();
    }

    private void timingGoogleEvents()
    {
        GameTime.PauseTime = 0;
        GameTime.PlayTime = 0;
        GameTime.HelpTime = 0;
        GameTime.StatisticsTime = 0;

        GameTime.AirportViewTime = 0;
        GameTime.WorldViewTime = 0;
        GameTime.TimelineTime = 0;
        GameTime.ShopTime = 0;
    }
}
