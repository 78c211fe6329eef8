using System.Linq;
using UnityEngine;
using Xunit;

// Job 5, heroes: the Heroes screen's roster, the hero packs, training to the next level and the party's slots.
public class Job05HeroesTests : EngineTest
{
	// a returning player (tutorial over) whose game opens on a UI screen
	internal static App StartInUI(string screen)
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.RemoveTutorial();
		app.SetFirstContextToUI(screen);
		app.Save();
		// a new process: no lock left from the tutorial battle's tips
		ButtonProcessor.ResetLock();
		return StartGame(a => a.uiCtx.started && a.uiCtx.isDone);
	}

	// a finger's tap where the UI camera shows the object
	internal static void Tap(Component c)
	{
		Vector3 p = App.Instance().uiCamera.WorldToScreenPoint(c.transform.position);
		EngineHost.TouchBegin(p);
		EngineHost.TouchEnd(p);
		Frames(5);
	}

	static HeroesGridItem Cell(App app, string heroId)
	{
		return ((HeroesGridScreen)app.uiCtx.GetScreen("Heroes")).gui.heroesGrid.Items.First(i => i.heroRef != null && i.heroRef.id == heroId);
	}

	static HeroPack Pack(App app, HeroPackRef.PackRarity rarity)
	{
		return app.uiCtx.GetScreen("Packs").screenPrefab.GetComponentsInChildren<HeroPack>().First(p => p.packRef.rarity == rarity);
	}

	[Fact]
	public void HiringAHeroFromTheGridBuysItsPackAndPutsItInTheParty()
	{
		App app = StartInUI("Heroes");
		Assert.Equal("Heroes", app.uiCtx.currentScreen.Name());
		Tap(Cell(app, "Ranger").gui.rightButton);
		Assert.Equal("Packs", app.uiCtx.currentScreen.Name());

		// the common pack, for the player's 100 coins: the Ranger joins the party's first free slot
		Tap(Pack(app, HeroPackRef.PackRarity.COMMON).buyButton);
		Hero ranger = Hero.GetHeroById(app.coreCtx, "Ranger");
		Assert.Equal(0, app.coreCtx.player.soft);
		Assert.Equal(-2, ranger.slot);
		Assert.Equal("Heroes", app.uiCtx.currentScreen.Name());
		HeroesGridItem cell = Cell(app, "Ranger");
		Assert.True(cell.state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY));

		// dismissed from the party, then assigned again to the slot it left
		Tap(cell.gui.leftButton);
		Assert.Equal(0, ranger.slot);
		Assert.Equal("Assign", cell.gui.leftButton.title.Text);
		Tap(cell.gui.leftButton);
		Assert.Equal(-2, ranger.slot);
		Assert.True(cell.state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY));
	}
}
