/*
 * Handles a tap on a treasure token: it plays the loot sound, asks the loot resolver to claim the
 * token's loot while ignoring the result, and finishes immediately.
 */
using UnityEngine;

public class DungeonAction_HandleTreasureTokenTap : GameAction
{
    DungeonContext ctx;
    Token token;

    public DungeonAction_HandleTreasureTokenTap(DungeonContext ctx, Token token)
    {
        this.ctx = ctx;
        this.token = token;
    }

    public override void Start()
    {
        base.Start();
        SoundManager.PlaySound("LootTap");
        ctx.processes.Get<DungeonLootResolver>().TryGetLootByToken(token);
        Finish();
    }
}
