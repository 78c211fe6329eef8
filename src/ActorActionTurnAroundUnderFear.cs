/*
 * A delay during which the actor idles and turns by a random angle from -90 to 90 degrees every
 * 0.5–0.7 seconds.
 */
using UnityEngine;
using System;


public class ActorActionTurnAroundUnderFear : ActorActionDelay
{
	Actor _actor;
	float _restToTurn;

	public ActorActionTurnAroundUnderFear(ActorsResolver resolver, Actor actor, float delay) : base (resolver, delay)
	{
		_actor= actor;
	}

	public override void Start()
	{
		base.Start();
		if (!_actor.isAlive)
		{
			Terminate();
			return;
		}

		_restToTurn= UnityEngine.Random.Range(0.5f, 0.7f);
		_actor.GetView().PlayAnimation(this._resolver.IdleAnimationName(_actor, true));
	}

	protected override void Handle_Update()
	{
		if(false == _actor.isAlive)
		{
			Terminate();
			return;
		}

		// Counts down each frame. For example, 0.6 s at 0.02 s frames turns after 30 frames, and
		// then a new interval is drawn.
		_restToTurn-= Time.deltaTime;
		if( _restToTurn<0 )
		{
			_restToTurn= UnityEngine.Random.Range(0.5f, 0.7f);
			var angle= UnityEngine.Random.Range(-90f, 90f);
			_actor.GetView().RotateAround(angle);
		}

		base.Handle_Update();
	}
}
