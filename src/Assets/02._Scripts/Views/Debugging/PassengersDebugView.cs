/*
 * Draws an in-game panel that inspects passengers, either across the whole world or for one
 * selected airplane, airport or airport entity. Other views call the Show methods to choose what
 * is inspected, and each call clears the other two selections. When expanded, the chosen passenger
 * queues are split into groups by passenger state. Only the group whose label matches visableKey
 * is expanded, and its rows are skipped while out of view to keep long lists fast. The header also
 * shows the passengers controller's last spawn counters and update time.
 */
using JalteVex.Garvavik;
using UnityEngine;

/*****************************************************************************/


public class PassengersDebugView : MonoBehaviour {

    public bool Expanded;

    public Rect size = new Rect(0, 100, 425, 500);
    
    private AirplaneWO selectedAirplane;
    private AirportWO selectedAirport;
    private AirportEntityWO selectedAirportEntity;

    /// <summary>
    /// A single scroll position is shared by every view mode. It also decides which rows
    /// drawPassengersList actually draws.
    /// </summary>
    private Vector2 scrollPos;

    /// this is used to keep track of which collapsed panal in the 
    /// passenger list is open  
    private string visableKey;

    /// <summary>
    /// Each Show method sets exactly one of the three selections and nulls the others. DrawGUI
    /// picks its mode from whichever one is non-null.
    /// </summary>
    public void ShowAirplanePassengers(AirplaneWO airplane) {
        selectedAirplane = airplane;
        selectedAirport = null;
        selectedAirportEntity = null;
    }

    public void ShowAirportPassengers(AirportWO airport) {
        selectedAirplane = null;
        selectedAirport = airport;
        selectedAirportEntity = null;
    }

    public void ShowAirportEntityPassengers(AirportEntityWO airportEntity) {
        if(DebugMaster.LOGS_LEVEL >= 2) {
            Debug.LogWarning("ShowAirportEntityPassengers");
        }
        selectedAirplane = null;
        selectedAirport = null;
        selectedAirportEntity = airportEntity;
    }

    /*****************************************************************************/
    /// callbacks ---------------------------------

    void OnGUI() {
        DrawGUI();
    }

