/*
 * Moves a living, moving actor to a random free spot in a ring around it, with a temporary speed
 * change. Start searches the pathfinding field, sends the autopilot to the chosen spot, adds the
 * speed modification and subscribes to the update event. Each update counts down
 * changingPositionTime and finishes once the state reports the move is over. Release removes the
 * speed modification and the subscription.
 */
using UnityEngine;

/// <summary>
/// Changes position for the given actor.
/// </summary>
public class ActorActionChangePosition : ActorAction
{
	private Actor			_actor;
	private ActorModification _speedModification;

	public ActorActionChangePosition(ActorsResolver resolver, Actor actor) : base(resolver)
	{
		_actor = actor;
	}

	private void Handle_Update()
	{
		if(this.CheckTermination())
		{
			return;
		}

		_actor.GetState().changingPositionTime -= Time.deltaTime;
		
		if(!_actor.GetState().underChangingPosition)
		{
			this.Finish();
		}
	}

	/// <summary>
	/// Terminates when the actor is dead or its speed is 0.01 or less.
	/// </summary>
	private bool CheckTermination()
	{
		if(!_actor.isAlive || !(0.01f < _actor.GetState().conf.speed))
		{
			this.Terminate();
			return true;
		}
		return false;
	}
	
	protected override void Release()
	{
		// Cleanup runs only for an action that reached the started state; the speed modification
		// is taken off only while the actor is alive.
		if(this.actionState == ActionState.Started)
		{
			if(_actor.isAlive)
			{
				_actor.GetState().confMgr.RemoveModification(_speedModification);
			}
			
			_resolver.events.OnUpdate -= Handle_Update;
		}
		
		base.Release();
	}
	
	public override void Start()
	{
		base.Start();
		
		if(this.CheckTermination())
		{
			return;
		}

		var actorState = _actor.GetState();
		var pathRes = _resolver.ctx.processes.Get<DungeonPathfindingResolver>();
		var pathField = pathRes.GetSmallFieldByRadius(actorState.obstacle.radius, false);
		
		var dynamicObstacles = _resolver.GetDynamicObstaclesForMoving(_actor);
		PSContext.AddDynamic(pathField, dynamicObstacles, actorState.obstacle.radius);
			
		bool islisted;
		
		var vertexes = PSContext.FindFreeAreaInCircleForPath(actorState.obstacle.position, 
		                                                 	 _resolver.ctx.app.conf.combat.minRadiusForChangingPosition,
		                                                 	 _resolver.ctx.app.conf.combat.maxRadiusForChangingPosition,
		                                                 	 pathField, out islisted);
		// Cleared right after the search so the dynamic obstacles added for this actor do not
		// remain on the field.
		pathField.dynamicField = null;
		
		if(!islisted || vertexes == null || 0 == vertexes.Length)
		{
			this.Terminate();
			return;
		}
		
		// Random.Range with ints excludes the upper bound, so the index always falls inside
		// vertexes.
		var targetVrt = UnityEngine.Random.Range(0, vertexes.Length);

		var pos = pathField.PositionByVertex(vertexes[targetVrt]);

		_actor.GetAutopilot().Move2D(pos);
		
		actorState.confMgr.AddModification(_speedModification = new ActorModification(ActorProperty.SPEED, ActorOperator.PERCENT, _resolver.ctx.app.conf.combat.changingPositionSpeedModification));
		actorState.confMgr.CommitModifications();

		_actor.GetState().changingPositionTime = _resolver.IsPositionReachableForTheTime(_actor, pos);
		
		_resolver.events.OnUpdate += Handle_Update;
	}
}
