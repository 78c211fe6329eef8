/*
 * Plays the battle scenes through simulated touches and checks the game state each one leaves
 * behind. Until steps frames one at a time until a condition holds, and asserts it with a message.
 * Tap and Drag locate objects on screen through OnScreen and feed touches to EngineHost. Actors
 * and Hero fetch the dungeon's ActorsResolver afresh on each call. Each test starts a game,
 * reaches a battle, plays or forces its outcome, then asserts on currency, tutorial stage,
 * analytics and which context has started.
 */
using System;
using UnityEngine;
using Xunit;

// The battle: the tutorial's dungeons and a map battle, played through the player's taps and drags to a win or a loss,
// with the result handed back to the app.
public class BattleTests : EngineTest
{
	// runs frames until the condition holds
	static void Until(Func<bool> done, string what, int frames = 6000)
	{
		// Stops as soon as done returns true. Otherwise it runs at most the given number of
		// frames, 6000 by default.
		for (int i = 0; i < frames && !done(); i++) Frames(1);
		// done is checked once more here, so a condition never reached fails with the what text.
		Assert.True(done(), what);
	}

	// where the object shows on screen, through the nearest camera that draws its layer
	static Vector2 OnScreen(GameObject go)
	{
		Camera[] cameras = Camera.allCameras;
		// Cameras are sorted by descending depth, so the match found next is the one drawn on top.
		// If cameras at depths 2 and 0 both draw the layer, the depth 2 camera wins.
		Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
		// The layer is turned into a mask bit: layer 5 tests bit 32 of each camera's cullingMask.
		Camera camera = Array.Find(cameras, c => (c.cullingMask & (1 << go.layer)) != 0);
		return camera.WorldToScreenPoint(go.transform.position);
	}

