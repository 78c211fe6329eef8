using System.IO;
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
			Assert.Equal(change.currency ?? before.currency, after.currency);
			Assert.Equal(change.featured, after.featured);
		}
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
		Assert.Equal("com.zenmetor.epicheroes.pack_1", IAPDIalog.GetIAPShopItemByProductId(shop, "COM.ZENMETOR.EPICHEROES.PACK_1").productId);
		Assert.Null(IAPDIalog.GetIAPShopItemByProductId(shop, "com.zenmetor.epicheroes.unknown"));
	}
}
