using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchJuiTests : EngineTest
{
	readonly ITestOutputHelper output;
	public ScratchJuiTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Stage5()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		app.coreCtx.tutorial.CompleteStage();
		app.Save();
		app.NextTutorialStage();
		Frames(60);
		output.WriteLine(app.coreCtx.tutorial.stage + " " + app.uiCtx.currentScreen.Name());
		HeroPack pack = app.uiCtx.GetScreen("Packs").screenPrefab.GetComponentsInChildren<HeroPack>().First(p => p.packRef.rarity == HeroPackRef.PackRarity.COMMON);
		Job05HeroesTests.Tap(pack.buyButton);
		Frames(60);
		output.WriteLine(app.coreCtx.tutorial.stage + " map " + app.mapCtx.started);
		app.coreCtx.entities.Add(new Item() { refId = "bow_1_loot" });
		app.coreCtx.tutorial.stage = Tutorial.Stage.STAGE_4_DUNGEON;
		app.coreCtx.tutorial.CompleteStage();
		app.Save();
		ButtonProcessor.ResetLock();
		app = StartGame(a => a.uiCtx.started && a.uiCtx.isDone);
		Frames(60);
		output.WriteLine(app.coreCtx.tutorial.stage + " " + app.uiCtx.currentScreen.Name());
		foreach (Hero h in app.coreCtx.heroes) output.WriteLine(h.refId + " slot " + h.slot);
		foreach (Item i in app.coreCtx.itemsInIventory) output.WriteLine("item " + i.refId + " " + i.ownerId);
		InventoryScreen inv = (InventoryScreen)app.uiCtx.currentScreen;
		ItemStoreElement first = inv.screenPrefab.GetComponentsInChildren<ItemStoreElement>()[0];
		ButtonProcessor equip = first.buttonsPlate.bottomButtonPlaceholder.GetComponentInChildren<ButtonProcessor>();
		output.WriteLine("equip " + equip + " " + app.uiCamera.WorldToScreenPoint(equip.transform.position));
		Job05HeroesTests.Tap(equip);
		Frames(90);
		foreach (Item i in app.coreCtx.itemsPutOn) output.WriteLine("on " + i.refId + " " + i.ownerId);
		ButtonProcessor upgrade = inv.screenPrefab.GetComponent<ItemsScreenGui>().slotsContainer.itemPreview.bottomPlaceholder.GetComponentInChildren<ButtonProcessor>();
		output.WriteLine("upgrade " + upgrade + " " + app.uiCamera.WorldToScreenPoint(upgrade.transform.position));
		Job05HeroesTests.Tap(upgrade);
		Frames(90);
		foreach (AbstractDialog d in Object.FindObjectsOfType(typeof(AbstractDialog))) output.WriteLine("dialog " + d.name + " " + d.gameObject.active);
		foreach (TutorialFinger f in Object.FindObjectsOfType(typeof(TutorialFinger))) output.WriteLine("finger " + f.transform.position);
	}
}
