/*
 * Moves a frightened actor to a random free position between the configured fear radii. The route
 * is planned once in Start and followed one step per frame. Start ends the action when the actor
 * is dead, has zero speed, no free position is found or no path exists. Otherwise it steps once
 * and subscribes the frame handler only when that step returns 1.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActorActionMoveUnderFear : ActorAction
{
	private Actor _actor;
	private DungeonPathfindingResolver _pfResolver;	
	private LinkedList<Vertex.Vector> _path;
	/// <summary>
	/// Random destination chosen once in Start and never replanned.
	/// </summary>
	private Vector2 _nextPosition;
	private bool firstUpdate = true;		
	
	public ActorActionMoveUnderFear(ActorsResolver resolver, Actor actor) : base (resolver)
	{
		_actor= actor;
	}

	//
	// Start
	//
	
	public override void Start ()
	{
		base.Start();

		if (!_actor.isAlive)
		{
			Terminate();
			return;
		}

		var st= _actor.GetState();
		if (0 == st.conf.speed)
		{	// как так...?
			Terminate();
			return;
		}
		
		_pfResolver= _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		var field= _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);
		var dynamicObstacles= _resolver.GetDynamicObstaclesForMoving(_actor);
		// Dynamic obstacles are stamped into the field only for the position search and path
		// planning. They are removed again on both the failure and the success path.
		PSContext.AddDynamic(field, dynamicObstacles, st.obstacle.radius);
		
		bool success;
		_nextPosition= PSContext.FindRandomFreePositionInCircleForPath(
			st.obstacle.position, 
			_resolver.ctx.app.conf.combat.minRadiusForFear, 
			_resolver.ctx.app.conf.combat.maxRadiusForFear, 
			field, 
			out success
		);
		if(!success)
		{
			PSContext.RemoveDynamicAndHardInfo(field);

			Terminate();
			return;
		}
		
		success= PSContext.GetBestPath(out _path, field, _actor.GetState().obstacle.position, _nextPosition);		
		PSContext.RemoveDynamicAndHardInfo(field);

		if(!success)
		{
			Terminate();
			return;
		}

		// This first step reuses the obstacle list captured before planning. The frame handler
		// fetches a fresh list every frame.
		var u= NextPos(st, dynamicObstacles, field);

		if (1 != u)
		{
			return;
		}
		
		_resolver.events.OnUpdate += Handle_Update;	
		_actor.GetView().PlayAnimation( _resolver.MoveAnimationName(_actor, true));
	}
	
	private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
	{
		int directionFlag;
		var currentPosition= PSContext.NextPosWithCorrection
		(
			Time.deltaTime,
			_path,
			_actor.GetState().obstacle.position,
			_nextPosition,			
			_actor.GetState().conf.speed,			
			out directionFlag,
			field,
			st.obstacle.radius,
			dynamicObstacles
		);

		// The view turns toward the first point even when the step returns -1 and the action then
		// terminates without moving.
		if (firstUpdate)
		{
			_actor.GetView().LookAt2DPosition(currentPosition);
			firstUpdate= false;
		}

		if(-1==directionFlag)
		{
			Terminate();
			return directionFlag;
		}
		
		_actor.GetView().MoveTo(currentPosition);
		
		if (0==directionFlag)
		{
			Finish();
		}
		return directionFlag;
	}

	private void Handle_Update()
	{
		// Repeats Start's death and zero-speed checks every frame, since no shared
		// CheckTermination exists here.
		if(!_actor.isAlive)
		{
			Terminate();
			return;
		}
		
		var st= _actor.GetState();
		if (0 == st.conf.speed)
		{	// как так...?
			Terminate();
			return;
		}

		var dynamicObstacles= _resolver.GetDynamicObstaclesForMoving(_actor);
		var field= _pfResolver.GetSmallFieldByRadius(st.obstacle.radius, st.movingToVisibleArea);
		NextPos(st, dynamicObstacles, field);
	}
	
	//
	// Release
	//
	
	protected override void Release ()
	{
		_resolver.events.OnUpdate-= Handle_Update;
		
		base.Release();
	}
}
