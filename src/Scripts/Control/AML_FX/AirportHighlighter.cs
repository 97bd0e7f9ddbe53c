/*
 * Manages glow beams over airports, one per key, creating each beam on first request just above
 * the airport and caching it. Highlight calls resolve keys or airports to beams and give each a
 * target scale and color. Stopping sets the target to black, and once that lerp completes
 * OnFxBeamLerpComplete disables the beam. Leaving the world layer disables every cached beam at
 * once. In debug mode LateUpdate maps keys onto these same calls for testing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AirportHighlighter : MonoBehaviour {

    private Transform myTransform;

    public Color defaultColor = Color.white;
    public float defaultScale = 1f;
    public bool doDebug = true;

    /// <summary>
    /// Keyed by GameObject name for beams found in the scene and by airport key for created ones;
    /// Dictionary.Add throws on a duplicate key, so two scene beams with the same name stop
    /// InitBeams.
    /// </summary>
    private Dictionary<string, AirportFXBeam> airportBeams = new Dictionary<string, AirportFXBeam>();

	void Awake() {
        myTransform = transform;

        InitBeams();

        AMCore.Instance.gameLayerManager.OnChangeLayerStart += OnGameLayerChanged;
	}

    void OnDestroy() {
        if (AMCore.Instance.gameLayerManager != null)
            AMCore.Instance.gameLayerManager.OnChangeLayerStart -= OnGameLayerChanged;

        if (airportBeams != null) {
            foreach (var kvp in airportBeams) {
                if (kvp.Value != null)
                    kvp.Value.OnLerpComplete -= OnFxBeamLerpComplete;
            }
        }
    }

    void InitBeams() {
        airportBeams.Clear();

        AirportFXBeam[] allAirports = (AirportFXBeam[])FindObjectsOfType(typeof(AirportFXBeam));

        foreach (AirportFXBeam fxBeam in allAirports) {
            airportBeams.Add(fxBeam.gameObject.name, fxBeam);
        }
    }


    public AirportFXBeam GetAirportBeam(string airportKey) {

        AirportFXBeam fxBeam = airportBeams.ContainsKey(airportKey) ?
            airportBeams[airportKey] : null;

        // For a key not cached yet, the airport is looked up in world data; an unknown key returns
        // null and creates nothing.
        if (fxBeam == null) {
            AirportWO AirportWO = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey);
            if (AirportWO == null)
                return null;

            fxBeam = AirportFXBeam.FromObject(myTransform);
            fxBeam.name = airportKey;

            // Moves the beam 0.1 units outward along the direction from the world origin to the
            // airport and points its up axis the same way, so it stands radially on the globe.
            fxBeam.transform.position = AirportWO.WorldPosition + AirportWO.WorldPosition.normalized * 0.1f;
            fxBeam.transform.up = AirportWO.WorldPosition.normalized;
            fxBeam.OnLerpComplete += OnFxBeamLerpComplete;

            airportBeams.Add(airportKey, fxBeam);
        }
        else {
            // A cached beam is re-enabled here, so StopHighlight also turns a hidden beam back on
            // before fading it to black.
            fxBeam.Enable();
        }

        return fxBeam;
    }

    void OnFxBeamLerpComplete(object sender, EventArgs e) {
        if (sender is AirportFXBeam) {
            AirportFXBeam fxBeam = (AirportFXBeam)sender;

            // Only beams that finished fading to black are hidden; a lerp ending on any other
            // color leaves the beam visible.
            if (fxBeam.CurrentColor == Color.black)
                fxBeam.Disable();
        }
    }

    public void OnGameLayerChanged(GameLayerType layerType) {
        // Disables at once with no fade, unlike StopAllHighlights.
        if (layerType != GameLayerType.world) {
            foreach (var kvp in airportBeams) {
                kvp.Value.Disable();
            }
        }
    }

    public void StopAllHighlights() {
        foreach (var kvp in airportBeams) {
            kvp.Value.SetTargetColor(Color.black);
        }
    }
    public void StopHighlight(string airportKey) {
        AirportFXBeam fxBeam = GetAirportBeam(airportKey);

        if (fxBeam != null)
            fxBeam.SetTargetColor(Color.black);
    }

    public void HighlightAirport(AirportWO airport, Color color) {
        HighlightAirports(new AirportWO[] { airport }, new Color[] { color });
    }
    public void HighlightAirport(string airportKey, Color color) {
        HighlightAirports(new string[] { airportKey }, new Color[] { color });
    }
    public void HighlightAirports(IEnumerable<AirportWO> airports, Color color, float scale = 1f) {
        // Swaps the defaults in only for this call, then restores white and 1 rather than whatever
        // values were set before.
        defaultColor = color;
        defaultScale = scale;
        HighlightAirports(airports);
        defaultColor = Color.white;
        defaultScale = 1f;
    }
    public void HighlightAirports(IEnumerable<AirportWO> airports, Color[] colors = null) {
        List<AirportFXBeam> fxBeams = new List<AirportFXBeam>();

        foreach (AirportWO o in airports) {
            fxBeams.Add(GetAirportBeam(o.Key));
        }

        ApplyAirportHighlights(fxBeams, colors);
    }
    public void HighlightAirports(IEnumerable<string> airportsKeys, Color[] colors = null) {
        List<AirportFXBeam> fxBeams = new List<AirportFXBeam>();

        foreach (string key in airportsKeys) {
            fxBeams.Add(GetAirportBeam(key));
        }

        ApplyAirportHighlights(fxBeams, colors);
    }

    void ApplyAirportHighlights(List<AirportFXBeam> beams, Color[] colors) {
        for (int i = 0; i < beams.Count; i++) {
            // Colors match beams by position, and a null beam still uses up its index: for keys
            // {A, X, B} with colors {red, green} and X unknown, A is red, X is skipped and B gets
            // defaultColor because index 2 is past the array.
            Color c = colors != null && i < colors.Length ?
                colors[i] : defaultColor;

            AirportFXBeam beam = beams[i];
            if (beam == null)
                continue;
            // Scale always comes from defaultScale; no per-beam scale is passed in.
            beam.SetTargetScale(defaultScale);
            beam.SetTargetColor(c);
            beam.Enable();
        }
    }



    #region Testing Stuff

    /// <summary>
    /// Debug keys: v fades all out, b highlights every airport in white, n in one random color, m
    /// colors airports by route distance from the selected one.
    /// </summary>
    public void LateUpdate() {
        if (doDebug) {
            if (Input.GetKeyUp("v")) {
                StopAllHighlights();
            }
            else if (Input.GetKeyUp("b")) {
                defaultColor = Color.white;
                HighlightAirports(AMCore.Instance.worldData.airports);

            }
            else if (Input.GetKeyUp("n")) {
                // The random color stays in defaultColor afterwards and is used by later calls
                // that pass no colors.
                defaultColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
                HighlightAirports(AMCore.Instance.worldData.airports);
            }
            else if (Input.GetKeyUp("m")) {
                List<AirportWO> AirportWOs = AMCore.Instance.worldData.airports;

                AirportWO curSelection = AirportWOs.Find(item => item.myComponent.isSelected);

                if (curSelection != null) {
                    List<AirportWO> shortHaulAirports = new List<AirportWO>();
                    List<AirportWO> medHaulAirports = new List<AirportWO>();
                    List<AirportWO> longHaulAirports = new List<AirportWO>();

                    foreach (AirportWO airport in AirportWOs) {
                        if (airport == curSelection)
                            continue;

                        DistanceClassification routeDistance = GlobeHelper.CalcDistanceClassification(airport, curSelection);

                        switch (routeDistance) {
                            case DistanceClassification.shortHaul:
                                shortHaulAirports.Add(airport);
                                break;
                            case DistanceClassification.mediumHaul:
                                medHaulAirports.Add(airport);
                                break;
                            case DistanceClassification.longHaul:
                                longHaulAirports.Add(airport);
                                break;
                        }
                    }

                    // Each group is colored through defaultColor, which stays blue after this
                    // branch until something sets it again.
                    defaultColor = Color.green;
                    HighlightAirports(shortHaulAirports);

                    defaultColor = Color.cyan;
                    HighlightAirports(medHaulAirports);

                    defaultColor = Color.blue;
                    HighlightAirports(longHaulAirports);

                    // The selected airport was skipped in the loop and gets its own white
                    // highlight here.
                    HighlightAirport(curSelection, Color.white);
                }

            }
        }
    }

    #endregion

}
