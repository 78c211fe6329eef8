/*
 * Plays an actor's spawn animation as a delay lasting that animation's duration. Before the delay
 * starts, the actor is placed near its aggro target and unhidden.
 */
using UnityEngine;

public class ActorActionStunSpawn : ActorActionDelay
{
	
	private ActorStunProfile _profile;
	private Actor _actor;
	
	public ActorActionStunSpawn(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base (resolver, 0)
	{
		_actor= actor;
		_profile= profile;		
		
		// The duration is read from the view at construction, replacing the zero passed to the
		// base delay.
		time= _actor.GetView().GetAnimationTime(_profile.animProfile.animationName);		
	}
	
	public override void Start ()
	{
		if(false == _actor.isAlive)
		{			
			Finish();
			return;
		}
		
		var pfResolver= _resolver.ctx.processes.Get<DungeonPathfindingResolver>();		
		var state= _actor.GetState();
		var target= _resolver.CheckAggroList(_actor);
		state.target= target; // may be null

		bool success;
		// Teleport search bounded by the actor's attack distance. On failure the actor stays put
		// but is still unhidden and animated.
		var position= pfResolver.FindNearestPositionForTeleport(_actor, out success, _actor.GetState().approachProfile.attackDistance);
		if (success)
		{
			_actor.GetView().MoveTo(position);
			// The target may be null; the actor then keeps its facing.
			if (target != null)
				_actor.GetView().LookAt2DPosition(_actor.GetState().target.GetState().obstacle.position);
		}
		
		_actor.GetView().HideUnderGround(false);		
		_actor.GetView().StopAnimation(); 
		_actor.GetView().PlayAnimation(_profile.animProfile.animationName);

		base.Start();		
	}

	protected override void Handle_Update ()
	{
		if(false == _actor.isAlive)
		{			
			Finish();
		}

		base.Handle_Update ();
	}

	protected override void Release ()
	{
		// The health bar reset and the update unsubscription happen only for a started action.
		if (actionState==ActionState.Started)
		{
			if(_actor.isAlive)
			{
				_actor.GetView().ForceHealthBar(HealthBar.ForcingMode.DONT_FORCE);
			}
			_resolver.events.OnUpdate-= Handle_Update;
		}
		base.Release();
	}
}
