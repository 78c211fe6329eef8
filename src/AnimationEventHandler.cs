using System;
using UnityEngine;

/// <summary>
/// Delegate to execute during animation events
/// </summary>
/// <param name='eventParams'>
/// event parameter passed to executee - contains optional params
/// </param>
public delegate void OnAnimationEventCallback(AnimationEventHandler.EventParameters eventParams);

/// <summary>
/// Receives the events of the animation clips of its object and hands each on, as
/// EventParameters, to DefaultOnAnimationEvent. A clip event calls OnAnimationEvent; its
/// stringParameter names the EventType (a clip event without one is an apply event) and its
/// floatParameter is the normalized time in the clip. AddEvents puts such events into the clips.
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
	public enum EventType
	{
		AET_ApplyEvent,
		AET_EffectEvent,
		AET_SoundEvent,
		AET_ShakeEvent
	}

	/// <summary>
	/// One event of one animation. Equal parameters (same animation, type and time) are equal as
	/// dictionary keys.
	/// </summary>
	[Serializable]
	public class EventParameters
	{
		public string animationName = string.Empty;
		public EventType type;
		public float normalizedTime;

		public bool IsNecessaryApplyEvent(string animation)
		{
			return type == EventType.AET_ApplyEvent && animationName == animation;
		}

		public bool IsNecessaryEffectEvent(string animation)
		{
			return type == EventType.AET_EffectEvent && animationName == animation;
		}

		public override bool Equals(object obj)
		{
			EventParameters other = obj as EventParameters;
			return other != null && other.animationName == animationName && other.type == type && other.normalizedTime == normalizedTime;
		}

		public override int GetHashCode()
		{
			return (animationName ?? string.Empty).GetHashCode() ^ ((int)type << 16) ^ normalizedTime.GetHashCode();
		}
	}

	private const string EVENT_FUNCTION = "OnAnimationEvent";

	/// <summary>
	/// Puts an event for each of the parameters into the clip of its animation, at its normalized
	/// time. Clips are shared between copies of a model, so an event the clip already has is not
	/// added again; parameters naming an animation the model lacks are skipped.
	/// </summary>
	public void AddEvents(EventParameters[] events)
	{
		Animation anim = GetComponent<Animation>();
		if (anim == null)
		{
			return;
		}
		foreach (EventParameters parameters in events)
		{
			AnimationState state = anim[parameters.animationName];
			if (state == null || state.clip == null)
			{
				continue;
			}
			AnimationClip clip = state.clip;
			string typeName = parameters.type.ToString();
			bool present = false;
			foreach (AnimationEvent existing in clip.events)
			{
				if (existing.functionName == EVENT_FUNCTION && existing.stringParameter == typeName && existing.floatParameter == parameters.normalizedTime)
				{
					present = true;
					break;
				}
			}
			if (!present)
			{
				AnimationEvent evt = new AnimationEvent();
				evt.functionName = EVENT_FUNCTION;
				evt.stringParameter = typeName;
				evt.floatParameter = parameters.normalizedTime;
				evt.time = parameters.normalizedTime * clip.length;
				clip.AddEvent(evt);
			}
		}
	}

	public void OnAnimationEvent(AnimationEvent evt)
	{
		EventParameters parameters = new EventParameters();
		parameters.animationName = evt.animationState != null ? evt.animationState.name : string.Empty;
		parameters.type = string.IsNullOrEmpty(evt.stringParameter) ? EventType.AET_ApplyEvent : (EventType)Enum.Parse(typeof(EventType), evt.stringParameter);
		parameters.normalizedTime = evt.floatParameter;
		DefaultOnAnimationEvent(parameters);
	}

	protected virtual void DefaultOnAnimationEvent(EventParameters eventParameters)
	{
	}
}
