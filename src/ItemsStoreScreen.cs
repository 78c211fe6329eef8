/*
 * The store variant of the items screen loads the ItemsStoreScreen prefab and sets up its GUI with
 * STORE content, using the UI context as the shop config provider. It shows the featured plate
 * after the base start-up and hides it after the base shutdown.
 */
using UnityEngine;

public class ItemsStoreScreen : UIItemsScreen
{
    public ItemsStoreScreen(UIContext context)
        : base(context)
    { }

    override public void Init(Transform uiCamera)
    {
        base.Init(uiCamera);
        this._screenGui.Init(_context.app.coreCtx, _context, ItemsList.ContentType.STORE);
    }

    override public void StartUp()
    {
        base.StartUp();
        this._screenGui.Show();
        
        PlayHavenHandler.Handle_StoreLaunch();
    }

    override public void Shutdown()
    {
        base.Shutdown();
        this._screenGui.Hide();
    }

    override protected string PrefabName()
    {
        return "ItemsStoreScreen";
    }

    public override string Name()
    {
        return "Store";
    }

    override protected string GetLocalizationName()
    {
        return Zenmetor.Localization.Strings.GetString("Store");
    }
}
