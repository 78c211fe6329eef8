using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the device's local notifications in step with the game: hero training, mission timers and
/// mine timers each get a notification when their time runs out. A reset asked for during play is
/// done once, on the next update; pausing the app reschedules at once.
/// </summary>
public class GameNotifications
{
    public class LocalNotification
    {
        public TimeSpan timeLeft;
        public string message;
        public LocalNotificationType type;

        public LocalNotification(TimeSpan timeLeft, string message, LocalNotificationType type)
        {
            this.timeLeft = timeLeft;
            this.message = message;
            this.type = type;
        }
    }

    private App _app;
    private bool _resetRequested = false;

    public GameNotifications(App app)
    {
        _app = app;
    }

    /// <summary>
    /// Urban Airship pushes are the iOS build's; on Android the local notification plugin is set up by
    /// UnityApplication, so there is nothing to start here.
    /// </summary>
    public static void InitUrbanAirship()
    {
    }

    public void Handle_Update()
    {
        if (_resetRequested)
        {
            ResetLocalNotificationsImmediately();
        }
    }

    public void ResetLocalNotifications()
    {
        _resetRequested = true;
    }

    /// <summary>
    /// Replaces every scheduled notification with the ones due now; none while the player has them
    /// turned off.
    /// </summary>
    public void ResetLocalNotificationsImmediately()
    {
        _resetRequested = false;
        if (_app == null)
        {
            return;
        }

        ANotificationManager.ClearScheduledNotifications();
        if (!_app.isLNEnabled)
        {
            return;
        }

        List<LocalNotification> notifications = new List<LocalNotification>();
        _app.coreCtx.AddHeroNotifications(notifications);
        _app.coreCtx.missionManager.AddMissionSystemLocalNotifications(notifications);
        _app.mapCtx.AddMineLocalNotifications(notifications);

        foreach (LocalNotification notification in notifications)
        {
            if (notification.timeLeft > TimeSpan.Zero)
            {
                ANotificationManager.ScheduleNotification((int)Math.Ceiling(notification.timeLeft.TotalSeconds), string.Empty, notification.message);
            }
        }
    }

    public void TurnOnLocalNotifications()
    {
        ResetLocalNotificationsImmediately();
    }

    public void TurnOffLocalNotifications()
    {
        _resetRequested = false;
        ANotificationManager.ClearScheduledNotifications();
    }

    public void Shutdown()
    {
        _resetRequested = false;
        _app = null;
    }
}
