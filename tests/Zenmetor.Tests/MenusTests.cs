using UnityEngine;
using Xunit;

// Menus and options: the battle's pause menu, the game menu with its switches, the about dialog.
public class MenusTests : EngineTest
{
	// a tap where the named UI object shows through the UI camera
	static void Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.NotNull(go);
		Tap(go.transform);
	}

	static void Escape()
	{
		EngineHost.KeyPress(KeyCode.Escape);
		Frames(3);
	}

	// the first tutorial battle, run until its pause button shows
	static App StartBattle()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		for (int i = 0; i < 1500 && GameObject.Find("PauseButton") == null; i++)
			Frames(1);
		return app;
	}

	[Fact]
	public void PauseButtonStopsTheBattleTheSoundSwitchIsSavedAndResumeGoesOn()
	{
		App app = StartBattle();
		Tap("PauseButton");
		Assert.NotNull(Shown<PauseMenuDialog>());
		Assert.Equal(0f, Time.timeScale);

		Tap("SoundButton");
		Assert.False(app.isSoundsEnabled);
		Assert.Equal(Zenmetor.Localization.Strings.GetString("Sound OFF"), GameObject.Find("SoundButton").GetComponent<DialogButton>().buttonTitle);
		Tap("ResumeButton");
		Assert.Null(Shown<PauseMenuDialog>());
		Assert.Equal(1f, Time.timeScale);

		app = StartGame(a => a.dungeonCtx.started);
		Assert.False(app.isSoundsEnabled);
		Assert.False(app.coreCtx.player.isSoundEnabled);
	}

	[Fact]
	public void EscapeOpensAndClosesThePauseMenuOnlyOutsideTheTutorial()
	{
		App app = StartBattle();
		Escape();
		Assert.Null(Shown<PauseMenuDialog>());

		// outside the tutorial: a returning player's battle entered from the map (the game never drops
		// the tutorial in the middle of its battle, whose script still reads it)
		app = ReturningPlayer();
		app.mapCtx.SetChosenEncounterInfo(new BattleInfo("battle_1_normal"));
		app.SwitchToDungeonFromMap();
		for (int i = 0; i < 1500 && GameObject.Find("PauseButton") == null; i++)
			Frames(1);
		Escape();
		Assert.NotNull(Shown<PauseMenuDialog>());
		Assert.True(GameObject.Find("RetreatButton").GetComponent<ButtonProcessor>().buttonEnebled);
		Escape();
		Assert.Null(Shown<PauseMenuDialog>());
		Assert.Equal(1f, Time.timeScale);

		// retreat asks first; staying closes both and the battle goes on
		Escape();
		Tap("RetreatButton");
		Tap(Shown<StandardDialog>().buttons.Find(b => b.buttonID == "stay"));
		Assert.Null(Shown<PauseMenuDialog>());
		Assert.Null(Shown<StandardDialog>());
		Assert.True(app.dungeonCtx.started);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void GameMenuOnTheMapSwitchesTheSoundOffForGoodAndShowsTheVersionInAbout()
	{
		App app = ReturningPlayer();
		Tap(app.uiCtx.topBar.GetComponent<TopBar>().backButton);
		GameMenuDialog menu = Shown<GameMenuDialog>();
		Assert.False(menu.musicButton.gameObject.active);
		Assert.True(menu.soundButton.switchedON);

		Tap(menu.soundButton.button);
		Assert.False(menu.soundButton.switchedON);
		Assert.False(app.isSoundsEnabled);
		Tap(menu.buttons.Find(b => b.buttonID == "about"));
		AboutDialog about = Shown<AboutDialog>();
		Assert.Null(Shown<GameMenuDialog>());
		Assert.Contains("Version " + Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion, about.text.Text);

		app = StartGame(a => a.mapCtx.started);
		Assert.False(app.isSoundsEnabled);
	}
}
