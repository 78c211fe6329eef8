/*
 * Waits a random 0.2–0.3 s in idle for the current target, finishing early when the target becomes
 * reachable. It terminates if the actor dies or loses that target, and, unlike the plain target
 * wait, speed is not checked.
 */
using UnityEngine;
using System;


public class ActorActionWaitTargetAndTime : ActorActionDelay {
	private Actor _actor;		
	private Actor _target;

	public ActorActionWaitTargetAndTime(ActorsResolver resolver, Actor actor) : base(resolver, UnityEngine.Random.Range(0.2f, 0.3f))
	{
		_actor= actor;
	}

	public override void Start ()
	{	
		base.Start();
		if( !_actor.isAlive || _actor.GetState().isTargetLost)
		{
			Terminate();
			return;
		}
		
		_target= _actor.GetState().target;
        LangUtils.InvokeEvent(_resolver.events.OnAttackStarted, _actor, _target);

		if(_resolver.IsTargetReachable(_actor, _target, _actor.GetState().approachProfile) )
		{
			Finish();
			return;
		}		
		
		string idleAnimation= this._resolver.IdleAnimationName(this._actor, false);
		// The idle clip starts only when it is not already playing, so an ongoing idle is not
		// restarted.
		if( false == _actor.GetView().go.animation.IsPlaying(idleAnimation))
		{
			_actor.GetView().PlayAnimation(idleAnimation);
		}
	}

	protected override void Handle_Update ()
	{
		if( !_actor.isAlive || _actor.GetState().IsTargetLost(_target))
		{
			Terminate();
			return;
		}
		
		if(_resolver.IsTargetReachable(_actor, _target, _actor.GetState().approachProfile) )
		{
			Finish();
			return;
		}       

		// Reachability is checked before the delay's own update runs.
		base.Handle_Update();
	}


	public override string ToString()
	{
		return "WaitTargetAndTime";
	}
}
