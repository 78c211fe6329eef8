/*
 * Moves an actor along a given list of points without path planning, one step per update through
 * PSContext.ForceNextPos. The action finishes when the actor dies or no valid next position
 * remains. When it finishes, OnMoveFinished is raised for the actor.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorActionForceMove : ActorAction
{
	private Actor _actor;
	private List<Vector2> _path;

	public ActorActionForceMove(ActorsResolver resolver, Actor actor, List<Vector2> path)	: base(resolver)
	{
		_actor = actor;
		_path = path;
	}

	public override void Start ()	
	{
		_resolver.events.OnUpdate += Handle_Update;
		_actor.GetView().PlayAnimation(_resolver.MoveAnimationName(_actor, true));
		OnFinish += Handle_Finish;

		base.Start ();
	}

	private void Handle_Update()
	{
		if (!_actor.isAlive)
		{
			Finish();
			return;
		}

		bool isValid;
		Vector2 newPos = PSContext.ForceNextPos(
			Time.deltaTime, 
			_path, 
			_actor.GetState().obstacle.position, 
			_actor.GetState().conf.speed,
			out isValid);

		if (!isValid)
		{
			Finish();
			return;
		}

		// сдвигаем на новую позицию
		_actor.GetView().MoveTo(newPos);
	}

	private void Handle_Finish(GameAction cmd)
	{
		// OnFinish passes in the action that finished. This handler reacts only to its own action
		// and unsubscribes after the first call.
		if (this == cmd)
		{
			LangUtils.InvokeEvent(_resolver.events.OnMoveFinished, _actor);
			OnFinish -= Handle_Finish;
		}
	}

	protected override void Release ()
	{
		_resolver.events.OnUpdate -= Handle_Update;
	}

	public override string ToString ()
	{
		return "ForceMove";
	}
}
