/*
 * In Start, scans the shared airport entity info list and keeps the largest increment of each of
 * four upgrade kinds in public fields, then may log them. The maxima begin at the int and float
 * default of zero, so an empty list leaves all four at zero, and negative increments never lower
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameStatsSettings : MonoBehaviour
{
    [HideInInspector]
    public int MaxUpgrade_LandingSlots;
    [HideInInspector]
    public int MaxUpgrade_PopularitySlots;
    [HideInInspector]
    public float MaxUpgrade_HappinessPercentage;
    [HideInInspector]
    public float MaxUpgrade_MaintenancePercentage;

    [SerializeField] 
    public float GetLandingSlotMultiplier = 0.35f;
    private void Start()
    {
        //calculate max values
        List<AirportEntitySharedInfo> teml = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo;
        foreach (var item in teml)
        {
            // Each Mathf.Max call keeps a running maximum: LandingSlotsInc values 2, 5, 3 end with
            // MaxUpgrade_LandingSlots at 5.
            MaxUpgrade_LandingSlots = Mathf.Max(MaxUpgrade_LandingSlots, item.LandingSlotsInc);
            MaxUpgrade_PopularitySlots = Mathf.Max(MaxUpgrade_PopularitySlots, item.PopularitySlotsInc);
            MaxUpgrade_HappinessPercentage = Mathf.Max(MaxUpgrade_HappinessPercentage, item.HappinessPercentageInc);
            MaxUpgrade_MaintenancePercentage = Mathf.Max(MaxUpgrade_MaintenancePercentage, item.MaintenancePercentageInc);

        }

        // The log is only written when the debug level is at least DebugInfos.
        if (DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.DebugInfos) Debug.Log("MaxUpgrade_LandingSlots: " + MaxUpgrade_LandingSlots
            + "\nMaxUpgrade_PopularitySlots: " + MaxUpgrade_PopularitySlots
            + "\nMaxUpgrade_HappinessPercentage: " + MaxUpgrade_HappinessPercentage
            + "\nMaxUpgrade_MaintenancePercentage: " + MaxUpgrade_MaintenancePercentage);
    }
}
