/// <summary>
/// Connects the HeroesGridScreen prefab's HeroesGridGUI to the UIScreen lifecycle. Init passes the
/// app's core context, with the UI context as the shop config provider, into the GUI. Each StartUp
/// refreshes the GUI's content and notifies PlayHavenHandler. The back button returns to the map.
/// The link buttons are every screen name except this screen's "Heroes". The party ribbon's
/// PackedSprite is returned as the special sprite.
/// </summary>
public class HeroesGridScreen : UIScreen
{
    private enum TutorialState
    {
        HighlightHireButton,
        HighlightBackButton,
        Finished
    }

    public HeroesGridScreen(UIContext context) : base(context)
    {
    }

    public HeroesGridGUI gui
    {
        get
        {
            return _screenPrefab.GetComponent<HeroesGridGUI>();
        }
    }

    public override void Init(UnityEngine.Transform uiCamera)
    {
        base.Init(uiCamera);
        gui.SetContent(_context.app.coreCtx, _context);
    }

    public override void StartUp()
    {
        base.StartUp();
        gui.UpdateContent();

        PlayHavenHandler.Handle_HeroGridLaunch();
    }

    public override void Shutdown()
    {
        base.Shutdown();
    }

    protected override string PrefabName()
    {
        return "HeroesGridScreen";
    }

    public override string Name()
    {
        return "Heroes";
    }

    protected override string GetLocalizationName()
    {
        return Zenmetor.Localization.Strings.GetString("Heroes");
    }

    public override void OnBackButtonPressed()
    {
        _context.app.SwitchToMapFromUI();
    }

    public override System.Collections.Generic.IList<string> LinkButtons()
    {
        System.Collections.Generic.List<string> buttons = new System.Collections.Generic.List<string>();

        foreach (string screenName in UIScreen.screensNames)
        {
            if (screenName != Name())
            {
                buttons.Add(screenName);
            }
        }

        return buttons;
    }

    public override SpriteRoot specialSprite()
    {
        return gui.partyRibbon.GetComponent<PackedSprite>();
    }

    protected override void SetCurrentHero(Hero hero)
    {
    }
}
