using System;
using UnityEngine;
using Xunit;

// Game Center through the Social stand-in: the game signs in when the app comes back to the front,
// then sends the achievements it has kept.
public class SocialTests : EngineTest, IDisposable
{
	public void Dispose()
	{
		Social.Reset();
		Social.AuthenticationSucceeds = true;
	}

	// A new player finishes the tutorial, starts again on the map and leaves and comes back to the app.
	[Fact]
	public void FinishedTutorialIsKeptWhileSignInFailsAndReportedOnceSignedIn()
	{
		Social.Reset();
		Social.AuthenticationSucceeds = false;
		App app = ReturningPlayer();
		AchievementGCData finished = app.coreCtx.analytics.achievements.Find(d => d.refId == "gca_finish_tutorial");
		LeaveAndComeBack();
		Assert.Empty(Social.ReportedProgress);
		Assert.True(finished.complete);
		Assert.False(finished.sent);

		Social.AuthenticationSucceeds = true;
		LeaveAndComeBack();
		Assert.Equal(100.0, Social.ReportedProgress["com.zenmetor.epicheroes.finish_tutorial"]);
		Assert.True(finished.sent);
	}
}
