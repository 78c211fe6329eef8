/*
 * Dispatches a tap on any map token by the type of the entity that owns it. It replaces the hero's
 * current order with the matching mine, treasure, city or encounter handler.
 */
using UnityEngine;

public class MapAction_HandleEntityTokenTap : GameAction
{
	private MapContext ctx;
	
	private Token token;
	
	public MapAction_HandleEntityTokenTap(MapContext ctx, Token token)
	{
		this.ctx = ctx;
		this.token = token;
	}
	
	public override void Start ()
	{
		base.Start ();
		
		Entity entity = ctx.entities.GetOutterEntity<Entity>(token);
		
		MapOrdersResolver orderResolver = ctx.viewProcesses.Get<MapOrdersResolver>();
		
		if (entity is MapMine)
		{
			// Mines also pass whether they can be grabbed now, as the resolver's second argument.
			orderResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleMineTokenTap(ctx, token), (entity as MapMine).CanBeGrabbed(ctx));
		}
		else if(entity is MapTreasure)
		{
			orderResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleTreasureTokenTap(ctx, token));
		}
		else if(entity is MapCity)
		{
			orderResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleCityTokenTap(ctx, token));
		}
		else if(entity is MapEncounter)
		{
			orderResolver.ChangeCurrentHeroOrderBy(new MapAction_HandleEncounterTokenTap(ctx, token));
		}
		
		// An entity of any other type leaves the order unchanged; the action finishes in every
		// case.
		Finish();
	}
}
