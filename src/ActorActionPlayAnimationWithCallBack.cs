/*
 * Plays an animation for a fixed delay and calls a callback for each matching event from the
 * actor's ApplyAnimationEventHandler, passing a running index. With amountCallback 3, the callback
 * gets 0, 1 and 2, and the action then stops listening. The delay from ActorActionDelay still
 * decides when the action ends.
 */
using UnityEngine;
using System;

public class ActorActionPlayAnimationWithCallBack : ActorActionDelay
{
	private Actor _actor;
	private string _animatioName;
	private Action<int> _callback;
	private ApplyAnimationEventHandler _eventHandler;
	private int _counter;
	private int _amountCallback;
	
	public ActorActionPlayAnimationWithCallBack(ActorsResolver resolver,
	                                            Actor actor,
	                                            string animatioName,
	                                            float delay,
	                                            Action<int> callback,
	                                            int amountCallback = 1) : base(resolver, delay)
	{
		_actor = actor;
		_animatioName = animatioName;
		_callback = callback;
		_counter = 0;
		_amountCallback = amountCallback;
	}
	
	private void Handle_AnimationEvent(AnimationEventHandler.EventParameters eventParams)
	{
		// Events for other animations, and any events after the count is reached, are ignored.
		if(_counter < _amountCallback && eventParams.IsNecessaryApplyEvent(_animatioName))
		{
			LangUtils.InvokeEvent(_callback, _counter);
			++_counter;
			
			if(_counter == _amountCallback)
			{
				_eventHandler.OnApplyAnimation -= Handle_AnimationEvent;
			}
		}
	}

	public override void Start ()
	{
		base.Start();
		
		if(_actor.isAlive)
		{
			var form = _actor.GetView();
			// The actor's GameObject must carry an ApplyAnimationEventHandler component.
			_eventHandler = form.go.GetComponent<ApplyAnimationEventHandler>();
			_eventHandler.OnApplyAnimation += Handle_AnimationEvent;
			
			form.StopAnimation();
			form.PlayAnimation(_animatioName);
		}
		else
		{
			this.Terminate();
		}
	}
	
	protected override void Release()
	{
		// The handler may already have been removed after the last callback; removing it again has
		// no effect.
		if(null != _eventHandler && this.actionState == ActionState.Started)
		{
			_eventHandler.OnApplyAnimation -= Handle_AnimationEvent;
		}
		
		base.Release();
	}

}
