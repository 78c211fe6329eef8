/*
 * Base for item screens that host an ItemsScreenGui. All initialised instances are kept in a
 * static list, so when one shuts down it passes its selected slot to the others, which apply it on
 * their next start-up. On start-up, if no hero is set and the heroes list has not yet been rolled
 * out in this UI context, a delayed action opens it once.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIItemsScreen : UIScreen
{
    private static List<UIItemsScreen> itemsScreens = new List<UIItemsScreen>();

    protected ItemsScreenGui _screenGui;
    private GameAction showHeroesListAction;
    /// <summary>
    /// Slot to select on the next StartUp; other item screens set it when they shut down.
    /// </summary>
    private ItemSlotGUI _onEnableGuiSlot = ItemSlotGUI.NONE;

    public UIItemsScreen(UIContext context)
        : base(context)
    { }

    public override void Init(Transform uiCamera)
    {
        base.Init(uiCamera);
        itemsScreens.Add(this);
        this._screenGui = this._screenPrefab.GetComponent<ItemsScreenGui>();
    }

    public override void Destroy()
    {
        base.Destroy();
        itemsScreens.Remove(this);
        this._screenGui = null;
        if (showHeroesListAction != null)
        {
            showHeroesListAction.Terminate();
            showHeroesListAction = null;
        }
    }

    public override void StartUp()
    {
        base.StartUp();
        this._screenGui.UpdateContent();
        // Applied after UpdateContent, so the highlight and scroll act on the rebuilt panels.
        this._screenGui.selectedGuiSlot = _onEnableGuiSlot;

        if (this._screenGui.hero == null && showHeroesListAction == null 
            && _context.heroesListBeenRolled == false)
        {
            // The last step clears the field, so a finished sequence is never terminated later and
            // a later StartUp can create a new one.
            showHeroesListAction = new ActionSequence(
                new ActionDelay(500),
                new ActionCall(() => _context.sharedBackground.heroesButton.showHeroesList = true),
                new ActionCall(() => _context.heroesListBeenRolled = true),
                new ActionCall(() => showHeroesListAction = null));
            showHeroesListAction.Start();
        }
    }

    public override void Shutdown()
    {
        base.Shutdown();
        foreach (UIItemsScreen screen in itemsScreens)
        {
            if (screen != this)
            {
                // Only the other screens receive the slot; this screen keeps its own
                // _onEnableGuiSlot.
                screen.SetSelectedGuiSlot(_screenGui.selectedGuiSlot);
            }
        }
        if (showHeroesListAction != null)
        {
            showHeroesListAction.Terminate();
            showHeroesListAction = null;
        }
    }

    public override void OnBackButtonPressed()
    {
        if (_context.backToMap)
        {
            _context.backToMap = false;
            _context.app.SwitchToMapFromUI();
        }
        else
        {
            _context.SwitchScreenTo("Heroes");
        }
    }

     protected override void SetCurrentHero(Hero hero)
    {
        // This goes through the GUI's hero setter, which rebuilds both panels.
        _screenGui.hero = hero;
    }

    public void TerminatHeroesListShowing()
    {
        if (showHeroesListAction != null)
        {
            showHeroesListAction.Terminate();
            showHeroesListAction = null;
        }
        _context.sharedBackground.heroesButton.showHeroesList = false;
    }

    public virtual void SetSelectedGuiSlot(ItemSlotGUI guiSlot)
    {
        _onEnableGuiSlot = guiSlot;
    }

    public void EnableGUISlot(ItemSlotGUI guiSlot)
    {
        _screenGui.selectedGuiSlot = guiSlot;
    }
}
