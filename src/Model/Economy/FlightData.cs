/*
 * Holds one flight's record: airplane id and key, departure time, start and destination airports,
 * passenger count, and integer income and cost figures. The class and every field carry Savable,
 * and the class is also Serializable.
 */
using System;

using JalteVex.Garvavik;

[Serializable]
[Savable]
public class FlightData {

    [Savable]
    public int                      airplaneId;

    [Savable]
    public string                   airplaneKey;

    [Savable]
    public float                    departureTime;

    [Savable]
    public string                   startAirport;

    [Savable]
    public string                   destinationAirport;

    [Savable]
    public int                      amountOfPassengers;
    
    [Savable]
    public int                      income;

    [Savable]
    public int                      fuelCost;

    [Savable]
    public int                      maintenanceCost;

    [Savable]
    public int                      penaltyCost;
    
    [Savable]
    public int                      leavingPassengersCost;

}
