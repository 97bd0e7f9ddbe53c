/*
 * Draws an in-game panel for controlling game time and handles two debug hotkeys. OnGUI draws a
 * header that toggles Expanded. When expanded, it shows start, stop, pause and resume buttons and
 * a time-scale slider, all calling GameTime directly. Keys are checked on every OnGUI call,
 * whether or not the panel is expanded.
 */
using JalteVex.Garvavik;
using System;
using UnityEngine;

/// <summary>
/// Provides an ingame debugging console window for controlling game time.
/// </summary>
public class GameTimeDebugView : MonoBehaviour {

    public bool Expanded;
    public Rect size = new Rect(0, 100, 425, 100);

    /*****************************************************************************/
    /// callbacks ---------------------------------

    void OnGUI() {
        if (Expanded) {
            GUI.Box(size, string.Empty);
        }

        GUILayout.BeginArea(size);
        GUILayout.BeginVertical();

        GUI.color = Color.cyan;
        if (GUILayout.Button("Game Time Options (" + ((Expanded) ? "Collapse" : "Expand") + ")")) {
            Expanded = !Expanded;
        }
        GUI.color = Color.white;

        if (Expanded) {
            DrawGameTimeOptions();
        }

        handleKeys();

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    void handleKeys() {
        // Only KeyDown events are handled. OnGUI runs several times per frame for layout and
        // repaint, and this check keeps those extra passes from repeating the action.
        if (Event.current.type == EventType.KeyDown) {
            if (Input.GetKeyDown(KeyCode.F6)) {
                // F6 steps through the Era values by integer cast and wraps at the count. For
                // example, with three eras, era 2 becomes 3, which is not below 3, so it resets to
                // 0. This only holds if the enum values run from 0 upward without gaps.
                int targetEra = (int)AMCore.Instance.gameLayerManager.currentEra;
                targetEra++;
                if (targetEra >= Enum.GetValues(typeof(Era)).Length) {
                    targetEra = 0;
                }
                AMCore.Instance.gameLayerManager.currentEra = (Era)targetEra;
                if (DebugMaster.LOGS_LEVEL >= 3) {
                    Debug.Log("Era Switched to " + AMCore.Instance.gameLayerManager.currentEra);
                }
            }

            if (Input.GetKeyDown(KeyCode.F7)) {
                // F7 adds one inventory airplane for every airplane type flagged ArtAvailable.
                // Types without art are skipped.
                foreach (AirplaneSharedInfo planeInfo in AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo) {
                    if (planeInfo.ArtAvailable) {
                        AMCore.Instance.inventoryData.AddAirplane(planeInfo.Key);
                    }
                }
                if (DebugMaster.LOGS_LEVEL >= 3) {
                    Debug.Log("All planes added");
                }
            }
        }
    }

    private void DrawGameTimeOptions() {

        #region buttons row
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Start Time")) {
            GameTime.Start();
        }
        if (GUILayout.Button("Stop Time")) {
            GameTime.Stop();
        }
        if (GUILayout.Button("Pause Time")) {
            GameTime.Pause();
        }
        if (GUILayout.Button("Resume Time")) {
            GameTime.Resume();
        }
        GUILayout.EndHorizontal();
        #endregion

        GUILayout.Space(10);

        #region Sliders Column
        GUILayout.BeginHorizontal();
        GUILayout.Label("GameTime.TimeScale: " + GameTime.TimeScale, GUILayout.Width(200));
        // The slider spans 1 to 100 and is rounded to one decimal. Its value is written back
        // through SetTimeScale on every GUI call, even when it has not moved.
        GameTime.SetTimeScale(MathHelper.RoundWithPrecision(GUILayout.HorizontalSlider(GameTime.TimeScale, 1, 100), 1));
        GUILayout.EndHorizontal();
        #endregion
    }

    /*****************************************************************************/
}
