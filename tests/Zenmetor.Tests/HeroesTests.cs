using System.Linq;
using Xunit;
using Zenmetor.Localization;

// Heroes: the Heroes screen's roster, the hero packs, training to the next level and the party's slots.
public class HeroesTests : EngineTest
{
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
		App app = ReturningPlayer("Heroes");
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

	// the Warrior with the experience of his first level, beside the Ranger in the party
	static App StartWithWarriorToTrain(bool withRanger)
	{
		return ReturningPlayer("Heroes", app =>
		{
			if (withRanger) app.coreCtx.entities.Add(new Hero() { refId = "Ranger", level = 1, slot = -2 });
			Hero.GetHeroById(app.coreCtx, "Warrior").AddXp(app.coreCtx, 60);
		});
	}

	[Fact]
	public void TrainingTakesTheHeroOutOfThePartyUntilItsLevelUpIsCollected()
	{
		App app = StartWithWarriorToTrain(true);
		HeroesGridItem cell = Cell(app, "Warrior");
		Assert.Equal(Hero.TrainingState.NEED, cell.hero.training);
		// the 60 xp the level asks for are kept one below it
		Assert.Equal(59, (int)cell.hero.deltaXp);
		Tap(cell.gui.rightButton);
		Tap(Shown<HeroTrainDialog>().trainButton);
		Assert.Equal(Hero.TrainingState.UNDER, cell.hero.training);
		Assert.Equal(0, cell.hero.slot);
		Assert.Equal(50, app.coreCtx.player.soft);

		// finished at once for a gem: the level up, and the hero back in the party's first free slot
		Tap(cell.gui.middleButton);
		Tap(Shown<SpeedUpDialog>().ButtonFinishNow);
		Frames(30);
		Assert.Equal(2, cell.hero.level);
		Assert.Equal(-1, cell.hero.slot);
		Assert.Equal(4, app.coreCtx.player.hard);
		Tap(Shown<HeroLevelUpDialog>().collectButton);
		Assert.Equal("Skills", app.uiCtx.currentScreen.Name());
	}

	[Fact]
	public void TheOnlyHeroInThePartyIsNeitherDismissedNorTrained()
	{
		App app = StartWithWarriorToTrain(false);
		HeroesGridItem cell = Cell(app, "Warrior");
		Tap(cell.gui.leftButton);
		Assert.Equal(-1, cell.hero.slot);
		Assert.Equal(Strings.GetString("Can’t Be Dismissed!"), Shown<StandardDialog>().titleText.Text);
		Shown<StandardDialog>().CloseDialog();
		Tap(cell.gui.rightButton);
		Assert.Equal(Strings.GetString("Cannot train"), Shown<StandardDialog>().titleText.Text);
		Assert.Null(Shown<HeroTrainDialog>());
		Assert.Equal(Hero.TrainingState.NEED, cell.hero.training);
	}

	[Fact]
	public void ThePartyLevelUpRewardIsCollectedOnceWhenEscapeFollowsTheTap()
	{
		// the Ranger at level 4 beside the Warrior: party level 5, the first block of 5 is rewarded with a gem
		App app = ReturningPlayer("Heroes", a => a.coreCtx.entities.Add(new Hero() { refId = "Ranger", level = 4, slot = -2 }));
		int gems = app.coreCtx.player.hard;
		Tap(Shown<PartyLevelUpDialog>().OkButton, 0);
		UnityEngine.EngineHost.KeyPress(UnityEngine.KeyCode.Escape);
		Frames(60);
		Assert.Null(Shown<PartyLevelUpDialog>());
		Assert.Equal(gems + 1, app.coreCtx.player.hard);
	}

	// an entity that stops matching a filter, removed before the filter is told of the change, leaves it too
	[Fact]
	public void AHeroRemovedBeforeItsFilterIsUpdatedLeavesIt()
	{
		EntityList entities = new EntityList();
		EntityClassFilter<Hero> firstLevel = new EntityClassFilter<Hero>(entities, h => h.level == 1);
		Hero ranger = new Hero() { refId = "Ranger", level = 1 };
		entities.Add(ranger);
		ranger.level = 2;
		entities.Remove(ranger);
		Assert.Empty(firstLevel);
	}
}
