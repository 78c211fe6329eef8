	/*
	 * Forwards each animation event to the OnApplyAnimation subscribers, and clears them when the
	 * component is destroyed.
	 */
	using System;

public class ApplyAnimationEventHandler : AnimationEventHandler
{
   	public Action<EventParameters> 	OnApplyAnimation;

	protected override void DefaultOnAnimationEvent(EventParameters eventParameters)
	{
		LangUtils.InvokeEvent(OnApplyAnimation, eventParameters);
	}

	private void OnDestroy()
	{
		OnApplyAnimation = null;
	}
}
