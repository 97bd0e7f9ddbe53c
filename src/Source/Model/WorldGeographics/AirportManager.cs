/*
 * Declares the airport simulation's vocabulary: classification scales, entity and world-event
 * types, response delegates, queue and world-object interfaces, store, social and location
 * callbacks, and the threading delegates and worker interface. Most rating enums share a five-step
 * 0–4 scale with the neutral step at 2, so they can be compared or indexed numerically. Unity
 * serializes enum fields by their integer value, so for types marked Serializable or Savable,
 * inserting or reordering members changes what stored data means.
 */
using UnityEngine;
using System.Collections ;
using System.Collections.Generic ;

/// <summary>
/// A trailing comma after the last member is legal C# and adds nothing.
/// </summary>
[System.Serializable]
public enum AirportClassification
{
	basic 	= 0,
	hub 	= 1,
}

/// <summary>
/// _1 to _5 hold 0 to 4, so a level's value is its name minus one.
/// </summary>
public enum AirportDensityLevel
{
	_1 = 0,
	_2,
	_3,
	_4,
	_5,
}

/// <summary>
/// Three display steps, from hidden 0 to mesh 2.
/// </summary>
public enum AirportIconState
{
	hidden = 0,
	icon,
	mesh,
}

[System.Serializable]
public enum DistanceClassification
{
	shortHaul	= 0,
	mediumHaul	= 1,
	longHaul	= 2,
}

/// <summary>
/// Ordered worst to best, so values compare directly, e.g. profitable (3) &gt; brakeEven (2).
/// </summary>
[System.Serializable]
public enum MoneyMakingClassification
{
	ruinous		= 0,
	costly		= 1,
	brakeEven 	= 2,
	profitable 	= 3,
	goldMine 	= 4,
}

/// <summary>
/// Same 0–4 scale with normal at 2; angry is the lowest.
/// </summary>
[System.Serializable]
public enum HappinessClassification
{
	angry		= 0,
	unhappy		= 1,
	normal 		= 2,
	happy 		= 3,
	ecstasy 	= 4,
}

[System.Serializable]
public enum SpeedClassification
{
	snail		= 0,
	turtle		= 1,
	rabbit 		= 2,
	ram	 		= 3,
	cheetah 	= 4,
}

[System.Serializable]
public enum LuxuryClassification
{
	inferior 	= 0,
	poor 		= 1,
	normal 		= 2,
	posh 		= 3,
	superior 	= 4,
}

[System.Serializable]
public enum HealthClassification
{
	broke		= 0,
	poor 		= 1,
	normal 		= 2,
	fresh 		= 3,
	flawless 	= 4,
}

[System.Serializable]
public enum MaintenanceClassification
{
	nonExisting	= 0,
	basic 		= 1,
	normal		= 2,
	decent 		= 3,
	good 		= 4,
}
	
/// <summary>
/// even (2) sits in the middle; lower values mean less landing capacity than the names above it.
/// </summary>
[System.Serializable]
public enum LandingCapacityClassification
{
	shortage = 0,
	scarcity = 1,
	even 	= 2,
	abundant = 3,
	excess 	= 4,
}

[System.Serializable]
public enum PopularityClassification
{
	unwanted	= 0,
	unpopular 	= 1,
	normal 		= 2,
	beloved 	= 3,
	popular 	= 4,
}

/// <summary>
/// Only four steps (0–3), unlike the five-step classification scales above.
/// </summary>
[System.Serializable]
public enum UpgradeClassification
{
	none	= 0,
	small 	= 1,
	medium 	= 2,
	big 	= 3,
}

/// <summary>
/// Price levels from cheap 0 to vip 4, with normal at 2 like the other scales.
/// </summary>
[System.Serializable]
public enum TicketPriceIndicator
{
    cheap       = 0,
    discount    = 1,
    normal      = 2,
    expensive   = 3,
    vip         = 4,
}

[System.Serializable]
public enum CityType
{
	cultural 	= 0,
	sport 		= 1,
	tropical 	= 2,
	business 	= 3,
}

[System.Serializable]
public enum EnvironmentType
{
	grass 		= 0,
	snow 		= 1,
	sand 		= 2,
	tropical 	= 3,
}

[System.Serializable]
public enum CheckinRewardType
{
	none = 0,
	city,
	credits,
	airplane
}

[System.Serializable]
public enum PackageType 
{
	BuildingPack = 0,
	MoneyPack,
}

/// <summary>
/// Implicit values: XML 0, Binary 1.
/// </summary>
public enum PackageSerializeType
{
	XML = 0,
	Binary,
}

