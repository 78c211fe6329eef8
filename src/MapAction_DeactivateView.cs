/*
 * Tears the map view down synchronously by removing every token from the scene and dropping the
 * fog-of-war reference, then finishes.
 */
using UnityEngine;

public class MapAction_DeactivateView : GameAction 
{
	private MapContext ctx;
	public MapAction_DeactivateView(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start ()
	{
		base.Start ();
		
		foreach(var token in ctx.filter_allTokens)
		{
			token.RemoveFromScene();	
		}
		
		ctx.fogOfWar = null;
		
		Finish();
	}
}
