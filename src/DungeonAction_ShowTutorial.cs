/*
 * Shows the tutorial screen and keeps the action running until that screen raises
 * TutorialFinished. The close handler clears the dungeon popup flag, requests a core save and
 * finishes. Release unsubscribes and calls GameObjectCache.Reset for the prefab.
 */
using UnityEngine;

public class DungeonAction_ShowTutorial : GameAction
{
    DungeonContext ctx;
    GameObject _tutorialWnd;
    GameObject _prefab;

    public DungeonAction_ShowTutorial(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    public override void Start()
    {
        base.Start();

        _prefab = AssetBundlesUtils.LoadPrefab(App.uiPath + "TutorialScreen");
        _tutorialWnd = GameObjectCache.Instantiate(_prefab);
        _tutorialWnd.GetComponent<TutorialScreen>().TutorialFinished += Handle_Close;
    }

    private void Handle_Close()
    {      
        // The flag is cleared only when a tutorial still exists.
        if( ctx.app.coreCtx.tutorial != null )
            ctx.app.coreCtx.tutorial.showDungeonPopup = false;

        ctx.app.saveFlags.Set(SaveManager.SaveType.Core);
        Finish();
    }

    protected override void Release()
    {
        if (_tutorialWnd != null)
        {
            _tutorialWnd.GetComponent<TutorialScreen>().TutorialFinished -= Handle_Close;
            GameObjectCache.Reset(_prefab);
            _tutorialWnd = null;
        }
        base.Release();
    }
}
