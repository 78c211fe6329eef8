// Stand-in for the Tapjoy SDK interface (offer wall, server points, video cache): the wall is never
// shown, and the server holds 0 points unless a test sets them with SetServerTapjoyPointsForTest.
using System;

public static class TapjoyInterface
{
	private static uint s_ServerPoints;
	private static int s_VideoCacheCount = -1;

	public static void SetVideoCacheCount(int count)
	{
		s_VideoCacheCount = count;
	}

	public static void Initialize(string appId, string secretKey, bool videoCachingEnabled)
	{
		Console.WriteLine("[Tapjoy] Initialize " + appId + (videoCachingEnabled ? " (video cache " + s_VideoCacheCount + ")" : string.Empty));
	}

	public static void OnResume()
	{
	}

	public static void Destroy()
	{
	}

	public static void OpenTapjoyInterface()
	{
		Console.WriteLine("[Tapjoy] offer wall requested: not shown");
	}

	/// <summary>
	/// The wall is never open.
	/// </summary>
	public static bool InterfaceIsOpen()
	{
		return false;
	}

	public static void Update()
	{
	}

	public static uint GetServerTapjoyPoints()
	{
		return s_ServerPoints;
	}

	/// <summary>
	/// Spends points on the server; never below 0.
	/// </summary>
	public static void ConsumeServerTapjoyPoints(uint points)
	{
		s_ServerPoints = points >= s_ServerPoints ? 0u : s_ServerPoints - points;
	}

	/// <summary>
	/// For tests: the points the Tapjoy server holds for the player.
	/// </summary>
	public static void SetServerTapjoyPointsForTest(uint points)
	{
		s_ServerPoints = points;
	}
}
