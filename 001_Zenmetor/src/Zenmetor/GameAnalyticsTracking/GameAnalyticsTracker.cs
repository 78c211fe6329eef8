namespace Zenmetor.GameAnalyticsTracking
{
	/// <summary>
	/// The framework's analytics tracking. The game imports its namespace but sends its events
	/// through its own GameAnalytics class, so this holds no members.
	/// </summary>
	public static class GameAnalyticsTracker
	{
	}
}
