// Stand-in for the Unity engine: QualitySettings and SystemInfo (a mid-range Android phone).
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 3;

		public static string[] names { get { return (string[])s_Names.Clone(); } }

		public static int GetQualityLevel() { return s_Level; }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1); }
	}

	public sealed class SystemInfo
	{
		/// <summary>
		/// Fixed values, unlike Unity, which reports the device's real hardware.
		/// </summary>
		public static int processorCount { get { return 2; } }
		public static int systemMemorySize { get { return 1024; } }
		public static bool supportsGyroscope { get { return false; } }
	}
}