/// <summary>
/// A single member so far, hurricane = 0, which is also the default value of an unset field.
/// </summary>
[System.Serializable]
[JalteVex.Garvavik.Savable]
public enum WorldEventType
{
    hurricane = 0,
}

/// <summary>
/// Phases run in declaration order; terminated is last at 6, and idle 0 is the default for a new
/// event.
/// </summary>
[System.Serializable]
[JalteVex.Garvavik.Savable]
public enum WorldEventState
{
    idle = 0,
    notification,           //the event has happened and the user will be shown which airport are affected
    prepareCM,              //user can add countermeasures on the ccoresponding master list
    turn_applyCM,           //server processes countermeasures
    turn_result,            //server has responded and the results of the countermeasures are shown
    completed,
    terminated
}

/// <summary>
/// all is 0, then the four sides, then the four corners.
/// </summary>
[System.Serializable]
[JalteVex.Garvavik.Savable]
public enum ZoneQuadrant
{
    all = 0,
    top,
    bottom,
    left,
    right,
    topLeft,
    topRight,
    bottomLeft,
    bottomRight
}

/// <summary>
/// Each sub-function directly follows its main function: subMaintenance after maintenance, subAtc
/// after atc.
/// </summary>
[System.Serializable]
public enum AirportEntityFunction
{
	none = 0,
	runway,
	terminal,
	gate,
	maintenance,
	subMaintenance,
	atc,
    subAtc,
}

/// <summary>
/// Every value is explicit so stored entity types keep their meaning. none is int.MaxValue so it
/// can never collide with a real type, however many are added.
/// </summary>
[System.Serializable]
public enum AirportEntityType
{
	serviceCenter					= 0,
	securityCenter					= 1,
	fireStation						= 2,
    transitCenter                   = 3,
    parkingLot                      = 4,
    crewCenter                      = 5,
	museum							= 6,
    runwaySand                      = 7,
    runwayTarmac                    = 8,
    runwayReinforced                = 9,
    runwayReinforcedLong            = 10,
    researchLab                     = 11,
    superSonicFlightControl         = 12,
    spacePort                       = 13,
    controlTowerILS                 = 14,
    controlTowerModern              = 15,
    controlTowerOld                 = 16,
    controlTowerRadarExpansion      = 17,
    corporateOffice                 = 18,
    corporateOfficesLogistics       = 19,
    corporateOfficesMarketing       = 20,
    corporateOfficesOnlineCheckin   = 21,
    crewCenterFlightSim             = 22,
    fitnessSpa                      = 23,
    hangarModern                    = 24,
    hangarModernDeicingStation      = 25,
    hangarModernFuelStation         = 26,
    hangarModernRepairStation       = 27,
    hangarOld                       = 28,
    hangarOldFuelStation            = 29,
    hangarOldRepairStation          = 30,
    securityCenterCustoms           = 31,
    securityCenterMedicalStation    = 32,
    securityCenterPoliceStation     = 33,
    serviceCenterCatering           = 34,
    serviceCenterCleaning           = 35,
    serviceCenterInflightEntertainment  = 36,
    serviceCenterTaxFree            = 37,
    shoppingCenter                  = 38,
    terminalBaggage                 = 39,
    terminalExtraCheckin            = 40,
    terminalGateModern              = 41,
    terminalGateOld                 = 42,
    terminalModern                  = 43,
    terminalOld                     = 44,
    terminalVIPLoungeModern         = 45,
    terminalVIPLoungeOld            = 46,
    themePark                       = 47,
    trainStation                    = 48,
    transitBusStation               = 49,
    transitTaxiStation              = 50,
    hotel                           = 51,
    restaurant                      = 52,
	skatePark						= 53,
	theatre							= 54,
    none = int.MaxValue
}

/// <summary>
/// A four-step scale (0–3), unlike the five-step classifications.
/// </summary>
[System.Serializable]
public enum GateActivityClassification
{
	empty		= 0,
	few			= 1,
	normal 		= 2,
	crowded 	= 3,
}

/// <summary>
/// Shares angry, unhappy and normal with HappinessClassification at the same values 0–2, so casting
/// between the two keeps those meanings.
/// </summary>
[System.Serializable]
public enum GateHappinessClassification
{
	angry		= 0,
	unhappy		= 1,
	normal 		= 2,
}
	
