/*
 * Captures a mine for the player. A mine the player already owns finishes at once. Otherwise the
 * mine is conquered and map input is locked for one frame before the action finishes.
 */
using UnityEngine;

public class MapAction_CaptureMine : GameAction
{
	private MapContext ctx;
	private MapMine mine;
	
	public MapAction_CaptureMine(MapContext ctx, MapMine mine)
	{
		this.ctx = ctx;
		this.mine = mine;
	}
	
	void Handle_ButtonPressed()
	{
		if( ctx.app.coreCtx.tutorial != null )
		{
			// Only for the tutorial mine during a tutorial: the guiding pointer is removed if
			// found, and a full save is requested.
			if( "MineTutorial#1" == mine.id )
			{
				MapPointer pointer = ctx.entities.FindEntityByTags<MapPointer>("tutorialMapPointer");
				if (pointer != null) {
					pointer.Remove(ctx);
				}

				ctx.app.saveFlags.Set(SaveManager.SaveType.All);
			}
		}

		// The input unlock and Finish both wait one frame, so the lock taken in Start covers at
		// least that frame.
		ActionWait1Frame wait = new ActionWait1Frame();
		wait.OnFinish += (a) =>
		{
			ctx.viewProcesses.Get<MapInputResolver>().UnlockInput();
			
			Finish();
		};
		wait.Start();
	}
	
	public override void Start ()
	{
		base.Start ();
		if(mine.isOwnedByPlayer)
		{
			Finish();
			return;
		}
		
		mine.Conquer(ctx);

		ctx.viewProcesses.Get<MapInputResolver>().LockInput();
		
		Handle_ButtonPressed();
	}
}
