using System;
using System.Collections.Generic;
using UnityEngine;
using JalteVex.Garvavik;

[Serializable, Savable()]
public class HistorySaveData
{
    [Savable]
    public List<FlightData> currentFlights = new List<FlightData>();
    [Savable]
    public List<FlightData> historyFlights = new List<FlightData>();
    [Savable]
    // stores the unhappyPassengers by connection for the next time history data is created
    // the key is <startAirportKey>_<destinationAirportKey>
    public Dictionary<string, int> unhappyPassengersByConnectionTable = new Dictionary<string, int>();
}