/// <summary>
/// Callback shapes: one receives a new int, the other carries no data.
/// </summary>
public delegate void IntResponse(int newNumber) ;
public delegate void SimpleResponse() ;
/// <summary>
/// Lets callers reach a world object's airplane queue without knowing its concrete class.
/// </summary>
public interface IAirplanesQueueWO
{
	AirplanesQueue GetAirplanesQueue() ;
}
/// <summary>
/// The same pattern for passenger queues.
/// </summary>
public interface IPassengersQueueWO
{
	PassengersQueue GetPassengersQueue() ;
}

/// <summary>
/// none 0 is the default, so an unset filter selects no category.
/// </summary>
[System.Serializable]
public enum FilterCategory
{
	none = 0,
	luxury,
	maintenance,
	moneyMaker,
	popularity,
	runwayExtended,		
	runway,
    happiness
}

public enum FilterContext
{
    Layer1,
    Layer2,
    Shop
}

public enum ModularAirportType
{
    groundPlane     = 0,
    farm,
    hill,
    skyScraper,
}

/// <summary>
/// unknown 0 is the default before any check; optimal is the highest value, 4.
/// </summary>
public enum PlatformPerformanceIndex
{
    unknown                 = 0,
    insufficientScreenRes,
    insufficientHardware,
    fallbackRequired,        //fallback script/settings
    optimal
}

/// <summary>
/// none 0 means no reward; the other kinds follow in order.
/// </summary>
public enum RewardType
{
     none = 0,
     airplane,
     credits,
     airport,
     era
}

/// <summary>
/// Links a component to its owning WorldObject through a get/set pair and exposes its Transform.
/// </summary>
public interface IWorldObjectComponent
{
	WorldObject GetWorldObject() ;
	Transform GetTransform() ;
	void SetWorldObject(WorldObject value) ;
}

/// <summary>
/// Two curve kinds: bezier 0 and cardinal 1.
/// </summary>
[System.Serializable]
public enum CurveType
{
	bezier = 0,
	cardinal
}

public enum AnalyticsEventTypes
{
	SocialEvent = 0,
	ButtonTap,
	InteractableTap,
	GameAction,
	PlayerAction,
	Error,
	ResourcesTime,
	PlayerTimeSpent
}

/// <summary>
/// idle 0 before any request, complete 5 as the last value.
/// </summary>
public enum BlueSquareLocationStatus
{
	idle = 0,
	waiting,
	failed,
	timeout,
	spoofed,
	complete
}

/// <summary>
/// On completion, hands over both the matched landmark and the GPS fix.
/// </summary>
public delegate void BlueSquareCheckinComplete(RALTAVEL.BlueSquare.BlueSquareLandmark landmark, RALTAVEL.BlueSquare.GpsLocation location);
/// <summary>
/// Status, location, closest landmark, availability and error text in one call, so a single handler
/// covers both success and failure.
/// </summary>
public delegate void BlueSquareLandmarksEvent(BlueSquareLocationStatus status, RALTAVEL.BlueSquare.GpsLocation location, RALTAVEL.BlueSquare.BlueSquareLandmark closestLandmark, bool isAvailable, string errorMessage);
public delegate void BlueSquareLocationEvent(BlueSquareLocationStatus status, RALTAVEL.BlueSquare.GpsLocation location, string errorMessage);

public delegate void ErrorReceivedResponse(ErrorReasons reason, string returnedData);
/// <summary>
/// global:: binds to the top-level TradeTransaction type even if an enclosing namespace declares
/// one with the same name.
/// </summary>
public delegate void TransactionHandler(bool succesfull, global::TradeTransaction transaction);
public delegate void TransactionsHandler(bool succesfull, List<global::TradeTransaction> transactions);
public delegate void GiftUserHandler(bool succesfull, string userName);
public delegate void GiftTimeStampHandler(bool succesfull, long servertime, long lastTransactionTime);
public delegate void GiftHandler(bool succesfull);
public delegate void PictureLoadedHandler(Texture2D loadedPicture, string url);
public delegate void ServerResponseHandler(bool succesfull, string response);

/// <summary>
/// Implicit values: Unknown 0 through StoreNotSupported 3.
/// </summary>
public enum ErrorReasons {Unknown, UserCanceled, UnableToConnectToStore, StoreNotSupported};

