using UnityEngine;
using Xunit;

// Menus and options: the battle's pause menu, the game menu with its switches, the about dialog.
public class Job11MenusTests : EngineTest
{
	// a tap where the (named) UI object shows through the UI camera
	static void Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.NotNull(go);
		Tap(go.transform);
	}

	static void Tap(Component c)
	{
		Vector3 p = App.Instance().uiCamera.WorldToScreenPoint(c.transform.position);
		EngineHost.TouchBegin(p);
		EngineHost.TouchEnd(p);
		Frames(3);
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

	static PauseMenuDialog PauseMenu()
	{
		return (PauseMenuDialog)Object.FindObjectOfType(typeof(PauseMenuDialog));
	}

	[Fact]
	public void PauseButtonStopsTheBattleTheSoundSwitchIsSavedAndResumeGoesOn()
	{
		App app = StartBattle();
		Tap("PauseButton");
		Assert.NotNull(PauseMenu());
		Assert.Equal(0f, Time.timeScale);

		Tap("SoundButton");
		Assert.False(app.isSoundsEnabled);
		Assert.Equal(Zenmetor.Localization.Strings.GetString("Sound OFF"), GameObject.Find("SoundButton").GetComponent<DialogButton>().buttonTitle);
		Tap("ResumeButton");
		Assert.Null(PauseMenu());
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
		Assert.Null(PauseMenu());

		app.coreCtx.RemoveTutorial();
		Escape();
		Assert.NotNull(PauseMenu());
		Assert.True(GameObject.Find("RetreatButton").GetComponent<ButtonProcessor>().buttonEnebled);
		Escape();
		Assert.Null(PauseMenu());
		Assert.Equal(1f, Time.timeScale);

		// retreat asks first; staying closes both and the battle goes on
		Escape();
		Tap("RetreatButton");
		StandardDialog confirm = (StandardDialog)Object.FindObjectOfType(typeof(StandardDialog));
		Tap(confirm.buttons.Find(b => b.buttonID == "stay"));
		Assert.Null(PauseMenu());
		Assert.Null(Object.FindObjectOfType(typeof(StandardDialog)));
		Assert.True(app.dungeonCtx.started);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void GameMenuOnTheMapSwitchesTheSoundOffForGoodAndShowsTheVersionInAbout()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.RemoveTutorial();
		app.Save();
		app = StartGame(a => a.mapCtx.started);
		Tap(app.uiCtx.topBar.GetComponent<TopBar>().backButton);
		GameMenuDialog menu = (GameMenuDialog)Object.FindObjectOfType(typeof(GameMenuDialog));
		Assert.False(menu.musicButton.gameObject.active);
		Assert.True(menu.soundButton.switchedON);

		Tap(menu.soundButton.button);
		Assert.False(menu.soundButton.switchedON);
		Assert.False(app.isSoundsEnabled);
		Tap(menu.buttons.Find(b => b.buttonID == "about"));
		AboutDialog about = (AboutDialog)Object.FindObjectOfType(typeof(AboutDialog));
		Assert.Null(Object.FindObjectOfType(typeof(GameMenuDialog)));
		Assert.Contains("Version " + Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion, about.text.Text);

		app = StartGame(a => a.mapCtx.started);
		Assert.False(app.isSoundsEnabled);
	}
}
