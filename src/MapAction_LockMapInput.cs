/*
 * Locks map input and finishes in the same call; MapAction_UnlockMapInput is its counterpart.
 */
using UnityEngine;

public class MapAction_LockMapInput : GameAction 
{
	private MapContext ctx;
	
	public MapAction_LockMapInput(MapContext ctx)
	{
		this.ctx = ctx;
	}

	public override void Start ()
	{
		base.Start ();
		ctx.viewProcesses.Get<MapInputResolver>().LockInput();
		Finish();
	}
}
