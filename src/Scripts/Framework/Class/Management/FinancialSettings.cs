using UnityEngine;

public class FinancialSettings : MonoBehaviour
{

    //ticket price calculus
    public float TicketDistanceMultiplierPioneers = 0.008f;
    public float TicketDistanceMultiplierGlobal = 0.007f;
    public float TicketDistanceMultiplierJet = 0.006f;
    public float TicketDistanceMultiplierModern = 0.005f;

    //base ticket price
    public float TicketBasePrice = 5f;

    //ticket happiness factor at 100% happyness
    public float TicketFullHappyFactor = 1f;

    //multiplies uptimes break even point by distance
    public float BreakEvenMultiplierShortHaul = 1f;
    public float BreakEvenMultiplierMediumHaul = 0.8f;
    public float BreakEvenMultiplierLongHaul = 0.6f;

    //equal to 'BoardedPassengers' of an airplane 
    //when paying costs vs being paid for passenger flight. 
    public float BreakEvenPointPioneers = 0.5f;
    public float BreakEvenPointGlobal = 0.6f;
    public float BreakEvenPointJet = 0.7f;
    public float BreakEvenPointModern = 0.8f;

    //how many money airplane loses in holding pattern if there isnt enough queue space
    public float InAirQueuePerPaxPenalty = 0.75f;

    public float IsLeavingPerUnitPanalty = 1f;

    //how much money player gets back by removing buildings
    public float BuildingRemovePercentage = 0.5f;

    //how much money player gets back by selling buildings
    public float BuildingSellPercentage = 0.5f;

    //how much money player gets back by selling airplanes
    public float AirplaneSellPercentage = 0.5f;

    //how much money player gets back by selling airports
    public float AirportSellPercentage = 0.5f;

    [Tooltip("How much money player spends to activate boosters and for how buch compared to headline price")]
    public float BoosterPricePerUnit_Sleep = 3f;
    public float BoosterPricePerUnit_Present = 4f;
    public float BoosterPricePerUnit_FastForward = 5f;

    // Ticket price indication
    public float TicketPriceIndicatorMultiplierCheap = 0.6f;
    public float TicketPriceIndicatorMultiplierDiscount = 0.8f;
    public float TicketPriceIndicatorMultiplierNormal = 1f;
    public float TicketPriceIndicatorMultiplierExpensive = 1.2f;
    public float TicketPriceIndicatorMultiplierVIP = 1.4f;

    // Max. trip expense to use with the InAirQueuePerPaxPenalty above. 
    // If an IAA reaches this or more passenger delay, the penalty formula should use this number instead of the actual trip expense.
    public int MaxInAirQueuePenaltyTripExpense = 10000;
}
