using UnityEngine;

/// <summary>
/// Runs one stun kind as a sequence and then raises OnStunFinished; while it runs, ability casts
/// are blocked.
/// </summary>
public class ActorActionStun : ActorActionSequence, IActorCastBlock
{
	private ActorStunProfile _profile;
	private Actor _actor;

	public ActorActionStun(ActorsResolver resolver, ActorStunProfile profile, Actor actor) : base(resolver)
	{
		// The profile is copied so later changes to the caller's instance do not affect this stun.
		_profile= new ActorStunProfile(profile);
		_actor= actor;
	}

	public bool blockAbilityCast
	{
		get
		{	// пока эта операция завершится, состояния актора могут наложиться др. на др. и анимации наложаться друг на друга
			return true;
		}
	}

	public override void Start()
	{		
		// A dead actor finishes rather than terminates, and no stun-finished event is queued.
		if(false == _actor.isAlive)
		{			
			Finish();
			return;
		}
		
		if (_profile.type==ActorStunProfile.Type.SPAWN)
		{
			cmds.Add(new ActorActionStunSpawn(_resolver, _profile, _actor));
		}
		else if (_profile.type==ActorStunProfile.Type.RESURRECT)
		{
			cmds.Add(new ActorActionStunResurrect(_resolver, _profile, _actor));
		}
		else
		{	
			// WaitFirst with a delay bounds STUN and FEAR to animProfile.time; whichever child
			// ends first ends the group.
			var actions= new ActorActionWaitFirst(_resolver);				
			actions.Add(new ActorActionDelay(_resolver, _profile.animProfile.time));		
			if (ActorStunProfile.Type.STUN==_profile.type)
			{
				actions.Add(new ActorActionStunStun(_resolver, _profile, _actor));
			}
			else if (ActorStunProfile.Type.FEAR==_profile.type)
			{
				actions.Add(new ActorActionStunFear(_resolver, _profile, _actor));
			}
			cmds.Add(actions);
		}

		//call event to make ai re-evaluate conditions and, for instance, prefer attack over shieldbash it
		cmds.Add(new ActionCall( 
			delegate() {
				LangUtils.InvokeEvent(_resolver.events.OnStunFinished, _actor, _profile);
			}
		));

		// Child actions must be queued before base.Start, which runs the queued list.
		base.Start();
	}

	public override string ToString()
	{
		return "Stun";
	}
}
