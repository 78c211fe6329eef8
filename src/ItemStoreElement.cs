/*
 * Tile for an item in a store list. It shows the item's name, description, rarity colours, sale
 * badge and ItemView, and holds an ItemButtonsPlate whose parameterless events it re-raises with
 * the MetaItem last given to SetItem. Tapping the tile itself raises ItemButtonPressed with that
 * same item. Awake subscribes to the plate and the tile button, and OnDestroy removes those
 * subscriptions and clears this element's own listeners.
 */
using UnityEngine;
using Zenmetor.Localization;
using System;

using Localization = Zenmetor.Localization.Strings;

public class ItemStoreElement : MonoBehaviour {

	public event Action<MetaItem> SellButtonPressed;
	public event Action<MetaItem> EquipButtonPressed;
	public event Action<MetaItem> BuyButtonPressed;
	public event Action<MetaItem> UpgradeButtonPressed;
	public event Action<MetaItem> UnequipButtonPressed;
	
	public event Action<MetaItem> ItemButtonPressed;
	
	/// <summary>
	/// Set by each non-null SetItem and passed with every re-raised event; it is null until the
	/// first such call.
	/// </summary>
	private MetaItem _metaItem;
	
	public PackedSprite rarityBackground1;
	public PackedSprite rarityBackground2;
	public ButtonProcessor itemButton;
	public ItemDescriptionLabel descriptionLabel;
	public SpriteText nameText;
	public GameObject salePlate;
	public SpriteText saleText;
	
	public ItemButtonsPlate buttonsPlate;

	public GameObject itemSelectionFrame;

	private ItemView _itemView;
	
	private ItemShopItem _currentSaleItem;
	
	public ItemView itemView { get { return _itemView; } }

	void Awake() {
		
		_itemView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView").GetComponent<ItemView>();
        _itemView.transform.parent = UnityUtils.FindChild(gameObject, "ViewPlaceholder").transform;
        _itemView.transform.localPosition = Vector3.zero;
		
		buttonsPlate.SellButtonPressed += Handle_SellPressed;
		buttonsPlate.EquipButtonPressed += Handle_EquipPressed;
		buttonsPlate.BuyButtonPressed += Handle_BuyPressed;
		buttonsPlate.UpgradeButtonPressed += Handle_UpgradePressed;
		buttonsPlate.UnequipButtonPressed += Handle_UnequipPressed;
		
		itemButton.OnButtonPressed += Handle_ItemPressed;
		
	}
	
	public void SetScrollList(IUIObject scrollList) {
		itemButton.SetScrollList(scrollList);
	}

	void OnDestroy() {
		
		buttonsPlate.SellButtonPressed -= Handle_SellPressed;
		buttonsPlate.EquipButtonPressed -= Handle_EquipPressed;
		buttonsPlate.BuyButtonPressed -= Handle_BuyPressed;
		buttonsPlate.UpgradeButtonPressed -= Handle_UpgradePressed;
		buttonsPlate.UnequipButtonPressed -= Handle_UnequipPressed;
		
		itemButton.OnButtonPressed -= Handle_ItemPressed;
		
		// Dropping the listeners means no subscriber stays referenced through this element after
		// it is destroyed.
		SellButtonPressed = null;
		EquipButtonPressed = null;
		BuyButtonPressed = null;
		UpgradeButtonPressed = null;
		UnequipButtonPressed = null;
		ItemButtonPressed = null;

		ItemButtonPressed = null;
		
		Destroy(_itemView);
		_itemView = null;
		
	}
	
	public void SetItem(MetaItem metaItem) {
		SetItem(metaItem, null);
	}
	
	public void SetItem(MetaItem metaItem, MetaItem compareItem)
	{
		if (metaItem == null)
			return;
		
		_metaItem = metaItem;
		// Hidden first, and shown again below only for equipped items.
		UnityUtils.SetVisible(itemSelectionFrame, false);
		// The plate gets the item before the EMPTY check; for an EMPTY item it is initialised
		// again with null, which puts it in its EMPTY mode either way.
		buttonsPlate.Init(metaItem);
		
		if (metaItem.state.Has(MetaItem.State.EMPTY))
		{
			this.nameText.Text = string.Empty;
			this.descriptionLabel.SetItem(null);
			this.rarityBackground1.Color = App.Conf().shopConfig.rarityColours[0];
			this.rarityBackground2.Color = App.Conf().shopConfig.rarityColours[0];
			buttonsPlate.Init(null);
		}
		else
		{
			this.nameText.Text = _metaItem.itemProperties.GetFullItemNameLocalized();
            if (compareItem != null) {
			    this.descriptionLabel.SetItem(_metaItem.itemProperties, compareItem.itemProperties);
            } else {
                this.descriptionLabel.SetItem(_metaItem.itemProperties);
            }

			this.rarityBackground1.Color = App.Conf().shopConfig.rarityColours[(int)metaItem.itemRef.rarity];
			this.rarityBackground2.Color = App.Conf().shopConfig.rarityColours[(int)metaItem.itemRef.rarity];
			
            if (metaItem.state.Has(MetaItem.State.OWNED))
			{
				// Must be set before _itemView.SetItem reads it: an item in the INVENTORY slot
				// never shows the available-upgrade plate, while an equipped one may.
				if (metaItem.item.slot == ItemSlot.INVENTORY) {
					this._itemView.showUpgrade = false;
				} else {
					this._itemView.showUpgrade = true;
				}
				this._itemView.SetItem(metaItem.item);
				UnityUtils.SetVisible(salePlate, false);
				if(metaItem.item.slot != ItemSlot.INVENTORY)
				{
					UnityUtils.SetVisible(itemSelectionFrame, true);
				}
			}
			else
			{
				// Owned items never show the sale badge, and a shop item shows it only when OnSale
				// holds.
				if (metaItem.state.Has(MetaItem.State.INSHOP) && metaItem.shopItem.OnSale())
				{
					UnityUtils.SetVisible(salePlate, true);
					// The discount is rounded and then cut down to a multiple of 5; for example,
					// price 67 against oldPrice 100 gives 100 - 67 = 33, shown as Sale 30%.
					int percent = 100
						- Mathf.RoundToInt(((float)metaItem.shopItem.price / metaItem.shopItem.oldPrice) * 100);
					saleText.Text = Localization.GetString("Sale") + " " +
						(percent - (percent % 5)).ToString() + "%";
					_currentSaleItem = metaItem.shopItem;
				}
				else
				{
					UnityUtils.SetVisible(salePlate, false);
					_currentSaleItem = null;
				}

				this._itemView.SetItem(metaItem.itemRef.id);
			}
			
		}
	}
	
	/// <summary>
	/// Each handler forwards the plate's event with the current item, so listeners learn which tile
	/// was used.
	/// </summary>
	private void Handle_SellPressed() {
		LangUtils.InvokeEvent(SellButtonPressed, _metaItem);
	}

	private void Handle_EquipPressed() {
		LangUtils.InvokeEvent(EquipButtonPressed, _metaItem);
	}
	
	private void Handle_UnequipPressed() {
		LangUtils.InvokeEvent(UnequipButtonPressed, _metaItem);
	}

	private void Handle_BuyPressed() {
		LangUtils.InvokeEvent(BuyButtonPressed, _metaItem);
	}
	
	private void Handle_UpgradePressed() {
		LangUtils.InvokeEvent(UpgradeButtonPressed, _metaItem);
	}
	
	private void Handle_ItemPressed() {
		LangUtils.InvokeEvent(ItemButtonPressed, _metaItem);
	}
}
