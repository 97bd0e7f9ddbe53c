/*
 * Holds the prefabs and materials assigned in the inspector for event markers, weather tiles,
 * airport locks and labels.
 */
using UnityEngine;

public class WorldEventLibrary : MonoBehaviour
{
    public Material guiGrayscaleMaterial;
    public GameObject AirportLock;
    public GameObject EventZoneMarker;
    public GameObject Hurricane;
    public GameObject WeatherReportDirectionalTile;
    public GameObject WeatherReportSpotTile;
    public GameObject DiversionZoneMarker;
    public Material AirportLabelMaterial;
    public Material AirplaneLabelMaterial;
}
