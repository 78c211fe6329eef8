/*
 * Keeps a stunned actor wandering in fear. It slows the actor by a percentage, optionally shows a
 * head effect, and then loops child actions. Each cycle runs a random 1–2 s delay together with a
 * fear move inside an ActorActionWaitFirst. When that child finishes, a new cycle starts. When it
 * terminates, the actor turns in place for 0.1–0.5 s first, and a terminated turn ends the whole
 * action. Only one child is held at a time, and the class never calls Finish itself.
 */
using System;

using UnityEngine;


public class ActorActionStunFear : ActorAction
{
	private ActorStunProfile _profile;
	private Actor _actor;
	private ActorFX _actorfx;
	private GameAction _childAction;
	private ActorModification _speedModification;

	public ActorActionStunFear(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver)
	{
		_profile= profile;
		_actor= actor;
	}

	private void UnSubscribeMove(GameAction action)
	{
		if(null!=action)
		{
			action.OnFinish-= Handle_MoveFinished;
			action.OnTerminate-= Handle_MoveTerminated;
		}
	}

	private void UnSubscribeIdle(GameAction action)
	{
		if(null!=action)
		{
			action.OnFinish-= Handle_IdleFinished;
			action.OnTerminate-= Handle_IdleTerminated;
		}
	}

	private void SubscribeMove(GameAction action)
	{
		if(null!=action)
		{
			action.OnFinish+= Handle_MoveFinished;
			action.OnTerminate+= Handle_MoveTerminated;
		}
	}
	
	private void SubscribeIdle(GameAction action)
	{
		if(null!=action)
		{
			action.OnFinish+= Handle_IdleFinished;
			action.OnTerminate+= Handle_IdleTerminated;
		}
	}

	private void Handle_MoveTerminated(GameAction action)
	{
		// Handlers leave the ended child before a new one replaces _childAction, so the old child
		// cannot re-enter the loop.
		UnSubscribeMove(action);

		var tempAction= new ActorActionTurnAroundUnderFear(_resolver, _actor, UnityEngine.Random.Range(0.1f, 0.5f));
		SubscribeIdle(tempAction);
		_childAction= tempAction;
		_childAction.Start();
	}
	
	private void Handle_MoveFinished(GameAction action)
	{
		UnSubscribeMove(action);
		// Reuses the idle-finished path to start the next cycle. Null skips unsubscribing, since
		// this child's handlers are already removed.
		Handle_IdleFinished(null);		
	}
	
	private void Handle_IdleTerminated(GameAction action)
	{
		UnSubscribeIdle(action);

		Terminate();
	}
	
	private void Handle_IdleFinished(GameAction action)
	{
		UnSubscribeIdle(action);

		var tempAction= new ActorActionWaitFirst(_resolver);				
		tempAction.Add(new ActorActionDelay(_resolver, UnityEngine.Random.Range(1f, 2f)));
		tempAction.Add(new ActorActionMoveUnderFear(_resolver, _actor));
		SubscribeMove(tempAction);
		_childAction= tempAction;
		_childAction.Start();		
	}

	public override void Start ()
	{
		base.Start();
		if (!_actor.isAlive)
		{
			Terminate();
			return;
		}

		_speedModification= new ActorModification(ActorProperty.SPEED, ActorOperator.PERCENT, _resolver.ctx.app.conf.combat.fearSpeedModification);
		_actor.GetState().confMgr.AddModification(_speedModification);

		if(0 != _profile.showEffect)
		{
			_actorfx= new ActorFX(DungeonUtils.LoadFXPrefab(_resolver.ctx.app.conf.globalEffects.fearEffectName));
			_actorfx.Start(_actor.GetView().dummies.headDummy.gameObject);
		}

		Handle_IdleFinished(null);
	}

	protected override void Release()
	{
		// Both handler pairs are removed because Release cannot tell which kind of child is
		// current. Removing absent handlers does nothing.
		UnSubscribeMove(_childAction);
		UnSubscribeIdle(_childAction);

		if(null!=_childAction)
		{
			_childAction.Terminate();
		}
		
		if(_actor.isAlive)
		{		
			_actor.GetState().confMgr.RemoveModification(_speedModification);
		}

		if (null!=_actorfx)
		{
			_actorfx.Terminate();
		}

		base.Release();
	}	
}
