/*
 * Checks where the game lands on start. A new player begins in the first tutorial dungeon. A
 * player past the tutorial opens the map, or a UI screen once the first context is saved as UI,
 * with map and dungeon left unstarted.
 */
using Xunit;

// The start as the player program runs it: Boot scene, preload, game scene, App, first context.
public class StartTests : EngineTest
{
	[Fact]
	public void NewPlayerStartsInTheFirstTutorialDungeon()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		Assert.Equal(Tutorial.Stage.STAGE_1_DUNGEON, app.coreCtx.tutorial.stage);
		Assert.True(app.dungeonCtx.started);
		Assert.False(app.mapCtx.started);
	}

	[Fact]
	public void FinishedTutorialMakesTheNextStartOpenTheMapOrTheUIScreenThePlayerLeft()
	{
		App app = ReturningPlayer();
		Assert.Null(app.coreCtx.tutorial);
		Assert.True(app.mapCtx.started);
		Assert.False(app.dungeonCtx.started);

		app.SetFirstContextToUI("Packs");
		app.Save();
		// StartGame runs frames until the predicate holds.
		app = StartGame(a => a.uiCtx.currentScreen != null);
		Assert.Equal(PlayerData.FirstContext.UI, app.coreCtx.player.firstContext);
		Assert.Equal("Heroes", app.uiCtx.currentScreen.Name());
		Assert.False(app.mapCtx.started);
		Assert.False(app.dungeonCtx.started);
	}
}
