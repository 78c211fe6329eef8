/*
 * Preloads what a hero needs on screen: its model, extra item models, its items' projectile
 * effects, its ability effects and its portrait. Start walks every hero in the current party. In
 * the tutorial's first and fourth dungeon stages it also builds a throwaway hero from the tutorial
 * configuration, so the rescued hero or the boss-fight hero is cached too. It ends by caching the
 * monster health bar and finishes in the same call.
 */
using System.Collections.Generic;

public class DungeonAction_HeroesPrecaching : GameAction
{
	private DungeonContext _ctx;

    public DungeonAction_HeroesPrecaching(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    private void PreCacheHero(Hero h, List<Item> items)
    {
        // The hero's class reference drives both the model name, resolved through the actor
        // spawner, and the portrait texture used at the end.
        var r = Reference.Get<ClassHeroRef>(h.refId);
        var modelName = _ctx.processes.Get<ActorsSpawner>().GetModelPrefabName(r);
        ActorViewHelper.PrecacheActorPrefab(AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + modelName));

        var extraModels = ActorViewHelper.GetExtraModels(items);
        foreach (var extraModelData in extraModels)
        {
            var path = App.dungeonHeroesItemsPath + extraModelData.prefabName;
            var p = AssetBundlesUtils.LoadPrefab(path);
            // Extra model prefabs that fail to load are skipped instead of being passed to the
            // cache.
            if (p != null)
            {
                GameObjectCache.PrecacheGameObject(p);
            }
        }

        items.ForEach(i =>
        {
            // Find rather than Get: items with no projectile reference yield null and are skipped,
            // as are effect prefabs that fail to load.
            var itemRef = Reference.Find<ProjectileItemRef>(i.refId);
            if(itemRef != null)
            {
                var itemFxPrefab = DungeonUtils.LoadFXPrefab(itemRef.projectileFx);
                if (null != itemFxPrefab)
                {
                    GameObjectCache.PrecacheGameObject(itemFxPrefab);
                }
            }
        });

        ActorViewHelper.PrecacheFXs(r, extraModels, h.abilities_v2);
        GameObjectCache.PrecacheGameObject(
            AssetBundlesUtils.LoadPrefab(App.uiPath + "HeroesPortraits/HeroPortrait" + r.texturePortrait)
        );
    }
    
    private void PreCacheHero(Hero h)
    {
	    // When no item list is given, the hero's items with defaults filled in are taken from the
	    // core context.
	    PreCacheHero(h, ActorViewHelper.GetItemsWithDefaults(h.refId, _ctx.app.coreCtx));
    }

    public override void Start()
    {
        base.Start();
        
        var heroes = _ctx.app.coreCtx.heroesInParty.Get();
        heroes.ForEach(h =>
        {
            PreCacheHero(h);
        });
        if (_ctx.app.coreCtx.isTutorial)
        {
	        if (_ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_1_DUNGEON)
	        {
                var h = new Hero();
                h.Configure(_ctx.app.coreCtx.tutorial.GetCfg().heroForRescue);
                PreCacheHero(h);
                GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(_ctx.app.conf.tutorial.meteorFxId), 4);
            }
	        else if (_ctx.app.coreCtx.tutorial.stage == Tutorial.Stage.STAGE_4_DUNGEON)
	        {
                var h = new Hero();
                h.Configure(_ctx.app.coreCtx.tutorial.GetCfg().heroForBossCombat);
                PreCacheHero(h);
            }
        }

        GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.dungeonPath + HealthBar.PrefabNameByType(HealthBar.Type.MONSTER)));

        Finish();
    }
}
