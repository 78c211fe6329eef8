using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenmetor.Plugins.AInAppPurchase;

// Purchases with real money: the game's store over the billing stand-in, which answers unpaid
// unless the test itself approves a purchase.
public class BillingTests : EngineTest, IShopConfigProvider, IDisposable
{
	const string Gems = "com.zenmetor.epicheroes.medium_hard_pack";
	readonly ICInAppPurchase store = ICInAppPurchase.GetInstance();
	/// <summary>
	/// Every receipt the store raises as pending, in order, including repeats of one receipt.
	/// </summary>
	readonly List<Receipt> pending = new List<Receipt>();

	/// <summary>
	/// `IAPProcessor.Init` reads the shop from here, so a test sets it before calling `Init`.
	/// </summary>
	public ShopConfig shopConfig { get; set; }

	public BillingTests()
	{
		// Clears approvals left by an earlier test, so a purchase stays unpaid unless this test
		// approves it.
		BillingStandIn.Reset();
		AInAppPurchase.Init(new GameObject("UnityApplication"), null);
		UnityApplication.QueryStoreItems();
		// A bare dialog takes the store's events until a started game makes its own. Outside the
		// Google build the dialog shows no "Delivery failed" message.
		AJavaTools.Properties.BuildType = "amazon";
		// Made inactive before `IAPDIalog` is added, so the component is in place when `InitStore`
		// takes it.
		GameObject dialog = new GameObject("IAPDialog");
		dialog.active = false;
		store.InitStore(dialog.AddComponent<IAPDIalog>());
		store.PurchasePending += OnPending;
	}

	public void Dispose()
	{
		AJavaTools.Properties.BuildType = "google";
		// Without this, the store would go on adding receipts to a list held by a finished test.
		store.PurchasePending -= OnPending;
	}

	void OnPending(object sender, ReceiptReceivedEventArgs e)
	{
		pending.Add(e.Receipt);
	}

	[Fact]
	public void UnpaidPurchaseInTheGameGivesNothingNowOrAfterARestart()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		int hard = app.coreCtx.player.hard;
		// What the bank's buy buttons do.
		CGlucnIAPInterface.BuyProduct(Gems);
		// An id the store does not know; it too must end without giving anything.
		CGlucnIAPInterface.BuyProduct("com.zenmetor.epicheroes.unknown");
		// The outcome is not known at once; 30 frames later the transaction has ended as `FAILED`.
		Assert.Equal(ICInAppPurchase.TRANSACTION_STATE.ACTIVE, store.GetPurchaseTransactionStatus());
		Frames(30);

		Assert.Equal(ICInAppPurchase.TRANSACTION_STATE.FAILED, store.GetPurchaseTransactionStatus());
		Assert.Equal(hard, app.coreCtx.player.hard);
		Assert.False(IAPDIalog.HasUndeliveredIAPs());
		Assert.Empty(pending);
		app.Save();
		// A restart from the save shows the same hard currency, so nothing was queued for later
		// delivery.
		Assert.Equal(hard, StartGame(a => a.dungeonCtx.started).coreCtx.player.hard);
	}

	[Fact]
	public void PaidPurchaseWaitsForDeliveryAndIsDeliveredOnce()
	{
		// The approval is used up by the next purchase of this product only.
		BillingStandIn.ApproveNextPurchaseForTest(Gems);
		CGlucnIAPInterface.BuyProduct(Gems);
		Frames(1);
		Assert.Equal(ICInAppPurchase.TRANSACTION_STATE.SUCCESS, store.GetPurchaseTransactionStatus());
		Assert.Equal(1, store.GetRetrievalQueueCount());

		// Found again by the query at start, it is offered again with the same receipt.
		AInAppPurchase.QueryOwnedItems();
		Assert.Equal(1, store.GetRetrievalQueueCount());
		Assert.Equal(2, pending.Count);
		Assert.Same(pending[0], pending[1]);

		pending[0].Confirm();
		// Once the receipt is confirmed, querying again raises no new receipt: the queue ends at 0
		// and `pending` stays at 2.
		AInAppPurchase.QueryOwnedItems();
		pending[0].Confirm();
		Assert.Equal(0, store.GetRetrievalQueueCount());
		Assert.Equal(2, pending.Count);
	}

	[Fact]
	public void ShopOffersAPackOnlyWhileTheStoreListsItsProduct()
	{
		shopConfig = ShopTests.LoadShop();
		IAPProcessor processor = new GameObject("IAPDialog").AddComponent<IAPProcessor>();
		// With this second argument the pack is set `NotAvailable`; after `Init` with an empty one
		// it becomes `AvailableForPurchase`.
		processor.Init(this, "unlisted.");
		Frames(1);
		CurrencyShopItem pack = IAPDIalog.GetIAPShopItemByProductId(shopConfig, Gems);
		Assert.Equal(IAPShopConfigItem.State.NotAvailable, pack.state);

		processor.Init(this, string.Empty);
		Frames(1);
		Assert.Equal(IAPShopConfigItem.State.AvailableForPurchase, pack.state);
	}

	[Fact]
	public void PaidPurchaseFromTheBankIsCreditedOnceAndNotAgainAfterARestart()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		int hard = app.coreCtx.player.hard;
		IAPDIalog bank = IAPDIalog.Show(true);
		Frames(3);
		BillingStandIn.ApproveNextPurchaseForTest(Gems);
		Tap(bank.iapPlates[0].buyButton, 30);

		// The medium pack pays 18 hard, and the delivered dialog shows that same number.
		Assert.Equal(hard + 18, app.coreCtx.player.hard);
		Assert.False(IAPDIalog.HasUndeliveredIAPs());
		IAPDeliveredDialog delivered = Shown<IAPDeliveredDialog>();
		Assert.Equal("18", delivered.RewardLabel.Text);
		Tap(delivered.OkButton, 30);
		Assert.Null(Shown<IAPDeliveredDialog>());
		app.Save();
		// Saved and restarted, the balance is still `hard` + 18, so the purchase is not delivered
		// twice.
		Assert.Equal(hard + 18, StartGame(a => a.dungeonCtx.started).coreCtx.player.hard);
	}

	[Fact]
	public void UnpaidPurchaseFromTheBankIsLoggedAsCancelledOnce()
	{
		// past the tutorial, whose events are not logged
		ReturningPlayer();
		IAPDIalog bank = IAPDIalog.Show(true);
		Frames(3);
		CFlurry.Events.Clear();
		Tap(bank.iapPlates[0].buyButton, 30);
		// Exactly one `IAP_CANCELED` event for the pack, with an error dialog left on screen.
		Assert.Single(CFlurry.Events, e => e.StartsWith("IAP_CANCELED { ProductId=" + Gems + ";"));
		Assert.NotNull(Shown<StandardDialog>());
	}
}
