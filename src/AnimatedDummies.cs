/*
 * Drives a legacy Animation clip found on this object or a child and exposes named dummy
 * transforms whose world poses follow that clip. Awake maps each name in animatedDummies to a
 * transform found under this object and takes the first animation state as the default. Play
 * starts an ActionPlay on the current state, and until that action finishes LateUpdate passes each
 * registered dummy's transform to its callback. SampleDummyAt instead poses the hierarchy at one
 * normalized time and reads a dummy's world position and rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------------

public class AnimatedDummies : MonoBehaviour, IAnimatedDummies
{
	public List<string> animatedDummies = new List<string>();
	/// <summary>
	/// Filled once in Awake; a duplicate name in animatedDummies makes Dictionary.Add throw, and
	/// GetDummyTransform throws KeyNotFoundException for a name missing here.
	/// </summary>
	private Dictionary<string, Transform> dummies2tfm = new Dictionary<string, Transform>();
	private Animation _animation;
	private AnimationState _animationState;
	private string _defaultAnimationStateName;
	
	// Variables used to make DIY animation with LateUpdate calling
	private Dictionary<string, Action<Transform>> _onDummyUpdates;
	private bool _bIsPlaying;
	
	private ActionPlay _action;
	
	public void Awake()
	{
		for (int i = 0; i < animatedDummies.Count; i++)
		{
			dummies2tfm.Add(animatedDummies[i], UnityUtils.FindTransform(transform, animatedDummies[i]));
		}
		
		_animation = this.GetComponentInChildren<Animation>();
		if (_animation != null)
		{
			// Only the first state the Animation enumerates is taken; it becomes the default that
			// an empty clip name and SampleDummyAt return to.
			foreach (AnimationState anim in _animation)
			{
				_animationState = anim;
				_defaultAnimationStateName = _animationState.name;
				break;
			}
			
			_animation.Stop();
		}
	}
	
	public UnityEngine.Transform GetDummyTransform(string dummy)
	{
		return dummies2tfm[dummy];
	}
	
	public void Play(float from, float to, Action onFinish)
	{
		// A fresh empty map leaves LateUpdate with nothing to call for this overload.
		_onDummyUpdates = new Dictionary<string, Action<Transform>>();
		_bIsPlaying = true;
		_action = new ActionPlay(_animation, _animationState.name, from, to);
		_action.OnFinish += delegate(GameAction a)
		{
			_bIsPlaying = false;
			LangUtils.InvokeEvent(onFinish);
		};
		_action.Start();
	}
	
	public void Play(float from, float to, Dictionary<string, Action<Transform>> onDummyUpdates, Action onFinished)
	{
		Play(from, to, onDummyUpdates, onFinished, string.Empty);
	}
	
	public void Play(float from, float to, Dictionary<string, Action<Transform>> onDummyUpdates, Action onFinished, string clipName)
	{
		_onDummyUpdates = onDummyUpdates;
		_bIsPlaying = true;
		// A non-empty clipName switches the state by name, while an empty one restores the
		// default, so a clip chosen earlier does not carry over into later plays.
		if(0 < clipName.Length && clipName != _animationState.name)
		{
			_animationState = _animation[clipName];
		}
		if(clipName.Length == 0 && _defaultAnimationStateName != _animationState.name)
		{
			_animationState = _animation[_defaultAnimationStateName];
		}
		_action = GetPlayAction(from, to);
		_action.OnFinish += delegate(GameAction a)
		{
			_bIsPlaying = false;
			LangUtils.InvokeEvent(onFinished);
		};
		_action.Start();
	}

	public void StopPlaying()
	{
		if(_bIsPlaying)
		{
			_action.Terminate();
			_bIsPlaying = false;
		}
	}
	
	public void LateUpdate()
	{
		// LateUpdate runs after Unity has updated the frame's animations, so the callbacks see the
		// animated pose of each dummy.
		if (_bIsPlaying)
		{
			foreach(var kp in _onDummyUpdates)
			{
				Action<Transform> action = kp.Value as Action<Transform>;
				LangUtils.InvokeEvent(action, GetDummyTransform(kp.Key));
			}
		}
	}
	
	public ActionPlay GetPlayAction(float from, float to)
	{
		return new ActionPlay(_animation, _animationState.name, from, to);
	}
	
	public float GetAnimationTime()
	{
		return _animation.clip.length;
	}
	
	public void SampleDummyAt(string dummy, float normalizedTime, out Vector3 position, out Quaternion rotation)
	{
		if(_defaultAnimationStateName != _animationState.name)
		{
			_animationState = _animation[_defaultAnimationStateName];
		}
		// Sample applies the pose at normalizedTime at once, and stopping and disabling the state
		// afterwards leaves the transforms at that pose with no playback; for example 0.5 reads
		// the dummy halfway through the default clip.
		_animationState.normalizedTime = normalizedTime;
		_animationState.enabled = true;
		_animation.Play(_animationState.name);
		_animation.Sample();
		_animation.Stop();
		_animationState.enabled = false;
	
		Transform selectedDummy = dummies2tfm[dummy];
		position = selectedDummy.position;
		rotation = selectedDummy.rotation;
	}
	
	public bool DummyExists(string dummy)
	{
		return dummies2tfm.ContainsKey(dummy);
	}
}
