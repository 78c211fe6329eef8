/*
 * Pans the camera from one token to another and back, with input locked throughout and a fixed
 * pause at the target.
 */
using UnityEngine;

public class MapAction_ScrollCameraToTokenAndBack : ActionSequence 
{
	private Token _sourceToken;
	private Token _targetToken;
	
	public MapAction_ScrollCameraToTokenAndBack(MapContext ctx, Token source, Token target, float scrollSpeed)
	{
		// A null argument leaves the sequence empty with no subscriptions.
		if(source == null || target == null || ctx == null) return;
	
		float distance = (target.position - source.position).magnitude;
		// Each leg takes distance divided by speed, and a speed of 0 counts as 1, so a distance of
		// 10 then takes 10.
		float time = distance / (scrollSpeed==0f?1f:scrollSpeed);
		
		_sourceToken = source;
		_targetToken = target;
		
		source.OnDestroy += Finish;
		// Destroying either token finishes the whole pan.
		target.OnDestroy += Finish;
		
		Add(new MapAction_LockMapInput(ctx));
		
		Add(new MapAction_ScrollCameraToToken(ctx, target, time));
		Add(new ActionDelay(700f));
		Add(new MapAction_ScrollCameraToToken(ctx, source, time));
		
		Add(new MapAction_UnlockMapInput(ctx));		
	}
	
	protected override void Release ()
	{
		if(_sourceToken != null)
		{
			_sourceToken.OnDestroy -= Finish;
		}
		
		if(_targetToken != null)
		{
			_targetToken.OnDestroy -= Finish;
		}
		
		base.Release ();
	}
}
