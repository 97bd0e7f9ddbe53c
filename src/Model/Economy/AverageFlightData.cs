/*
 * Holds averaged per-flight figures as floats (passengers, income, fuel, maintenance, penalty and
 * leaving-passenger costs, plus occupancy) and has no logic of its own.
 */
using JalteVex.Garvavik;

public class AverageFlightData {

    public float                                amountOfPassengers;
    public float                                income;
    public float                                fuelCost;
    public float                                maintenanceCost;
    public float                                penaltyCost;
    public float                                leavingPassengersCost;
    public float                                occupancy;
    
}