    private void DrawGUI() {

        if (Expanded) {
            GUI.Box(size, string.Empty);
        }

        GUILayout.BeginArea(size);
        GUILayout.BeginVertical();

        WorldData worldData = AMCore.Instance.worldData;

        string title = "All world passengers";
        // The checks run in order, so a later non-null selection would override an earlier title.
        // The Show methods only ever set one selection.
        if (selectedAirplane != null) {
            title = "Airplane \"" + selectedAirplane.mySharedInfo.Key.ToString() + " (" + selectedAirplane.ID + ")\" passengers";
        }
        if (selectedAirport != null) {
            title = "Airport \"" + selectedAirport.FullName + " (" + selectedAirport.ID + ")\" passengers";
        }
        if (selectedAirportEntity != null) {
            title = "Airport Entity \"" + selectedAirportEntity.ID + "\" passengers";
        }

        GUI.color = Color.cyan;

        int activeGates = AMCore.Instance.controllers.passengers.spawnDebug_Destinations;
        int pNormal     = AMCore.Instance.controllers.passengers.spawnDebug_PassengersNormal;
        int pTransfer   = AMCore.Instance.controllers.passengers.spawnDebug_PassengersTransfer;
        int pp          = AMCore.Instance.controllers.passengers.spawnDebug_PP;
        float state     = MathHelper.RoundWithPrecision(AMCore.Instance.controllers.passengers.StateUpdateMS,2);

        if (GUILayout.Button(title + " (" + ((Expanded) ? "Collapse" : "Expand") 
                             + ") ( gates: " + activeGates 
                                  + ", new Normal: " + pNormal 
                                  + ", new Transfer: " + pTransfer 
                                  + ", total pp: " + pp
                                  + ", WO's: " + worldData.passengers.Count + " in " + state + " ms!)")) {

           Expanded = !Expanded;
        }
        GUI.color = Color.white;

		if (Expanded) {

			// Clearing the selections also clears visableKey. With the key null, the
			// all-passengers list, which is drawn under a null key, is expanded straight away.
			if(selectedAirplane != null || selectedAirport != null || selectedAirportEntity != null) {
				if (GUILayout.Button("Show all Passenger Units")) {
					selectedAirplane = null;
					selectedAirport = null;
					selectedAirportEntity = null;
                    visableKey = null;
				}
			}

			if (selectedAirplane != null) {
				scrollPos = GUILayout.BeginScrollView(scrollPos);
				DrawPassengersQueue(selectedAirplane.airplanePassengers);
				GUILayout.EndScrollView();
			} else if (selectedAirport != null) {
				scrollPos = GUILayout.BeginScrollView(scrollPos);
				// draw the airport passengers first, then each terminal
				// followed by its gates
				DrawPassengersQueue(selectedAirport.airportPassengers);
				// Each terminal is indented 20px under the airport, and each gate a further 20px
				// under its terminal, so the nesting mirrors airport, terminal and gate ownership.
				foreach (TerminalWO t in selectedAirport.Terminals) {
					GUILayout.BeginHorizontal();
					GUILayout.Space(20);
					GUILayout.BeginVertical();
					GUILayout.Box("Terminal " + t.ID);
					DrawPassengersQueue(t.terminalPassengers);
					foreach (GateWO g in t.Gates) {
						GUILayout.BeginHorizontal();
						GUILayout.Space(20);
						GUILayout.BeginVertical();
						GUILayout.Box("Gate " + g.ID);
						DrawPassengersQueue(g.gatePassengers);
						GUILayout.EndVertical();
						GUILayout.EndHorizontal();
					}
					GUILayout.EndVertical();
					GUILayout.EndHorizontal();
				}
				GUILayout.EndScrollView();
			} else if (selectedAirportEntity is IPassengersQueueWO) {
				scrollPos = GUILayout.BeginScrollView(scrollPos);
				DrawPassengersQueue((selectedAirportEntity as IPassengersQueueWO).GetPassengersQueue());
				GUILayout.EndScrollView();
			} else {
				scrollPos = GUILayout.BeginScrollView(scrollPos);
				DrawAllPassengers();
				GUILayout.EndScrollView();
			}
		}

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void DrawPassengersQueue(PassengersQueue queue) {
        // A null queue, for example one already disposed, draws nothing.
        if(queue == null) {
            return;
        }

        System.Collections.Generic.Dictionary<PassengerState, System.Collections.Generic.List<PassengerWO>> stateList;
        stateList = WorldObjectHelper.GetSortedList(queue.GetList());

        // Each state group becomes its own collapsible list, labelled with the state name.
        foreach (System.Collections.Generic.KeyValuePair<PassengerState, System.Collections.Generic.List<PassengerWO>> kvp in stateList) {
            drawPassengersList("State: " + kvp.Key.ToString(), kvp.Value);
        }
    }

    private void DrawAllPassengers() {
        drawPassengersList(null, AMCore.Instance.worldData.passengers);
    }

    private void drawPassengersList(string Key, System.Collections.Generic.List<PassengerWO> List) {
        float stateWith = 100;
        GUILayout.BeginVertical();
        // Only named groups get a toggle header. The unnamed all-passengers list has none and is
        // shown whenever visableKey is null.
        if (Key != null && Key != string.Empty) {
            int passengerUnits = 0;

            foreach (PassengerWO p in List) {
                // The header counts passenger units, not objects. For example, passengers with
                // unit sizes 2, 1 and 4 show as "(7)".
                passengerUnits += p.UnitSize;
            }

            if (GUILayout.Button(Key + " (" + passengerUnits + ")", GUILayout.Height(20))) {
                // Clicking an open group closes it. Clicking another group opens that one, so at
                // most one group is expanded at a time.
                visableKey = (visableKey != Key) ? Key : null;
            }
        }

        if (Key == visableKey) {
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();
            GUILayout.Space(30);
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;
            for (int i = 0; i < List.Count; i++) {
                PassengerWO p = List[i];
                // Rows are assumed to be 20px tall. Off-screen rows are replaced by a 20px spacer
                // so the scroll height stays right. For example, with scrollPos.y 100 and a height
                // of 500, row 4 (top 80) is a spacer, and rows 5 through 31 are drawn, since row
                // 31's bottom is 640, within 650.
                if (i * 20 - scrollPos.y < 0 || (i + 1) * 20 - scrollPos.y > size.height + 50) {
                    GUILayout.Space(20);
                } else {

                    GUILayout.BeginHorizontal(GUILayout.Height(20));
                    // if it is a child passenger make it another color
                    if (p.isClone) {
                        // Cloned passengers use cyan for transfers and blue otherwise. Originals
                        // use green for transfers and white otherwise.
                        GUI.color = (p.IsTransfer) ? Color.cyan : Color.blue;
                    } else {
                        GUI.color = (p.IsTransfer) ? Color.green : Color.white;
                    }
                    GUILayout.Label("(" + p.ID + "->" + p.DestinationKey + ") @" + GetParentInfo(p) + " PU: " + p.UnitSize, GUILayout.Width(260));
                    GUILayout.Box(string.Empty,GUILayout.Width(10));
					GUILayout.Space(4);
                    GUILayout.Label(p.State.ToString(), GUILayout.Width(stateWith));

                    GUI.enabled = false;
                    GUILayout.HorizontalSlider(p.StatePosition, 0, 1);
                    GUI.enabled = true;

                    GUILayout.Label(" :-) " + MathHelper.RoundWithPrecision(p.Happiness, 2) + "% lt: " + MathHelper.RoundWithPrecision(p.LifeTime, 2), GUILayout.Width(75));
                    GUILayout.EndHorizontal();

                    // Transfer passengers get an extra line listing every airport they have
                    // visited so far.
                    if (p.IsTransfer) {
                        GUILayout.BeginHorizontal(GUILayout.Height(20));
                        GUILayout.Space(100);
                        string visited = string.Empty;
                        foreach (string ap in p.VisitedAirports) {
                            visited += " - " + ap;
                        }
                        GUILayout.Label("Visited Airports: " + visited);
                        GUILayout.EndHorizontal();
                    }
                }
                // The colour is reset after every row, drawn or skipped, so one passenger's tint
                // never leaks into the next.
                GUI.color = Color.white;
            }
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
    }
	/// <summary>
	/// Builds a short location string from the passenger's parent. It returns an empty string when
	/// there is no parent or when the parent type is not listed.
	/// </summary>
	private string GetParentInfo(PassengerWO passenger) {
		string parent = string.Empty;
		WorldObject parentWO = passenger.Parent;
		
		if(parentWO != null) {
			if (parentWO is AirportWO) {
				parent += string.Empty + (parentWO as AirportWO).Key;
			} else if (parentWO is AirplaneWO) {
				parent += "plane( " + (parentWO as AirplaneWO).Key.ToString() + ") @ " + (parentWO as AirplaneWO).CurrentAirportKey + " ->" + (parentWO as AirplaneWO).CurrentDestinationKey ;
			} else if (parentWO is GateWO) {
				parent += "gate(" + parentWO.ID + ") @ " + (parentWO as GateWO).ParentAirportKey;
			} else if (parentWO is TerminalWO) {
				parent += "term(" + parentWO.ID + ") @ " + (parentWO as TerminalWO).ParentAirportKey;
			}  else if (parentWO is AirportEntityWO) {
				parent += "entity(" + parentWO.ID + ") @ " + (parentWO as AirportEntityWO).ParentAirportKey;
			}
		}

		return parent;
	}
}
