/*
 * Draws an in-game immediate-mode panel, rebuilt on every OnGUI call, that lists all world
 * airplanes and lets a tester add, remove or shelve them. A header button toggles Expanded and
 * shows the airplane controller's last state-update time. When expanded, a two-dropdown menu picks
 * an airport and an airplane type and spawns a plane there. Below it a scrolled list draws one row
 * per airplane. Each list action goes through AMCore's airplane controller, and the list loop
 * stops as soon as a row reports an action that changes the airplane set.
 */
using JalteVex.Garvavik;
using UnityEngine;

/*****************************************************************************/


/// <summary>
/// Provides an ingame debugging console window for managing and overviewing airplanes
/// </summary>
public class AirplanesDebugView : MonoBehaviour {

    public bool Expanded;

    /// <summary>
    /// Both dropdowns are created lazily on the first draw and then kept, so their selected index
    /// and button text survive between GUI calls.
    /// </summary>
    private GuiDropDownRenderer aiportDropDown;
    private GuiDropDownRenderer airplaneDropDown;

    private AirportWO targetAirport;
    private AirplaneSharedInfo targetAirplaneInfo;

    /// <summary>
    /// Serves as both the background box and the layout area, so moving or resizing the panel only
    /// needs this rect.
    /// </summary>
    public Rect size = new Rect(0, 100, 425, 500);

    public int maxDropDownItems = 10;

    private Vector2 scrollPosition = Vector2.zero;

    /*****************************************************************************/
    /// callbacks ---------------------------------

