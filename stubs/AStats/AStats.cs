// Stand-in for the AStats Android analytics plugin (Flurry sessions and events, MobileAppTracking
// actions): each call is printed and recorded in Events.
using System;
using System.Collections.Generic;

public static class AStats
{
	/// <summary>
	/// Every call in order, e.g. "Flurry.LogEvent NOTIFICATIONS_TOGGLED [true]".
	/// </summary>
	public static readonly List<string> Events = new List<string>();

	private static void Record(string text)
	{
		Events.Add(text);
		Console.WriteLine("[AStats] " + text);
	}

	public static void Init()
	{
		Record("Init");
	}

	public static class Flurry
	{
		public static void StartSession()
		{
			Record("Flurry.StartSession");
		}

		public static void EndSession()
		{
			Record("Flurry.EndSession");
		}

		/// <summary>
		/// The strings are key, value, key, value...
		/// </summary>
		public static void LogEvent(string name, params string[] args)
		{
			Record("Flurry.LogEvent " + name + " [" + string.Join(", ", args) + "]");
		}
	}

	public static class MobileAppTracking
	{
		public static void Init()
		{
			Record("MobileAppTracking.Init");
		}

		public static void TrackAction(string action, params string[] args)
		{
			Record("MobileAppTracking.TrackAction " + action + " [" + string.Join(", ", args) + "]");
		}
	}
}
