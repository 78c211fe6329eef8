/*
 * Carries an actor to a landing spot near its target with a jump. Start checks that the actor can
 * still attack, asks the pathfinding resolver for a position within attackDistance, and shows a
 * warning effect sized by jumpSize at that spot. It then runs a sequence that applies the approach
 * modifier, performs the jump and removes the modifier. While unfinished it always blocks ability
 * casts.
 */
using UnityEngine;

public class ActorActionApproachJump : ActorActionSequence, IActorCastBlock
{
	private Actor _actor;
	private ActorApproachProfile _profile;
	/// <summary>
	/// This static counter is shared by all instances and is used only to number the jump log
	/// lines.
	/// </summary>
	private static float idx = 0;
	
	public ActorActionApproachJump(ActorsResolver resolver, Actor actor, ActorApproachProfile profile) : base(resolver)
	{
		_profile = profile;
		_actor = actor;
	}
	
	private ActorFX _actorFX;

	private Vector2? FindTargetPosition()
	{
		if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.speed <= 0)
		{
			_resolver.PopAttackProfile(_actor, true);
			Terminate();
			return null;
		}

		DungeonPathfindingResolver pf = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();
		bool isFound;
		Vector2 pos = pf.FindNearestPositionForJump(_actor, out isFound, _profile.attackDistance);
		if (!isFound)
		{
			Terminate();
			return null;
		}
		return pos;
	}
	
	public override void Start ()
	{
		if (!_actor.isAlive || _actor.GetState().isTargetLost || _actor.GetState().conf.speed <= 0)
		{
			_resolver.PopAttackProfile(_actor, true);
			Terminate();
			return;
		}

		Vector2? pos = FindTargetPosition();
		if (pos == null)
		{
			_resolver.PopAttackProfile(_actor, true);
			Terminate();
			return;
		}

		idx++;
		Vector3 vector = _actor.GetView().GetPositionByPosition2D(pos.Value);
		Debug.Log(idx.ToString() + " jump to 3d: " + vector + " 2d: " + pos.Value);
		_actorFX = new ActorFX(DungeonUtils.LoadFXPrefab("b_dangerous_area2"));
		// The warning effect stays until Release terminates it, which happens only while the
		// action is still Started.
		_actorFX.Start(_actor.GetView().GetPositionByPosition2D(pos.Value), _profile.jumpSize);

		// The modifier is applied in a queued call rather than right now, so it spans exactly the
		// jump step that follows and the removal after it.
		cmds.Add(new ActionCall(()=>{
			_resolver.Modify(_actor, _profile.forApproach);
		}));
		
		cmds.Add(new ActorActionJump(_resolver, _actor, _profile.animations, pos.Value));

		cmds.Add(new ActionCall(()=>{
			_resolver.UnModify(_actor, _profile.forApproach);
		}));
		
		base.Start ();
	}

	protected override void Release ()
	{
		if (actionState == ActionState.Started)
		{
			if (_actorFX != null)
			{
				_actorFX.Terminate();
				_actorFX = null;
			}
		}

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
