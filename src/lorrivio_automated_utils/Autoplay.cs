using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug autoplayer (on while DebugMaster.AutoplayerEnabled is set): it keeps the game moving without a player
/// by travelling between the world and the owned airports: after worldStayDuration seconds on the globe it enters a
/// random owned airport, after airportStayDuration seconds there it goes back to the world.
/// </summary>
public class Autoplay : MonoBehaviour
{
	[SerializeField] private float worldStayDuration = 30f;
	[SerializeField] private float airportStayDuration = 20f;

	private float layerTime = 0f;

	void Update()
	{
		DebugMaster debugMaster = GRPCore.Instance.debugMaster;
		if (debugMaster == null || !debugMaster.AutoplayerEnabled)
			return;

		GameLayerManager layerManager = AMCore.Instance.gameLayerManager;
		if (layerManager == null || layerManager.transitionBusy || AMCore.Instance.worldData == null)
		{
			layerTime = 0f;
			return;
		}

		layerTime += Time.deltaTime;

		if (layerManager.currentGameLayer == GameLayerType.world && layerTime >= worldStayDuration)
		{
			List<AirportWO> owned = AMCore.Instance.worldData.airports.FindAll(item => item.Owned && !item.IsDisabled);
			if (owned.Count > 0)
			{
				AirportWO airport = owned[Random.Range(0, owned.Count)];
				if (DebugMaster.LOGS_LEVEL >= 3)
					Debug.Log("Autoplay: visiting airport " + airport.Key);
				layerManager.GotoAirportLayer(airport.Key);
			}
			layerTime = 0f;
		}
		else if (layerManager.currentGameLayer == GameLayerType.airport && layerTime >= airportStayDuration)
		{
			if (DebugMaster.LOGS_LEVEL >= 3)
				Debug.Log("Autoplay: back to the world");
			layerManager.GotoWorldLayer();
			layerTime = 0f;
		}
	}
}
