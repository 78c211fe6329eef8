using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// Keeps the state of the shop's in-app purchase entries in step with the store: an entry is
/// AvailableForPurchase when the store lists its product, and NotAvailable otherwise. The states are
/// set at Init and each time the store lists its products, so they hold while the bank that carries
/// this component is hidden (inactive).
/// </summary>
public class IAPProcessor : MonoBehaviour
{
	private IShopConfigProvider _shopConfigProvider;

	/// <summary>
	/// Put before an entry's product id to get the store's product identifier.
	/// </summary>
	private string _productIdPrefix;

	public void Init(IShopConfigProvider shopConfigProvider, string productIdPrefix)
	{
		_shopConfigProvider = shopConfigProvider;
		_productIdPrefix = productIdPrefix;
		AInAppPurchase.StoreItemsReceived -= Refresh;
		AInAppPurchase.StoreItemsReceived += Refresh;
		List<string> availableProductIds = new List<string>();
		CInAppPurchaseProduct[] products = ICInAppPurchase.GetInstance().GetAvailableProducts();
		if (products != null)
		{
			foreach (CInAppPurchaseProduct product in products)
			{
				availableProductIds.Add(product.GetProductIdentifier());
			}
		}
		Refresh(availableProductIds);
	}

	private void OnDestroy()
	{
		AInAppPurchase.StoreItemsReceived -= Refresh;
	}

	private void Refresh(IList<string> availableProductIds)
	{
		foreach (ShopConfigGroup group in _shopConfigProvider.shopConfig.groups)
		{
			foreach (ShopConfigGroup.Reference reference in group.itemRefs)
			{
				IAPShopConfigItem item = reference.item as IAPShopConfigItem;
				if (item != null)
				{
					item.state = availableProductIds.Contains(_productIdPrefix + item.productId) ? IAPShopConfigItem.State.AvailableForPurchase : IAPShopConfigItem.State.NotAvailable;
				}
			}
		}
	}
}
