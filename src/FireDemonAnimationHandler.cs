using UnityEngine;

/// <summary>
/// Reacts to the "jump_away" animation events on the same GameObject. The apply event hides the
/// actor underground. The effect event plays the portal sound and shows a localized floating cue
/// next to the actor's text position. Both need an ActorIdentifier with an actor set.
/// </summary>
public class FireDemonAnimationHandler : MonoBehaviour
{
	private ApplyAnimationEventHandler _applyAnimationEventHandler;
	public string PortalSoundId = "Portal";

	void Start()
	{
		_applyAnimationEventHandler = GetComponent<ApplyAnimationEventHandler>();
		// Start throws if the GameObject has no ApplyAnimationEventHandler.
		_applyAnimationEventHandler.OnApplyAnimation += Handle_ApplyAnimation;
	}

	private void Handle_ApplyAnimation(AnimationEventHandler.EventParameters eventParams)
	{
		if (eventParams.IsNecessaryApplyEvent("jump_away"))
		{
			var actorIdentifier = GetComponent<ActorIdentifier>();
			if (null != actorIdentifier && actorIdentifier.actor != null)
			{
				actorIdentifier.actor.GetView().HideUnderGround(true);
			}
		}
		// This is a separate check, so one event can match the apply case, the effect case, or
		// both.
		if (eventParams.IsNecessaryEffectEvent("jump_away"))
		{
			var actorIdentifier = GetComponent<ActorIdentifier>();
			if (null != actorIdentifier && actorIdentifier.actor != null)
			{
				SoundManager.PlaySound(PortalSoundId);

				// The camera is looked up by name on every effect event, and nothing is shown if
				// it or its Camera component is missing.
				var camera = GameObject.Find("DungeonCamera");
				if (camera != null)
				{
					var theCamera = camera.GetComponent<Camera>();
					if (theCamera != null)
					{
						var offset = new Vector3(100, 10, 0);
						var message = Zenmetor.Localization.Strings.GetString("IDS_TUTORIAL_FIRELORD_CUE");

						Vector3 textPosition = UnityUtils.GameToUI(theCamera, actorIdentifier.actor.GetView().textPosition);
						// The offset moves the text 100 UI units left and 10 down from the
						// converted position: (x-100, y-10, z).
						UIFloatingManager.AddText(message, textPosition + new Vector3(-offset.x, -offset.y, offset.z),
							UIFloatingStyle.COMBAT_FIRELORD_CUE);
					}
				}
			}
		}
	}
}
