/*
 * Preloads UI assets for the dungeon: the texture of every loot item the loot resolver reports,
 * the combat UI, the win/lose dialog and, in tutorial mode, the tutorial window and finger
 * prefabs. It finishes at once.
 */
using System.Collections.Generic;

public class DungeonAction_UIPrecaching : GameAction
{
	private DungeonContext _ctx;

    public DungeonAction_UIPrecaching(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        base.Start();
        
        // preload loots
        DungeonLootResolver lootResolver = _ctx.processes.Get<DungeonLootResolver>();
        List<ItemRef> lootItems = lootResolver.GetAllLootItems();
        foreach (ItemRef itemRef in lootItems)
        {
            // Item textures are cached by the path "Items/" plus the reference's texture name.
            Texture2DCache.GetTexture("Items/" + itemRef.texture);
        }

        _ctx.processes.Get<CombatInputResolver>().PrecacheCombatUI();
        GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.uiPath + "WinLoseDialog"));
        
        if(_ctx.app.coreCtx.isTutorial)
        {
	        GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.uiPath + "TutorialWindow"));
	        GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.uiPath + "TutorialFinger"));
	    }

        Finish();
    }
}
