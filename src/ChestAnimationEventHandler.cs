/*
 * Plays the configured sound, ChestFell unless changed, whenever the chest animation raises a
 * sound-type event; it ignores every other animation event.
 */
using UnityEngine;

public class ChestAnimationEventHandler : AnimationEventHandler {
		public string soundId = "ChestFell";

		protected override void DefaultOnAnimationEvent(AnimationEventHandler.EventParameters eventParameters)
		{
			if (eventParameters.type == AnimationEventHandler.EventType.AET_SoundEvent)
			{			
				SoundManager.PlaySound(soundId);
			}
		}
}
