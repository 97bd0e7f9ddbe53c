/*
 * Runs location-based check-ins at landmarks. Start loads the saved check-in record into
 * personalCheckinData, which every other member reads or changes. A search goes FindLandmarks →
 * GetCurrentLocation → WaitForSignal coroutine → WaitForLocationFound → caller's callback.
 * WaitForSignal gets a real GPS fix, or FakeLocation in the Windows editor or when UseFakeLocation
 * is set, and BlueSquareHelper picks the closest landmark. Checkin records a landmark once and
 * saves at once. The record can also go out as encrypted XML and come back to be merged by
 * landmark key; status tracks the running request and blocks a second one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALTAVEL.BlueSquare;
using System.Xml.Serialization;

public class BlueSquareManager : UniqueMonoBehaviour
{
	/// <summary>
	/// Reported in place of a real fix in the Windows editor or when UseFakeLocation is true; the
	/// debug panel sets it to a landmark's first check-in area location.
	/// </summary>
	public RALTAVEL.BlueSquare.GpsLocation FakeLocation = RALTAVEL.BlueSquare.GpsLocation.zero;

	public bool DrawDebugControlls = false;
	public bool UseFakeLocation = false;
	
	/// <summary>
	/// Filled through the out argument of CheckGPSSpoofed in WaitForSignal, passed to the location
	/// callback and shown in the panel when status is spoofed.
	/// </summary>
	public string errorMessage = string.Empty;
	/// <summary>
	/// Seconds of real time WaitForSignal waits for the location service to reach Running before it
	/// reports timeout.
	/// </summary>
	public float TimeOut = 10.0f;

	public BlueSquareLandmarkData BlueSquareLandmarks;
	public BlackListData BlueSquareAppBlackList;

	private GpsLocation _currentLocation = GpsLocation.zero;
	private string _errorMessage = string.Empty;
	
	/// <summary>
	/// State of the current or last location request; while it is waiting, GetCurrentLocation
	/// refuses new requests, and Stop resets it to idle.
	/// </summary>
	public BlueSquareLocationStatus status = BlueSquareLocationStatus.idle;
	public BlueSquareCheckinComplete OnCheckinComplete;

	/// <summary>
	/// Null until Start runs; the getters below, Checkin and OnGUI read it without a null check, so
	/// they need Start to have run first.
	/// </summary>
	private PersonalCheckinData personalCheckinData;

	/// <summary>
	/// Landmark found by the debug panel's search; cleared after a successful check-in so the
	/// search button shows again.
	/// </summary>
	private BlueSquareLandmark _closestLandMark = null;
	private bool _debugMouseCornerDown = false;
	private Vector2 _debugScrollPos = Vector2.zero;

	void Start()
	{
		personalCheckinData = BlueSquareHelper.LoadCheckins();

		// With no saved record, an empty one is created and saved at once.
		if( personalCheckinData == null )
		{
			personalCheckinData = new PersonalCheckinData();
			BlueSquareHelper.SaveCheckins(personalCheckinData);
		}

		BlueSquareAppBlackList.ToLower();

		string blueSquareData = string.Empty;

		// builds the landmark data export string: "key;name;description;lat;long"
		for( int i = 0; i < BlueSquareLandmarks.landmarks.Length ; i ++ )
		{
			// Reads checkinAreas[0], so every landmark needs at least one check-in area here or
			// the index throws.
			blueSquareData = blueSquareData + BlueSquareLandmarks.landmarks[ i ].landmarkKey + ";" + BlueSquareLandmarks.landmarks[ i ].name + ";" + BlueSquareLandmarks.landmarks[ i ].description + ";" + BlueSquareLandmarks.landmarks[ i ].checkinAreas[ 0 ].location.latitude + ";" + BlueSquareLandmarks.landmarks[ i ].checkinAreas[ 0 ].location.longitude + "\n";
		} 
	}

	public void Save()
	{
		if( personalCheckinData != null)
		{
			BlueSquareHelper.SaveCheckins(personalCheckinData);
		}
	}	

	public GpsLocation GetLastKnownLocation()
	{
		return personalCheckinData.lastKnownLocation;
	}

	public double GetLastKnownTimeStamp()
	{
		return personalCheckinData.lastKnownTimeStamp;
	}

	public PersonalCheckin[] GetCheckins()
	{
		return personalCheckinData.checkins;
	}

	/// <summary>
	/// Server Side Merging
	/// </summary>
	/// <returns>The checkins data string.</returns>
	public string ReceiveCheckinsDataString()
	{
        // An empty record is created if needed, so an export is always built from an object.
        if (personalCheckinData == null)
        {
            personalCheckinData = new PersonalCheckinData();           
        }

        // The result is the XML encrypted with EncryptionKEY, or null if serialization gave
        // nothing; ParseCheckinsDataString reverses this with the same key.
        string serializedString = SerializeAndEncryptHelper.SerializeXML(personalCheckinData, PersonalCheckinData.GetIncludedTypes());

        if (serializedString != null && serializedString != string.Empty)
        {
            return SerializeAndEncryptHelper.EncryptData (serializedString, SerializeAndEncryptHelper.EncryptionKEY);
        }

        return null;
	}

	public BlueSquareLandmark[] GetLandmarksByCheckins()
	{
		List<BlueSquareLandmark> landmarks = new List<BlueSquareLandmark>();
		
		if(BlueSquareLandmarks != null && BlueSquareLandmarks.landmarks != null && personalCheckinData != null && personalCheckinData.checkins != null)
		{
			// Walks check-ins from last to first, so the result is newest-first: check-ins [A, B]
			// give [B, A]. Check-ins with no matching landmark are skipped, and if keys repeat,
			// the search from the end takes the last matching landmark. It returns null when
			// either source is missing and an empty array when there are no check-ins.
			for(int j = personalCheckinData.checkins.Length - 1; j > -1; j--)
			{
				PersonalCheckin checkin = personalCheckinData.checkins[j];

				for(int i = BlueSquareLandmarks.landmarks.Length - 1; i > -1; i--)
				{
					BlueSquareLandmark landmark = BlueSquareLandmarks.landmarks[i];

					if(checkin.landmarkKey == landmark.landmarkKey)
					{
						landmarks.Add(landmark);
						break;
					}
				}
			}

			return landmarks.ToArray();
		}

		return null;
	}

	public BlueSquareLandmark GetLandmarkByKey(string Key)
	{
		if(BlueSquareLandmarks != null && BlueSquareLandmarks.landmarks != null)
			return Array.Find(BlueSquareLandmarks.landmarks, (item) => item.landmarkKey == Key);

		return null;
	}
	
	public PersonalCheckin GetCheckinByKey(string Key)
	{
		if(personalCheckinData != null && personalCheckinData.checkins != null)
			return Array.Find(personalCheckinData.checkins, (item) => item.landmarkKey == Key);

		return null;
	}

	/// <summary>
	/// Merge the Blue square checkins from string.
	/// </summary>
	/// <returns><c>true</c>, if blue square checkins from string was merged, <c>false</c> otherwise.</returns>
	/// <param name="serverDataString">Server data string.</param>
	public bool MergeBlueSquareCheckinsFromString(string serverDataString)
	{
		if (serverDataString == null || serverDataString == string.Empty)
        {
			return false;
        }

		// Decryption or parsing that yields nothing returns false and leaves local data untouched.
		PersonalCheckinData serverData = ParseCheckinsDataString(serverDataString);

        if (serverData != null)
        {
			// With no local record, the server record is adopted whole.
			if (personalCheckinData == null)
			{
				personalCheckinData = serverData;
				return true;
			}

			// Union by landmark key where local entries win. The lookup also sees server entries
			// already added, so repeated server keys collapse. Local [A, B] with server [B, C]
			// gives [A, B, C]; new server entries go in reverse server order.
			List<PersonalCheckin> checkinsToMerge = new List<PersonalCheckin>(personalCheckinData.checkins);

			for (int i = serverData.checkins.Length - 1; i > -1; i--)
			{
				PersonalCheckin serverCheckin = serverData.checkins[i];

				if (checkinsToMerge.Find((item) => item.landmarkKey == serverCheckin.landmarkKey) == null)
				{
					checkinsToMerge.Add(serverCheckin);
				}
			}

			// Last-known location is taken from the server only when its timestamp is strictly
			// newer; on a tie the local one stays.
			if (serverData.lastKnownTimeStamp > personalCheckinData.lastKnownTimeStamp)
			{
				personalCheckinData.lastKnownTimeStamp = serverData.lastKnownTimeStamp;
				personalCheckinData.lastKnownLocation = serverData.lastKnownLocation;
			}

			personalCheckinData.version  = Mathf.Max(personalCheckinData.version, serverData.version);
			// Merging does not save; call Save to persist the result.
			personalCheckinData.checkins  = checkinsToMerge.ToArray();
			return true;
        }

		return false;
	}

	public void MergeNamesIntoList( string cityKey ) 
	{
        // Adds a check-in at the landmark's first area location only if the key names a known
        // landmark and is not checked in yet; nothing is saved here.
        BlueSquareLandmark landmark = GRPCore.Instance.blueSquareManager.GetLandmarkByKey( cityKey );
        if(landmark != null && !personalCheckinData.Contains(cityKey) )
		{
			personalCheckinData.Add(cityKey, landmark.checkinAreas[0].location);
		}
    }

	public void DebugCheckins( string fileName )
	{
		List<PersonalCheckin> tempCheckins = new List<PersonalCheckin>(personalCheckinData.checkins);
		
		string	dataString = "Landmarks: \n";
		// Writes the check-in keys newest-first to the given file.
		for (int index = tempCheckins.Count - 1; index > -1; index--)
		{	
			dataString += tempCheckins[index].landmarkKey + " \n";
		}

		PersistenceHelper.SaveToPersistentDataPath( fileName, dataString );
	}

	private void DebugServerAndLocal( PersonalCheckin[] checkinServer )
	{
		List<PersonalCheckin> query = new List<PersonalCheckin>(checkinServer);
		
		int index = query.Count;
		string dataString = "Server: \n";
		
		// The pre-decrement loop visits indexes Count-1 down to 0.
		while (--index > -1)
		{	
			dataString += query[index].landmarkKey + "\n";
		}
		
		dataString += "----------------\n Total: " + query.Count + " \n\n";   
	
		query = new List<PersonalCheckin>(personalCheckinData.checkins);
		index = query.Count;
		dataString += "Local: \n";
		
		while (--index > -1)
		{	
			dataString += query[index].landmarkKey + "\n";
		}
		
		dataString += "----------------\n Total: " + query.Count + " \n\n";
		
		PersistenceHelper.SaveToPersistentDataPath("BluesquareMergeData", dataString);
	}

    private PersonalCheckinData ParseCheckinsDataString(string encryptedXmlString)
    {
        // Inverse of ReceiveCheckinsDataString: decrypt, then deserialize with the same included
        // types; empty decrypted text gives null.
        string decryptedData = SerializeAndEncryptHelper.DecryptData(encryptedXmlString, SerializeAndEncryptHelper.EncryptionKEY);

        if (decryptedData != null && decryptedData != string.Empty)
        {            
			return SerializeAndEncryptHelper.DeserializeXML<PersonalCheckinData>(decryptedData, PersonalCheckinData.GetIncludedTypes());            
        }

        return null;
    }

	void Update()
	{
		// The debug panel toggles by pressing within 100 pixels of the bottom-left corner and
		// releasing within 100 pixels of the top-right; Input.mousePosition has its origin at the
		// bottom left.
		if( GRPCore.Instance.debugMaster.BluesquaremanagerDebugPanel )
		{
			if(Input.GetMouseButtonDown(0))
			{
				//if we touched the bottom left corner.
				_debugMouseCornerDown = (Input.mousePosition.x < 100) && (Input.mousePosition.y < 100);
			}
			else if(_debugMouseCornerDown && Input.GetMouseButtonUp(0))
			{
				if( Input.mousePosition.x > (Screen.width - 100) && Input.mousePosition.y > (Screen.height - 100) )
				{
					DrawDebugControlls = !DrawDebugControlls;
				}
			}
		}
	}

	void OnGUI()
	{
		if(DrawDebugControlls)
		{
			// A strongly negative depth draws this GUI over other OnGUI output.
			GUI.depth = -10000;
			// Centred with a 15% margin on each side: on a 1000x800 screen this is Rect(150, 120,
			// 700, 560).
			Rect screenRect = new Rect(Screen.width * 0.15f, Screen.height * 0.15f, Screen.width * 0.7f, Screen.height * 0.7f);
			GUI.Box(screenRect, string.Empty);

			GUILayout.BeginArea(screenRect);
			GUILayout.BeginVertical();

			GRPCore.Instance.debugMaster.BluesquareEnableSpoofDetection = GUILayout.Toggle(GRPCore.Instance.debugMaster.BluesquareEnableSpoofDetection, "Spoof detection");

			GUILayout.Space(20);

			if( status != BlueSquareLocationStatus.idle )
			{				
				if( status == BlueSquareLocationStatus.spoofed )
                {
                    GUILayout.Label("spoofed by: " + errorMessage);
                }
                else
                {
                    GUILayout.Label("status: " + status.ToString());
                }
			}

			// The search button shows only when no landmark is pending and no request is waiting.
			if(_closestLandMark == null && status != BlueSquareLocationStatus.waiting)
			{
				if(GUILayout.Button("Get closest LandMark"))
					FindLandmarks( OnLandmarkFound );
			}
			else
			{
				if( _closestLandMark != null && GUILayout.Button( "Checkin: " + _closestLandMark.name ) )
				{
					// Checkin returns false for a landmark already checked in; the landmark then
					// stays pending.
					if( Checkin(_closestLandMark, _currentLocation) )
					{
						_closestLandMark = null;
						status = BlueSquareLocationStatus.idle;
					}
					else
					{
						if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("Could not checkin in: " + _closestLandMark.landmarkKey + "!");
					}
				}
			}

			GUILayout.Space(20);

			for(int i = 0; i < personalCheckinData.checkins.Length; i++)
			{
				GUILayout.Label("\t\t" + personalCheckinData.checkins[i].landmarkKey + ", personalLocation: " + personalCheckinData.checkins[i].personalLocation);																						
			}

			if( personalCheckinData.checkins.Length > 0 && GUILayout.Button("Clear list") )
			{
				// Clearing replaces the record with an empty one and saves it immediately.
				personalCheckinData = new PersonalCheckinData();
				BlueSquareHelper.SaveCheckins(personalCheckinData);
			}

			GUILayout.Space(20);
				
			UseFakeLocation = GUILayout.Toggle(UseFakeLocation, "Use fake location");

			if( UseFakeLocation )
			{
				_debugScrollPos = GUILayout.BeginScrollView(_debugScrollPos);

				foreach( BlueSquareLandmark item in BlueSquareLandmarks.landmarks)
				{
					if(item.checkinAreas.Length > 0)
					{
                        // Highlights the landmark whose first area location equals the current
                        // FakeLocation.
                        GUI.color = FakeLocation == item.checkinAreas[0].location ? Color.green : new Color( 1, 1, 1, 0.65f);
                    
		                if(GUILayout.Button(item.name, GUILayout.Height(20)))
		                {
		                    FakeLocation = item.checkinAreas[0].location;
		                }
					}
				}

				GUILayout.EndScrollView();
			}

			
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// Debug panel callback; it keeps only the landmark, location and message, ignoring status and
	/// isAvailable.
	/// </summary>
	public void OnLandmarkFound( BlueSquareLocationStatus status, GpsLocation location, BlueSquareLandmark closestLandmark, bool isAvailable, string errorMessage )
	{
		_closestLandMark = closestLandmark;
		_currentLocation = location;
		_errorMessage	 = errorMessage;
	}
	
	/// <summary>
	/// One slot; a new FindLandmarks call overwrites it before trying to start a request.
	/// </summary>
	private BlueSquareLandmarksEvent _findLandmarkCallback;
	public void FindLandmarks(BlueSquareLandmarksEvent callback)
	{
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Checkin - Scan location", null, 0);

		_findLandmarkCallback = callback;
		// False when landmark data or the check-in record is missing, or a request is already
		// waiting; the caller then gets failed at once with a zero location.
		if(!GetCurrentLocation(new BlueSquareLocationEvent(WaitForLocationFound)))
		{
			if(_findLandmarkCallback != null)
			{
				_findLandmarkCallback(BlueSquareLocationStatus.failed, GpsLocation.zero, null, false, null);
			}
		}
	}

	void WaitForLocationFound(BlueSquareLocationStatus status, GpsLocation location, string errorMessage)
	{
		if(status == BlueSquareLocationStatus.complete)
		{
			bool onlyNewOnes = false;
			// GetClosestLandmark sets onlyNewOnes by ref, and it is forwarded as the callback's
			// isAvailable argument.
			BlueSquareLandmark closestLandmark = BlueSquareHelper.GetClosestLandmark(location, BlueSquareLandmarks, personalCheckinData, ref onlyNewOnes);

			if( closestLandmark != null )
			{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Checkin - Scan location - done", closestLandmark.landmarkKey, 0);
			}

			if(_findLandmarkCallback != null)
			{
				_findLandmarkCallback(
					status, 
					location, 
					closestLandmark, 
					onlyNewOnes, 
					null);
			}
		}
		else if(status != BlueSquareLocationStatus.idle)
		{
			// Idle and waiting give no callback; any other status goes to the caller with a zero
			// location, no landmark and the error text.
			if(status != BlueSquareLocationStatus.waiting)
			{
				if(_findLandmarkCallback != null)
				{
					_findLandmarkCallback(
						status, 
						GpsLocation.zero, 
						null, 
						false, 
						errorMessage);
				}
			}
		}

		// Cleared in every case, so one request delivers at most one result.
		_findLandmarkCallback = null;
	}

	public bool Checkin(BlueSquareLandmark landmark, GpsLocation location)
	{
		// The analytics event fires before the duplicate check, so rejected attempts are counted
		// too.
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Checkin - Do check-in", landmark.landmarkKey, 0);

		if(personalCheckinData.Contains(landmark))
		{
			return false;
		}
		// A new check-in is saved at once, before OnCheckinComplete listeners run.
		personalCheckinData.Add(landmark.landmarkKey, location);
		BlueSquareHelper.SaveCheckins(personalCheckinData);

		if(OnCheckinComplete != null)
		{
			OnCheckinComplete(landmark, location);
		}

		return true;
	}

	public bool GetCurrentLocation(BlueSquareLocationEvent callback)
	{
		if(BlueSquareLandmarks == null || personalCheckinData == null)
		{
			return false;
		}

		if(status == BlueSquareLocationStatus.waiting)
		{
			return false;
		}

		// Restarts the device location service if it is stopped or has failed.
		if(Input.location.status == LocationServiceStatus.Stopped || Input.location.status == LocationServiceStatus.Failed)
		{
			Input.location.Start();
		}

		// Started by name so Stop can end it by the same name.
		StartCoroutine("WaitForSignal", callback);

		return true;
	}

	public void Stop()
	{
		// Stopping the coroutine means its callback is never called for that request.
		Input.location.Stop();
		StopCoroutine("WaitForSignal");
		
		status = BlueSquareLocationStatus.idle;
	}

	public IEnumerator WaitForSignal(BlueSquareLocationEvent callback)
	{
		Vector2 currentLocation = Vector2.zero;
		
		// The spoof check runs only when the debug flag enables it; it writes errorMessage through
		// out.
		if(GRPCore.Instance.debugMaster.BluesquareEnableSpoofDetection && BlueSquareHelper.CheckGPSSpoofed(BlueSquareAppBlackList, out errorMessage))
        {
            status = BlueSquareLocationStatus.spoofed;
		}
		else if(Input.location.status == LocationServiceStatus.Failed)
        {
			status = BlueSquareLocationStatus.failed;
        }
		else
		{
			// Status becomes waiting only after this first yield.
			yield return new WaitForEndOfFrame();

			if(Application.platform == RuntimePlatform.WindowsEditor || UseFakeLocation)
			{
				status = BlueSquareLocationStatus.waiting;

				// The loop body runs 499 times (i from 499 down to 1), so a fake fix arrives about
				// 500 frames after the request.
				for(int i = 500; --i > 0;)
				{
					yield return new WaitForEndOfFrame();
				}

				status = BlueSquareLocationStatus.complete;

				if(callback != null)
		        {
		            currentLocation = new Vector2(FakeLocation.latitude, FakeLocation.longitude);
		        }        		
			}
			else
			{
				// Real path: polls once per frame until the service is Running, then reads
				// lastData. Real time is used, so time scale does not affect it. With TimeOut 10,
				// a service not Running after 10 seconds ends as timeout.
				float time = Time.realtimeSinceStartup;

				while(true)
				{
	                if(Input.location.status == LocationServiceStatus.Running)
	                {
	                    currentLocation = new Vector2(Input.location.lastData.latitude, Input.location.lastData.longitude);

	                    status = BlueSquareLocationStatus.complete;
	                    break;
	                }
					
	                if(Time.realtimeSinceStartup - time < TimeOut)
	                {
	                    if(Input.location.status == LocationServiceStatus.Failed)
	                    {
	                        status = BlueSquareLocationStatus.failed;
	                        break;
	                    }
	                    else
	                    {
	                        status = BlueSquareLocationStatus.waiting;
	                        yield return new WaitForEndOfFrame();
	                    }
	                }
	                else
	                {
	                    status = BlueSquareLocationStatus.timeout;
	                    break;
	                }
				}                
			}
		}

		if(callback != null)
        {
            // The GpsLocation is built from the Vector2, so its coordinates pass through float
            // components.
            GpsLocation foundLocation = new GpsLocation(currentLocation.x, currentLocation.y);
            // Only a complete fix updates and saves the last-known location with a Unix timestamp;
            // other outcomes report the zero location.
            if(status == BlueSquareLocationStatus.complete)
            {
                personalCheckinData.lastKnownTimeStamp = BlueSquareHelper.GetUnixTimeStamp();
                personalCheckinData.lastKnownLocation = foundLocation;
                BlueSquareHelper.SaveCheckins(personalCheckinData);
            }

            callback(status, foundLocation, errorMessage);
        }
	}


	#region Context Menu Functions
	[ContextMenu("AVIATION EMPIRE: Remove all Landmarks and generate new from WorldData")]
	void UpdateAllCitiesFromWorldData()
	{
		// Editor command: replaces all landmarks with one per airport in WorldData. Each gets a
		// single check-in area at the airport's real coordinates with the cityLarge range, and
		// earlier landmarks are discarded.
		WorldData worldData = (WorldData)FindObjectOfType( typeof(WorldData) );

		if( worldData != null )
		{
			List<BlueSquareLandmark> landmarks = new List<BlueSquareLandmark>();

			foreach( AirportWO airport in worldData.airports ) 
			{
				BlueSquareLandmark newLandmark = new BlueSquareLandmark();
				newLandmark.landmarkKey = airport.Key;
				newLandmark.description = airport.Description;
				newLandmark.name = airport.CityName;

				newLandmark.checkinAreas = new GpsArea[1]{new GpsArea()};
				newLandmark.checkinAreas[0].location = new GpsLocation(airport.RealLatitude, airport.RealLongitude);
				newLandmark.checkinAreas[0].range = GpsRange.cityLarge;

				landmarks.Add( newLandmark );
			}

			BlueSquareLandmarks.landmarks = landmarks.ToArray() ;

			if(DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning( "DONE UpdateAllCitiesFromWorldData!" );
		}
		else
		{
			if(DebugMaster.LOGS_LEVEL >= 1) Debug.LogError( "WorldData could not be found!");
		}
	}

	[ContextMenu("Fix all description text!")]
	void FixAllDescriptionTxt()
	{
		int count = 0;
		foreach(BlueSquareLandmark item in BlueSquareLandmarks.landmarks)
		{
			// Replaces the typographic apostrophe ’ with the ASCII ' in both name and description;
			// count tallies the landmarks changed.
			if(item.description.Contains("’") || item.name.Contains("’"))
			{
				item.description = item.description.Replace("’", "'");
				item.name = item.name.Replace("’", "'");
				count ++;
			}
		}
	}

	[ContextMenu("Save to XML")]
	void SaveToXML()
	{
        // LoadFromXML reads the same "LandmarksXML" name with the same arguments.
        SerializeAndEncryptHelper.SerializeAndSaveXML<BlueSquareLandmarkData>(BlueSquareLandmarks, "LandmarksXML", null, false);
	}

	[ContextMenu("Load from XML")]
	void LoadFromXML()
	{
        BlueSquareLandmarkData data = SerializeAndEncryptHelper.LoadAndDeserializeXML<BlueSquareLandmarkData>("LandmarksXML", null, false);
        
		// A failed load leaves the current landmark data in place.
		if(data != null)
        {
			this.BlueSquareLandmarks = data;
        }
	}
	#endregion
}
