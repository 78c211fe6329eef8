using Xunit;

// The tutorial's five stages, in order, as App.NextTutorialStage moves through them.
public class TutorialTests : EngineTest
{
	[Fact]
	public void StagesRunInOrderAndACompletedStageIsNotPlayedAgain()
	{
		Tutorial tutorial = new Tutorial() { stage = Tutorial.Stage.STAGE_4_DUNGEON };
		tutorial.Configure(new Tutorial.Configuration());
		Assert.Equal(Tutorial.Stage.STAGE_1_DUNGEON, tutorial.stage);
		Assert.Equal(Tutorial.Stage.NONE, tutorial.stageCompleted);

		tutorial.ValidateStage(null);
		Assert.Equal(Tutorial.Stage.STAGE_1_DUNGEON, tutorial.stage);

		// Stage 2 reached its goal but the game was left before moving on: it resumes at stage 3.
		tutorial.stage = Tutorial.Stage.STAGE_2_UI;
		tutorial.CompleteStage();
		tutorial.ValidateStage(null);
		Assert.Equal(Tutorial.Stage.STAGE_3_MAP, tutorial.stage);
		Assert.Equal(Tutorial.Stage.STAGE_2_UI, tutorial.stageCompleted);
	}

	[Fact]
	public void WonDungeonStageLeadsToTheUIStageWhichTheNextStartResumes()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		// What the tutorial dungeon's outro does when it is won.
		app.coreCtx.tutorial.CompleteStage();
		app.Save();
		app.NextTutorialStage();
		Frames(30);
		Assert.Equal(Tutorial.Stage.STAGE_2_UI, app.coreCtx.tutorial.stage);
		Assert.True(app.uiCtx.started);
		Assert.False(app.dungeonCtx.started);

		app = StartGame(a => a.uiCtx.started);
		Assert.Equal(Tutorial.Stage.STAGE_2_UI, app.coreCtx.tutorial.stage);
		Assert.True(app.uiCtx.started);
		Assert.False(app.dungeonCtx.started);
	}
}
