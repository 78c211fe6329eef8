using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Local notifications through the ANotificationManager stand-in: scheduled when the app goes to the
// background, cleared when it comes back.
public class NotificationsTests : EngineTest
{
	// A new player answers the notification prompt, finishes the tutorial, starts again on the map,
	// takes a mine and collects it, and leaves the app.
	static void GrabAMineAndLeave(bool allowNotifications)
	{
		App app = ReturningPlayer(null, a => Assert.True(AJavaTools.UI.AnswerPrompt(allowNotifications)));
		MapMine mine = new List<MapMine>(app.mapCtx.entities.GetAll<MapMine>())[0];
		mine.Conquer(app.mapCtx);
		mine.Grab(app.mapCtx);
		EngineHost.Pause(true);
	}

	[Fact]
	public void LeavingTheAppSchedulesTheMineNotificationsAndComingBackClearsThem()
	{
		GrabAMineAndLeave(true);
		Assert.Equal(2, ANotificationManager.Scheduled.Count);
		EngineHost.Pause(false);
		Assert.Empty(ANotificationManager.Scheduled);
	}

	[Fact]
	public void NothingIsScheduledWhenThePlayerRefusedNotifications()
	{
		GrabAMineAndLeave(false);
		Assert.Empty(ANotificationManager.Scheduled);
	}
}
