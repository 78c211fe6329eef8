/*
 * Shows or hides an interactive object with the camera. Input is locked, the camera scrolls to the
 * object's token, and fog is revealed there to radius 2 over one second. The object then appears
 * or disappears, and after a delay the camera returns to the hero and input unlocks.
 */
using UnityEngine;

public class MapAction_ShowInteractiveObject : ActionSequence 
{
	public MapAction_ShowInteractiveObject(MapContext ctx, MapInteractiveObject obj, bool shouldAppear)
	{
		Add(new MapAction_LockMapInput(ctx));
		
		// Without a token, the scroll and reveal are skipped, but the delay and the return to the
		// hero still run.
		if(obj.token!=null)
		{
			Add(new MapAction_ScrollCameraToToken(ctx, obj.token, 1f));
			Add(new MapAction_RevealFog(ctx, obj.token.position, 2f, 1f));
		}
		
		if(shouldAppear)
		{
			Add(new ActionCall(() => obj.AppearOnMap(AppearanceAnimation.Attractive)));
		}
		else
		{
			Add(new ActionCall(() => obj.DisappearFromMap()));
		}
		
		Add(new ActionDelay(1000f));
		
		Add(new MapAction_ScrollCameraToToken(ctx, ctx.heroToken, 1f));
		
		Add(new MapAction_UnlockMapInput(ctx));
	}
}
