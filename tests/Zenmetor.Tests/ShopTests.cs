/*
 * Reads the store config and its override from the configs bundle. Each loader builds a new stream
 * and parses it again, so LoadStore and LoadShop return separate objects. The tests compare the
 * plain store with the merged one, look up paid packs by store product id, and drive a coin
 * purchase of the featured item through the store UI.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The shop config shipped with the game, with its override laid over it as UIContext does.
public class ShopTests : EngineTest
{
	static ShopConfig LoadStore()
	{
		return ShopConfig.Load(new MemoryStream(AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "store")));
	}

	static ShopOverride LoadOverride()
	{
		return ShopOverride.Load(new MemoryStream(AssetBundlesUtils.LoadXmlTextBytes(App.configsPath, "storeOverride")));
	}

	internal static ShopConfig LoadShop()
	{
		return LoadStore().Override(LoadOverride());
	}

	[Fact]
	public void OverrideChangesTheEntriesItNamesAndKeepsTheOldPrice()
	{
		ShopConfig plain = LoadStore(), shop = LoadShop();
		ShopOverride changes = LoadOverride();
		Assert.NotEmpty(changes.items);
		foreach (ItemShopItem change in changes.items)
		{
			ItemShopItem before = (ItemShopItem)plain.FindItemById(change.id), after = (ItemShopItem)shop.FindItemById(change.id);
			Assert.Equal(change.price, after.price);
			Assert.Equal(before.price, after.oldPrice);
			// An override entry with a null currency keeps the entry's original currency.
			Assert.Equal(change.currency ?? before.currency, after.currency);
			Assert.Equal(change.featured, after.featured);
		}
		// Items the override doesn't name keep an oldPrice of -1, which marks that there is no
		// earlier price.
		foreach (ShopConfigGroup.Reference r in shop.FindGroup("items").itemRefs)
			if (!changes.items.Exists(c => c.id == r.item.id))
				Assert.Equal(-1, ((ItemShopItem)r.item).oldPrice);
		Assert.Null(shop.FindItemById("nothing"));
	}

	[Fact]
	public void PaidPackIsFoundByItsStoreProductInTheGemCoinAndOfferGroups()
	{
		ShopConfig shop = LoadShop();
		Assert.Equal(18, IAPDIalog.GetIAPShopItemByProductId(shop, "com.zenmetor.epicheroes.medium_hard_pack").quantity);
		Assert.Equal("soft", IAPDIalog.GetIAPShopItemByProductId(shop, "com.zenmetor.epicheroes.xl_soft_stack").currency);
		// The id is given in upper case yet matches the lower-case entry, so the lookup ignores
		// case.
		Assert.Equal("com.zenmetor.epicheroes.pack_1", IAPDIalog.GetIAPShopItemByProductId(shop, "COM.ZENMETOR.EPICHEROES.PACK_1").productId);
		Assert.Null(IAPDIalog.GetIAPShopItemByProductId(shop, "com.zenmetor.epicheroes.unknown"));
	}

	// A returning player opens the store from the map and taps the buy button of its featured item,
	// the iron sword for 100 coins (storeOverride).
	[Fact]
	public void FeaturedItemInTheStoreIsBoughtWithCoins()
	{
		App app = ReturningPlayer();
		Tap(GameObject.Find("StoreButton").transform, 30);
		// Waits at most 300 frames for the UI context to start, so a store that never opens fails
		// the asserts below instead of looping forever.
		for (int i = 0; i < 300 && !app.uiCtx.started; i++)
			Frames(1);
		Frames(30);
		app.coreCtx.player.soft = 150;
		FeaturedItemGui featured = Shown<FeaturedItemGui>();
		Assert.Equal("100", featured.regularPriceText.Text);
		Tap(featured.buyPlaceholder.GetComponentInChildren<CustomButton>(), 30);
		// 150 coins less the 100 price leaves 50.
		Assert.Equal(50, app.coreCtx.player.soft);
		// Two swords: the one the returning player already had plus the one just bought.
		Assert.Equal(2, app.coreCtx.entities.GetAll<Item>().FindAll(i => i.refId == "sword_1").Count);
		Assert.False(app.IAPPopUpShown);
	}
}
