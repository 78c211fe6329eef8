using UnityEngine;
using Xunit;

// The world map as a returning player reaches it: taps on the ground and on the map's tokens, mines, fog and quest triggers.
public class Job03MapTests : EngineTest
{
	// a player past the tutorial, started again: the map opens and its intro ends
	static App MapGame()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.RemoveTutorial();
		app.Save();
		app = StartGame(a => a.mapCtx.started);
		Frames(90);
		return app;
	}

	// a finger's tap where the map camera shows the world point
	static void TapAt(App app, Vector3 world)
	{
		Vector3 p = app.mapCtx.mainCamera.WorldToScreenPoint(world);
		EngineHost.TouchBegin(p);
		Frames(1);
		EngineHost.TouchEnd(p);
		Frames(1);
	}

	// a tap on a button of the UI
	static void TapButton(App app, UIButton button)
	{
		Vector3 p = app.uiCamera.WorldToScreenPoint(button.transform.position);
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
	public void AnOwnedMineGivesItsIncomeOncePerPeriod()
	{
		App app = MapGame();
		MapMine mine = app.mapCtx.entities.Get<MapMine>("mine_1");
		int soft = app.coreCtx.player.soft;
		TapAt(app, TokenOf(app, "mine_1_token").position);
		Frames(5);
		Assert.Equal(soft, app.coreCtx.player.soft);

		mine.isOwnedByPlayer = true;
		TapAt(app, TokenOf(app, "mine_1_token").position);
		Frames(5);
		Assert.Equal(soft + 50, app.coreCtx.player.soft);
		Assert.False(mine.CanBeGrabbed(app.mapCtx));
		TapAt(app, TokenOf(app, "mine_1_token").position);
		Frames(5);
		Assert.Equal(soft + 50, app.coreCtx.player.soft);
	}

	[Fact]
	public void FogClearedOnTheMapIsSavedAndLoaded()
	{
		App app = MapGame();
		Vector3 far = new Vector3(-80, 0, -80);
		byte[] before = app.mapCtx.fogOfWar.Serialize();
		app.mapCtx.fogOfWar.PostCircleBounded(far, 10);
		byte[] cleared = app.mapCtx.fogOfWar.Serialize();
		Assert.NotEqual(before, cleared);
		app.Save();

		app = StartGame(a => a.mapCtx.started);
		Frames(30);
		Assert.Equal(cleared, app.mapCtx.fogOfWar.Serialize());
	}

	[Fact]
	public void WalkingIntoAQuestTriggerTellsItsStoryOnce()
	{
		App app = MapGame();
		MapQuestTrigger quest = app.mapCtx.entities.Get<MapQuestTrigger>("trigger_1");
		Assert.True(quest.childTrigger.enabled);
		TapAt(app, new Vector3(30, 0, 30));
		Frames(200);
		Assert.True(quest.wasTriggered);
		Assert.False(quest.childTrigger.enabled);
		Assert.NotNull(Object.FindObjectOfType(typeof(OnMapStoryDialog)));
	}

	[Fact]
	public void ATapOnTheEncounterLeadsIntoItsBattle()
	{
		App app = MapGame();
		app.mapCtx.entities.Get<MapQuestTrigger>("trigger_1").Trigger();
		TapAt(app, TokenOf(app, "encounter_1_token").position);
		Frames(200);
		MapEncounter enc = app.mapCtx.entities.Get<MapEncounter>("encounter_1");
		System.IO.File.WriteAllText("/tmp/team/jmap/dbg.txt", "hero " + app.mapCtx.heroToken.position + " mission " + app.coreCtx.missionManager.GetActiveMissionForMapEntity(enc) + " tokvis " + TokenOf(app, "encounter_1_token").visible + TokenOf(app, "encounter_1_token").interactive + " dialogs " + string.Join(",", System.Array.ConvertAll(Object.FindObjectsOfType(typeof(AbstractDialog)), o => o.GetType().Name)));
		DifficultySelectionDialog difficulty = (DifficultySelectionDialog)Object.FindObjectOfType(typeof(DifficultySelectionDialog));
		Assert.NotNull(difficulty);
		System.IO.File.AppendAllText("/tmp/team/jmap/dbg.txt", "\nbtn " + difficulty.startButton.transform.position + " screen " + app.uiCamera.WorldToScreenPoint(difficulty.startButton.transform.position) + " size " + Screen.width + "x" + Screen.height + " active " + difficulty.startButton.gameObject.active + " layer " + difficulty.startButton.gameObject.layer + " bp " + difficulty.startButton.GetComponent<ButtonProcessor>() + " w " + difficulty.startButton.width+ " locked " + ButtonProcessor.buttonsLocked);
		TapButton(app, difficulty.startButton);
		Frames(10);
		BattleStartDialog start = (BattleStartDialog)Object.FindObjectOfType(typeof(BattleStartDialog));
		Assert.NotNull(start);
		TapButton(app, start.startButton);
		for (int i = 0; i < 600 && !app.dungeonCtx.started; i++) Frames(1);
		Assert.True(app.dungeonCtx.started);
		Assert.False(app.mapCtx.started);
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
		TapAt(app, TokenOf(app, "city_1_token").position);
		for (int i = 0; i < 600 && !app.dungeonCtx.started; i++) Frames(1);
		Assert.Equal(Tutorial.Stage.STAGE_4_DUNGEON, app.coreCtx.tutorial.stage);
		Assert.True(app.dungeonCtx.started);
		Assert.False(app.mapCtx.started);
	}
}
