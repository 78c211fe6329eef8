/*
 * Game action that collects a map treasure. It marks the treasure picked up, hides the token
 * tagged with the treasure id, and adds the treasure's gold capacity to the player's soft
 * currency. It then logs analytics, locks map input, and waits one frame before unlocking input
 * and finishing.
 */
using UnityEngine;

public class MapAction_GrabTreasure : GameAction
{
    private MapContext ctx;
    private MapTreasure treasure;

    public MapAction_GrabTreasure(MapContext ctx, MapTreasure treasure)
    {
        this.ctx = ctx;
        this.treasure = treasure;
    }

    private void Handle_ButtonPressed()
    {
        var waitAction = new ActionWait1Frame();

        waitAction.OnFinish += (action) =>
        {
            ctx.viewProcesses.Get<MapInputResolver>().UnlockInput();
            Finish();
        };

        waitAction.Start();
    }
    
    public override void Start()
    {
        base.Start();

        int softAmount = treasure.GetCfg().goldCapacity;
        
        var token = ctx.entities.FindEntityByTags<Token>(new string[]{treasure.id});
        treasure.pickedUpByHero = true;
        token.visible = false;
        ctx.app.coreCtx.player.soft += softAmount;

        GameAnalytics.LogFlurry_TREASURE_FOUND(ctx, treasure);

        ctx.viewProcesses.Get<MapInputResolver>().LockInput();

        // Input stays locked until the one-frame wait ends, so Finish always comes a frame after
        // Start.
        Handle_ButtonPressed();
    }
}
