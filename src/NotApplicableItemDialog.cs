/*
 * Lists the hero classes that can use an item, one scroll row per class. Each row lets the player
 * hire a hero who is missing or equip the item on one already owned. Initialize builds the rows
 * and narrows the scroll view to fit them. Row events come back to the buy and equip handlers,
 * which move to another screen and then close through the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;

public class NotApplicableItemDialog : AbstractClosableButtonsDialog
{
    public SpriteText titleText;
    public SpriteText messageText;
    public UIScrollList heroesScroll;
    public UIButton backButton;

    private Item _item;

    protected override string GetPrefabName()
    {
        return "NotApplicableItemDialog";
    }

    public static NotApplicableItemDialog ShowDialog(CoreContext ctx, Item item)
    {
        var dlg = ShowDialog(ctx.app, "NotApplicableItemDialog") as NotApplicableItemDialog;
        dlg.Initialize(ctx, item);
        return dlg;
    }

    private void Initialize(CoreContext ctx, Item item)
    {
        backButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnBackButtonPressed;

        List<ClassHeroRef> heroesRefs = item.GetAllApplyableHeroesRefs(ctx);
        List<Hero> heroes = ctx.heroes.Get();

        _item = item;

        foreach (ClassHeroRef heroRef in heroesRefs)
        {
            // Find returns null when no owned hero has this class id. The row then shows a hire
            // button instead of equip.
            Hero hero = heroes.Find(a => a.GetHeroRef().id == heroRef.id);
            GameObject dialogItemPrefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Dialogs/NotApplicableItemDialogItem");
            NotApplicableItemDialogItem dialogItem = dialogItemPrefab.GetComponent<NotApplicableItemDialogItem>();
            dialogItem.Initialize(ctx.app, heroesScroll);
            dialogItem.SetContent(heroRef, hero);
            dialogItem.OnBuyPressed += OnBuyHeroPressed;
            dialogItem.OnEquipPressed += OnEquipHeroPressed;
            heroesScroll.AddItem(dialogItemPrefab);
        }

        // Shrinks the viewable width to the total width of the rows when they are narrower. It
        // never widens the view.
        float width = RewardItemsScrollList.TotalScrollListWidth(heroesScroll);
        heroesScroll.viewableArea.x = Mathf.Min(heroesScroll.viewableArea.x, width);
        heroesScroll.UpdateCamera();

        // The message pattern takes the item's colour code as its first argument and its localized
        // full name as its second.
        messageText.Text = string.Format(Strings.GetString("IDS_NOT_APPLICABLE_ITEM_DIALOG_MESSAGE"),
            item.GetEZColorCode(_app),
            new ItemProperties(item, ctx).GetFullItemNameLocalized(false));
        titleText.Text = Strings.GetString("IDS_NOT_APPLICABLE_ITEM_DIALOG_TITLE");
        backButton.Text = Strings.GetString("IDS_NOT_APPLICABLE_ITEM_DIALOG_OK");
    }

    private void OnBuyHeroPressed(NotApplicableItemDialogItem item)
    {
        _app.uiCtx.SwitchScreenTo("Packs");
        HeroPackScreen screen = _app.uiCtx.GetScreen("Packs") as HeroPackScreen;
        // Opens the hero pack screen on the class of the pressed row.
        screen.SetCurrentHero(item.GetClassRef().id);
        base.Handle_CloseButton();
    }

    private void OnEquipHeroPressed(NotApplicableItemDialogItem item)
    {
        // Equips the stored item on that row's hero, opens the inventory with that hero selected,
        // and marks core data for saving.
        item.GetHero().EquipItem(_item, _app.coreCtx);
        _app.uiCtx.SwitchScreenTo("Inventory");
        _app.uiCtx.currentHero = item.GetHero();
        _app.saveFlags.Set(SaveManager.SaveType.Core);
        base.Handle_CloseButton();
    }

    private void OnBackButtonPressed()
    {
        base.Handle_CloseButton();
    }
}