	/// <summary>
	/// An object counts only while its renderer is enabled, so waits built on this see buttons that
	/// are visible, not merely present.
	/// </summary>
	static GameObject Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.renderer != null && go.renderer.enabled ? go : null;
	}

	static void Tap(string name)
	{
		Tap(GameObject.Find(name));
	}

	static void Tap(GameObject go)
	{
		// Sixty frames run before the touch. The touch begins and ends at one point, then three
		// frames run before the caller checks anything.
		Frames(60);
		Vector2 p = OnScreen(go);
		EngineHost.TouchBegin(p);
		EngineHost.TouchEnd(p);
		Frames(3);
	}

	// a finger dragged from one object to another, a few pixels a frame
	static void Drag(string from, string to)
	{
		Drag(GameObject.Find(from), GameObject.Find(to));
	}

	static void Drag(GameObject from, GameObject to)
	{
		Vector2 a = OnScreen(from), b = OnScreen(to);
		EngineHost.TouchBegin(a);
		// Sixty moves go from a/60 to the full distance, so the last move lands exactly on b. A
		// 600 pixel drag moves 10 pixels per step.
		for (int i = 1; i <= 60; i++) EngineHost.TouchMove(Vector2.Lerp(a, b, i / 60f));
		EngineHost.TouchEnd(b);
		// Sixty-five frames run after the release before the caller continues.
		Frames(65);
	}

	static ActorsResolver Actors(App app)
	{
		return app.dungeonCtx.processes.Get<ActorsResolver>();
	}

	static Actor Hero(App app, string refId)
	{
		return Actors(app).ActorByRefId(refId);
	}

	[Fact]
	public void NewPlayersFirstBattleIsWonThroughItsTipsAndLeadsToTheNextStage()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		// Soft currency is read before the battle so the reward can be checked as an increase.
		int soft = app.coreCtx.player.soft;
		Until(() => GameObject.Find("TutorialFinger(Clone)") != null, "attack tip");
		Drag("Hero_Warrior_intro(Clone)", "Monster_Goblin(Clone)");
		// The Priest joins only after the first attack, so its actor and the next tip are waited
		// for together.
		Until(() => Hero(app, "Priest") != null && GameObject.Find("TutorialFinger(Clone)") != null, "heal tip");
		Drag("Hero_Priest(Clone)", "Hero_Warrior_intro(Clone)");
		// A time scale of zero means the game is paused while the ability tip shows.
		Until(() => Time.timeScale == 0 && GameObject.Find("AbilityButton(Clone)") != null, "ability tip");
		Tap("AbilityButton(Clone)");
		// the warrior is sent on each monster left, until none is
		for (int i = 0; i < 20 && Actors(app).monstersAmount > 0; i++)
		{
			// The first monster is looked up again on each pass, because it changes as monsters
			// are killed. The loop stops after 20 passes.
			Drag(Hero(app, "Warrior").GetView().go, Actors(app).allMonsters[0].GetView().go);
			Frames(300);
		}
		Until(() => Actors(app).monstersAmount == 0 && Shown("ContinueButton") != null, "the battle's end");
		Tap("ContinueButton");
		Until(() => app.uiCtx.started, "the next stage");
		Assert.Equal(Tutorial.Stage.STAGE_1_DUNGEON, app.coreCtx.tutorial.stageCompleted);
		Assert.True(app.coreCtx.player.soft > soft);
		Assert.Equal(Tutorial.Stage.STAGE_2_UI, app.coreCtx.tutorial.stage);
		Assert.False(app.dungeonCtx.started);
	}

	// a saved game at the tutorial's boss dungeon: the rescued priest and the ranger bought in the UI stage in the party
	static App BossStage()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		Tutorial tutorial = app.coreCtx.tutorial;
		// The first game only prepares the save. Its tutorial is moved to the boss dungeon, the
		// ranger is added to its entities, and the app is saved.
		tutorial.ChangeCore(app.coreCtx);
		Hero ranger = new Hero();
		ranger.Configure(tutorial.GetCfg().heroPurchased);
		app.coreCtx.entities.Add(ranger);
		ranger.ResetSkills();
		tutorial.stage = Tutorial.Stage.STAGE_4_DUNGEON;
		tutorial.stageCompleted = Tutorial.Stage.STAGE_3_MAP;
		app.Save();
		// The app returned is a second game started after the save, and the test plays that one.
		return StartGame(a => a.dungeonCtx.started);
	}

	[Fact]
	public void BossDungeonIsWonWithTheHelpersAreaAbilityAndLeadsToTheInventoryStage()
	{
		App app = BossStage();
		int soft = app.coreCtx.player.soft;
		Until(() => GameObject.Find("TutorialFinger(Clone)") != null, "the ranger's attack tip");
		Drag(Hero(app, "Ranger").GetView().go, Actors(app).allMonsters[0].GetView().go);
		Until(() => Shown("ContinueButton") != null, "the helper's cue");
		Tap("ContinueButton");
		Until(() => Shown<TipWindow>() != null, "the firelord's cue");
		Tap(Shown<TipWindow>().continueButton.gameObject);
		Actor boss = Actors(app).ActorByRefId("monster_firelord");
		Until(() => GameObject.Find("TutorialFinger(Clone)") != null, "the area ability's tip");
		Drag(GameObject.Find("AbilityButton(Clone)"), boss.GetView().go);
		// The boss fight gets a budget of 9000 frames instead of 6000.
		Until(() => !boss.isAlive && Shown("ContinueButton") != null, "the boss's death", 9000);
		Tap("ContinueButton");
		Until(() => Shown("LeftBtn") != null, "the won battle's dialog");
		Assert.Equal(Tutorial.Stage.STAGE_4_DUNGEON, app.coreCtx.tutorial.stageCompleted);
		Assert.True(app.coreCtx.player.soft > soft);
		Tap("LeftBtn");
		Until(() => app.uiCtx.started, "the inventory stage");
		Assert.Equal(Tutorial.Stage.STAGE_5_UI, app.coreCtx.tutorial.stage);
	}

	// a returning player's battle entered from the map, as its battle dialog enters it
	static App MapBattle()
	{
		App app = ReturningPlayer();
		app.mapCtx.SetChosenEncounterInfo(new BattleInfo("battle_1_normal"));
		app.SwitchToDungeonFromMap();
		Until(() => app.dungeonCtx.started && Actors(app).monstersAmount > 0, "the battle");
		return app;
	}

	[Fact]
	public void WonMapBattleCreditsItsRewardAndHandsTheWinToTheMap()
	{
		App app = MapBattle();
		int soft = app.coreCtx.player.soft;
		// In god mode the party cannot lose, so the battle only needs time, up to 20000 frames.
		Actors(app).godMode = true;
		Until(() => Shown("RightBtn") != null, "the won battle's dialog", 20000);
		// This uses at least rather than equality, so income beyond the battle's reward does not
		// fail it.
		Assert.True(app.coreCtx.player.soft >= soft + app.dungeonCtx.currentBattle.battleRef.softReward);
		Assert.Equal(1, app.coreCtx.analytics.winAmountInRow);
		Tap("CloseButton");
		Until(() => app.mapCtx.started, "the map");
		Assert.True(app.mapCtx.startAfterDungeon);
	}

	[Fact]
	public void LostMapBattleIsRevivedForHardCurrencyOnceThenLeftForTheMap()
	{
		App app = MapBattle();
		int hard = app.coreCtx.player.hard;
		Actors(app).KillActor(Hero(app, "Warrior"));
		Until(() => Shown("ReviveNow") != null, "the fail window");
		int price = app.dungeonCtx.GetPartyReviveHardPriceForCurrentBattle();
		// The first revive costs the battle's minimum price.
		Assert.Equal(app.dungeonCtx.currentBattle.battleRef.revivePartyHardMin, price);
		Tap("ReviveNow");
		Until(() => Hero(app, "Warrior") != null && !app.dungeonCtx.processes.Get<DungeonEventsResolver>().isRessurect, "the revived party");
		Assert.Equal(hard - price, app.coreCtx.player.hard);
		// After one revive, the next revive costs more.
		Assert.True(app.dungeonCtx.GetPartyReviveHardPriceForCurrentBattle() > price);

		Actors(app).KillActor(Hero(app, "Warrior"));
		Until(() => Shown("CloseButton") != null, "the fail window again");
		Tap("CloseButton");
		Until(() => app.mapCtx.started, "the map");
		Assert.Equal(1, app.coreCtx.analytics.loseAmountInRow);
		// The second loss is left without reviving, so hard currency stays where the single revive
		// left it.
		Assert.Equal(hard - price, app.coreCtx.player.hard);
	}

	// the battle left through the pause menu within the 8 seconds of the Warrior's battle cry
	[Fact]
	public void MapBattleLeftWhileAHeroIsStillBuffedGoesBackToTheMap()
	{
		App app = MapBattle();
		// The battle cry is applied to the Warrior directly, then the battle is left through
		// pause, retreat and the dialog's leave button.
		Actors(app).abilityResolver.ApplyAbility(ActorAbilityProfile.CreateInstance(Reference.Get<AbilityHeroRef>("Warrior_battle_cry_1")), Hero(app, "Warrior"));
		Until(() => GameObject.Find("PauseButton") != null, "the pause button");
		Tap("PauseButton");
		Tap("RetreatButton");
		Tap(Shown<StandardDialog>().buttons.Find(b => b.buttonID == "leave").gameObject);
		Until(() => app.mapCtx.started, "the map");
		Assert.Equal(1, app.coreCtx.analytics.loseAmountInRow);
	}
}
