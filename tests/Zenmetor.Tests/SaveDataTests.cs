using Xunit;

// Save and load of progress: App.Save writes it through SaveManager, the next start reads it back.
public class SaveDataTests : EngineTest
{
	[Fact]
	public void PlayerProgressSurvivesARestart()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		PlayerData player = app.coreCtx.player;
		player.hard += 37;
		player.AddCurrency(12, "currency_iron");
		player.lastRewardedPartyLevel = 4;
		app.coreCtx.tutorial.CompleteStage();
		app.Save();

		App again = StartGame(a => a.coreCtx != null && a.coreCtx.player != null);
		Assert.NotSame(app, again);
		Assert.NotSame(player, again.coreCtx.player);
		Assert.Equal(player.hard, again.coreCtx.player.hard);
		Assert.Equal(player.soft, again.coreCtx.player.soft);
		Assert.Equal(12, again.coreCtx.player.GetCurrency("currency_iron"));
		Assert.Equal(4, (int)again.coreCtx.player.lastRewardedPartyLevel);
		Assert.Equal(app.coreCtx.heroes.Get().Count, again.coreCtx.heroes.Get().Count);
		Assert.Equal(Tutorial.Stage.STAGE_1_DUNGEON, again.coreCtx.tutorial.stageCompleted);
	}
}
