/*
 * Teleports a living actor to any position the pathfinder offers. It queues an ActorActionTeleport
 * and hands it ChangePosition as the callback to run while the actor is hidden.
 */
using UnityEngine;

/// <summary>
/// This command changes position for the given actor with teleport and dark screen.
/// </summary>
public class ActorActionChangePositionTeleport : ActorActionSequence
{
	private Actor	_actor;

	public ActorActionChangePositionTeleport(ActorsResolver resolver, Actor actor) : base(resolver)
	{
		_actor = actor;
	}

	public void ChangePosition()
	{
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}

		var path = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		bool islisted;

		// When no position is found, the action terminates and the actor stays where it is.
		var pos = path.FindAnyPositionForTeleport(_actor, out islisted);
		if(!islisted)
		{
			this.Terminate();
			return;
		}
		
		_actor.GetView().MoveTo(pos);
	}

	public override void Start()
	{
		if(!_actor.isAlive)
		{
			this.Terminate();
			return;
		}	

		cmds.Add(new ActorActionTeleport(_resolver, _actor, ChangePosition));
		
		base.Start();
	}
}
