using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays a configured sound when a matching animation event fires. Start sets each inspector
/// entry's event type, keys it by its event parameters, and registers those keys with the
/// ApplyAnimationEventHandler on the same GameObject. Events that are not in the dictionary are
/// ignored.
/// </summary>
public class SoundAnimationHandler : MonoBehaviour
{
	[System.Serializable]
	public class SoundEvent
	{
		public AnimationEventHandler.EventParameters eventParams;
		public string soundId;
	}
	public SoundEvent[] soundEvents;

	private ApplyAnimationEventHandler _animationEventHandler;
	private Dictionary<AnimationEventHandler.EventParameters, SoundEvent> _soundEvents =
		new Dictionary<AnimationEventHandler.EventParameters, SoundEvent>();

	void Start()
	{
		_animationEventHandler = GetComponent<ApplyAnimationEventHandler>();
		_animationEventHandler.OnApplyAnimation += Handle_ApplyAnimation;

		foreach (var soundEvent in soundEvents)
		{
			soundEvent.eventParams.type = AnimationEventHandler.EventType.AET_ShakeEvent;

			// When an entry has the same key as an earlier one, the later entry wins.
			_soundEvents[soundEvent.eventParams] = soundEvent;
		}

		AddEvents();
	}

	private void Handle_ApplyAnimation(AnimationEventHandler.EventParameters eventParams)
	{
		SoundEvent shakeEvent;
		if (_soundEvents.TryGetValue(eventParams, out shakeEvent))
		{
			SoundManager.PlaySound(shakeEvent.soundId);
		}
	}

	private void AddEvents()
	{
		// Registration happens after the loop, so every stored key, with its type already set, is
		// passed in.
		_animationEventHandler.AddEvents(_soundEvents.Keys.ToArray());
	}
}
