using UnityEngine;
using Xunit;

// The world map as a returning player reaches it: taps on the ground and on the map's tokens, mines and quest triggers.
public class MapTests : EngineTest
{
	// a player past the tutorial (whose boss battle won the city mission) and the first mission's easiest level,
	// started again: the map opens and its intro ends
	static App MapGame()
	{
		App app = ReturningPlayer(null, a =>
		{
			a.mapCtx.DungeonFinished(new DungeonOutput { battleVisited = new BattleInfo("tutorial_battle_2"), battleResult = BattleResult.Win });
			a.mapCtx.DungeonFinished(new DungeonOutput { battleVisited = new BattleInfo("battle_1_easy"), battleResult = BattleResult.Win });
		});
		Frames(90);
		return app;
	}

	// a finger's tap where the camera shows the world point: the map's, or the UI's for a button
	static void TapAt(App app, Vector3 world)
	{
		Tap(app.mapCtx.mainCamera.WorldToScreenPoint(world));
	}

	static void TapButton(App app, UIButton button)
	{
		Tap(app.uiCamera.WorldToScreenPoint(button.transform.position));
	}

	static void Tap(Vector3 p)
	{
		EngineHost.TouchBegin(p);
		Frames(1);
		EngineHost.TouchEnd(p);
		Frames(1);
	}

	static Token TokenOf(App app, string id)
	{
		return app.mapCtx.entities.Get<Token>(id);
	}

	[Fact]
	public void ThePartyWalksToATappedPointOfTheGround()
	{
		App app = MapGame();
		Vector3 target = app.mapCtx.heroToken.position + new Vector3(8, 0, -6);
		TapAt(app, target);
		Frames(150);
		Vector3 reached = app.mapCtx.heroToken.position;
		Assert.True(Vector2.Distance(new Vector2(reached.x, reached.z), new Vector2(target.x, target.z)) < 0.5f, "hero at " + reached);
	}

	[Fact]
	public void AFreeMineOffersItsBattleAndOnceWonPaysOncePerPeriod()
	{
		App app = MapGame();
		MapMine mine = app.mapCtx.entities.Get<MapMine>("mine_1");
		Vector3 at = TokenOf(app, "mine_1_token").position;
		int soft = app.coreCtx.player.soft;
		TapAt(app, at);
		Frames(150);
		Assert.Equal(soft, app.coreCtx.player.soft);
		DifficultySelectionDialog conquest = Shown<DifficultySelectionDialog>();
		TapButton(app, conquest.closeButton);
		Frames(5);

		// its battle won: the mine is the player's
		app.mapCtx.DungeonFinished(new DungeonOutput { battleVisited = new BattleInfo("mine_battle_1"), battleResult = BattleResult.Win });
		Assert.True(mine.isOwnedByPlayer);
		TapAt(app, at);
		Frames(30);
		Assert.Equal(soft + 50, app.coreCtx.player.soft);
		TapAt(app, at);
		Frames(30);
		Assert.Equal(soft + 50, app.coreCtx.player.soft);
		// the period ends: the grab timer's handler drops it
		mine.TimerHandler(mine.GetGrabTimerId());
		TapAt(app, at);
		Frames(30);
		Assert.Equal(soft + 100, app.coreCtx.player.soft);
	}

	[Fact]
	public void WalkingIntoAQuestTriggerTellsItsStoryOnce()
	{
		App app = MapGame();
		MapQuestTrigger quest = app.mapCtx.entities.Get<MapQuestTrigger>("trigger_1");
		Assert.True(quest.childTrigger.enabled);
		// the mine's story waits for the mine's mission to be done
		Assert.False(app.mapCtx.entities.Get<MapQuestTrigger>("trigger_2").childTrigger.enabled);
		TapAt(app, new Vector3(30, 0, 30));
		Frames(200);
		Assert.True(quest.wasTriggered);
		Assert.False(quest.childTrigger.enabled);
		Assert.NotNull(Shown<OnMapStoryDialog>());
	}

	[Fact]
	public void ATapOnTheEncounterLeadsIntoItsBattle()
	{
		App app = MapGame();
		// the story told on the way there already, the cooldown of the mission just won over
		app.mapCtx.entities.Get<MapQuestTrigger>("trigger_1").Trigger();
		app.globalTimers.RegisterTimerDurationFromNow("mission_mission_1", 0);
		TapAt(app, TokenOf(app, "encounter_1_token").position);
		Frames(200);
		DifficultySelectionDialog difficulty = Shown<DifficultySelectionDialog>();
		Assert.NotNull(difficulty);
		TapButton(app, difficulty.startButton);
		Frames(10);
		BattleStartDialog start = Shown<BattleStartDialog>();
		Assert.NotNull(start);
		TapButton(app, start.startButton);
		for (int i = 0; i < 600 && !app.dungeonCtx.started; i++) Frames(1);
		Assert.True(app.dungeonCtx.started);
		Assert.False(app.mapCtx.started);
		Assert.Equal("battle_1_normal", app.dungeonCtx.GetDungeonOutput(BattleResult.Win).battleVisited.battleId);
	}

	[Fact]
	public void TheMapLessonEndsInTheCityAndLeadsToTheBossDungeon()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.tutorial.stage = Tutorial.Stage.STAGE_3_MAP;
		app.Save();
		app = StartGame(a => a.mapCtx.started);
		Frames(90);
		Assert.Equal(Tutorial.Stage.STAGE_3_MAP, app.coreCtx.tutorial.stage);
		// the lesson takes taps on its city mission's token only: the treasure stays
		int soft = app.coreCtx.player.soft;
		TapAt(app, TokenOf(app, "treasure_1_token").position);
		Frames(200);
		Assert.Equal(soft, app.coreCtx.player.soft);
		TapAt(app, TokenOf(app, "city_1_token").position);
		for (int i = 0; i < 600 && !app.dungeonCtx.started; i++) Frames(1);
		Assert.Equal(Tutorial.Stage.STAGE_4_DUNGEON, app.coreCtx.tutorial.stage);
		Assert.True(app.dungeonCtx.started);
		Assert.False(app.mapCtx.started);
	}
}
