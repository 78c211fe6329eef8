/*
 * Builds one attack round for an actor. Abilities that can be auto-cast take priority and end the
 * action. Otherwise an actor with positive speed gets an approach step that matches its attack
 * profile's approach type (teleport, jump or walking), an actor that cannot move waits for a
 * target, and an ActorActionHit is always queued last. Ability blocking is delegated to whichever
 * step is current.
 */
using UnityEngine;

public class ActorActionAttack : ActorActionSequence, IActorCastBlock
{
	private Actor _actor;
	
	public ActorActionAttack(ActorsResolver resolver, Actor actor) : base(resolver)
	{
		_actor = actor;
	}

	public override void Start ()
	{
		if (!_actor.isAlive)
		{
			Terminate();
			return;
		}

		bool movingIsPositive = 0f < _actor.GetState().conf.speed;

		if (_resolver.abilityResolver.TryAutoCastAbilities(_actor))
		{
			Terminate();
			return;
		}

		// For an immobile actor no profile is popped here, and the hit falls back to the actor's
		// own approach profile.
		AbilityAttackProfile profile = movingIsPositive ? _resolver.PopAttackProfile(_actor, false) : null;

		if (movingIsPositive)
		{
			_resolver.abilityResolver.TryChangeTarget(_actor, profile.approachProfile);

			if (profile.approachProfile.type == ActorApproachProfile.Type.TELEPORT)
			{
				cmds.Add(new ActorActionApproachTeleport(_resolver, _actor, profile.approachProfile));
			}
			else if (profile.approachProfile.type == ActorApproachProfile.Type.JUMP)
			{
				cmds.Add(new ActorActionApproachJump(_resolver, _actor, profile.approachProfile));
			}
			else
			{
				cmds.Add(new ActorActionApproach(_resolver, _actor, profile.approachProfile));
			}
		}
		else 
		{
			cmds.Add(new ActorActionWaitTarget(_resolver, _actor));
		}


		cmds.Add(new ActorActionHit(_resolver, _actor, movingIsPositive, movingIsPositive ? profile.approachProfile : null));
		
		base.Start ();
	}

	public bool blockAbilityCast
	{
		get
		{
			if (actionState < ActionState.Finished && cmdPtr < cmds.Count)
			{
				IActorCastBlock block = cmds[cmdPtr] as IActorCastBlock;
				return block != null && block.blockAbilityCast;
			}
			return false;
		}
	}

	public override string ToString ()
	{
		return "Attack";
	}

}
