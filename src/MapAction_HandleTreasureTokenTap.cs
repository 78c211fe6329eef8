/*
 * Handles a tap on a treasure token with one child action sequence. The hero walks there when the
 * interaction distance is nonzero; then input is locked, MapAction_GrabTreasure runs for the
 * treasure that owns the token, input is unlocked and this action finishes.
 */
using UnityEngine;
using Zenmetor.Localization;

public class MapAction_HandleTreasureTokenTap : GameAction
{
	private MapContext ctx;
	private Token treasureToken;

	public MapAction_HandleTreasureTokenTap(MapContext mapContext, Token treasureToken)
	{
		this.ctx = mapContext;
		this.treasureToken = treasureToken;
	}

	public override void Start()
	{
		base.Start();

		// Try to move hero to tap target

		MapOrdersResolver ordersResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		float distance = ordersResolver.GetInteractionDistance(treasureToken);
		// Any nonzero distance, however small, makes the hero walk first; unlike the mine tap
		// handler, there is no check for whether the target can be grabbed in place.
		bool needMoveHeroToTarget = (distance != 0);

		ActionSequence seq = new ActionSequence();

		if (needMoveHeroToTarget)
		{
			seq.Add(new MapAction_MoveHeroToToken(ctx, treasureToken));
		}

		// Lock map input

		seq.Add(new MapAction_LockMapInput(ctx));

		// Try to show mission dialog

		seq.Add(new MapAction_GrabTreasure(ctx, ctx.entities.GetOutterEntity<MapTreasure>(treasureToken)));

		// Unlock map input

		seq.Add(new MapAction_UnlockMapInput(ctx));

		seq.Add(new ActionCall(Finish));

		AddChild(seq);
		seq.Start();
	}
}