public enum StoreProvider
{
    Local = 0,
    Apple,
    Google
}
public delegate void MultipleIapResponse(List<IAPObject> allItems);
/// <summary>
/// Takes the old text and returns the text to use instead.
/// </summary>
public delegate string StringReturner(string oldText) ;    
public delegate void IapBoughtResponse(string productId, StoreProvider provider) ;
/// <summary>
/// Gift flow steps in order, with none 0 as the idle state.
/// </summary>
public enum GiftState { none, itemSelection, friendSelection, confirmation };
public enum GiftSendingState { none, request, gift};
public enum StorePopupView
{
    Sell,
    Info,
    GiftSend,
    GiftReceive,
    BuyMultiple,
    Template,
    ExtraInfo,
    ExtraInfoUse
}
public delegate void PurchaseEvent (string localId, IAPObject iap);
public delegate void SellEvent (string localId, int amount);
public delegate void FailedPurchasesEvent (string[] productIDs);
/// <summary>
/// Fixed vault key strings; three of them end with an underscore, unlike credits and
/// LastTransactionDate.
/// </summary>
public static class AEVaultIdentifiers
{
    public const string lastTransactionDate = "LastTransactionDate";
    public const string credits = "credits";
    public const string buildings = "buildings_";
    public const string airplanes = "airplanes_";
    public const string miscellaneous = "miscellaneous_";
}

#region Internet connectivity checkers
public delegate void InternetConnectivityChanged(bool hasInternet);
#endregion

#region Gigya Event handlers
public delegate void GigyaReachabilityChange(bool hasInternet, GigyaEventTypes type);
/// <summary>
/// Declares int as its explicit base type; none is 0, and the rest number implicitly up to
/// AutoLogin 17.
/// </summary>
public enum GigyaEventTypes : int {
	none = 0, 
	Login, 
	Logout, 
	LoadGame, 
	LoadBluesquareData, 
	LoadMetaData, 
	LoadScoreData, 
	NotifyAction, 
	SaveGame, 
	SaveMetaData, 
	SaveBluesquareData, 
	SaveScoreData, 
	SetStatus, 
	GetFriends, 
	GetHighscores, 
	PostToWall, 
	GetActions,
    AutoLogin
};
public delegate void GigyaGeneralEventHandler (GigyaEventTypes type, string status, System.Object result);
public delegate void GigyaFinishLoadingData (bool success);
public delegate void GigyaThumbnailLoaded (Texture2D texture, string uid);
public delegate void GigyaUIDChanged (string newUid);
#endregion

#region Social Network Event Handlers
public delegate void SocialNetworkingStringEventHandler(string result);
public delegate void SocialNetworkingArrayListEventHandler(ArrayList result);
public delegate void SocialNetworkingEventHandler(string message);
public delegate void SocialNetworkingErrorEventHandler(string error);
public delegate void SocialNetworkingHashtableEventHandler(Hashtable data);
public delegate void SocialNetworkingObjectEventHandler(object result);
/// <summary>
/// None comes first, so the default value 0 means no platform.
/// </summary>
public enum loginPlatform {None, Facebook, Twitter, GooglePlus, RenRen, QQ, Sina };
#endregion

namespace Garvavik.Threading
{
	/// <summary>
	/// Four shapes cover every mix of taking one object argument and returning an object.
	/// </summary>
	public delegate void ThreadDispatchDelegate();
	public delegate void ThreadDispatchDelegateArg(object arg);
	public delegate object ThreadDispatchDelegateArgReturn(object arg);
	public delegate object ThreadDispatchDelegateReturn();

	/// <summary>
	/// Reports a batch of finished worker objects at once.
	/// </summary>
	public delegate void ThreadPoolSchedulerEvent(IThreadWorkerObject[] finishedObjects);

	public delegate void MultithreadedWorkloadComplete<T>(T[] workLoad);
	/// <summary>
	/// Carries index bounds together with the workload array.
	/// </summary>
	public delegate void MultithreadedWorkloadPackageComplete<T>(T[] workLoad, int firstIndex, int lastIndex);

	/// <summary>
	/// Reports one finished worker object.
	/// </summary>
	public delegate void ThreadedWorkCompleteEvent(IThreadWorkerObject finishedObject);
}
namespace Garvavik.Threading.Internal
{
	/// <summary>
	/// Four executor signatures: with or without the item's index, and with or without an extra
	/// argument.
	/// </summary>
	public delegate void ThreadWorkloadExecutorArgIndexed<T>(T workload, int workloadIndex, object extraArgument);
	public delegate void ThreadWorkloadExecutorArg<T>(T workload, object extraArgument);
	public delegate void ThreadWorkloadExecutorIndexed<T>(T workload, int workloadIndex);
	public delegate void ThreadWorkloadExecutor<T>(T workload);
}
namespace Garvavik.Threading
{
	/// <summary>
	/// Workers expose a run entry point and an abort counterpart.
	/// </summary>
	public interface IThreadWorkerObject
	{
		void ExecuteThreadedWork();
		void AbortThreadedWork();
	}
}
