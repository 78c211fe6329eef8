using System.Linq;
using Xunit;

// The tutorial's five stages, in order, as App.NextTutorialStage moves through them.
public class TutorialTests : EngineTest
{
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

	// Stage 2: the Packs screen sells the Ranger, whose common pack's buy button the tip points at. Stage 5 (after the
	// boss dungeon, which here only leaves its loot bow and some gems): the Inventory screen's lesson equips the bow
	// on the Ranger and upgrades it in the crafting dialog, for a component bought with gems; the tutorial ends.
	[Fact]
	public void UIStagesBuyTheRangerThenEquipAndUpgradeHisBow()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.tutorial.CompleteStage();
		app.NextTutorialStage();
		Frames(60);
		Assert.Equal("Packs", app.uiCtx.currentScreen.Name());
		HeroPack common = app.uiCtx.GetScreen("Packs").screenPrefab.GetComponentsInChildren<HeroPack>().First(p => p.packRef.rarity == HeroPackRef.PackRarity.COMMON);
		Tap(common.buyButton);
		Frames(60);
		Assert.Equal(-3, Hero.GetHeroById(app.coreCtx, "Ranger").slot);
		Assert.Equal(Tutorial.Stage.STAGE_3_MAP, app.coreCtx.tutorial.stage);
		Assert.True(app.mapCtx.started);

		app.coreCtx.entities.Add(new Item() { refId = "bow_1_loot" });
		app.coreCtx.player.hard += 20;
		app.coreCtx.tutorial.stage = Tutorial.Stage.STAGE_4_DUNGEON;
		app.coreCtx.tutorial.CompleteStage();
		app.Save();
		ButtonProcessor.ResetLock();
		app = StartGame(a => a.uiCtx.started && a.uiCtx.isDone);
		Assert.Equal(Tutorial.Stage.STAGE_5_UI, app.coreCtx.tutorial.stage);
		ItemsScreenGui inventory = app.uiCtx.GetScreen("Inventory").screenPrefab.GetComponent<ItemsScreenGui>();
		Tap(inventory.itemsList.GetComponentInChildren<ItemStoreElement>().buttonsPlate.bottomButtonPlaceholder.GetComponentInChildren<ButtonProcessor>());
		Assert.Contains(app.coreCtx.itemsPutOn, i => i.refId == "bow_1_loot" && i.ownerId == "Ranger");

		Frames(70);
		Tap(inventory.slotsContainer.itemPreview.bottomPlaceholder.GetComponentInChildren<ButtonProcessor>());
		CraftingDialog crafting = Shown<CraftingDialog>();
		// the finger's component is the one the bow's rarity adds, which the player lacks
		Tap(crafting.componentsAlligner.sprites.Last().GetComponent<CurrencyView>().buyButton);
		Assert.True(app.coreCtx.player.GetCurrency("currency_silver") > 0);
		// each finger comes two seconds after its tip
		Frames(70);
		Tap(crafting.GetComponentsInChildren<DialogButton>().First(b => b.buttonID == "hard"));
		Assert.Equal(Tutorial.Stage.STAGE_5_UI, app.coreCtx.tutorial.stageCompleted);
		Assert.Equal(1, (int)app.coreCtx.items.Single(i => i.refId == "bow_1_loot").upgrade);

		// a tap on the upgrade's result ends the tutorial, on the map
		Frames(150);
		Tap(crafting.upgradeOverlayButton);
		Frames(150);
		Assert.False(app.coreCtx.isTutorial);
		Assert.True(app.mapCtx.started);
	}
}
