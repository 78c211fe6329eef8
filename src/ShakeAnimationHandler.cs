using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shakes the camera when one of the configured animation events fires. Start stamps each inspector
/// entry with the shake event type, indexes it by its event parameters, and registers those
/// parameters with the ApplyAnimationEventHandler. Incoming events are looked up in that index, and
/// unmatched events are ignored.
/// </summary>
public class ShakeAnimationHandler : MonoBehaviour
{
	[System.Serializable]
	public class ShakeEvent
	{
		public AnimationEventHandler.EventParameters eventParams;
		public float magnitude;
		public float duration;
	}
	public ShakeEvent[] shakeEvents;

	private ApplyAnimationEventHandler _animationEventHandler;
	private Dictionary<AnimationEventHandler.EventParameters, ShakeEvent> _shakeEvents =
		new Dictionary<AnimationEventHandler.EventParameters, ShakeEvent>();

	void Start()
	{
		_animationEventHandler = GetComponent<ApplyAnimationEventHandler>();
		_animationEventHandler.OnApplyAnimation += Handle_ApplyAnimation;

		foreach (var shakeEvent in shakeEvents)
		{
			// The type is set before storing, so the key and the registered events carry it.
			shakeEvent.eventParams.type = AnimationEventHandler.EventType.AET_ShakeEvent;

			// Assigning through the indexer means an entry whose key equals an earlier one
			// replaces it instead of throwing.
			_shakeEvents[shakeEvent.eventParams] = shakeEvent;
		}

		AddEvents();
	}

	private void Handle_ApplyAnimation(AnimationEventHandler.EventParameters eventParams)
	{
		ShakeEvent shakeEvent;
		// The camera shakes only for events found in the index, using that entry's magnitude and
		// duration.
		if (_shakeEvents.TryGetValue(eventParams, out shakeEvent))
		{
			CamShaker.ShakeIfExist(shakeEvent.magnitude, shakeEvent.duration);
		}
	}

	private void AddEvents()
	{
		_animationEventHandler.AddEvents(_shakeEvents.Keys.ToArray());
	}
}
