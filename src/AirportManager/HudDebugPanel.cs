/*
 * Provides a hidden developer panel drawn with Unity's immediate-mode GUI, holding buttons that
 * change game state for testing. When the debug master flag is on, OnGUI watches for a secret
 * pointer path through four screen corners and then the centre, and each completed path toggles
 * the panel. ToggleDrawDebugPanel is public and is checked apart from that flag, so setting it
 * directly also shows the panel.
 */
using System;
using UnityEngine;

public class HudDebugPanel : MonoBehaviour
{
	public bool ToggleDrawDebugPanel;

	private GameObject[] lineRenderers;

	private bool lineRenderersEnabled = true;

	private Vector2[] debugGesturePoints;

	private int debugGestureIdx;

	private void Start()
	{
		// The path visits points 75 px inside the top-left, top-right, bottom-right and
		// bottom-left corners, then the screen centre, in that order and in GUI coordinates.
		this.debugGesturePoints = new Vector2[]
		{
			new Vector2(75f, 75f),
			new Vector2((float)(Screen.width - 75), 75f),
			new Vector2((float)(Screen.width - 75), (float)(Screen.height - 75)),
			new Vector2(75f, (float)(Screen.height - 75)),
			new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2))
		};
	}

	private bool CheckDebugGesture()
	{
		if (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			// The toggle fires on the next frame with the pointer down after the fifth point is
			// reached, and progress then restarts.
			if (this.debugGestureIdx == this.debugGesturePoints.Length)
			{
				this.debugGestureIdx = 0;
				return true;
			}
			Vector2 gesturePoint = this.debugGesturePoints[this.debugGestureIdx];
			Vector2 pointerPosition = Input.mousePosition;
			// Input reports y from the bottom of the screen, while GUI coordinates count from the
			// top, so y is flipped before comparing.
			pointerPosition.y = (float)Screen.height - pointerPosition.y;
			// A squared distance below 10000 means the pointer is within 100 px of the point it
			// needs to reach next.
			if ((pointerPosition - gesturePoint).sqrMagnitude < 10000f)
			{
				this.debugGestureIdx++;
			}
		}
		return false;
	}

	private void OnGUI()
	{
		if (GRPCore.Instance.debugMaster.HudmananagerDebugPanel)
		{
			if (this.CheckDebugGesture())
			{
				this.ToggleDrawDebugPanel = !this.ToggleDrawDebugPanel;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				// Releasing the mouse clears progress, so the whole path must be traced in one
				// continuous press.
				this.debugGestureIdx = 0;
			}
		}
		if (this.ToggleDrawDebugPanel)
		{
			this.DrawDebugPanel();
		}
	}

	private void DrawDebugPanel()
	{
		// A very low depth makes this GUI draw above other OnGUI content.
		GUI.depth = -100000;
		float left = 10f;
		float top = 0f;
		float height = 50f;
		float width = 400f;
		// A red strip 420 px wide (400 plus a 10 px margin on each side) and full screen height
		// sits behind the buttons.
		GUI.DrawTexture(new Rect(0f, 0f, width + left * 2f, (float)Screen.height), AMCore.Instance.libraries.airportGUI.Red_2x2);
		if (GUI.Button(new Rect(left, top, width, height), "HIDE THIS PANEL"))
		{
			this.ToggleDrawDebugPanel = false;
		}
		// Each button sits 50 px below the one before, so the eleven buttons take 550 px from the
		// top.
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "SKIP CURRENT OBJECTIVE"))
		{
			AMCore.Instance.objectiveManager.getCurrentObjective().forceCompleteSubobjectives();
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "GIVE LOTS OF MONEY"))
		{
			// Random.Range with int arguments excludes the upper bound, so the amount is between
			// 999999 and 9999998.
			AMCore.Instance.inventoryData.changeCredits(UnityEngine.Random.Range(999999, 9999999), false, ChangeCreditsType.generic, 2014);
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "RANDOMIZE GLOBAL WEATHER"))
		{
			AMCore.Instance.weatherManager.RandomizeAirportWeatherCondition(AMCore.Instance.worldData.airports, AMCore.Instance.worldData.airports.Count);
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "ALL AIRPORTS MODERN POPULATED"))
		{
			// The stress-test helpers are looked up in the scene on each click, and their action
			// is skipped when none exists.
			ConnectionStressTester connectionStressTester = (ConnectionStressTester)UnityEngine.Object.FindObjectOfType(typeof(ConnectionStressTester));
			if (connectionStressTester != null)
			{
				// Existing connections are removed before the airports are re-injected at density
				// 5 in the modern era.
				connectionStressTester.RemoveAllConnections();
			}
			AirportInjector airportInjector = (AirportInjector)UnityEngine.Object.FindObjectOfType(typeof(AirportInjector));
			if (airportInjector != null)
			{
				airportInjector.airportDensityLevel = AirportDensityLevel._5;
				airportInjector.era = Era.Modern;
				airportInjector.InjectAirportDataALL();
			}
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "ADD RANDOM POPULAR CONNECTIONS"))
		{
			ConnectionStressTester connectionStressTester2 = (ConnectionStressTester)UnityEngine.Object.FindObjectOfType(typeof(ConnectionStressTester));
			if (connectionStressTester2 != null)
			{
				connectionStressTester2.AddLotsOfPopularConnections();
			}
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "ADD LOTS OF AIRPLANES"))
		{
			AirplaneStressTester airplaneStressTester = (AirplaneStressTester)UnityEngine.Object.FindObjectOfType(typeof(AirplaneStressTester));
			if (airplaneStressTester != null)
			{
				airplaneStressTester.AddLotsOfAirplanesToExistingConnections();
			}
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "UNLOCK ALL AIRPORTS IN WORLD"))
		{
			foreach (AirportWO airport in AMCore.Instance.worldData.airports)
			{
				AMCore.Instance.inventoryData.AddAirport(airport);
			}
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "SUPER FAST FORWARD"))
		{
			// Sets a time scale of 50; no button on this panel sets it back.
			GameTime.SetTimeScale(50f);
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "SPAWN WORLD EVENT"))
		{
			AMCore.Instance.worldEvents.manager.SpawnNewEvent(true);
		}
		top += height;
		if (GUI.Button(new Rect(left, top, width, height), "TOGGLE WORLD-EVENT-MANAGER DEBUG"))
		{
			GRPCore.Instance.debugMaster.WorldEvents_DrawDebugGUI = !GRPCore.Instance.debugMaster.WorldEvents_DrawDebugGUI;
		}
	}
}
