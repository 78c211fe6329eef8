// Stand-in for the Unity engine: Screen (960x640 by default) and SleepTimeout.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int s_Width = 960;
		static int s_Height = 640;
		static int s_SleepTimeout = SleepTimeout.SystemSetting;

		/// <summary>
		/// Fixed here; Unity reports the real screen size.
		/// </summary>
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static int sleepTimeout { get { return s_SleepTimeout; } set { s_SleepTimeout = value; } }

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
