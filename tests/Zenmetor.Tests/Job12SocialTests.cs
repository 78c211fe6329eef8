using System;
using UnityEngine;
using Xunit;

// Game Center through the Social stand-in: the game signs in when the app comes back to the front,
// then sends the achievements it has kept.
public class Job12SocialTests : EngineTest, IDisposable
{
	const string FinishTutorial = "com.zenmetor.epicheroes.finish_tutorial";

	public void Dispose()
	{
		Social.Reset();
		Social.AuthenticationSucceeds = true;
	}

	// A new player finishes the tutorial, starts again on the map and leaves and comes back to the app.
	static AchievementGCData FinishTutorialAndComeBack(bool signInSucceeds)
	{
		Social.Reset();
		Social.AuthenticationSucceeds = signInSucceeds;
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.RemoveTutorial();
		app.Save();
		app = StartGame(a => a.mapCtx.started);
		Assert.Empty(Social.ReportedProgress);
		EngineHost.Pause(true);
		EngineHost.Pause(false);
		Frames(1);
		return app.coreCtx.analytics.achievements.Find(d => d.refId == "gca_finish_tutorial");
	}

	[Fact]
	public void FinishedTutorialIsReportedOnceSignedIn()
	{
		AchievementGCData finished = FinishTutorialAndComeBack(true);
		Assert.Equal(100.0, Social.ReportedProgress[FinishTutorial]);
		Assert.True(finished.sent);
	}

	[Fact]
	public void NothingIsReportedWhileSignInFails()
	{
		AchievementGCData finished = FinishTutorialAndComeBack(false);
		Assert.Empty(Social.ReportedProgress);
		Assert.True(finished.complete);
		Assert.False(finished.sent);
	}
}
