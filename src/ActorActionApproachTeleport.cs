/*
 * Moves an actor next to its target by teleport, as a sequence that applies the approach modifier,
 * runs an ActorActionTeleport and removes the modifier. The landing spot is picked in
 * ChangePosition, which the teleport action calls, so the spot is based on positions at that
 * moment rather than at Start. Ability casts are blocked until the sequence finishes.
 */
using UnityEngine;



public class ActorActionApproachTeleport : ActorActionSequence, IActorCastBlock
{
	private Actor _actor;
	private ActorApproachProfile _profile;
	
	public ActorActionApproachTeleport(ActorsResolver resolver, Actor actor, ActorApproachProfile profile) : base(resolver)
	{
		_profile = profile;
		_actor = actor;
	}
	
	/// <summary>
	/// If the actor can no longer attack, or no free spot within attackDistance is found, the
	/// modifier is removed here and the whole sequence terminates.
	/// </summary>
	private void ChangePosition()
	{
		if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.speed <= 0)
		{
			_resolver.PopAttackProfile(_actor, true);
			_resolver.UnModify(_actor, _profile.forApproach);
			Terminate();
			return;
		}

		DungeonPathfindingResolver pf = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		bool isFound;
		Vector2 pos = pf.FindNearestPositionForTeleport(_actor, out isFound, _profile.attackDistance);
		if (!isFound)
		{
			_resolver.UnModify(_actor, _profile.forApproach);
			Terminate();
			return;
		}
		
		_actor.GetView().MoveTo(pos);
	}
	
	public override void Start ()
	{
		if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.speed <= 0)
		{
			_resolver.PopAttackProfile(_actor, true);
			Terminate();
			return;
		}

		cmds.Add(new ActionCall(()=>{
			_resolver.Modify(_actor, _profile.forApproach);
		}));
		
		cmds.Add(new ActorActionTeleport(_resolver, _actor, ChangePosition));

		cmds.Add(new ActionCall(()=>{
			_resolver.UnModify(_actor, _profile.forApproach);
		}));
		
		base.Start ();
	}
	
	protected override void Release ()
	{
		base.Release();
	}

	public bool blockAbilityCast
	{
		get
		{
			return actionState < ActionState.Finished;
		}
	}
}
