using System;
using JalteVex.Garvavik; // For [Savable]

/// <summary>
/// State of the passenger wave generator of one airport (AirportWO.waveData), see PassengersController.UpdateWaveGenerator.
/// The float counts grow with the spawn speed; each time their floor passes the last floor, that many passenger units spawn.
/// </summary>
[Serializable]
public class PassengersWaveData
{
	// Normal passengers
	[Savable] public float normalFloatCount;
	[Savable] public float normalFloorCount;
	
	// Transfer passengers
	[Savable] public float transferFloatCount;
	[Savable] public float transferFloorCount;
	
	public void Dispose()
	{
		normalFloatCount = 0;
		normalFloorCount = 0;
		transferFloatCount = 0;
		transferFloorCount = 0;
	}
}
