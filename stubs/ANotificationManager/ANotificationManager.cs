// Stand-in for the ANotificationManager Android local notification plugin: scheduled notifications are
// kept in the Scheduled list (nothing is shown), and none is taken while notifications are disabled.
using System;
using System.Collections.Generic;

public static class ANotificationManager
{
	public class Notification
	{
		public int id;
		public DateTime fireTimeUtc;
		public string title;
		public string message;
	}

	private static int s_NextId = 1;

	public static readonly List<Notification> Scheduled = new List<Notification>();

	public static bool Enabled { get; private set; }

	public static void Init(string senderId)
	{
		Console.WriteLine("[ANotificationManager] Init");
	}

	public static void SetEnabled(bool enabled)
	{
		Enabled = enabled;
		Console.WriteLine("[ANotificationManager] " + (enabled ? "enabled" : "disabled"));
	}

	/// <summary>
	/// Schedules a notification delaySeconds from now; returns its id, or 0 when disabled.
	/// </summary>
	public static int ScheduleNotification(int delaySeconds, string title, string message)
	{
		if (!Enabled)
		{
			return 0;
		}
		Notification notification = new Notification
		{
			id = s_NextId++,
			fireTimeUtc = DateTime.UtcNow.AddSeconds(delaySeconds),
			title = title,
			message = message,
		};
		Scheduled.Add(notification);
		Console.WriteLine("[ANotificationManager] scheduled in " + delaySeconds + " s: " + message);
		return notification.id;
	}

	public static void ClearScheduledNotifications()
	{
		Scheduled.Clear();
	}

	/// <summary>
	/// Nothing is ever shown, so there is nothing to take down.
	/// </summary>
	public static void ClearActiveNotifications()
	{
	}
}
