/*
 * Builds and drives a scrolling two-row grid of hero cards. UpdateContent creates one
 * HeroesGridItem per hero that is either listed in the shop's heroes group or already owned. It
 * splits the items into a non-owned row and an owned row, balances the rows and lays them out
 * column by column in Grid. Each cell's GUI events are wired to this grid's events so one listener
 * sees every card's input. Update then ticks every item's timers each frame and opens one training
 * level-up dialog at a time. UpdateContent must run before Update, because it supplies ctx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroesGrid : MonoBehaviour
{
    /// <summary>
    /// The cells raise the assign, dismiss, hire, train, speed-up, spend-points and portrait-click
    /// events. This grid raises OnHeroTrainFinished, OnHeroLevelUpCollect and
    /// OnHeroAddBonusSkillPoint itself from the level-up dialog flow.
    /// </summary>
    public event Action<HeroesGridItem> OnHeroAssignAttempt;

    public event Action<HeroesGridItem> OnHeroDismissAttempt;

    public event Action<HeroesGridItem> OnHeroHireAttempt;

    public event Action<HeroesGridItem> OnHeroTrainAttempt;

    public event Action<HeroesGridItem> OnHeroTrainSpeedUpAttempt;

    public event Action<HeroesGridItem> OnHeroTrainFinished;

    public event Action<HeroesGridItem> OnHeroLevelUpCollect;

    public event Action<HeroesGridItem> OnHeroNonContextClick;

    public event Action<HeroesGridItem> OnHeroSpendPointsAttempt;

    public event Action<HeroesGridItem> OnHeroAddBonusSkillPoint;

    public UIScrollList Grid;

    private CoreContext ctx;
    private IShopConfigProvider shopConfig;
    /// <summary>
    /// Holding parent for cell GUIs while the scroll list is rebuilt; Awake creates it as a child
    /// of this object.
    /// </summary>
    private GameObject itemsCache;
    /// <summary>
    /// Filler for the last column when row 1 is one cell shorter. It is created lazily once and is
    /// not part of Items.
    /// </summary>
    private HeroesGridItem emptyGridCell;
    /// <summary>
    /// True while a level-up dialog opened by this grid is showing, so only one such dialog is
    /// opened at a time.
    /// </summary>
    private bool trainCompleteActive;

    /// <summary>
    /// Every cell created so far. UpdateContent only appends, so cells persist and are reused
    /// across refreshes.
    /// </summary>
    public List<HeroesGridItem> Items { get; private set; }

    private void Awake()
    {
        Items = new List<HeroesGridItem>();

        itemsCache = new GameObject("_ItemsCache");
        itemsCache.transform.parent = transform;
    }

    /// <summary>
    /// Can be called repeatedly: HeroRef2Item skips heroes that already have a cell, so a refresh
    /// only adds new heroes and then re-lays out all cells.
    /// </summary>
    public void UpdateContent(CoreContext ctx, IShopConfigProvider shopConfig)
    {
        this.ctx = ctx;
        this.shopConfig = shopConfig;

        var heroesFromDb = Reference.GetList<ClassHeroRef>();
        foreach (ClassHeroRef heroRef in heroesFromDb)
        {
            // A hero gets a cell if the shop lists it or the player owns a hero with that ref id.
            if (HeroAvaiableInStore(heroRef) || ctx.heroes.Get().Exists(i => i.refId == heroRef.id))
            {
                if (HeroRef2Item(heroRef) == null)
                {
                    var cell = new HeroesGridItem(new HeroesGridItem.Profile
                    {
                        grid = Grid,
                        ctx = ctx,
                        heroRef = heroRef,
                        parent = transform,
                        shopConfig = shopConfig
                    });

                    // subscribe cell input events to deliver them up the tree
                    cell.gui.OnHeroAssignAttempt += OnHeroAssignAttempt;
                    // Inside this class an event name means its backing delegate, so each +=
                    // copies the grid's handlers as they stand at this moment. Listeners must
                    // therefore be attached to the grid before the cell is created if they are to
                    // receive that cell's input.
                    cell.gui.OnHeroDismissAttempt += OnHeroDismissAttempt;
                    cell.gui.OnHeroHireAttempt += OnHeroHireAttempt;
                    cell.gui.OnHeroTrainAttempt += OnHeroTrainAttempt;
                    cell.gui.OnHeroTrainSpeedUpAttempt += OnHeroTrainSpeedUpAttempt;
                    cell.gui.OnHeroSpendPointsClick += OnHeroSpendPointsAttempt;
                    cell.gui.OnHeroNonContextPortraitClick += OnHeroNonContextClick;

                    Items.Add(cell);
                }
            }
        }

        foreach (var cell in Items)
        {
            // Every cell's state flags are refreshed before the owned/non-owned split below reads
            // them.
            cell.UpdateState();
        }

        // sort by shop index to populate a normalized pack of 2 lists
        List<HeroesGridItem> nonOwnedHeroes =
            Items.FindAll(i => !i.state.Has(HeroesGridItem.State.OWNED_BY_PLAYER)).ToList();
        // Sorts ascending by absolute shop index, so indices -3, 1, 2 end up ordered 1, 2, -3.
        nonOwnedHeroes.Sort((i, j) => Math.Sign(Math.Abs(i.shopIndex) - Math.Abs(j.shopIndex)));

        List<HeroesGridItem> ownedHeroes = Items.FindAll(i => i.state.Has(HeroesGridItem.State.OWNED_BY_PLAYER)).ToList();
        ownedHeroes.Sort((i, j) => Math.Sign(Math.Abs(i.shopIndex) - Math.Abs(j.shopIndex)));

        // Before balancing, row 0 holds the non-owned heroes and row 1 the owned ones.
        List<HeroesGridItem>[] heroRows = {new List<HeroesGridItem>(), new List<HeroesGridItem>()};
        heroRows[0].AddCollection(nonOwnedHeroes);
        heroRows[1].AddCollection(ownedHeroes);

        // if either row contains more than 1 cell compared to the other - move some cells to align
        if (Math.Abs(heroRows[0].Count - heroRows[1].Count) > 1)
        {
            // Half the difference moves from the end of the longer row to the end of the shorter
            // one, leaving a difference of at most one. For example, rows of 7 and 2 give qty 2,
            // leaving rows of 5 and 4.
            int qty = (Mathf.Abs(heroRows[0].Count - heroRows[1].Count)) / 2;
            int bussyRowIndex = heroRows[0].Count > heroRows[1].Count ? 0 : 1;
            int freeRowIndex = 1 - bussyRowIndex;

            heroRows[freeRowIndex].AddCollection(heroRows[bussyRowIndex].GetRange(heroRows[bussyRowIndex].Count - qty, qty));
            heroRows[bussyRowIndex].RemoveRange(heroRows[bussyRowIndex].Count - qty, qty);
        }

        // first row must overhang bottom row with one element at the end
        if (heroRows[0].Count < heroRows[1].Count)
        {
            // Afterwards row 0 has as many cells as row 1 or exactly one more, and the layout
            // relies on this. For example, 1 non-owned and 4 owned heroes become 2 and 3 above,
            // then 3 and 2 here.
            heroRows[0].Add(heroRows[1][heroRows[1].Count - 1]);
            heroRows[1].RemoveAt(heroRows[1].Count - 1);
        }

        FillGridContentUsingNormalizedRows(heroRows);
    }

    private bool HeroAvaiableInStore(ClassHeroRef heroRef)
    {
        return shopConfig.shopConfig.FindGroup("heroes").itemRefs.Exists(i => i.id == heroRef.id + "_ref");
    }

    /// <summary>
    /// Expects rows[0].Count to equal rows[1].Count or to exceed it by one. One column is built per
    /// row-0 cell, and a missing row-1 cell is filled with emptyGridCell.
    /// </summary>
    private void FillGridContentUsingNormalizedRows(List<HeroesGridItem>[] rows)
    {
        // setting parent of all hero grid items to cache gameobject (invisible)
        foreach (HeroesGridItem item in Items)
        {
            item.gui.transform.parent = itemsCache.transform;
        }

        if (emptyGridCell != null)
        {
            emptyGridCell.gui.transform.parent = itemsCache.transform;
        }

        // The cells were moved to itemsCache above, so they are no longer under the old column
        // containers when the list is cleared.
        Grid.ClearList(true);

        var count = rows[0].Count;
        for (var idx = 0; idx < count; idx++)
        {
            // Each column is a list item container holding a HeroesGridColumn with two cells, all
            // on the UI layer.
            var scrolListItem = new GameObject("columnContainer").AddComponent<UIListItemContainer>();
            scrolListItem.gameObject.layer = UIContext.UI_LAYER_ID;

            var heroColumn = new GameObject("column").AddComponent<HeroesGridColumn>();
            heroColumn.gameObject.layer = UIContext.UI_LAYER_ID;
            heroColumn.transform.parent = scrolListItem.transform;
            heroColumn.transform.localPosition = Vector3.zero;

            if (idx < rows[1].Count)
            {
                // The row-1 cell is added before the row-0 cell. columnIndexInScrollist records
                // the column for ScrollToSpecifiedHero.
                heroColumn.AddItem(rows[1][idx].gui);
                rows[1][idx].columnIndexInScrollist = idx;
            }
            else
            {
                if (emptyGridCell == null)
                {
                    // Its profile has no heroRef. Like the real cells, it is parented back to
                    // itemsCache on each rebuild.
                    emptyGridCell = new HeroesGridItem(new HeroesGridItem.Profile
                    {
                        grid = Grid,
                        ctx = ctx,
                        parent = transform,
                        shopConfig = shopConfig
                    });
                }

                heroColumn.AddItem(emptyGridCell.gui); // 1 row could be 1 element shorter as uneven
            }

            heroColumn.AddItem(rows[0][idx].gui);
            rows[0][idx].columnIndexInScrollist = idx;

            scrolListItem.ScanChildren();
            Grid.InsertItem(scrolListItem, idx);
        }

        Grid.RepositionItems();

        var gridRealWidth = RewardItemsScrollList.TotalScrollListWidth(Grid); // heroes grid width
        // The viewable width is capped at the screen width, so a short grid uses only its own
        // width.
        Grid.viewableArea.x = Mathf.Min(UIScreen.GetEZWidth(), gridRealWidth);

        // The camera update runs two frames later through an ActionSequence, after this method has
        // returned.
        new ActionSequence(new ActionWait1Frame(), new ActionWait1Frame(), new ActionCall(() => Grid.UpdateCamera())).Start();
    }

    /// <summary>
    /// Returns null when no cell exists for this ref; UpdateContent relies on that to avoid
    /// duplicate cells.
    /// </summary>
    public HeroesGridItem HeroRef2Item(ClassHeroRef hero)
    {
        return Items.FirstOrDefault(i => i.heroRef == hero);
    }

    /// <summary>
    /// Flashes every owned hero that is not assigned to the party.
    /// </summary>
    public void HightlightAllSlackingHeroes()
    {
        foreach (var item in Items)
        {
            if (item.state.Has(HeroesGridItem.State.OWNED_BY_PLAYER)
                && !item.state.Has(HeroesGridItem.State.ASSIGNED_TO_PARTY))
                item.gui.Flash();
        }
    }

    public void HightlightSpecifiedHero(Hero heroInSlot)
    {
        // First throws InvalidOperationException if no cell holds this hero; FindItem is the
        // lookup that returns null instead.
        var item = Items.First(i => i.hero == heroInSlot);
        item.gui.Flash();
    }

    public void ScrollToSpecifiedHero(Hero heroInSlot)
    {
        var item = Items.First(i => i.hero == heroInSlot);
        // Scrolls to the column recorded during the last layout. Like the highlight, this throws
        // if the hero has no cell.
        int index = item.columnIndexInScrollist;
        Grid.ScrollToItem(index, 0.75f);
    }

    public HeroesGridItem FindItem(Hero hero)
    {
        return Items.FirstOrDefault(i => i.hero == hero);
    }

    public void Update()
    {
        // Nothing is ticked while the app is loading.
        if (ctx.app.loadingNow) {
            return;
        }

        foreach (var item in Items)
        {
            item.UpdateTimeDependenceState();
            CheckHeroTrainingComplete(item);
        }

        // The party level-up is attempted every frame, gated only by an empty dialog queue and a
        // running time scale.
        CheckPartyLevelUp();
    }

    private void CheckHeroTrainingComplete(HeroesGridItem item)
    {
        // Only one level-up dialog at a time. Cells without a hero, such as non-owned heroes or
        // the filler, are skipped.
        if (trainCompleteActive || item.hero == null)
            return;

        // Waits while any dialog is queued or the game is paused with timeScale 0.
        if (!ctx.app.dialogsQueue.IsEmpty() || Time.timeScale == 0f)
            return;

        if (item.trainingStateCalculator.GetState() == HeroTrainingState.State.TRAINING_COMPLETE)
        {
            var dialog = HeroLevelUpDialog.ShowDialog(ctx.app, item.hero);
            // The flag is set right after showing the dialog, so later items in this same Update
            // loop are skipped until DialogClosed clears it.
            trainCompleteActive = true;
            
            LangUtils.InvokeEvent(OnHeroTrainFinished, item);

            // The dialog's buttons are re-raised as grid events carrying this item.
            dialog.OnAddPointButtonTap += () => LangUtils.InvokeEvent(OnHeroAddBonusSkillPoint, item);
            dialog.OnCollectButtonTap += () => LangUtils.InvokeEvent(OnHeroLevelUpCollect, item);
            // Closing the dialog re-enables training checks and immediately tries the party
            // level-up dialog.
            dialog.DialogClosed += () =>
            {
                trainCompleteActive = false;
                CheckPartyLevelUp();
            };
        }
    }

    /// <summary>
    /// Uses the same guard as the training check; PartyLevelUpDialog.ShowDialog decides what is
    /// shown.
    /// </summary>
    private void CheckPartyLevelUp()
    {
        if (!ctx.app.dialogsQueue.IsEmpty() || Time.timeScale == 0f)
            return;
        
        PartyLevelUpDialog.ShowDialog(ctx.app);
    }
}
