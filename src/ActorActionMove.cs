/*
 * Moves an actor along a pathfinding route to its state's target position. Movement advances every
 * frame, and the route is rebuilt on a 100 ms tick. Start gets the pathfinding resolver, builds a
 * path, takes a first step and subscribes the frame and 100 ms handlers only when that step
 * reports 1. RecalculatePath is shared by Start and the 100 ms tick, and it may rewrite
 * state.targetPosition. Each handler first calls CheckTermination, which ends the action when the
 * actor is dead or state.isMoving is cleared.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActorActionMove : ActorAction
{
	private Actor _actor;
	private DungeonPathfindingResolver _pfResolver;

	/// <summary>
	/// Route produced by PSContext.GetBestPath. NextPosWithCorrection reads it on every step, and
	/// it is replaced each time RecalculatePath succeeds.
	/// </summary>
	private LinkedList<Vertex.Vector> _path;
	/// <summary>
	/// The finish actually steered to. It differs from the requested target when that cell is
	/// blocked.
	/// </summary>
	private Vector2 _targetPosition;
	private bool firstUpdate = true;

	/// <summary>
	/// Remembers the last animation played, so the frame handler restarts it only when the
	/// resolver's move animation name changes.
	/// </summary>
	private string _lastMoveAnimationName = string.Empty;


	public ActorActionMove(ActorsResolver resolver, Actor actor) : base(resolver)
	{
		_actor = actor;
	}


	/// <summary>
	/// Stamps hard and soft dynamic obstacles into a field sized to the actor's radius, picks a
	/// reachable finish and computes the path. The dynamic data is removed right after GetBestPath
	/// whether or not it succeeds, because the same field is fetched again on later steps. On
	/// failure the target is flagged unreachable, the action terminates and false tells callers to
	/// stop.
	/// </summary>
	private bool RecalculatePath()
	{
		var state= _actor.GetState();
		var field= _pfResolver.GetSmallFieldByRadius(state.obstacle.radius, state.movingToVisibleArea);
		List<ObstaclePS> dynamicObstaclesHard;
		List<ObstaclePS> dynamicObstaclesSoft;
		_resolver.GetDynamicObstaclesForMoving(_actor, out dynamicObstaclesHard, out dynamicObstaclesSoft);
		PSContext.AddDynamic(field, dynamicObstaclesHard, dynamicObstaclesSoft, state.obstacle.radius);

		_targetPosition= state.targetPosition;
		var vertexTargetPosition= field.VertexByPosition(_targetPosition);
		// A finish on a wall or on a cell with positive weight is replaced. The replacement is a
		// free finish found between the actor and the target or, failing that, the actor's own
		// position, which gives a zero-length move.
		if(field.IsWall(vertexTargetPosition) || 0 < field.GetWeight(vertexTargetPosition))
		{
			Vertex.Vector newTargetVertex;
			if(PSContext.TryGetFreeFinish(field, _actor.GetState().obstacle.position, state.targetPosition, out newTargetVertex))
			{
				_targetPosition= field.PositionByVertex(newTargetVertex);					
			}
			else
			{
				// no free finish found => use the current position as finish
				_targetPosition= _actor.GetState().obstacle.position;
			}
		}
		// Writing the adjusted finish back makes Handle_Update100Ms measure distance to the finish
		// actually used, not to the blocked original point.
		state.targetPosition= _targetPosition;

		var success= PSContext.GetBestPath(out _path, field, _actor.GetState().obstacle.position, _targetPosition);
		PSContext.RemoveDynamicAndHardInfo(field);
		if(!success)
		{
			state.isTargetPositionUnreachable= true;
			Terminate();
			return false;
		}

		return true;
	}

	//
	// Start
	//
	
	public override void Start ()
	{
		base.Start();
		if(CheckTermination()) return;

		_pfResolver= _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		// A failed RecalculatePath has already terminated the action, so Start only returns.
		if(false == RecalculatePath()) return;

		var st= _actor.GetState();
		// When the target is not lost, the resolver measures the distance from the actor to the
		// target position, allowing for the target's radius. If that is beyond autoAttackDistance,
		// the target is cleared.
		if (!_actor.GetState().isTargetLost)
		{
			var newDistanceToTargetPosition= _resolver.Distance(_actor, st.targetPosition, st.target.GetState().obstacle.radius);
			if (newDistanceToTargetPosition > st.autoAttackDistance)
			{
				st.target= null;
			}
		}

		// Subscribed before the first step, because NextPos can call Finish at once when the actor
		// already stands on the finish.
		OnFinish += Handle_Finish;
		
		var field= _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);
		var dynamicObstacles= _resolver.GetDynamicObstaclesForMoving(_actor);
		var u= NextPos(st, dynamicObstacles, field);
		// Only 1 continues. On 0 NextPos has already finished the action, and on -1 it has
		// terminated it, so no per-frame handlers are attached.
		if (1 != u)
		{
			return;
		}

		_resolver.events.OnUpdate += Handle_Update;
		_resolver.events.OnUpdate100Ms+= Handle_Update100Ms;
		_actor.GetView().PlayAnimation(_lastMoveAnimationName= _resolver.MoveAnimationName(_actor, false));
	}

	/// <summary>
	/// Advances the actor one frame along the path with Time.deltaTime and the configured speed,
	/// then moves the view there. A flag of -1 marks the target unreachable and terminates before
	/// the view moves. A flag of 0 moves to the final point and finishes; other values only move.
	/// </summary>
	private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
	{
		int directionFlag;
		var currentPosition= PSContext.NextPosWithCorrection
		(
			Time.deltaTime,
			_path,
			_actor.GetState().obstacle.position,
			_targetPosition,			
			_actor.GetState().conf.speed,			
			out directionFlag,
			field,
			st.obstacle.radius,
			dynamicObstacles
		);
		if (-1==directionFlag)
		{
			st.isTargetPositionUnreachable= true;
			Terminate();
			return directionFlag;
		}

		// On the first step the view turns toward the first point, so the actor faces its
		// direction of travel.
		if (firstUpdate)
		{
			_actor.GetView().LookAt2DPosition(currentPosition);
			firstUpdate= false;
		}

		_actor.GetView().MoveTo(currentPosition);

		if (0==directionFlag)
		{
			Finish();
		}
		return directionFlag;
	}

	private bool CheckTermination()
	{
		if (!_actor.isAlive)
		{
			ClearTargetPositionActual();
			Terminate();
			return true;
		}		

		if(!_actor.GetState().isMoving)
		{						
			Terminate();
			return true;
		}

		return false;
	}

	private void Handle_Update()
	{
		if (CheckTermination()) return;

		var st= _actor.GetState();
		var dynamicObstacles= _resolver.GetDynamicObstaclesForMoving(_actor);
		var field= _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);
		NextPos(st, dynamicObstacles, field);
		var lastMoveAnimationName= _resolver.MoveAnimationName(_actor, false);
		if (_lastMoveAnimationName!=lastMoveAnimationName)
		{
			_actor.GetView().PlayAnimation(_lastMoveAnimationName=lastMoveAnimationName);
		}
	}

	/// <summary>
	/// Rebuilds the path only while the actor is farther than PSContext.error from the target
	/// position, so an actor standing at its finish does not replan every tick.
	/// </summary>
	private void Handle_Update100Ms()
	{
		if (CheckTermination()) return;
		var distance= _resolver.Distance(_actor, _actor.GetState().targetPosition, 0f);
		if (distance>PSContext.error)
		{
			var success= RecalculatePath();
			if(false == success) return;
		}
	}

	//
	// Events
	//

	private void Handle_Finish(GameAction cmd)
	{
		// The finish event passes the finishing action, and only this instance is handled. It
		// clears targetPositionActual, raises OnMoveFinished and detaches the handler.
		if(ReferenceEquals(this, cmd))
		{
			ClearTargetPositionActual();
			LangUtils.InvokeEvent(_resolver.events.OnMoveFinished, _actor);
			OnFinish -= Handle_Finish;
		}
	}

	//
	// helpers
	//

	private void ClearTargetPositionActual()
	{
		if(_actor.isAlive)
		{
			_actor.GetState().targetPositionActual= false;
		}
	}

	//
	// Release
	//

	protected override void Release()
	{
		// Removing a handler that was never added does nothing for C# events, so Release is
		// correct even when Start exited before subscribing.
		_resolver.events.OnUpdate-= Handle_Update;
		_resolver.events.OnUpdate100Ms-= Handle_Update100Ms;

		base.Release();
	}

	public override string ToString()
	{
		return "Move";
	}
}
