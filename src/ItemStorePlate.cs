/*
 * Drives one store plate for a shop item. Init loads an item view prefab into the plate, fills in
 * the name, description and rarity, and wires the plate's two buttons. Ownership is not cached:
 * the owned property rescans the player's items on every read, so the labels and button behaviour
 * follow the current inventory. The first button raises equip when the item is owned and buy when
 * it is not, and the second raises sell only when it is owned. Listeners of the three events do
 * the actual buying, equipping and selling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemStorePlate : StoreFrontItemPlate
{
	public ItemShopItem itemItem;
	
	public event Action<ItemStorePlate> OnBuyPressed;
	public event Action<ItemStorePlate> OnEquipPressed;
	public event Action<ItemStorePlate> OnSellPressed;
	
	/// <summary>
	/// The item counts as owned when any player item's refId equals this shop item's id, and the
	/// list is scanned linearly on each access.
	/// </summary>
	private bool owned
	{
		get
		{
			CoreContext coreCtx = App.Instance().coreCtx;
			List<Item> items = coreCtx.items.Get();
			foreach (Item item in items)
			{
				if (item.refId == itemItem.id)
					return true;
			}
			return false;
		}
	}
	
	//===============================================
	// StoreFrontPlate functions
	//===============================================
	public override void Init(ShopConfigItem item)
	{
		base.Init(item);
		gameObject.SetActiveRecursively(true);
		
		itemItem = item as ItemShopItem;
		
		// The prefab named after the item texture plus "StoreView" is tried first, and the default
		// store view is loaded only if that one cannot be loaded.
		GameObject itemPrefab = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "Items/" + itemItem.texture + "StoreView");
		if( itemPrefab == null)
			itemPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Items/DefaultStoreView");
		
		itemPrefab.transform.parent = UnityUtils.FindChild(gameObject, "ItemViewPlaceholder").transform;
		itemPrefab.transform.localPosition = Vector3.zero;
		
		ItemStoreView itemView = itemPrefab.GetComponent<ItemStoreView>();
		itemView.Init();
		itemView.SetRarity(itemItem.rarity);
		
		UnityUtils.FindChild(gameObject, "ItemName").GetComponent<SpriteText>().Text = itemItem.nameId;
		UnityUtils.FindChild(gameObject, "ItemDescription").GetComponent<SpriteText>().Text = itemItem.description;
		
		SetOwningStatus(owned);
		
		// Each Init call adds another handler to both buttons, so a plate initialised twice raises
		// its events twice per press.
		UnityUtils.FindChild(gameObject, "BuyEquipButton").GetComponent<ButtonProcessor>().OnButtonPressed += BuyEquipPressed;
		UnityUtils.FindChild(gameObject, "PriceSellButton").GetComponent<ButtonProcessor>().OnButtonPressed += PriceSellPressed;
	}
	
	public void Reset()
	{
		SetOwningStatus(owned);
	}
	
	public void SetOwningStatus(bool own)
	{
		if (own)
		{
			UnityUtils.FindChild(gameObject, "BuyEquipLabel").GetComponent<SpriteText>().Text = "Equip";
			UnityUtils.FindChild(gameObject, "PriceSellLabel").GetComponent<SpriteText>().Text = "Sell";
		}
		else
		{
			UnityUtils.FindChild(gameObject, "BuyEquipLabel").GetComponent<SpriteText>().Text = "Buy";
			// For example, a price of 250 with currency "gold" shows "250 gold".
			UnityUtils.FindChild(gameObject, "PriceSellLabel").GetComponent<SpriteText>().Text = itemItem.price + " " + itemItem.currency;
		}
	}
	//////////////////////////////////////////////////
	// Private methods
	//////////////////////////////////////////////////
	private void BuyEquipPressed()
	{
		if (owned)
		{
			LangUtils.InvokeEvent(OnEquipPressed, this);
		}
		else
		{
			LangUtils.InvokeEvent(OnBuyPressed, this);
			// The labels switch to the owned state right after the buy event is raised, whatever
			// its handlers did; Reset re-reads ownership to bring them back in line.
			SetOwningStatus(true);
		}
	}
	
	private void PriceSellPressed()
	{
		if (owned)
		{
			LangUtils.InvokeEvent(OnSellPressed, this);
		}
	}
}
