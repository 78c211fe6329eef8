using System.Linq;
using UnityEngine;
using Xunit;
public class ScratchJuiTests : EngineTest
{
	[Fact]
	public void ScratchJui()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.tutorial.CompleteStage();
		app.NextTutorialStage();
		Frames(60);
		Assert.Equal("Packs", app.uiCtx.currentScreen.Name());
		HeroPack common = app.uiCtx.GetScreen("Packs").screenPrefab.GetComponentsInChildren<HeroPack>().First(p => p.packRef.rarity == HeroPackRef.PackRarity.COMMON);
		Job05HeroesTests.Tap(common.buyButton);
		Frames(60);
		Assert.Equal(-3, Hero.GetHeroById(app.coreCtx, "Ranger").slot);
		Assert.Equal(Tutorial.Stage.STAGE_3_MAP, app.coreCtx.tutorial.stage);
		Assert.True(app.mapCtx.started);

		app.coreCtx.entities.Add(new Item() { refId = "bow_1_loot" });
		app.coreCtx.tutorial.stage = Tutorial.Stage.STAGE_4_DUNGEON;
		app.coreCtx.tutorial.CompleteStage();
		app.Save();
		ButtonProcessor.ResetLock();
		app = StartGame(a => a.uiCtx.started && a.uiCtx.isDone);
		Assert.Equal(Tutorial.Stage.STAGE_5_UI, app.coreCtx.tutorial.stage);
		ItemsScreenGui inventory = app.uiCtx.GetScreen("Inventory").screenPrefab.GetComponent<ItemsScreenGui>();
		Job05HeroesTests.Tap(inventory.itemsList.GetComponentInChildren<ItemStoreElement>().buttonsPlate.bottomButtonPlaceholder.GetComponentInChildren<ButtonProcessor>());
		Assert.Contains(app.coreCtx.itemsPutOn, i => i.refId == "bow_1_loot" && i.ownerId == "Ranger");

		Job05HeroesTests.Tap(inventory.slotsContainer.itemPreview.bottomPlaceholder.GetComponentInChildren<ButtonProcessor>());
		CraftingDialog crafting = (CraftingDialog)Object.FindObjectOfType(typeof(CraftingDialog));
		Job05HeroesTests.Tap(crafting.componentsAlligner.sprites.Last().GetComponent<CurrencyView>().buyButton);
		Job05HeroesTests.Tap(crafting.GetComponentsInChildren<DialogButton>().First(b => b.buttonID == "hard"));
		Assert.Equal(Tutorial.Stage.STAGE_5_UI, app.coreCtx.tutorial.stageCompleted);
		for (int k = 0; k < 8; k++)
		{
			Frames(30);
			Vector3 sp = app.uiCamera.WorldToScreenPoint(crafting.upgradeOverlayButton.transform.position);
			System.Console.WriteLine("EXP " + k + " overlay " + sp + " active " + crafting.upgradeOverlayButton.gameObject.active + " w " + crafting.upgradeOverlayButton.width);
			foreach (RaycastHit h in Physics.RaycastAll(app.uiCamera.ScreenPointToRay(sp), 2000, -1)) System.Console.WriteLine("EXP hit " + h.collider.name + " " + h.point);
		}
		Job05HeroesTests.Tap(crafting.upgradeOverlayButton);
		Frames(200);
		System.Console.WriteLine("EXP tutorial " + app.coreCtx.isTutorial + " map " + app.mapCtx.started);
	}
}
