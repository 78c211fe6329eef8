/*
 * Handles a tap on a mine token with one child action sequence. The hero may walk to the token
 * first; then map input is locked, MapAction_MeetMine runs for the mine that owns the token, input
 * is unlocked and this action finishes. The sequence is registered as a child before it starts.
 */
using UnityEngine;

public class MapAction_HandleMineTokenTap : GameAction
{
    private MapContext ctx;
    private Token mineToken;

    public MapAction_HandleMineTokenTap(MapContext mapContext, Token mineToken)
    {
        this.ctx = mapContext;
        this.mineToken = mineToken;
    }

    public override void Start()
    {
        base.Start();

        // Try to move hero to tap target

        MapOrdersResolver ordersResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
        float distance = ordersResolver.GetInteractionDistance(mineToken);
        bool needMoveHeroToTarget = (distance != 0);

        MapMine entity = ctx.entities.GetOutterEntity<MapMine>(mineToken);

        // A mine that can already be grabbed is handled from where the hero stands. The hero walks
        // only when the interaction distance is nonzero and the mine cannot be grabbed.
        needMoveHeroToTarget = needMoveHeroToTarget && !entity.CanBeGrabbed(ctx);

        ActionSequence seq = new ActionSequence();

        if (needMoveHeroToTarget)
        {
            seq.Add(new MapAction_MoveHeroToToken(ctx, mineToken));
        }

        // Lock map input

        seq.Add(new MapAction_LockMapInput(ctx));

        // Try to show mission dialog

        seq.Add(new MapAction_MeetMine(ctx, entity));

        // Unlock map input

        seq.Add(new MapAction_UnlockMapInput(ctx));

        // Finish runs as the last step, so this action ends only after input has been unlocked.
        seq.Add(new ActionCall(Finish));

        AddChild(seq);
        seq.Start();
    }
}
