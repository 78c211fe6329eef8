/*
 * Runs an items screen that pairs a grid of equipment slots with a scrolling list of either shop
 * offers or owned items, plus an optional featured-offer plate. Init places the two panels using
 * UIScreen's layout helpers, builds the list for the chosen content type and subscribes the list,
 * slot-grid and preview events to the handlers below. Setting hero rebuilds both panels for that
 * hero. The buy, equip and unequip handlers change item entities in the core context, set the core
 * save flag and then redraw the affected views. The equip attempt and the preview unequip compare
 * equipped items before and after to report analytics.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;
public class ItemsScreenGui : MonoBehaviour
{
    public ItemsList itemsList;
    public SlotsContainer slotsContainer;
    /// <summary>
    /// May be null; every direct use is guarded, and its own events are only subscribed in Init
    /// when it is set.
    /// </summary>
    public FeaturedItemGui featuredItemPlate;

    private IShopConfigProvider _shopConfigProvider;
    private CoreContext _coreCtx;
    /// <summary>
    /// Fixed in Init. It chooses whether GetListContent lists shop offers or owned items, and
    /// several handlers only rebuild the list when it is INVENTORY.
    /// </summary>
    private ItemsList.ContentType _contentType;
    
    /// <summary>
    /// Position saved before the screen is moved out of view for the crafting dialog, and restored
    /// when that dialog closes.
    /// </summary>
    private Vector3 _storeScreenPos;

    /// <summary>
    /// Last slot chosen by tap, item tap or equip; written directly by SlotTapped, ItemTapped and
    /// EquipItem, and read by other item screens at shutdown.
    /// </summary>
    private ItemSlotGUI _selectedGuiSlot = ItemSlotGUI.NONE;

    private Hero _hero;
    public Hero hero
    {
        get { return this._hero; }
        set
        {
            // Needs Init to have run first, because the refresh below uses _contentType, _coreCtx
            // and the subscribed panels.
            this._hero = value;
            this.itemsList.SetHero(this._hero);
            this.itemsList.SetContent(this.GetListContent(this._contentType), this._contentType);

            this.slotsContainer.SetHero(this._hero, this._coreCtx);

            // The featured plate is refreshed last, so its comparison item comes from a list that
            // already has the new hero.
            if (featuredItemPlate != null)
            {
                UpdateFeaturedItem();
            }
        }
    }

    /// <summary>
    /// Assigning runs SlotTapped, which highlights and scrolls for the slot; the getter only
    /// returns the stored value.
    /// </summary>
    public ItemSlotGUI selectedGuiSlot
    {
        get { return this._selectedGuiSlot; }
        set
        {
            this._selectedGuiSlot = value;
            SlotTapped(this._selectedGuiSlot);
        }
    }

    public void Init(CoreContext coreContext, IShopConfigProvider shopConfigProvider, ItemsList.ContentType contentType)
    {
        // pos slot grid to left of screen
        float x = UIScreen.GetEZWidth() / 2.0f - UIScreen.GetLeftCenter().x;
        // With the default proportions both offsets come out equal. At 16:9 the EZ width is about
        // 2275.6, the free width 579.6, the left centre 655.8 and the right centre 1619.7, so the
        // slots sit at −482 and the list at +482 from the screen middle.
        slotsContainer.transform.localPosition = new Vector3(-x, slotsContainer.transform.localPosition.y, slotsContainer.transform.localPosition.z);
        // pos item list to right of screen 
        float shift = UIScreen.GetRightCenter().x - UIScreen.GetEZWidth() / 2.0f;
        itemsList.transform.localPosition = new Vector3(shift, itemsList.transform.localPosition.y, itemsList.transform.localPosition.z);

        this._coreCtx = coreContext;
        this._shopConfigProvider = shopConfigProvider;
        // _shopConfigProvider and _contentType must be set before the first GetListContent call
        // below, because STORE content reads the provider.
        this._contentType = contentType;

        this.itemsList.Init(this._coreCtx);
        this.itemsList.SetContent(this.GetListContent(this._contentType), this._contentType);
        // Each list action is routed to a handler in the UI Triggers region; those handlers depend
        // on the context and content type set above.
        this.itemsList.ItemBuyPressed += this.BuyItem;
        this.itemsList.ItemUnequipPressed += this.UnequipItem;
        this.itemsList.ItemUpgradePressed += this.UpgradeItem;
        this.itemsList.ItemEquipPressed += this.AtteptEquipItem;
        this.itemsList.ItemSellPressed += this.AttemptSellItem;
        this.itemsList.ItemPicturePressed += this.ItemTapped;

        this.slotsContainer.Init();
        this.slotsContainer.SlotGUISelected += this.SlotTapped;
        this.slotsContainer.itemPreview.unequipButtonTapped += this.UnequipPreviewItem;
        this.slotsContainer.itemPreview.upgradeButtonTapped += this.UpgradePreviewItem;

        // Going through the property with null resets both panels to the no-hero state and
        // rebuilds the list a second time.
        this.hero = null;

        // The plate is only wired for store content, when the plate exists and the app config
        // enables it; the list is then shifted down.
        if (contentType == ItemsList.ContentType.STORE && featuredItemPlate != null && coreContext.app.conf.featuredItemEnabled)
        {
            featuredItemPlate.FeaturedItemBought += this.FeaturedItemBuyTaped;
            featuredItemPlate.HidingFinished += this.FeaturedItemHideFinish;
            UpdateFeaturedItem();
            this.itemsList.ShiftListDown();
        }
    }

    /// <summary>
    /// Hides the plate when the UI context has no featured offer. Otherwise it wraps the offer in a
    /// MetaItem, with its item reference looked up by the offer id, and shows it next to the list's
    /// comparison item.
    /// </summary>
    private void UpdateFeaturedItem()
    {
        if (_coreCtx.app.uiCtx.GetFeaturedItem() == null)
        {
            UnityUtils.SetVisible (featuredItemPlate.gameObject, false);
        }
        else
        {
            ItemShopItem itemShopItem = _coreCtx.app.uiCtx.GetFeaturedItem();
            var profile = new MetaItem.Profile()
            {
                shopItem = itemShopItem,
                itemRef = Reference.Find<ItemRef>(itemShopItem.id)
            };
            MetaItem itemToShow = new MetaItem(profile, _coreCtx);

            MetaItem itemToCompare = itemsList.GetCompareItem(itemToShow);
            featuredItemPlate.SetItem(itemToShow, itemToCompare);
        }
    }

    /// <summary>
    /// Shows the plate through a delayed action sequence rather than at once, and only if an offer
    /// exists; Hide by contrast hides it instantly.
    /// </summary>
    public void Show()
    {
        if (_coreCtx.app.uiCtx.GetFeaturedItem() != null && featuredItemPlate != null)
        {
            ActionSequence action = new ActionSequence(new ActionDelay(500), new ActionCall(() => featuredItemPlate.Show()));
            action.Start();
        }
    }
    
    public void Hide()
    {
        if (featuredItemPlate != null)
            featuredItemPlate.HideInstantly();
    }

    /// <summary>
    /// Does the same panel refresh as the hero setter for the current hero, but leaves the featured
    /// plate untouched.
    /// </summary>
    public void UpdateContent()
    {
        this.itemsList.SetHero(this._hero);
        this.itemsList.SetContent(this.GetListContent(this._contentType), this._contentType);

        this.slotsContainer.SetHero(this._hero, this._coreCtx);
    }
    
    #region UI Triggers

    /// <summary>
    /// Works out which list category to scroll to and which slots to light. Without a hero, the
    /// tapped slot's default category is used and only that slot is lit. With a hero, the hero
    /// class reference may map the slot to another category and may name a group of slots to light
    /// together; otherwise the defaults apply.
    /// </summary>
    private void SlotTapped(ItemSlotGUI guiSlot)
    {
        ItemCategory itemCategory = ItemCategory.NONE;

        List<ItemSlotGUI> slotsToHighlight = new List<ItemSlotGUI>();
        if (this.hero == null)
        {
            itemCategory = EquipingSlot.AccordingDefaultCategory(guiSlot);
            slotsToHighlight.Add(guiSlot);
        }
        else
        {
            ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(this.hero.refId);
            if (heroRef.guiSlotToCategoryMap.ContainsKey(guiSlot))
            {
                itemCategory = heroRef.guiSlotToCategoryMap[guiSlot];
            }
            else
            {
                itemCategory = EquipingSlot.AccordingDefaultCategory(guiSlot);
            }

            if (heroRef.guiSlotsHighlighting.ContainsKey(guiSlot))
            {
                List<ItemSlotGUI> slotsToLight = heroRef.guiSlotsHighlighting[guiSlot];
                // The reference list's entries are copied into the fresh list, so HighlightSlots
                // is not handed the hero reference's own list.
                LangUtils.AddCollection<ItemSlotGUI>(slotsToHighlight, heroRef.guiSlotsHighlighting[guiSlot]);
            }
            else
            {
                slotsToHighlight.Add(guiSlot);
            }
        }

        this.slotsContainer.HighlightSlots(slotsToHighlight);
        this.itemsList.ScrollToCategory(itemCategory);
        // Stored in the field directly; assigning through the property would call SlotTapped
        // again.
        _selectedGuiSlot = guiSlot;
    }

    /// <summary>
    /// A confirmed purchase creates an unequipped inventory item, sets the core save flag, logs the
    /// purchase with the featured flag true, clears the featured offer and hides the plate. The new
    /// item is then equipped on the current hero if it fits, or else on the first hero in the core
    /// context that can use it.
    /// </summary>
    private void FeaturedItemBuyTaped(MetaItem metaItem)
    {
        if (StandardDialog.CanBuyDialog(_coreCtx.app, metaItem.shopItem.currency == "hard", metaItem.shopItem.price, metaItem.shopItem.id))
        {
            // An empty ownerId with slot INVENTORY is the unequipped state, the same one
            // UnequipItem sets.
            Item item = new Item();
            item.refId = metaItem.itemRef.id;
            item.ownerId = string.Empty;
            item.slot = ItemSlot.INVENTORY;
            _coreCtx.entities.Add<Item>(item);
            _coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
            metaItem.item = item;
            GameAnalytics.LogFlurry_ITEM_PURCHASED(metaItem.itemRef.id, metaItem.shopItem.price, metaItem.shopItem.currency == "hard", true);
            _coreCtx.app.socialHandler.ReportPurchaseItems(1, false);
            
            // Reset comes before Hide because the plate's HidingFinished event runs
            // FeaturedItemHideFinish, which reads GetFeaturedItem again.
            _coreCtx.app.uiCtx.ResetFeaturedItem();
            featuredItemPlate.Hide();

            if(hero != null && hero.CanEquipItem(metaItem.itemRef))
            {
                //item can be equiped to current hero
                hero.EquipItem(item, _coreCtx);
                // Only the slot grid is refreshed here; the list is not rebuilt.
                slotsContainer.SetHero(hero, _coreCtx);
            }
            else
            {
                //searching for hero who can use this item
                foreach (Hero currentHero in _coreCtx.heroes)
                {
                    //can equip item
                    if (currentHero.CanEquipItem(metaItem.itemRef))
                    {
                        // The first match wins and also becomes the UI context's current hero. If
                        // no hero can use the item, it stays in inventory.
                        currentHero.EquipItem(item, _coreCtx);
                        _coreCtx.app.uiCtx.currentHero = currentHero;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after the plate finishes hiding. If another featured offer is available, it is wrapped
    /// as in UpdateFeaturedItem and the plate is shown again; otherwise the plate stays hidden.
    /// </summary>
    private void FeaturedItemHideFinish()
    {
        ItemShopItem nextFeaturedItem = _coreCtx.app.uiCtx.GetFeaturedItem();
        
        if (nextFeaturedItem != null)
        {
            MetaItem.Profile profile;
            profile = new MetaItem.Profile();
            profile.shopItem = nextFeaturedItem;
            profile.itemRef = Reference.Find<ItemRef>(nextFeaturedItem.id);
            MetaItem itemToShow = new MetaItem(profile, _coreCtx);

            MetaItem itemToCompare = itemsList.GetCompareItem(itemToShow);
            featuredItemPlate.SetItem(itemToShow, itemToCompare);
    
            featuredItemPlate.SetItem(new MetaItem(profile, _coreCtx));
            featuredItemPlate.Show();
        }
    }

    private void ItemTapped(MetaItem metaItem)
    {
        // Null entries and EMPTY placeholders do nothing.
        if (metaItem == null || metaItem.state.Has(MetaItem.State.EMPTY)) { return; }

        // Lights every GUI slot that matches the item type's first slot. Indexing [0] below
        // requires AccordingSlots to return at least one slot.
        List<ItemSlotGUI> slotsToHighlight = EquipingSlot.AccordingSlots(metaItem.itemRef.typeRef.firstSlot);
        this.slotsContainer.HighlightSlots(slotsToHighlight);
        _selectedGuiSlot = slotsToHighlight[0];
    }

    /// <summary>
    /// Only INSHOP entries can be bought, and only after the purchase dialog approves. The MetaItem
    /// keeps its shop data and gains the new item, and only that list entry is redrawn rather than
    /// the whole list.
    /// </summary>
    private void BuyItem(MetaItem metaItem)
    {
        if (metaItem.state.Has(MetaItem.State.INSHOP))
        {
            if (StandardDialog.CanBuyDialog(_coreCtx.app, metaItem.shopItem.currency == "hard", metaItem.shopItem.price, metaItem.shopItem.id))
            {
                Item item = new Item();
                item.refId = metaItem.itemRef.id;
                item.ownerId = string.Empty;
                item.slot = ItemSlot.INVENTORY;
                this._coreCtx.entities.Add<Item>(item);
                this._coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);

                metaItem.item = item;

                metaItem.uiElement.SetItem(metaItem, this.itemsList.GetCompareItem(metaItem));
                SoundManager.PlaySound("BuyItem");

                // The last argument is false here and true for featured purchases, which keeps the
                // two purchase paths apart in analytics.
                GameAnalytics.LogFlurry_ITEM_PURCHASED(metaItem.itemRef.id, metaItem.shopItem.price, metaItem.shopItem.currency == "hard", false);
                _coreCtx.app.socialHandler.ReportPurchaseItems(1, false);
            }
        }
    }

    private void UnequipItem(MetaItem metaItem)
    {
        // Unowned items and items already in inventory leave everything unchanged.
        if (!metaItem.state.Has(MetaItem.State.OWNED)) { return; }
        if (metaItem.item.slot == ItemSlot.INVENTORY) { return; }

        // Clearing the owner and setting slot INVENTORY gives the same state that new purchases
        // start in; both panels are then rebuilt.
        metaItem.item.ownerId = string.Empty;
        metaItem.item.slot = ItemSlot.INVENTORY;
        this._coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);

        this.slotsContainer.SetHero(hero, this._coreCtx);
        this.itemsList.SetContent(this.GetListContent(this._contentType), this._contentType);
    }

    private void AttemptSellItem(MetaItem metaItem)
    {
        // The sale itself runs in SellItem only through the dialog's callback. The SetHero below
        // runs as soon as the dialog is opened, not after the sale.
        StandardDialog.SellAttemptDialog(_coreCtx, metaItem, () => SellItem(metaItem));

        if (_contentType == ItemsList.ContentType.INVENTORY)
        {
            itemsList.SetHero(hero);
        }
    }

    private void SellItem(MetaItem metaItem)
    {
        // Redraws the entry without a comparison item. On the inventory screen, it also rebuilds
        // the list from the core context's items.
        metaItem.uiElement.SetItem(metaItem);

        if (_contentType == ItemsList.ContentType.INVENTORY)
        {
            this.itemsList.SetContent(GetListContent(ItemsList.ContentType.INVENTORY), this._contentType);
        }
        SoundManager.PlaySound("LootTap");
    }

    private void AtteptEquipItem(MetaItem metaItem)
    {
        // Without a hero, the not-applicable dialog is shown and nothing is equipped or logged.
        if (hero == null)
        {
            NotApplicableItemDialog.ShowDialog(_coreCtx, metaItem.item);
            return;
        }
        // A copy is taken, so the final comparison is against the equipped items as they were
        // before this attempt.
        List<Item> oldItemsPutsOn = new List<Item>(_coreCtx.itemsPutOn);

        if (metaItem.state.Has(MetaItem.State.OWNED))
        {
            ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(this.hero.refId);
            // The slot highlighted in the grid is tried first, but only when the hero class maps
            // that GUI slot to a real item slot.
            if (slotsContainer.highlightedSlot != ItemSlotGUI.NONE && heroRef.guiSlotToSlotMap.ContainsKey(slotsContainer.highlightedSlot))
            {
                ItemSlot slot = heroRef.guiSlotToSlotMap[slotsContainer.highlightedSlot];
                ItemSlot equippedSlot = this.hero.EquipItem(metaItem.item, slot, this._coreCtx);

                // A return of INVENTORY means the targeted slot was not used; control then falls
                // through to the hero's own slot choice below.
                if (equippedSlot != ItemSlot.INVENTORY)
                {
                    this._coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                    EquipItem(metaItem);
                    LogGameAnalytics(oldItemsPutsOn, new List<Item>(_coreCtx.itemsPutOn), hero.refId);
                    // Returns after logging, so the log at the end does not run a second time.
                    return;
                }
            }

            // Unowned items and items the hero cannot use reach only the final log, which then
            // finds no difference.
            if (this.hero.CanEquipItem(metaItem.itemRef))
            {
                ItemSlot equippedSlot = this.hero.EquipItem(metaItem.item, this._coreCtx);
                
                this._coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
                EquipItem(metaItem);
            }
        }

        LogGameAnalytics(oldItemsPutsOn, new List<Item>(_coreCtx.itemsPutOn), hero.refId);
    }

    /// <summary>
    /// Refreshes both panels after an equip, lights the slots for the item's new slot and scrolls
    /// the list to that slot's category. It then redraws the featured plate, because its comparison
    /// item depends on the hero's gear.
    /// </summary>
    private void EquipItem(MetaItem metaItem)
    {
        if (!metaItem.state.Has(MetaItem.State.OWNED)) { return; }

        this.slotsContainer.SetHero(this.hero, this._coreCtx);
        this.itemsList.SetContent(this.GetListContent(this._contentType), this._contentType);

        // slotsToHighlight[0] is used below, so the item's slot must map to at least one GUI slot.
        List<ItemSlotGUI> slotsToHighlight = EquipingSlot.AccordingSlots(metaItem.item.slot);
        this.slotsContainer.HighlightSlots(slotsToHighlight);

        if (this.hero == null)
        {
            return;
        }

        ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(this.hero.refId);
        // Falls back to the default category if the hero's map has no category for the highlighted slot.
        ItemCategory itemCategory = heroRef.guiSlotToCategoryMap.ContainsKey(slotsToHighlight[0])
            ? heroRef.guiSlotToCategoryMap[slotsToHighlight[0]]
            : EquipingSlot.AccordingDefaultCategory(slotsToHighlight[0]);
        this.itemsList.ScrollToCategory(itemCategory);

        ItemShopItem nextFeaturedItem = _coreCtx.app.uiCtx.GetFeaturedItem();
        if (nextFeaturedItem != null && featuredItemPlate != null)
        {
            MetaItem.Profile profile = new MetaItem.Profile()
            {
                shopItem = nextFeaturedItem,
                itemRef = Reference.Find<ItemRef>(nextFeaturedItem.id)
            };
            MetaItem itemToShow = new MetaItem(profile, _coreCtx);

            MetaItem itemToCompare = itemsList.GetCompareItem(itemToShow);
            featuredItemPlate.SetItem(itemToShow, itemToCompare);
        }
    }

    private void UnequipPreviewItem(MetaItem metaItem)
    {
        // Unequips the item shown in the slot preview and clears the preview. The list is rebuilt
        // only for inventory content, and analytics compare the equipped items before and after.
        List<Item> oldItemsPutsOn = new List<Item>(_coreCtx.itemsPutOn);

        if (metaItem.state.Has(MetaItem.State.OWNED))
        {
            metaItem.item.ownerId = string.Empty;
            metaItem.item.slot = ItemSlot.INVENTORY;
            this._coreCtx.app.saveFlags.Set(SaveManager.SaveType.Core);

            this.slotsContainer.SetHero(hero, this._coreCtx);
            this.slotsContainer.itemPreview.currentItem = null;

            if (_contentType == ItemsList.ContentType.INVENTORY)
            {
                this.itemsList.SetContent(this.GetListContent(this._contentType), this._contentType);
            }
        }
        LogGameAnalytics(oldItemsPutsOn, new List<Item>(_coreCtx.itemsPutOn), hero.refId);
    }

    /// <summary>
    /// An upgradable item opens the crafting dialog while this screen is moved to z −1000;
    /// UpgradeFinished restores the screen position when the dialog closes. Other items get an OK
    /// dialog instead.
    /// </summary>
    private void UpgradeItem(MetaItem metaItem)
    {
        if (metaItem.item.isUpgradable())
        {
            _storeScreenPos = transform.position;
            transform.position = new Vector3(0, 0, -1000);
            CraftingDialog dialog = CraftingDialog.ShowDialog(_coreCtx.app, metaItem.item);
            if (dialog != null)
            {
                GameAnalytics.LogFlurry_UPGRADE_WINDOW_OPEN(metaItem.item, (int)metaItem.item.upgrade);
                // The lambda captures metaItem, so UpgradeFinished redraws that same list entry.
                dialog.DialogClosed += () => UpgradeFinished(metaItem);
            }
        }
        else
        {
            StandardDialog.ShowOkDialog(_coreCtx.app, Strings.GetString("Can't upgrade"),
                Strings.GetString("This is unupgradable item"));
        }
    }

    /// <summary>
    /// Same flow as UpgradeItem for the item in the slot preview, but the close handler refreshes
    /// the slot grid instead of a list entry.
    /// </summary>
    private void UpgradePreviewItem(MetaItem metaItem)
    {
        if (metaItem.item.isUpgradable())
        {
            //move store screen to side, so crafting dialog is only showed
            _storeScreenPos = transform.position;
            transform.position = new Vector3(0, 0, -1000);

            CraftingDialog dialog = CraftingDialog.ShowDialog(_coreCtx.app, metaItem.item);
            if (dialog != null)
            {
                GameAnalytics.LogFlurry_UPGRADE_WINDOW_OPEN(metaItem.item, (int)metaItem.item.upgrade);
                dialog.DialogClosed += UpgradePreviewItemFinished;
            }
        }
        else
        {
            StandardDialog.ShowOkDialog(_coreCtx.app, Strings.GetString("Can't upgrade"),
                                        Strings.GetString("This is unupgradable item"));
        }
    }

    private void UpgradePreviewItemFinished()
    {
        //move back store screen
        transform.position = _storeScreenPos;
        // The highlighted slot is read before SetHero and reapplied after it, which keeps the
        // selection across the grid refresh.
        ItemSlotGUI currentSlot = slotsContainer.highlightedSlot;

        slotsContainer.SetHero(hero, _coreCtx);

        //return selected slot
        slotsContainer.HighlightSlots(currentSlot);
    }

    private void UpgradeFinished(MetaItem item)
    {
        //move back store screen
        transform.position = _storeScreenPos;

        //refresh item cost
        item.uiElement.SetItem(item, itemsList.GetCompareItem(item));
    }

    #endregion

    /// <summary>
    /// STORE lists every item reference in the shop config group at index 4, each as a shop-only
    /// MetaItem with no owned item. INVENTORY lists every item in the core context as an owned
    /// MetaItem with no shop data. Any other content type yields an empty list.
    /// </summary>
    private List<MetaItem> GetListContent(ItemsList.ContentType contentType)
    {
        List<MetaItem> result = new List<MetaItem>();

        switch (contentType)
        {
            case ItemsList.ContentType.STORE:
                ShopConfigGroup configGroup = this._shopConfigProvider.shopConfig.groups[4];
                foreach (var shopItemRef in configGroup.itemRefs)
                {
                    // Every entry in this group must be an ItemShopItem, because the as-cast
                    // yields null otherwise.
                    ItemShopItem shopItem = shopItemRef.item as ItemShopItem;
                    ItemRef itemRef = Reference.Find<ItemRef>(shopItem.id);

                    MetaItem.Profile profile;
                    profile = new MetaItem.Profile();
                    profile.itemRef = itemRef;
                    profile.shopItem = shopItem;
                    profile.item = null;
                    result.Add(new MetaItem(profile, _coreCtx));
                }
                break;

            case ItemsList.ContentType.INVENTORY:
                foreach (var item in this._coreCtx.items)
                {
                    ItemRef itemRef = Reference.Find<ItemRef>(item.refId);
                    
                    MetaItem.Profile profile;
                    profile = new MetaItem.Profile();
                    profile.itemRef = itemRef;
                    profile.item = item;
                    profile.shopItem = null;
                    result.Add(new MetaItem(profile, _coreCtx));
                }
                break;
        }
        
        return result;
    }

    //log equip and unequip item events
    private void LogGameAnalytics(List<Item> itemsPutsOnBefore, List<Item> itemsPutsOnAfter, string heroRefID)
    {
        //was equiped
        foreach (var item in itemsPutsOnBefore)
        {
            // This is a set difference by list membership. For example, before {A,B} and after
            // {B,C} logs A as unequipped and C as equipped. Items that only move between slots are
            // still present in both lists, so they log nothing.
            if (!itemsPutsOnAfter.Contains(item))
            {
                GameAnalytics.LogFlurry_ITEM_UNEQUIPPED(item.refId, heroRefID);
            }
        }
        //is equipped now
        foreach (var item in itemsPutsOnAfter)
        {
            if (!itemsPutsOnBefore.Contains(item))
            {
                GameAnalytics.LogFlurry_ITEM_EQUIPPED(item.refId, heroRefID);
            }
        }
    }
}
