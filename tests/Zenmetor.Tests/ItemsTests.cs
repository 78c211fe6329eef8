/*
 * Runs the store and inventory screens as a returning player with a set balance and items. It
 * chooses a hero and taps slot buttons and the row buttons of the items list, then checks the
 * balance, the item slots and owners, the hero's stats and the currencies. Upgrades go through the
 * slot preview into CraftingDialog, paid in gems or in coins, and a run of lost battles brings up
 * TimeToUpgradeDialog once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Items: the store and inventory screens (buy, equip, sell), crafting and upgrade.
public class ItemsTests : EngineTest
{
	// a returning player, past the tutorial, whose game opens on the items screen with coins and items in his inventory
	static App StartOnScreen(string screen, int soft, params string[] items)
	{
		return ReturningPlayer(screen, app =>
		{
			// Replaces the balance rather than adding to it.
			app.coreCtx.player.soft = soft;
			foreach (string id in items)
				app.coreCtx.entities.Add<Item>(new Item() { refId = id, ownerId = string.Empty, slot = ItemSlot.INVENTORY });
		});
	}

	// the hero chosen for the items screens, as the heroes list chooses him
	static Hero ChooseHero(App app, string heroId)
	{
		Hero hero = app.coreCtx.heroes.Get().Find(h => h.refId == heroId);
		// Setting currentHero is what the screen follows; the assertion checks that it did.
		app.uiCtx.currentHero = hero;
		Assert.Same(hero, Screen(app).hero);
		return hero;
	}

	static ItemsScreenGui Screen(App app)
	{
		return app.uiCtx.currentScreen.screenPrefab.GetComponent<ItemsScreenGui>();
	}

	// the bottom (buy, equip, unequip) or top (sell, upgrade) button of the item's row
	static CustomButton RowButton(App app, string itemId, bool bottom)
	{
		ItemButtonsPlate plate = Screen(app).itemsList.GetMetaItem(itemId).uiElement.buttonsPlate;
		return (bottom ? plate.bottomButtonPlaceholder : plate.topButtonPlaceholder).GetComponentInChildren<CustomButton>();
	}

	// a tap on the hero's slot, which scrolls the list to the slot's items
	static void TapSlot(App app, ItemSlotGUI guiSlot)
	{
		// Exactly one EquipingSlot must match the slot, or Single throws.
		Tap(Screen(app).slotsContainer.GetComponentsInChildren<EquipingSlot>().Single(s => s.guiSlot == guiSlot).slotButton);
	}

	[Fact]
	public void BoughtHelmetEquippedOnTheWarriorRaisesHisDefence()
	{
		App app = StartOnScreen("Store", 1000);
		Hero warrior = ChooseHero(app, "Warrior");
		TapSlot(app, ItemSlotGUI.HEAD);
		// For a helmet the player does not own, the bottom button buys it.
		Tap(RowButton(app, "helmet_1", true));
		Item helmet = app.coreCtx.items.Single(i => i.refId == "helmet_1");
		// The helmet costs 80 coins, and a bought item goes to the inventory, not onto the hero.
		Assert.Equal(1000 - 80, app.coreCtx.player.soft);
		Assert.Equal(ItemSlot.INVENTORY, helmet.slot);

		app.uiCtx.SwitchScreenTo("Inventory");
		// Defence and the stats text are read before equipping, to be compared afterwards.
		float defence = new HeroState(warrior, app.coreCtx).defence;
		string stats = Screen(app).slotsContainer.statsBoard.label.Text;
		TapSlot(app, ItemSlotGUI.HEAD);
		Tap(RowButton(app, "helmet_1", true));
		Assert.Equal(ItemSlot.HEAD, helmet.slot);
		Assert.Equal("Warrior", helmet.ownerId);
		Assert.True(new HeroState(warrior, app.coreCtx).defence > defence);
		Assert.NotEqual(stats, Screen(app).slotsContainer.statsBoard.label.Text);
	}

	[Fact]
	public void SellingAnItemPaysAThirdOfItsCoinPriceRoundedUp()
	{
		App app = StartOnScreen("Inventory", 0, "helmet_1");
		// The sell button only opens a dialog: nothing is paid until its BtnSell is tapped.
		Tap(RowButton(app, "helmet_1", false));
		Assert.Equal(0, app.coreCtx.player.soft);
		Tap(Shown<StandardDialog>().buttons.Single(b => b.buttonID == "BtnSell"));
		// 80 * 0.33 = 26.4
		Assert.Equal(27, app.coreCtx.player.soft);
		Assert.DoesNotContain(app.coreCtx.items, i => i.refId == "helmet_1");
	}

	[Fact]
	public void EquipWithNoHeroChosenOffersTheHeroesThatCanAndTheReplacedSwordGoesBack()
	{
		App app = StartOnScreen("Inventory", 0, "sword_2");
		// Sword_1 is not added by the setup; it comes with the returning player, held by the
		// Warrior.
		Item old = app.coreCtx.items.Single(i => i.refId == "sword_1");
		// With no hero chosen, equip opens a dialog of the heroes that can use the sword; Single
		// expects the Warrior alone.
		Tap(RowButton(app, "sword_2", true));
		NotApplicableItemDialogItem warrior = Shown<NotApplicableItemDialog>().heroesScroll.GetComponentsInChildren<NotApplicableItemDialogItem>().Single();
		Assert.Equal("Warrior", warrior.GetClassRef().id);
		Tap(warrior.equipButton);
		Item sword = app.coreCtx.items.Single(i => i.refId == "sword_2");
		Assert.Equal(ItemSlot.MAIN_HAND, sword.slot);
		// The replaced sword_1 returns to the inventory.
		Assert.Equal(ItemSlot.INVENTORY, old.slot);
		// Equipping through the dialog also makes the Warrior the screen's hero.
		Assert.Equal("Warrior", Screen(app).hero.refId);
	}

	// the crafting dialog for the item the warrior wears in the slot, through the preview's upgrade button
	static CraftingDialog Upgrade(App app, ItemSlotGUI slot)
	{
		ChooseHero(app, "Warrior");
		TapSlot(app, slot);
		Tap(Screen(app).slotsContainer.itemPreview.bottomPlaceholder.GetComponentInChildren<CustomButton>());
		return Shown<CraftingDialog>();
	}

	static Component UpgradeButton(CraftingDialog dialog, string id)
	{
		return dialog.buttons.Single(b => b.buttonID == id);
	}

	[Fact]
	public void UpgradeForGemsBuysTheMissingIronAndRaisesTheItem()
	{
		App app = StartOnScreen("Inventory", 0);
		Item armour = app.coreCtx.items.Single(i => i.refId == "armor_1");
		CraftingDialog dialog = Upgrade(app, ItemSlotGUI.BODY);
		// 1 gem, and a pack of 5 iron for 2 gems as the upgrade takes 1 iron
		Tap(UpgradeButton(dialog, "hard"));
		Assert.Equal(1, (int)armour.upgrade);
		Assert.Equal(5 - 3, app.coreCtx.player.hard);
		// The 5 iron of the pack less the 1 the upgrade takes leaves 4.
		Assert.Equal(4, app.coreCtx.player.GetCurrency("currency_iron"));
	}

	[Fact]
	public void UpgradeForCoinsWaitsForTheIronThenOpensTheBankWithoutCoins()
	{
		App app = StartOnScreen("Inventory", 0);
		Item armour = app.coreCtx.items.Single(i => i.refId == "armor_1");
		CraftingDialog dialog = Upgrade(app, ItemSlotGUI.BODY);
		// With no iron the coin upgrade opens no bank; it waits for the component.
		Tap(UpgradeButton(dialog, "soft"));
		Assert.False(app.IAPPopUpShown);

		// The single component row's own buy button brings in the pack of 5 iron.
		Tap(dialog.componentsAlligner.sprites.Single().GetComponent<CurrencyView>().buyButton);
		Assert.Equal(5, app.coreCtx.player.GetCurrency("currency_iron"));
		// The iron is there now but the 0 coins are not: the bank opens, and neither the upgrade
		// nor the iron is spent.
		Tap(UpgradeButton(dialog, "soft"));
		Assert.True(app.IAPPopUpShown);
		Assert.Equal(0, (int)armour.upgrade);
		Assert.Equal(5, app.coreCtx.player.GetCurrency("currency_iron"));
	}

	[Fact]
	public void FiveLostBattlesInARowSuggestUpgradingOnceOnTheItemsScreens()
	{
		// Five losses in a row, set before the inventory screen opens.
		App app = ReturningPlayer("Inventory", a => a.coreCtx.analytics.loseAmountInRow = 5);
		TimeToUpgradeDialog dialog = Shown<TimeToUpgradeDialog>();
		Tap(dialog.CloseButton);
		Frames(10);
		Assert.Null(Shown<TimeToUpgradeDialog>());

		// On a new start the counter is kept, but the dialog does not come back.
		app = StartGame(a => a.uiCtx.isDone);
		Assert.Equal(5, app.coreCtx.analytics.loseAmountInRow);
		Assert.Null(Shown<TimeToUpgradeDialog>());
	}
}
