/*
 * Moves an actor along a path to its target position over the static field only, one step per
 * frame, with no replanning and no finish adjustment. Start plans once through RecalculatePath,
 * takes a first step and subscribes the frame handler unless that step already finished. Only the
 * actor's death ends the move early.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActorActionMoveToTransitionPoint : ActorAction
{
	private Actor _actor;
	private DungeonPathfindingResolver _pfResolver;
	/// <summary>
	/// The field planned on and reused for every step, so the frame handler does not fetch it
	/// again.
	/// </summary>
	private PSField _field;
	
	private LinkedList<Vertex.Vector> _path;
	private bool firstUpdate= true;	
	
	public ActorActionMoveToTransitionPoint(ActorsResolver resolver, Actor actor) : base (resolver)
	{
		_actor= actor;
	}

	private bool RecalculatePath()
	{
		var state= _actor.GetState();
		_field= _pfResolver.GetSmallFieldByRadius (state.obstacle.radius, true);
		// Clearing dynamicField makes the route ignore other actors. The per-frame steps also pass
		// no dynamic obstacles.
		_field.dynamicField = null;

		// The requested target is used as is, with no search for a free finish. Failure terminates
		// the action without setting isTargetPositionUnreachable.
		var success= PSContext.GetBestPath (out _path, _field, _actor.GetState().obstacle.position, _actor.GetState().targetPosition);

		if(false == success)
		{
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

		if( CheckTermination() ) return;

		_pfResolver= _resolver.ctx.processes.Get<DungeonPathfindingResolver>();

		if(false == RecalculatePath() ) return;

		OnFinish += Handle_Finish;

		var st= _actor.GetState();		
		// Unlike the other moves, a -1 flag here neither terminates nor marks the target
		// unreachable; only 0 (already finished) skips subscribing, as in Handle_Update.
		var u= NextPos(st, null, _field);
		if(0 == u)
		{
			return;
		}
		
		_resolver.events.OnUpdate += Handle_Update;		
		_actor.GetView().PlayAnimation(_resolver.MoveAnimationName(_actor, false));
	}
	
	private int NextPos(Actor.State st, List<ObstaclePS> dynamicObstacles, PSField field)
	{
		int directionFlag;
		var currentPosition= PSContext.NextPosWithCorrection
		(
			Time.deltaTime,
			_path,
			_actor.GetState().obstacle.position,
			_actor.GetState().targetPosition,			
			_actor.GetState().conf.speed,			
			out directionFlag,
			field,
			st.obstacle.radius,
			dynamicObstacles
		);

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
	
	/// <summary>
	/// Only death ends this move early. A cleared isMoving flag does not stop it.
	/// </summary>
	private bool CheckTermination()
	{
		if (!_actor.isAlive)
		{
			ClearTargetPositionActual();
			Terminate();
			return true;
		}		

		return false;
	}
	
	private void Handle_Update()
	{
		if (CheckTermination()) return;
		
		var st= _actor.GetState();	
		NextPos (st, null, _field);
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
		_resolver.events.OnUpdate-= Handle_Update;
		
		base.Release();
	}

	public override string ToString()
	{
		return "MoveToTransitionPoint";
	}
}
