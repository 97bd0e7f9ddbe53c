// Unity engine stand-in: Input (mouse, touches, keys, acceleration, location) fed by the host's queued input, plus Touch, TouchPhase, LocationService, LocationInfo, LocationServiceStatus, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		// Screen pixels, bottom left origin.
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3
	}

	public struct LocationInfo
	{
		internal float m_Latitude;
		internal float m_Longitude;

		public float latitude { get { return m_Latitude; } }
		public float longitude { get { return m_Longitude; } }
	}

	// The device's GPS: Start() initializes it, and it runs once the host has given a location.
	public class LocationService
	{
		private LocationServiceStatus m_Status = LocationServiceStatus.Stopped;
		private LocationInfo m_LastData;
		private bool m_HasFix;

		public LocationServiceStatus status
		{
			get { return m_Status; }
		}

		public LocationInfo lastData
		{
			get
			{
				if (m_Status != LocationServiceStatus.Running)
				{
					Debug.Log("Location service updates are not enabled. Check LocationService.status before querying last location.");
				}
				return m_LastData;
			}
		}

		public void Start()
		{
			Start(10f, 10f);
		}

		public void Start(float desiredAccuracyInMeters)
		{
			Start(desiredAccuracyInMeters, 10f);
		}

		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
		{
			if (m_Status == LocationServiceStatus.Stopped || m_Status == LocationServiceStatus.Failed)
			{
				m_Status = LocationServiceStatus.Initializing;
			}
		}

		public void Stop()
		{
			m_Status = LocationServiceStatus.Stopped;
		}

		// Each frame: an initializing service starts running once there is a location.
		internal void Update()
		{
			if (m_Status == LocationServiceStatus.Initializing && m_HasFix)
			{
				m_Status = LocationServiceStatus.Running;
			}
		}

		internal void SetLocation(float latitude, float longitude)
		{
			m_LastData.m_Latitude = latitude;
			m_LastData.m_Longitude = longitude;
			m_HasFix = true;
		}
	}

	public class Input
	{
		// Mouse in screen GUI coordinates (top left origin); Input.mousePosition flips it.
		internal static Vector2 guiMousePosition;
		// Where the last press happened (GUI coordinates): a GUI button needs both press and release in it.
		internal static Vector2 lastMouseDownPosition = new Vector2(float.NaN, float.NaN);
		internal static bool mouseHeld;
		internal static bool mouseWentDown;
		internal static bool mouseWentUp;
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysWentDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysWentUp = new HashSet<KeyCode>();
		internal static readonly List<Touch> touchList = new List<Touch>();
		internal static Vector3 accelerationValue = new Vector3(0f, 0f, -1f);
		private static LocationService s_Location = new LocationService();

		// Screen pixels, bottom left origin.
		public static Vector3 mousePosition
		{
			get { return new Vector3(guiMousePosition.x, Screen.height - guiMousePosition.y, 0f); }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseWentDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseWentUp;
		}

		public static int touchCount
		{
			get { return touchList.Count; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchList.Count)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return touchList[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysWentDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysWentUp.Contains(key);
		}

		public static bool GetKeyUp(string name)
		{
			return GetKeyUp(KeyNames.FromName(name));
		}

		// In g (1 = gravity); a device lying flat on its back reads (0, 0, -1).
		public static Vector3 acceleration
		{
			get { return accelerationValue; }
		}

		public static LocationService location
		{
			get { return s_Location; }
		}

		// Start of a frame: what went down or up last frame is over; ended touches are gone, the others rest.
		internal static void BeginFrame()
		{
			mouseWentDown = false;
			mouseWentUp = false;
			keysWentDown.Clear();
			keysWentUp.Clear();
			for (int i = touchList.Count - 1; i >= 0; i--)
			{
				Touch t = touchList[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					touchList.RemoveAt(i);
				}
				else
				{
					t.phase = TouchPhase.Stationary;
					t.deltaPosition = Vector2.zero;
					touchList[i] = t;
				}
			}
			if (!mouseHeld)
			{
				GUIUtility.hotControl = 0;
			}
		}

		internal static void EndFrame()
		{
			s_Location.Update();
		}

		internal static void ResetState()
		{
			guiMousePosition = Vector2.zero;
			lastMouseDownPosition = new Vector2(float.NaN, float.NaN);
			mouseHeld = false;
			mouseWentDown = false;
			mouseWentUp = false;
			keysHeld.Clear();
			keysWentDown.Clear();
			keysWentUp.Clear();
			touchList.Clear();
			accelerationValue = new Vector3(0f, 0f, -1f);
			s_Location = new LocationService();
		}
	}
}
