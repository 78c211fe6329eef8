/*
 * Loads the map configuration into the context in one synchronous call, then finishes.
 */
using UnityEngine;

public class MapAction_InitializeContext : GameAction 
{
	private MapContext ctx;
	
	public MapAction_InitializeContext(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start ()
	{
		base.Start ();
		MapBuilder.LoadMapConfiguration(ctx);
		Finish();
	}
}
