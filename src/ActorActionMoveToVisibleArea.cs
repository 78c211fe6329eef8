/*
 * Moves an actor toward a rally point taken from state.targetPosition, shifted to a nearby free
 * cell when that point is blocked. The actor steps every frame, and the route is rebuilt every 300
 * ms tick. Start reads breakMovingToRallyPoint from a monster reference, plans through
 * RecalculatePath and subscribes both handlers only when the first step returns 1. CheckFreeArea
 * decides how an attempt ends: the action finishes once the actor's own cell is clear. Otherwise
 * it terminates or keeps going, as the caller asks.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActorActionMoveToVisibleArea : ActorAction
{
	private Actor _actor;
	private DungeonPathfindingResolver _pfResolver;
	
	private LinkedList<Vertex.Vector> _path;
	private Vector2 _targetPosition;
	private bool firstUpdate = true;
	/// <summary>
	/// True only for actors whose reference is a ClassMonsterRef with that setting on. It lets the
	/// action stop at the first free cell without reaching the rally point.
	/// </summary>
	private bool _breakMovingToRallyPoint= false;
	
	public ActorActionMoveToVisibleArea(ActorsResolver resolver, Actor actor) : base (resolver)
	{
		_actor= actor;
	}

	/// <summary>
	/// Checks the rally point against a field of walls plus dynamic obstacles. A blocked point is
	/// replaced by searching circles around it, radius 0 to 2 first and then 2 to 4 if nothing was
	/// found. The second search's result is returned as it comes.
	/// </summary>
	private Vector2 GetFreeRallyPoint(Vector2 rallyPoint)
	{
		var state= _actor.GetState();
		var field= _pfResolver.GetSmallFieldByRadius(state.obstacle.radius, false);
		PSContext.AddDynamic (field, _resolver.GetDynamicObstaclesForMoving(_actor), state.obstacle.radius);
		if (field.IsWall(field.VertexByPosition(rallyPoint)))
		{
			var isFound = false;
			var resultPoint= PSContext.FindNearestFreePositionInCircle(rallyPoint, 0, 2, state.obstacle.radius, field, out isFound);
			if( !isFound )
			{
				resultPoint= PSContext.FindNearestFreePositionInCircle(rallyPoint, 2, 4, state.obstacle.radius, field, out isFound);
			}
			field.dynamicField = null;
			return resultPoint;
		}
		else
		{	//рсли сразу знаем куда идти, то зачем искать добавку над мертвой точкой
			PSContext.RemoveDynamicAndHardInfo (field);
			return rallyPoint;
		}
	}

	/// <summary>
	/// Tests whether the actor's current cell is free on a field with dynamic obstacles, which are
	/// cleared again before acting. False means the action has ended: it finished because the cell
	/// is free, or it terminated as unreachable when terminate is true. True means keep moving.
	/// With terminate true, both branches end the action, so the result is always false.
	/// </summary>
	private bool CheckFreeArea(Actor.State st, bool terminate)
	{
		var fieldTemp= _pfResolver.GetSmallFieldByRadius ( st.obstacle.radius, false);
		var dynamicObstacles= _resolver.GetDynamicObstaclesForMoving(_actor);
		PSContext.AddDynamic (fieldTemp, dynamicObstacles, st.obstacle.radius);
		var isFlagPositionFree= ! fieldTemp.IsWall(fieldTemp.VertexByPosition(_actor.GetState().obstacle.position));
		PSContext.RemoveDynamicAndHardInfo (fieldTemp);
		if( isFlagPositionFree )
		{
			Finish();
			return false;
		}

		if(terminate)
		{
			st.isTargetPositionUnreachable= true;
			Terminate();
			return false;
		}

		return true;
	}

	private bool RecalculatePath()
	{
		var state= _actor.GetState();
		_targetPosition= GetFreeRallyPoint(state.targetPosition);
		var field= _pfResolver.GetSmallFieldByRadius(state.obstacle.radius, true);

		List<ObstaclePS> dynamicObstaclesHard;
		List<ObstaclePS> dynamicObstaclesSoft;
		_resolver.GetDynamicObstaclesForMoving(_actor, out dynamicObstaclesHard, out dynamicObstaclesSoft);
		PSContext.AddDynamic (field, dynamicObstaclesHard, dynamicObstaclesSoft, state.obstacle.radius);
		var success= PSContext.GetBestPath (out _path, field, _actor.GetState().obstacle.position, _targetPosition);
		PSContext.RemoveDynamicAndHardInfo (field);
		// Worked cases: a path found with the setting off skips the check and keeps moving. A path
		// found with the setting on finishes on a free cell and otherwise continues. No path
		// finishes on a free cell and otherwise terminates.
		if(false == success || _breakMovingToRallyPoint)
		{
			if( false == CheckFreeArea(state, !success) ) return false;
		}

		return true;
	}

	//
	// Start
	//

	public override void Start ()
	{
		base.Start();
		// Subscribed first, ahead of every early exit in Start and any Finish from the first step.
		OnFinish += Handle_Finish;

		if (CheckTermination()) return;

		_pfResolver= _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		var st= _actor.GetState();
		// The as-cast after the is-check cannot yield null. Any other reference type leaves the
		// setting off.
		_breakMovingToRallyPoint= st.reference is ClassMonsterRef 
			? (st.reference as ClassMonsterRef).breakMovingToRallyPoint
			: false;

		if (false==RecalculatePath()) return;

		var field= _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, true);
		var dynamicObstacles= _resolver.GetDynamicObstaclesForMoving(_actor);
		var u= NextPos(st, dynamicObstacles, field);
		// Only 1 keeps going. On 0 and -1, NextPos has already finished or ended the action.
		if (1 != u)
		{
			return;
		}

		_resolver.events.OnUpdate += Handle_Update;
		_resolver.events.OnUpdate300Ms+= Handle_Update300Ms;
		_actor.GetView().PlayAnimation(_resolver.MoveAnimationName(_actor, true));
	}

	/// <summary>
	/// Takes one frame's step toward _targetPosition. On -1, CheckFreeArea runs with terminate set,
	/// which always ends the action, so the view is not moved. Otherwise the view faces the first
	/// point once, moves, and finishes on 0.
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
			if( false == CheckFreeArea(st, true) ) return directionFlag;
		}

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
		var field= _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, true);
		NextPos(st, dynamicObstacles, field);
	}

	/// <summary>
	/// Replans every 300 ms with no distance check, so a rally point that becomes blocked or free
	/// is noticed on the next tick. A failed replan has already ended the action.
	/// </summary>
	private void Handle_Update300Ms()
	{
		if (CheckTermination()) return;

		var success= RecalculatePath();
		if (false == success) return;
	}

	//
	// Events
	//
	
	private void Handle_Finish(GameAction cmd)
	{        
		// Handles only this instance finishing. It clears targetPositionActual, raises
		// OnMoveFinished and detaches the handler.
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
	
	protected override void Release ()
	{
		// Removing handlers that were never added does nothing, so Release also covers early exits
		// from Start.
		_resolver.events.OnUpdate-= Handle_Update;
		_resolver.events.OnUpdate300Ms-= Handle_Update300Ms;

		base.Release();
	}
	
	public override string ToString()
	{
		return "MoveToVisibleArea";
	}
}
