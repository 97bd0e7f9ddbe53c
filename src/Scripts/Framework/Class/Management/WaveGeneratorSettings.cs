using UnityEngine;

public class WaveGeneratorSettings : MonoBehaviour
{
    //unit sized and wave speed is at node level not at pool level and hence can be changed depending on user actions

    //cheapest innit size and global wave speed
    public int UnitSizePioneers = 4;
    public int UnitSizeGlobal = 8;
    public int UnitSizeJet = 16;
    public int UnitSizeModern = 32;

    //these define how many artifical connections to a node are injected on awake. 
    //base value which is incremented by how many rows of farms are in any connection type (if any).
    public int AwakeConnectionUnitsInjectPioneers = 16;
    public int AwakeConnectionUnitsInjectGlobal = 32;
    public int AwakeConnectionUnitsInjectJet = 256;
    public int AwakeConnectionUnitsInjectModern = 128;

    public float GlobalWaveSpeedPioneers = 0.04f;
    public float GlobalWaveSpeedGlobal = 0.08f;
    public float GlobalWaveSpeedJet = 0.16f;
    public float GlobalWaveSpeedModern = 0.32f;

    //define the in city spawn multplicators at game start. Structure: [min, max, mean]
    //redefined in extension, declared public for debug pursposes
    public int[] SpawnMaxCapacity_Pioneers = { 15,  16, 400 };
    public int[] SpawnMaxCapacity_Global   = { 40,  40, 400 };
    public int[] SpawnMaxCapacity_Jet      = { 60, 128, 400 };
    public int[] SpawnMaxCapacity_Modern   = { 60, 450, 600 };


    // Each connection route within Jeddah has a defined amount of spawns that go through it. 
    // Vertical, horizontal, interconnectionHub. This amount of spawns is multiplied with these 
    // variables before it is used in the SpawnMulitplier and AirplaneDailySchedule calculations.
    // currently we assume that every route has the same amount of traffic
    public float ShortHaulSpawnBoost = 1f;
    public float MediumHaulSpawnBoost = 1.5f;
    public float LongHaulSpawnBoost = 2f;

    // In a lot of calculations we just huristically assum that each route has a certain 
    // ammount of bords and allights. Especially when calculating Transfer Passengers
    // This can be scalled
    public float OutgoingConnMultiplier = 1f;
    public float OutgoingConnLonghaulFactor = 1f;
    public float OutgoingConnMediumhaulFactor = 0.75f;
    public float OutgoingConnShorthaulFactor = 0.5f;

    // to avoid having too many doomed transits, we put a filter on whether 
    // it is possible to even reach your destination
    public float TransferHubChoiceLonghaulFactor = 0.1f;
    public float TransferHubChoiceMediumhaulFactor = 0.333f;
    public float TransferHubChoiceShorthaulFactor = 1f;

    //gate efficiency class changes the spawn multiplier it will affect at what wave units will spawn.
    //the two classes are TrueAccuracy versus appearance accuracy. True accuracy -> 0.5f, simple -> 1f
    public float GateActivityClass_FewFactor = 0.5f;
    public float GateActivityClass_CrowdedFactor = 1f; 
}
