
/// <summary>
/// Warms the game-object cache with the effect and loot prefabs used during combat, so they need
/// not be loaded when first shown. All of it runs inside one Start call, which finishes
/// immediately; the startup sequence places a one-frame wait after this action.
/// </summary>
public class DungeonAction_FXPrecaching : GameAction
{
	private DungeonContext _ctx;

    public DungeonAction_FXPrecaching(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        base.Start();
        
        // Most effect names come from the app's global effects configuration; three are fixed
        // names passed straight to the loader.
        var config = _ctx.app.conf;
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.fearEffectName));
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.stunEffectName));
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab("b_charge"));
        // Where a second argument is given (4, 3, 2, 15, 5) it is passed to the cache along with
        // the prefab; the other calls use the cache's one-argument overload.
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab("b_decay"), 4);
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab("b_decay_hero"), 2);
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.turnToEvilEffectName));
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.tauntEffectName), 3);
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.selectionCombatLineEffectName), 2);
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.selectionCombatEffectName), 2);
        // Loot prefabs are fetched per loot type from the loot resolver, which the startup
        // sequence initializes with InitLootForCombats before this action runs.
        GameObjectCache.PrecacheGameObject(_ctx.processes.Get<DungeonLootResolver>().GetLootPrefab((DungeonLoot.LootType.SOFT)), 15);
        GameObjectCache.PrecacheGameObject(_ctx.processes.Get<DungeonLootResolver>().GetLootPrefab((DungeonLoot.LootType.HARD)));
        GameObjectCache.PrecacheGameObject(_ctx.processes.Get<DungeonLootResolver>().GetLootPrefab((DungeonLoot.LootType.CURRENCY)), 5);
        GameObjectCache.PrecacheGameObject(_ctx.processes.Get<DungeonLootResolver>().GetLootPrefab((DungeonLoot.LootType.ITEM)), 2);
        GameObjectCache.PrecacheGameObject(_ctx.processes.Get<DungeonLootResolver>().GetLootPrefab((DungeonLoot.LootType.EPIC_ITEM)), 2);
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.resurrectEffectName));
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(config.globalEffects.resurrectOneEffectName));

        Finish();
    }
}
