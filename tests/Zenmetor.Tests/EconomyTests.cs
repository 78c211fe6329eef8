/*
 * Checks the player's money from two sides: AddMoney sends amounts to hard, to soft or to a named
 * currency and raises the change events, and StandardDialog.CanBuyDialog pays or refuses a price
 * against the balance and marks the core save.
 */
using System.Collections.Generic;
using Xunit;

// Money and currencies: what the player earns, spends and is refused.
public class EconomyTests : EngineTest
{
	[Fact]
	public void MoneyGoesToItsCurrencyAndRaisesItsEventOnlyOnChange()
	{
		// A player as SetDefaultEntities makes it from its configuration.
		PlayerData.Configuration cfg = new PlayerData.Configuration() { hard = 10, soft = 100 };
		cfg.currencies.Add(new PlayerData.Currency() { refId = "crystal", amount = 3 });
		PlayerData player = (PlayerData)Factory.CreateEntityByConfiguration(cfg);
		List<string> hardChanges = new List<string>();
		bool softChanged = false;
		player.OnHardChanged += (o, n) => hardChanges.Add(o + ">" + n);
		player.OnSoftChanged += (o, n) => softChanged = true;

		player.AddMoney("hard", 5);
		// A zero amount leaves hard at 15, so the event list keeps a single entry.
		player.AddMoney("hard", 0);
		player.AddMoney("crystal", -2);
		// Ore is not among the configured currencies; it is expected to appear holding the 4
		// added.
		player.AddMoney("ore", 4);

		Assert.Equal(new[] { "10>15" }, hardChanges);
		Assert.False(softChanged);
		Assert.Equal(100, player.soft);
		Assert.Equal(1, player.GetCurrency("crystal"));
		Assert.Equal(4, player.GetCurrency("ore"));
		Assert.Equal(0, player.GetCurrency("missing"));
	}

	[Fact]
	public void PurchaseIsPaidWhenTheBalanceCoversItAndOtherwiseOpensTheBank()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		PlayerData player = app.coreCtx.player;
		int soft = player.soft;
		// Cleared so that the Core flag checked below can only come from these purchases.
		app.saveFlags.Reset(SaveManager.SaveType.All);

		// One coin above the balance: refused, nothing paid, the bank popup shown and no save
		// marked.
		Assert.False(StandardDialog.CanBuyDialog(app, false, soft + 1, "item"));
		Assert.Equal(soft, player.soft);
		Assert.True(app.IAPPopUpShown);
		Assert.False(app.saveFlags.Has(SaveManager.SaveType.Core));

		// With true the price is taken from hard; the whole gem balance is asked and spent down to
		// zero.
		Assert.True(StandardDialog.CanBuyDialog(app, true, player.hard, "item"));
		Assert.Equal(0, player.hard);
		Assert.True(app.saveFlags.Has(SaveManager.SaveType.Core));
	}
}
