/*
 * Scrollable list of items for the store or the inventory: SetContent filters and sorts the given
 * list, maps each row index to its item and to the first row of each store category, and sizes the
 * scroll list to match. The scroll list gets row data through EventFillData and EventFreeData,
 * which Init registers, so Init must run before content is set. Button presses on each row element
 * are re-raised as this class's events; the handlers are added after every SetContent and removed
 * before the next one and on destroy. When a hero is set, filtering depends on whether the hero
 * can equip an item, and rows of equippable items show the item the hero wears in that slot for
 * comparison.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemsList : MonoBehaviour
{
	/// <summary>
	/// Height of one row element; ShiftListDown moves the list by half of it (132.5) and lowers
	/// viewableArea.y by the full 265.
	/// </summary>
	const float itemsStoreElementHeight = 265f;

	public PageScrollList scrollList;

	public event System.Action<MetaItem> ItemBuyPressed;
	public event System.Action<MetaItem> ItemEquipPressed;
	public event System.Action<MetaItem> ItemSellPressed;
	public event System.Action<MetaItem> ItemUnequipPressed;
	public event System.Action<MetaItem> ItemUpgradePressed;
	public event System.Action<MetaItem> ItemPicturePressed;

	public SpriteText emptyListSprite;

	/// <summary>
	/// Store category mapped to the row index of its first item; rebuilt by SetContent and read by
	/// ScrollToCategory.
	/// </summary>
	Dictionary<ItemCategory, int> _categoryIndexes = new Dictionary<ItemCategory, int>();
	private CoreContext _coreContext;
	/// <summary>
	/// Row index mapped to its item, rebuilt by SetContent; the key is the index the scroll list
	/// passes to the fill and free callbacks.
	/// </summary>
	Dictionary<int, MetaItem> _metaItemsIndexes = new Dictionary<int, MetaItem>();
	List<MetaItem> _metaItems = new List<MetaItem>();
	Hero _hero;
	bool _listShiftedDown;

	public void ShiftListDown()
	{
		// The flag makes repeated calls move the list only once; nothing here moves it back.
		if (_listShiftedDown)
		{
			return;
		}

		_listShiftedDown = true;
		scrollList.transform.position -= new Vector3(0, itemsStoreElementHeight / 2, 0);
		scrollList.viewableArea.y -= itemsStoreElementHeight;
		scrollList.UpdateCamera();
	}

	public void ScrollToCategory(ItemCategory category)
	{
		if (_categoryIndexes.ContainsKey(category))
		{
			scrollList.ScrollToItemIndexInstantly(_categoryIndexes[category]);
		}
	}

	public void ScrollListToItem(MetaItem item)
	{
		// Linear search that compares items by reference; does nothing if the item is not in the
		// current content.
		var metaItemsIndexesIterator = _metaItemsIndexes.GetEnumerator();
		while (metaItemsIndexesIterator.MoveNext())
		{
			var pair = metaItemsIndexesIterator.Current;
			if (pair.Value == item)
			{
				ScrollListToIndex(pair.Key);
				return;
			}
		}
	}

	private void ScrollListToIndex(int index)
	{
		scrollList.ScrollToItemIndexInstantly(index);
	}

	public MetaItem GetMetaItem(string refID)
	{
		var metaItemsIndexesIterator = _metaItemsIndexes.GetEnumerator();
		while (metaItemsIndexesIterator.MoveNext())
		{
			var pair = metaItemsIndexesIterator.Current;
			// Rows in the EMPTY state are skipped, so only a real item whose ref id matches is
			// returned; null if there is none.
			if (!pair.Value.state.Has(MetaItem.State.EMPTY) && pair.Value.itemRef.id == refID)
			{
				return pair.Value;
			}
		}
		return null;
	}

	public void Init(CoreContext coreContext)
	{
		this._coreContext = coreContext;
		scrollList.EventFillData = EventFillData;
		scrollList.EventFreeData = EventFreeData;
	}

	public void SetHero(Hero hero)
	{
		this._hero = hero;
	}

	public enum ContentType
	{
		NONE,
		INVENTORY,
		STORE
	}

	public void SetContent(List<MetaItem> metaItems, ContentType contentType)
	{
		// Handlers come off the current row elements before the scroll list frees them.
		SubscribeStoreElements(false);
		
		// The caller's list is kept by reference and is filtered and sorted in place below, so the
		// caller sees the change; with NONE there is no filtering or sorting.
		_metaItems = metaItems;

		scrollList.FreeItems();
		_metaItemsIndexes.Clear();
		_categoryIndexes.Clear();

		switch (contentType)
		{
			case ContentType.INVENTORY:
				metaItems.RemoveAll((MetaItem metaItem) => {
					return !FilterPassed_Inventory(metaItem);
				});

				metaItems.Sort(SortItems_Inventory);
				break;
			case ContentType.STORE:
				metaItems.RemoveAll((MetaItem metaItem) => {
					return !FilterPassed_Store(metaItem);
				});

				metaItems.Sort(SortItems_Store);
				break;
		}

		int index = 0;
		foreach (MetaItem metaItem in metaItems)
		{
			// Only the first index of each category is kept; in STORE mode the sort groups
			// categories, so categories A, A, B give A at 0 and B at 2.
			if (!_categoryIndexes.ContainsKey(metaItem.itemRef.typeRef.storeCategory))
			{
				_categoryIndexes[metaItem.itemRef.typeRef.storeCategory] = index;
			}

			_metaItemsIndexes[index++] = metaItem;
		}

		// Handlers are added after Init so they reach the row elements the scroll list holds for
		// the new content.
		scrollList.Init(index);
		scrollList.ScrollToItemIndexInstantly(0);
		SubscribeStoreElements(true);

		if (emptyListSprite != null)
		{
			emptyListSprite.gameObject.SetActiveRecursively(_metaItems.Count == 0);
		}
	}
	
	private void SubscribeStoreElements(bool subscribe)
	{
		for (int i = 0; i < scrollList.Count; i++)
		{
			IUIListObject item = scrollList.GetItem(i);
			ItemStoreElement storeElement = item == null || item.Equals(null) ? null : item.gameObject.GetComponentInChildren<ItemStoreElement>();

			if (storeElement != null)
			{
				if (subscribe)
				{
					storeElement.SellButtonPressed += SellItem;
					storeElement.EquipButtonPressed += EquipItem;
					storeElement.BuyButtonPressed += BuyItem;
					storeElement.UpgradeButtonPressed += UpgradeItem;
					storeElement.UnequipButtonPressed += UnequipItem;
					storeElement.ItemButtonPressed += PressItem;
					storeElement.SetScrollList(scrollList);
				}
				else
				{
					storeElement.SellButtonPressed -= SellItem;
					storeElement.EquipButtonPressed -= EquipItem;
					storeElement.BuyButtonPressed -= BuyItem;
					storeElement.UpgradeButtonPressed -= UpgradeItem;
					storeElement.UnequipButtonPressed -= UnequipItem;
					storeElement.ItemButtonPressed -= PressItem;
					storeElement.SetScrollList(null);
				}
			}
		}
	}

	public MetaItem GetCompareItem(MetaItem item)
	{
		// Returns null when no hero is set or the item would go to INVENTORY; otherwise it builds
		// an item from what this hero wears in the target slot, with an empty profile if nothing
		// is worn there. EventFillData repeats the same lookup.
		if (_hero != null && _hero.WhereEquip(item.itemRef, _coreContext) != ItemSlot.INVENTORY)
		{
			var metaItemProfile = new MetaItem.Profile();
			ItemSlot equipSlot = _hero.WhereEquip(item.itemRef, _coreContext);

			foreach (var itemPuttedOn in _coreContext.itemsPutOn)
			{
				if (itemPuttedOn.slot == equipSlot && itemPuttedOn.ownerId == _hero.refId)
				{
					metaItemProfile.item = itemPuttedOn;
					metaItemProfile.itemRef = Reference.Find<ItemRef>(itemPuttedOn.refId);
					break;
				}
			}

			var compareItem = new MetaItem(metaItemProfile, _coreContext);
			return compareItem;
		}

		return null;
	}

	private void EventFillData(IUIObject container, int index)
	{
		App context = _coreContext.app;
		var item = container.gameObject.GetComponent<ItemStoreElement>();
		var metaItem = _metaItemsIndexes [index];
		// Links the item to its row element; EventFreeData clears the link when the scroll list
		// releases the row.
		metaItem.uiElement = item;

		// Equipped items comparison
		if (_hero != null && _hero.WhereEquip(metaItem.itemRef, _coreContext) != ItemSlot.INVENTORY)
		{
			var metaItemProfile = new MetaItem.Profile();
			ItemSlot equipSlot = _hero.WhereEquip(metaItem.itemRef, _coreContext);

			foreach (var itemPuttedOn in context.coreCtx.itemsPutOn)
			{
				if (itemPuttedOn.slot == equipSlot && itemPuttedOn.ownerId == _hero.refId)
				{
					metaItemProfile.item = itemPuttedOn;
					metaItemProfile.itemRef = Reference.Find<ItemRef>(itemPuttedOn.refId);
					break;
				}
			}

			var comparativeItem = new MetaItem(metaItemProfile, _coreContext);
			item.SetItem(metaItem, comparativeItem);
		}
		else
		{
			item.SetItem(metaItem);
		}
	}

	private void EventFreeData(IUIObject container, int index)
	{
		_metaItemsIndexes[index].uiElement = null;
	}

	void OnDestroy()
	{
		SubscribeStoreElements(false);
		ItemBuyPressed = null;
		ItemEquipPressed = null;
		ItemSellPressed = null;
		ItemPicturePressed = null;
		_coreContext = null;
	}

	private int SortItems_Inventory(MetaItem item1, MetaItem item2)
	{
		// Items outside the INVENTORY slot sort before INVENTORY ones: an INVENTORY item compared
		// with a worn one returns 1 and goes after it, and items within the same group compare as
		// 0.
		if (item1.item.slot == ItemSlot.INVENTORY)
		{
			if (item2.item.slot == ItemSlot.INVENTORY)
			{
				return 0;
			}

			return 1;
		}

		// Don't change an order!
		if (item2.item.slot == ItemSlot.INVENTORY)
		{
			return -1;
		}

		return 0;
	}

	private int SortItems_Store(MetaItem item1, MetaItem item2)
	{
		return item1.itemRef.typeRef.storeCategory.CompareTo(item2.itemRef.typeRef.storeCategory);
	}

	bool FilterPassed_Store(MetaItem metaItem)
	{
		if (_coreContext.app.uiCtx.debug)
		{
			return true;
		}

		bool owned = metaItem.state.Has(MetaItem.State.OWNED);
		bool inShop = metaItem.state.Has(MetaItem.State.INSHOP);

		// With no hero set, every item counts as usable.
		bool canUse = _hero == null ? true : _hero.CanEquipItem(metaItem.itemRef);
		bool itemAlwaysShow = inShop ? metaItem.shopItem.visibility == ItemShopItem.Visibility.ALWAYS_SHOW : false;
		bool itemAlwaysHide = inShop ? metaItem.shopItem.visibility == ItemShopItem.Visibility.ALWAYS_HIDE : false;

		bool profileLevelSame = metaItem.itemRef.level == _coreContext.app.uiCtx.itemUnlockedLevel;
		bool debugMode = _coreContext.app.uiCtx.debug;

		// ALWAYS_HIDE overrides a level match; otherwise an item shows if it is ALWAYS_SHOW or its
		// level equals itemUnlockedLevel, so level 3 items appear when the unlocked level is 3.
		bool visibleOnLevel = (itemAlwaysShow || profileLevelSame) && !itemAlwaysHide;

		return debugMode || canUse && !owned && inShop && visibleOnLevel;
	}

	bool FilterPassed_Inventory(MetaItem metaItem)
	{
		if (_coreContext.app.uiCtx.debug)
		{
			return true;
		}

		// Only usable, owned items that are not currently worn pass.
		bool putOn = _coreContext.itemsPutOn.Contains(metaItem.item);
		bool owned = metaItem.state.Has(MetaItem.State.OWNED);
		bool canUse = _hero == null ? true : _hero.CanEquipItem(metaItem.itemRef);

		return canUse && owned && !putOn;

	}

	void BuyItem(MetaItem metaItem)
	{
		// Each row button handler re-raises the press through the matching public event via
		// LangUtils.InvokeEvent.
		LangUtils.InvokeEvent(ItemBuyPressed, metaItem);
	}

	void SellItem(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(ItemSellPressed, metaItem);
	}

	void EquipItem(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(ItemEquipPressed, metaItem);
	}

	void UnequipItem(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(ItemUnequipPressed, metaItem);
	}

	void UpgradeItem(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(ItemUpgradePressed, metaItem);
	}

	void PressItem(MetaItem metaItem)
	{
		LangUtils.InvokeEvent(ItemPicturePressed, metaItem);
	}
}
