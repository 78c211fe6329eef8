/*
 * A random 0.1–0.3 s pause in which a live actor plays its idle animation. A dead actor terminates
 * at start.
 */
using UnityEngine;
using System;


public class ActorActionWaitTime : ActorActionDelay
{
	private Actor _actor;	
	
	public ActorActionWaitTime(ActorsResolver resolver, Actor actor) : base(resolver, UnityEngine.Random.Range(0.1f, 0.3f))
	{
		_actor= actor;
	}
	
	public override void Start()
	{
		base.Start();
		if( !_actor.isAlive)
		{
			Terminate();
			return;
		}
		
		string idleAnimation= this._resolver.IdleAnimationName(this._actor, false);
		// Skipped when idle already plays, so the clip is not restarted.
		if( false == _actor.GetView().go.animation.IsPlaying(idleAnimation))
		{
			_actor.GetView().PlayAnimation(idleAnimation);
		}
	}


	public override string ToString()
	{
		return "WaitTime";
	}
}
