// Stand-in for the Unity engine: Screen (960x640 by default) and SleepTimeout.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int s_Width = 960;
		static int s_Height = 640;
		static int s_SleepTimeout = SleepTimeout.SystemSetting;
		static bool s_FullScreen = true;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return 160f; } }
		public static int sleepTimeout { get { return s_SleepTimeout; } set { s_SleepTimeout = value; } }
		public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool showCursor { get; set; }
		public static bool lockCursor { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			s_FullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }

		internal static void Reset()
		{
			s_Width = 960;
			s_Height = 640;
			s_SleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
