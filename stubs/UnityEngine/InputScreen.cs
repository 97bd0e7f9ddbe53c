// Unity engine stand-in: Screen (1280x720 unless the host says otherwise, SetResolution), Resolution, ScreenOrientation, written from the game's callers.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public sealed class Screen
	{
		internal const int DefaultWidth = 1280;
		internal const int DefaultHeight = 720;
		internal const int RefreshRate = 60;

		// the size the game renders at (SetResolution changes it)
		private static int s_Width = DefaultWidth;
		private static int s_Height = DefaultHeight;
		private static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;
		// SleepTimeout.SystemSetting
		private static int s_SleepTimeout = -2;
		private static float s_Dpi;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		// Full screen on a device: the resolution the screen runs at.
		public static Resolution currentResolution
		{
			get { return MakeResolution(s_Width, s_Height); }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen, 0);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			if (width <= 0 || height <= 0)
			{
				Debug.LogError("Screen.SetResolution: invalid size " + width + "x" + height);
				return;
			}
			s_Width = width;
			s_Height = height;
		}

		public static ScreenOrientation orientation
		{
			get { return s_Orientation; }
			set { s_Orientation = value; }
		}

		// Seconds of no input before the screen dims; SleepTimeout.NeverSleep (-1) or SystemSetting (-2).
		public static int sleepTimeout
		{
			get { return s_SleepTimeout; }
			set { s_SleepTimeout = value; }
		}

		// 0: the headless display does not know its density (as Unity reports it then).
		public static float dpi
		{
			get { return s_Dpi; }
		}

		private static Resolution MakeResolution(int width, int height)
		{
			Resolution r = new Resolution();
			r.width = width;
			r.height = height;
			r.refreshRate = RefreshRate;
			return r;
		}

		// The host's display: its size, which the game also renders at.
		internal static void SetDisplay(int width, int height, float dpi)
		{
			s_Width = width;
			s_Height = height;
			s_Dpi = dpi;
		}

		internal static void Reset()
		{
			SetDisplay(DefaultWidth, DefaultHeight, 0f);
			s_Orientation = ScreenOrientation.LandscapeLeft;
			s_SleepTimeout = -2;
		}
	}
}