    void OnGUI() {
        if (Expanded) {
            GUI.Box(size, string.Empty);
        }

        GUILayout.BeginArea(size);
        GUILayout.BeginVertical();

        GUI.color = Color.cyan;
        // Clicking flips Expanded. The label reads it first, so it shows the action the click will
        // take.
        if (GUILayout.Button("Airplanes in the World (" + ((Expanded) ? "Collapse" : "Expand") + ") (" + AMCore.Instance.controllers.airplanes.StateUpdateMS + " ms!)")) {
            Expanded = !Expanded;
        }
        GUI.color = Color.white;

        if (Expanded) {
            DrawAirplanes();
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void DrawAirplanes() {
        #region add someting..
        drawAddAirplaneMenu();
        #endregion

        GUILayout.Space(15);

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        GUILayout.BeginVertical();

        foreach (AirplaneWO airplaneWO in AMCore.Instance.worldData.airplanes) {
            // A true result means this row removed the airplane or sent it to inventory. Returning
            // here stops the foreach before it continues over a list that may have just changed.
            if (drawAirplaneListItem(airplaneWO)) {
                return;
            }
        }

        GUILayout.EndVertical();
        GUILayout.EndScrollView();
    }

    private void drawAddAirplaneMenu() {
        GUILayout.BeginVertical();

        WorldData worldData = AMCore.Instance.worldData;
        SharedInfoLibrary sharedInfoLibrary = AMCore.Instance.libraries.sharedInfo;

        #region Airports Drop down
        if (aiportDropDown == null) {
            aiportDropDown = new GuiDropDownRenderer();
            aiportDropDown.buttonContent = new GUIContent("Target Airport");
        }

        // The names arrays are rebuilt from the live lists on every GUI call, so the dropdowns
        // follow airports and airplane types that are added or removed at runtime.
        int listLen = worldData.airports.Count;
        string[] airportNames = new string[listLen];
        for (int i = 0; i < listLen; i++) {
            airportNames[i] = worldData.airports[i].FullName;
        }

        // Each dropdown takes half the panel width less a 5px gap. For the default width of 425,
        // the left one spans 0 to 207.5 and the right one starts at 217.5.
        if (aiportDropDown.Draw(new Rect(0, 20, size.width / 2 - 5, 20), airportNames, maxDropDownItems)) {
            // listIndex indexes both the names array and the source list because the array was
            // filled in list order. For example, picking the third entry gives listIndex 2, which
            // selects worldData.airports[2].
            aiportDropDown.buttonContent = new GUIContent(airportNames[aiportDropDown.listIndex]);
            targetAirport = worldData.airports[aiportDropDown.listIndex];
        }
        #endregion

        #region AirplanesTypes Drop downs
        if (airplaneDropDown == null) {
            airplaneDropDown = new GuiDropDownRenderer();
            airplaneDropDown.buttonContent = new GUIContent("Target Airplane-type");
        }

        listLen = sharedInfoLibrary.AirplanesSharedInfo.Count;
        string[] airplaneTypesNames = new string[listLen];
        for (int i = 0; i < listLen; i++) {
            airplaneTypesNames[i] = sharedInfoLibrary.AirplanesSharedInfo[i].Key;
        }

        if (airplaneDropDown.Draw(new Rect(size.width / 2 + 5, 20, size.width / 2 - 5, 20), airplaneTypesNames, maxDropDownItems)) {
            airplaneDropDown.buttonContent = new GUIContent(airplaneTypesNames[airplaneDropDown.listIndex]);
            targetAirplaneInfo = sharedInfoLibrary.AirplanesSharedInfo[airplaneDropDown.listIndex];
        }
        #endregion

        GUILayout.Space(20);

        #region New Button
        // The add button only appears once both an airport and a type have been chosen. Until then
        // a hint label takes its place.
        if (targetAirport != null && targetAirplaneInfo != null) {
            if (GUILayout.Button("Add " + targetAirplaneInfo.FullName + " @ " + targetAirport.FullName)) {
                AirplaneWO newAirplane = AMCore.Instance.controllers.airplanes.CreateNewAirplaneWO(targetAirplaneInfo.Key);
                newAirplane.CurrentAirportKey = targetAirport.Key;
                // The world object is always created. The scene component is only attached in play
                // mode.
                if (Application.isPlaying) {
                    AMCore.Instance.controllers.airplanes.AttachAirplaneComponent(newAirplane);
                }
            }
        } else {
            GUILayout.Label("Select an Airport and Airplane-type first...");
        }
        #endregion

        GUILayout.EndVertical();
    }

    private bool drawAirplaneListItem(AirplaneWO airplaneWO) {
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();

        #region State column
        // This changes the alignment on the shared GUI skin, so it also affects buttons drawn
        // after this point.
        GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        // A red state button flags a plane that needs a dropoff.
        GUI.color = (airplaneWO.AirplanesNeedsDropoff) ? Color.red : Color.white;
		if (GUILayout.Button(airplaneWO.State.ToString(), GUILayout.Width(75))) {
            // Clicking the state button sets the plane's progress through its current state to 1,
            // the end of the range the slider below shows.
            airplaneWO.StatePosition = 1f;
		}
        #endregion

        #region PU's column
        if (GUILayout.Button("PU's: " + airplaneWO.airplanePassengers.GetPassengerUnits(), GUILayout.Width(75))) {
            AMCore.Instance.views.passengersDebugView.ShowAirplanePassengers(airplaneWO);
        }
        #endregion


        #region slider
        // The slider is disabled so it only displays StatePosition and cannot be dragged.
        GUI.enabled = false;
        GUILayout.HorizontalSlider(airplaneWO.StatePosition, 0, 1);
        GUI.enabled = true;
        #endregion

		#region REMOVE
		GUI.color = Color.red;
		if (GUILayout.Button("X", GUILayout.Width(50))) {
            // The scene component is detached before the world object is removed.
            AMCore.Instance.controllers.airplanes.DetachAirplaneComponent(airplaneWO);
            AMCore.Instance.controllers.airplanes.RemoveAirplaneWO(airplaneWO);
			// GUI.color is global GUI state, so it is reset to white before the early return.
			// Otherwise the red tint would carry into later controls.
			GUI.color = Color.white;
			return true;
		}
		#endregion

		#region INVENTORY
		GUI.color = new Color(1, 0.5f, 0);
		if (GUILayout.Button("INV", GUILayout.Width(50))) {
			AMCore.Instance.controllers.airplanes.SendAirplaneToInventory(airplaneWO);
			GUI.color = Color.white;
			return true;
		}
		#endregion

		GUI.color = Color.white;

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Space(50);
        // The detail row is indented 50px. It appends the destination only when one is set, and
        // the retour marker only while the plane is on a return flight.
        GUILayout.Label(airplaneWO.mySharedInfo.Key + " (ID: " + airplaneWO.ID 
                        + " - Health: " + MathHelper.RoundWithPrecision(airplaneWO.Health,2) 
                        + " - @" + airplaneWO.CurrentAirportKey
                        + ((airplaneWO.CurrentDestinationKey != null) ? " -> " + airplaneWO.CurrentDestinationKey : string.Empty)
						+ ((airplaneWO.isFlyingRetour) ? " -isRetour- " : string.Empty) + ")");
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
        GUILayout.Space(15);
        return false;
    }

    /*****************************************************************************/
}
