/*
 * Shared vocabulary for the game: interfaces for game-time listeners, screens, identified and
 * pooled objects, plus delegates and enums for game layers, time speed, cards, the store, and the
 * airplane and passenger state machines. Nothing here holds logic; each value means something only
 * to the code that switches on it. Most enums number their members from 0 in declaration order, so
 * inserting or reordering members shifts every later value wherever those numbers are stored or
 * compared.
 */
using UnityEngine;
using System.Collections.Generic;
using Garvavik;

/// <summary>
/// Receives the running game clock and the time elapsed since the previous update, both as floats.
/// </summary>
public interface IGameTimeListener
{
    void UpdateGameTime(float globalGameTime, float deltaGameTime);
}

public interface IGameScreen
{
    /// <summary>
    /// params lets each screen take its own arguments; implementers must cast each object
    /// themselves, so a wrong type fails only at run time.
    /// </summary>
    void createScreen(bool withAnimation, params object[] paramsForScreen);
    void disposeScreen();
}

/// <summary>
/// Generic so each implementer chooses its identifier type, such as int or string.
/// </summary>
public interface IUIdentifiable<TKey>
{
    TKey GetUID();
    void SetUID(TKey value);
}

public interface IResettableGameObject
{
    void ResetGameObject();
}

/// <summary>
/// Contract for pooled components: BindToPool names the owning pool and its key, OnFetch and
/// OnStore are the hooks for leaving and entering the pool, and ReturnToPool asks to go back,
/// returning a bool.
/// </summary>
public interface IResettablePoolComponent
{
    void BindToPool(PrefabPool myPool, string myPoolKey);
    void OnFetch();
    void OnStore();
    bool ReturnToPool();
}

public delegate void ResettablePoolComponentEvent(IResettablePoolComponent sender);
public delegate void WorldObjectEvent(WorldObject sender);
/// <summary>
/// objID defaults to -1 when the caller gives no objective id.
/// </summary>
public delegate void ObjectiveEvent(string action, int objID = -1);
public delegate void AMEvent(object sender);
public delegate void ConnectionEvent(ConnectionData connForward, ConnectionData connBackwards);

/// <summary>
/// Implicitly numbered from 0, so hasAirportByLuxury is 1 and connectionsWithHappyness is the last
/// value.
/// </summary>
public enum PlayerObjectiveType
{
    hasBuilding = 0,
    hasAirportByLuxury,
    hasAirportByHappyness,
    hasAirport,
    hasAirportTotal,
    hasAirportWith,
    hasConnection,
    hasConnectionFrom,
    hasConnectionFromTo,
    hasCredits,
    hasCreditsEarned,
    hasCreditsSpend,
    hasCreditsIsSmaller,
    hasCreditsIsBigger,
    hasPlane,
    hasMaximumPlanes,
    hasPlaneByMoneyMaking,
    hasClickedAdvisor,
    hasZoomedIn,
    hasZoomedOut,
    hasSelected,
    hasDoneAction,
    hasMultipleConnectionsFromTo,
    hasConnectionBetween,
    hasAirplanesBought,
    hasAirplanesTotal,
    hasPopularityBetween,
    hasSold,
    hasBought,
    achievedYear,
    hasNumberOfPlanesOnAConnection,
    playedBetween,
    playedOnDate,
    connectionsWithHappyness
}

public enum ObjectiveConnectionsType
{
    all = 0,
    shortHaul,
    mediumHaul,
    longHaul,
    moneyMaking,
    moneyLosing,
    relativePopular,
    relativeUnpopular
}

/// <summary>
/// Values are powers of two so violations combine with bitwise OR, e.g. shadowVar | localID = 5.
/// none = 0 means no bit is set.
/// </summary>
public enum VaultViolationType {
    none = 0,
    shadowVar = 1,
    socialID = 2,
    localID = 4
}

/// <summary>
/// Gives each score action key a single spelling, so callers don't repeat string literals.
/// </summary>
public static class ScoreActionNames
{
    public const string HOOPS_CLEARED       = "hoops_cleared";
    public const string CREADITS_EARNED     = "credits_earned";
    public const string AIRPORTS_BOUGHT     = "airports_bought";
    public const string AIRPLANES_BOUGHT    = "airplanes_bought";
    public const string ERAS_UNLOCKED       = "eras_unlocked";
    public const string YEARS_UNLOCKED      = "years_unlocked";
    public const string BUILDINGS_BOUGHT    = "buildings_bought";
    public const string CONNECTIONS_MADE    = "connections_made";
    public const string PASSENGERS_FLOWN    = "passengers_flown";
    public const string IN_A_ROW_LOGINS     = "in_a_row_logins";
    public const string FRIENDS_PLAYING     = "friends_playing";
}

public static class AchievementActionNames
{
    public const string BEACHPARTY      = "beachParty";
    public const string BIRDWATCHER     = "birdWatcher";
    public const string FLYBOYCONST     = "flyboyConst";
    public const string FLYBOY747       = "flyboy747";
    public const string LOCOMOTIVE      = "locomotive";
    public const string TOURJOUR        = "tourjour";
    public const string BURGER          = "burger";
    public const string FUTURE          = "future";
    public const string RADAR           = "radarLove";
    public const string NIGHTOWL        = "nightOwl";
    public const string KLMBIRTHDAY     = "raltavelBirthday";
    public const string CRUSHER         = "crusher";
    public const string REDEYE          = "redEye";
    public const string PLEASER         = "pleaser";
}

