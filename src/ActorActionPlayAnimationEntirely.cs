/*
 * Plays an animation once and finishes when the view stops reporting it as playing, which is
 * checked on every update.
 */
using UnityEngine;

public class ActorActionPlayAnimationEntirely : ActorAction
{
	private IActorHandler _actorHandler;
	private Actor _actor;
	private string _animatioName;
	/// <summary>
	/// When false, the action plays and waits on a dead actor too, instead of terminating.
	/// </summary>
	private bool _checkAliveFlag = true;

	public ActorActionPlayAnimationEntirely(ActorsResolver resolver, IActorHandler actorHandler, string animatioName) : base(resolver)
	{
		_actorHandler = actorHandler;
		_animatioName = animatioName;
	}
	
	public ActorActionPlayAnimationEntirely(ActorsResolver resolver, IActorHandler actorHandler, string animatioName, bool checkAliveFlag) : base(resolver)
	{
		_actorHandler = actorHandler;
		_animatioName = animatioName;
		_checkAliveFlag = checkAliveFlag;
	}

	public override void Start ()
	{
		// The actor is taken from the handler at Start, not in the constructor.
		_actor = _actorHandler.GetActor();
		base.Start();
		
		if(_checkAliveFlag && !_actor.isAlive)
		{
			this.Terminate();
			return;
		}
		
		_actor.GetView().PlayAnimation(_animatioName);

		_resolver.events.OnUpdate += Handle_Update;
	}

	private void Handle_Update()
	{
		if(_checkAliveFlag && !_actor.isAlive)
		{
			this.Terminate();
		}	
		else if(!_actor.GetView().IsAnimationPlaying(_animatioName))
		{
			this.Finish();
		}
	}
	
	protected override void Release()
	{
		// The handler is removed only for a started action; removing a delegate that was never
		// added has no effect.
		if(actionState == ActionState.Started)
		{
			_resolver.events.OnUpdate -= Handle_Update;
		}
	}
}
