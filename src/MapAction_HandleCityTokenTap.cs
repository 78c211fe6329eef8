/*
 * Turns a tap on a city token into a hero order. A child sequence walks the hero to the city when
 * needed, locks input, runs MapAction_EnterCity on the entity that owns the token, unlocks input,
 * and finishes this action as its last step.
 */
using UnityEngine;

public class MapAction_HandleCityTokenTap : GameAction
{
	private MapContext ctx;
	
	private Token cityToken;
	
	public MapAction_HandleCityTokenTap(MapContext mapContext, Token cityToken)
	{
		ctx = mapContext;
		this.cityToken = cityToken;
	}

	public override void Start ()
	{
		base.Start ();
		MapOrdersResolver orderResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		float interactionDistance = orderResolver.GetInteractionDistance(cityToken);
		// Only an interaction distance of exactly 0 skips the walk. Any other value adds the move
		// step, including NaN, whose CompareTo with 0 is not 0.
		bool needToMoveToSpecificPosition = !(interactionDistance.CompareTo(0f) == 0);
		
		ActionSequence enterCitySequence = new ActionSequence();
		
		if(needToMoveToSpecificPosition) enterCitySequence.Add(new MapAction_MoveHeroToToken(ctx, cityToken));
		enterCitySequence.Add(new MapAction_LockMapInput(ctx));
		enterCitySequence.Add(new MapAction_EnterCity(ctx, ctx.entities.GetOutterEntity<MapCity>(cityToken)));
		enterCitySequence.Add(new MapAction_UnlockMapInput(ctx));
		
		// Finish is the final step, so this action stays running until the whole sequence has run.
		enterCitySequence.Add(new ActionCall(Finish));
		
		AddChild(enterCitySequence);
		enterCitySequence.Start();
	}
}