/// <summary>
/// Serializable, so stored values depend on this order: none 0, action 1, badge 2, checkin 3.
/// </summary>
[System.Serializable]
public enum ScoreDataType
{
    none = 0,
    action,
    badge,
    checkin
}
public delegate void ChoiceEvent(int choice);

public enum CounterMeasureType
{
    ConnectionLockdown = 0,
    AirportLockdown,
    DiversionAirport,
    WeatherReport,
    SuperManager
}

public struct CharInfo
{
    public int id, x, y, w, h, xoffset, yoffset, xadvance;
}



/// <summary>
/// A struct, so each copy holds its own coordinates and occupation, but airportKeys is a reference
/// shared by every copy.
/// </summary>
public struct GeoTile
{
    public int x;
    public int y;

    public Vector3 worldPos;

    public enum Occupation
    {
        water,              //blue
        land,               //green
        airport,            //red
        outside,            //don't show / not interactable
    }

    public Occupation occupation;

    public List<string> airportKeys;
}

public enum GameLayerType
{
    transition = 0,
    world,
    airport,
    twoD
}

public delegate void GameLayerEvent(GameLayerType currentGameLayer);

/// <summary>
/// Implicit values run from idle 0 to transitionPoint 5 despite the uneven indentation.
/// </summary>
public enum GameLayerTransitionState
{
    idle = 0,
        exitWorld,
        enterAirport,
        exitAirport,
        enterWorld,
        transitionPoint
}

/// <summary>
/// Mixes run states (pause, play, stop) with speed settings in one enum, so a single value can't
/// express both at once.
/// </summary>
public enum GameTimeStatus
{
    pause = 0,
    play,
    stop,
    speedRealTime,
    speedNormal,
    speedFast
}
public delegate void GameTimeEvent (GameTimeStatus status);
public delegate void GameTimerEvent();

/// <summary>
/// first (0) and last (10) bound the named groups, so any other member sorts strictly between them.
/// </summary>
public enum GameTimePriority
{
    first = 0,
    airportsController,
    passengersController,
    airplanesController,
    airportComponents,
    airportEntitieComponents,
    passengerComponents,
    airplaneComponents,
    worldEventStates,
    worldEventHavok,
    last
}


public enum ChangeCreditsType
{
    generic = 0,
    tickets,
    reward,
    fuel,
    maintenance,
    fuelPenalty,
    happinessPenalty,
    query
}

public delegate void InventoryChangedEvent(AEStoreItemType type, string Key, int amount);
/// <summary>
/// Carries the change amount together with a ChangeCreditsType saying what caused it.
/// </summary>
public delegate void InventoryEvent (InventoryData inventory, int amount, ChangeCreditsType type);


/// <summary>
/// Each _WITH_PARENT value is its base value plus 6, e.g. _AirportWO 3 → _AirportWO_WITH_PARENT 9.
/// _Only_Parent and later values break that pairing.
/// </summary>
public enum CurrentCardType
{
    none = 0,
    _AirplaneWO = 1,
    _AirplaneSharedInfo = 2,
    _AirportWO = 3,
    _AirportEntityWO = 4,
    _AirportEntityType = 5,
    _ConnectionData = 6,

    _AirplaneWO_WITH_PARENT = 7,
    _AirplaneSharedInfo_WITH_PARENT = 8,
    _AirportWO_WITH_PARENT = 9,
    _AirportEntityWO_WITH_PARENT = 10,
    _AirportEntityType_WITH_PARENT = 11,
    _ConnectionData_WITH_PARENT = 12,
    _Only_Parent = 13,
    _GateWO = 14,
    _Flightchart = 15,
    oneWayCard = 16
}

public enum CurrentSelectionType
{
    airport = 0,
    airportEntity,
    connection
}

public enum PanelMode
{
    WORLD = 0,
    BUILD,
    CITY
}

public enum CardMode
{
    collapsed = 0,
    expanded,
    conformation
}

public enum CardDisplayMode
{
    buy = 0,
    use,
    show
}

public enum CardType
{
    parent = 0,
    child,
    gray
}

public enum StatsTab
{
    route = 0,
    fleet,
    airport
}

/// <summary>
/// Explicit values, so serialized store items keep their meaning even if members are reordered in
/// source.
/// </summary>
[System.Serializable]
public enum AEStoreItemType
{
    Miscellaneous = 0,
    Airplanes = 1,
    Airports = 2,
    Buildings = 3,
    Template = 4,
    Gift = 5,
    Credits = 6,
    AgePack = 7
}

[System.Serializable]
public enum AEStoreVisualType
{
    None = 0,
    Texture = 1,
    GameObject = 2
}

public delegate void PauseEventHandler();

[System.Serializable]
public enum AirplaneBordingPriority
{
    fixedTime = 0,
    maxCapacity
}

