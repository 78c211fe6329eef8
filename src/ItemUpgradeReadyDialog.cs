/*
 * Decides after a win streak whether to point the player to an upgradable equipped item, and shows
 * a dialog for it if so. ShowDialog checks the tutorial flag, a configured streak step and a saved
 * index of the last milestone shown. It then gathers upgradable items equipped across the party
 * and picks one at random from the five with the highest current upgrade. The show button opens
 * the inventory on that hero and slot, either by leaving the map or by switching screens in place.
 * Closing ends in the shared out-animation.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;

public class ItemUpgradeReadyDialog : AbstractDialog
{
    /// <summary>
    /// Pairs an item with the hero who has it equipped, so the show button knows which hero and
    /// slot to open.
    /// </summary>
    private class HeroItem
    {
        public Hero hero;
        public Item item;

        public HeroItem(Hero targetHero, Item targetItem)
        {
            hero = targetHero;
            item = targetItem;
        }
    }

    public SpriteText TitleLabel;
    public SpriteText TitleLabelShadow;
    public SpriteText MessageTopLabel;
    public SpriteText MessageTopLabelShadow;
    public UIButton ShowButton;
    public UIButton CloseButton;
    public UIAnimationCurves CurvesBackgroundIn;
    public UIAnimationCurves CurvesContentIn;
    public SimpleSprite ItemImage;
    public SpriteText ItemLabel;
    public SpriteText ItemLabelShadow;
    public PackedSprite ItemBackground;

    public SpriteText ItemLevel;
    public SpriteText ItemNextLevel;


    /// <summary>
    /// Context passed in at show time. OnShowButtonPressed checks its type to choose how to reach
    /// the inventory.
    /// </summary>
    private Context _ctx;
    private HeroItem _heroItem;

    public static void ShowDialog(App app, Context ctx)
    {
        if (app.coreCtx.isTutorial)
            return;

        // A step of zero or less turns the feature off, and this check also keeps the division
        // below from dividing by zero.
        int winAmountInRowToShowItemUpgradeReadyDialog = app.conf.player.winAmountInRowToShowItemUpgradeReadyDialog;
        if (winAmountInRowToShowItemUpgradeReadyDialog <= 0)
            return;

        // Any current losing streak resets the saved milestone index to 0, so the next win streak
        // can trigger from its first milestone again.
        if (app.coreCtx.analytics.loseAmountInRow > 0)
        {
            app.coreCtx.player.lastItemUpgradeReadyDialogShownIndex = 0;
            app.saveFlags.Set(SaveManager.SaveType.Core);
        }

        // Works out which streak milestone has been reached. With a step of 3, a 7-win streak
        // gives 7 / 3 = 2. The dialog is considered only when this exceeds the saved index, so
        // each milestone counts once until a loss resets it.
        int upgradeIndex = app.coreCtx.analytics.winAmountInRow / winAmountInRowToShowItemUpgradeReadyDialog;
        if ((int)app.coreCtx.player.lastItemUpgradeReadyDialogShownIndex < upgradeIndex)
        {
            // The index is saved before any items are searched, so a milestone with no upgradable
            // item is used up without showing anything.
            app.coreCtx.player.lastItemUpgradeReadyDialogShownIndex = upgradeIndex;
            app.saveFlags.Set(SaveManager.SaveType.Core);

            List<HeroItem> heroItems = new List<HeroItem>();
            List<Hero> heroes = app.coreCtx.heroesInParty.Get();
            foreach (Hero hero in heroes)
            {
                Dictionary<ItemSlot, Item>.ValueCollection items = hero.EquipedItems(app.coreCtx).Values;
                foreach (Item item in items)
                {
                    if (item.isUpgradable())
                    {
                        int upgradeLevel = ItemView.GetAvailableUpgradeLevel(item, app);
                        // An item qualifies only when its reachable upgrade level is higher than
                        // its current upgrade.
                        if (upgradeLevel > item.upgrade)
                        {
                            heroItems.Add(new HeroItem(hero, item));
                        }
                    }
                }
            }

            if (heroItems.Count > 0)
            {
                // Sorts candidates by current upgrade, highest first. The random pick then draws
                // from the first five at most. With 8 candidates, Random.Range(0, 5) returns an
                // index from 0 to 4, because the integer upper bound is exclusive.
                heroItems.Sort((HeroItem a, HeroItem b) => ((int)b.item.upgrade - (int)a.item.upgrade));
                int maxToShowRandom = Mathf.Min(heroItems.Count, 5); // max 5 items
                HeroItem targetItem = heroItems[UnityEngine.Random.Range(0, maxToShowRandom)];

                ItemUpgradeReadyDialog dlg = AbstractDialog.ShowDialog(app, "ItemUpgradeReadyDialog") as ItemUpgradeReadyDialog;
                dlg.Initialize(ctx, targetItem);
            }
        }
    }

    protected override string GetPrefabName()
    {
        return "ItemUpgradeReadyDialog";
    }

    private void Initialize(Context ctx, HeroItem heroItem)
    {
        _ctx = ctx;
        _heroItem = heroItem;
        ItemRef itemRef = heroItem.item.GetReference();

        MessageTopLabel.Text = Strings.GetString("IDS_ITEM_UPGRADE_READY_DIALOG_MESSAGE_TOP");
        TitleLabel.Text = Strings.GetString("IDS_ITEM_UPGRADE_READY_DIALOG_TITLE");
        ShowButton.Text = Strings.GetString("IDS_ITEM_UPGRADE_READY_DIALOG_OK");

        MessageTopLabelShadow.Text = MessageTopLabel.Text;
        TitleLabelShadow.Text = TitleLabel.Text;

        ShowButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnShowButtonPressed;
        CloseButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnCloseButtonPressed;

        // Builds the texture path from the item's texture name. If loading returns null, the image
        // keeps whatever the prefab had.
        string atlasName = App.uiTexturesPath + "Items/" + itemRef.texture;
        Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(atlasName);
        if (texture != null)
        {
            ItemImage.SetTexture(texture);
            // Uses the whole loaded texture as the sprite area.
            ItemImage.SetUVs(new Rect(0, 0, 1, 1));
        }

        ItemProperties properties = new ItemProperties(itemRef);
        ItemLabel.Text = properties.GetFullItemNameLocalized(false);
        ItemLabelShadow.Text = ItemLabel.Text;

        ItemLevel.Text = _heroItem.item.upgrade.ToString();
        // The next level shown is always the current upgrade + 1, however many levels are actually
        // available.
        ItemNextLevel.Text = ((int)_heroItem.item.upgrade + 1).ToString();
        // The rarity enum value indexes the configured colour table, so that table needs an entry
        // for every rarity value used.
        ItemBackground.Color = _app.conf.shopConfig.rarityItemsColours[(int)itemRef.rarity];

        StartAnimationIn();
    }

    private void OnShowButtonPressed()
    {
        // Looks up the GUI slot mapped to the item's slot, taking the first match. If no mapping
        // matches, NONE is passed on.
        ItemSlotGUI guiSlot = ItemSlotGUI.NONE;
        Dictionary<ItemSlotGUI, ItemSlot> map = _heroItem.hero.GetHeroRef().guiSlotToSlotMap;
        foreach (KeyValuePair<ItemSlotGUI, ItemSlot> val in map)
        {
            if (val.Value == _heroItem.item.slot)
            {
                guiSlot = val.Key;
                break;
            }
        }

        // From the map, a startup profile carries the hero id, the screen and the slot to the UI
        // switch, and the dialog closes at once without the out-animation. In the other branch the
        // inventory is switched to only when needed, the hero and slot are selected, and the
        // dialog animates out.
        if (_ctx is MapContext)
        {
            UIContextStartUpProfile startupProfile = new UIContextStartUpProfile();
            startupProfile.currentClassHeroId = _heroItem.hero.GetHeroRef().id;
            startupProfile.screenNameToStart = "Inventory";
            startupProfile.currentInventorySlot = guiSlot;

            _app.SwitchToUIScreenFromMap(startupProfile);
            CloseDialog();
        }
        else
        {
            if (_app.uiCtx.currentScreen.Name() != "Inventory")
            {
                _app.uiCtx.SwitchScreenTo("Inventory");
            }
            _app.uiCtx.currentHero = _heroItem.hero;
            InventoryScreen inventory = _app.uiCtx.GetScreen("Inventory") as InventoryScreen;
            inventory.TerminatHeroesListShowing();
            inventory.EnableGUISlot(guiSlot);
            StartAnimationOut();
        }
    }

    private void OnCloseButtonPressed()
    {
        StartAnimationOut();
    }

    private void StartAnimationIn()
    {
        CurvesBackgroundIn.CollectElements();
        CurvesContentIn.CollectElements();
        CurvesBackgroundIn.SetRelativeTime(0.0f);
        CurvesContentIn.SetRelativeTime(0.0f);

        ActionSequence sequence = new ActionSequence();
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = true));
        sequence.Add(new Action_RealtimeCurves(CurvesBackgroundIn));
        sequence.Add(new Action_RealtimeCurves(CurvesContentIn));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = false));
        sequence.Start();
    }

    private void StartAnimationOut()
    {
        ActionSequence sequence = new ActionSequence();
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = true));
        sequence.Add(new ActionAccord(
                         new ActionSequence(new Action_RealtimeDelay(_app, 0.25f), // wait until content appear
                                            new Action_RealtimeCurves(CurvesBackgroundIn, -1)),
                         new Action_RealtimeCurves(CurvesContentIn, -1)));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => UIManager.instance.blockInput = false));
        sequence.Add(new Action_CallCompleteOnTerminate(
                         () => CloseDialog()));
        sequence.Start();
    }
}
