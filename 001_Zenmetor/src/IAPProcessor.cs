using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the state of the shop's in-app purchase entries in step with the store: each frame an
/// entry is AvailableForPurchase when the store lists its product, and NotAvailable otherwise.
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
	}

	private void Update()
	{
		List<string> availableProductIds = new List<string>();
		CInAppPurchaseProduct[] products = ICInAppPurchase.GetInstance().GetAvailableProducts();
		if (products != null)
		{
			foreach (CInAppPurchaseProduct product in products)
			{
				availableProductIds.Add(product.GetProductIdentifier());
			}
		}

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
