/*
 * Unlocks map input and finishes in the same call, closing the span opened by
 * MapAction_LockMapInput.
 */
using UnityEngine;

public class MapAction_UnlockMapInput : GameAction 
{
	private MapContext ctx;

	public MapAction_UnlockMapInput(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start ()
	{
		base.Start ();	
		ctx.viewProcesses.Get<MapInputResolver>().UnlockInput();
		Finish();
	}
}
