/*
 * Ends treasure hunting: it removes all loot left uncollected, locks transition input again and
 * finishes at once.
 */
using UnityEngine;

public class DungeonAction_DeactivateTreasureHunting : GameAction
{
    DungeonContext ctx;

    public DungeonAction_DeactivateTreasureHunting(DungeonContext ctx, TransitionStage transition, DungeonCorridor corridor)
    {
        this.ctx = ctx;
    }

    public override void Start()
    {
        base.Start();
        ctx.processes.Get<DungeonLootResolver>().RemoveAllLostLoot();
        ctx.processes.Get<TransitionInputResolver>().LockInput();
        Finish();
    }
}