/// <summary>
/// Serializable state machine values from idle 0 to gotoDiversionAirport 16.
/// </summary>
[System.Serializable]
public enum AirplaneState
{
    idle = 0,
    taxiToGate,
    atGate,
    taxiToRunway,
    isDeparting,
    isFlying,
    inAirQueue,
    isDescending,
    isLanding,
    taxiToDropOff,
    atDropOff,
    taxiToMaintenance,
    atMaintenance,
    taxiToDeicing,
    atDeicing,
    /// <summary>
    /// Keeping this slot holds gotoDiversionAirport at 16, so stored states don't shift.
    /// </summary>
    unused,                 //was: replacedByJetway
    gotoDiversionAirport
}

[System.Serializable]
public enum AirplaneInAirQueueReason
{
    none = 0,
    notEnoughCapacity,
    ranwaysOccupied,
    needsReinforcedRunway,
    needsReinforcedRunwayLong
}

/// <summary>
/// Passes both the old and the target state, so a handler can react to one specific transition.
/// </summary>
public delegate void AirplaneStateEvent(AirplaneWO sender, AirplaneState oldState, AirplaneState targetState);
public delegate void GenericAirplaneEvent(AirplaneWO sender, float data);

/// <summary>
/// Utils.Log compares a member's ToString text with Utils.CurrentUser, so member names act as
/// filter keys; all bypasses the filter.
/// </summary>
public enum UtilsLogUser
{
    all = 0,
    giel,
    santiago,
    niels,
    erik,
    nathan
}
public enum AirportMaterialEffect
{
    normal = 0,
    highlight 
}

public enum AirportEntityMode
{
    DEFAULT = 0,
    SELECTED,
    BUILD_MODE,
    GETTING_PLACED,
    DELETION,
    SUB_DELETION
}

public enum BorderElementType
{
    dashed = 0,
    continuos
}


[System.Serializable]
public enum CameraMode
{
    DEFAULT = 0,
    TRANSITION,
    PLACEMENT,
    LOOKAT,
    ENTER_AIRPORT, 
    EXIT_AIRPORT, 
    SWITCH_AIRPORT
}



public enum GlobeVisualState
{
    disabled = 0,
    transitionIn,
    enabled,
    transitionOut
}


public enum GlobeSelectionMode
{
    none = 0,
        airport,
        connection
}

/// <summary>
/// Explicit values 0 to 3, so eras can be compared in order, e.g. Jet (2) &lt; Modern (3).
/// </summary>
[System.Serializable]
public enum Era
{
    Pioneers         = 0,
    Global         = 1,
    Jet            = 2,
    Modern         = 3
}

public enum LogWindowItemSpawnPosition
{
    DEFAULT = 0,
    FINGER,
    FINGER_ONLY_X,
    FINGER_ONLY_Y
}

[System.Serializable]
public enum GestureState
{
    READY = 0,
        TAP,
        DRAG,
        ZOOM,
        ROTATE,
        DOUBLE_TAP,
        LONG_PRESS
}

public delegate void GRPEvent(MonoBehaviour sender);

/// <summary>
/// Serializable values from idle 0 to isLeaving 15. Several names repeat AirplaneState, but the
/// numbers differ, e.g. isFlying is 5 there and 8 here.
/// </summary>
[System.Serializable]
public enum PassengerState
{
    idle = 0,
    enteringAirport,
    atTerminal,
    atGate,
    inGateQueue,
    isBoarding,
    taxiToRunway,
    isDeparting,
    isFlying,
    inAirQueue,
    isDescending,
    isLanding,
    taxiToDropOff,
    atDropOff,
    atBagageBelts,
    isLeaving
}

public delegate void PassengerStateEvent(PassengerWO sender, PassengerState oldState, PassengerState targetState);

[System.Serializable]
public enum PassengerStatemachineThreading
{
    mainThread = 0,
    singleThread,
    multipleThreads,
}

/// <summary>
/// [MaskField] with power-of-two flags: rain | fog = 5. good is 0, so it is the empty mask and
/// can't be combined.
/// </summary>
[MaskField]
public enum WeatherCondition
{
    good = 0,
    rain = 1,
    snow = 2,
    fog = 4,
    unknown = 8
}

[System.Serializable]
public enum DrawTextureMode
{
    GL = 0,
    Graphics,
    GUI
}


public enum SlotType
{
    main = 0,
    upgrade,
    gate
}

public enum NineSliceCornerSize
{
    Automatic = 0,
    Small = 1,
    Big = 2
}

#region Fonts
/// <summary>
/// Values index fonts: Verdana 0, Noa 1.
/// </summary>
public enum LCFont
{
    Verdana = 0, //0
    Noa //1
}

/// <summary>
/// The names give sizes but the values are indices 0–7, so _32 is 5, not 32.
/// </summary>
public enum LCFontSize
{
    _16 = 0, //0
    _18, //1
    _20, //2
    _22, //3
    _24, //4
    _32, //5
    _40, //6
    _48 //7
}
#endregion

public delegate void Element2DEvent(Element2D element);
