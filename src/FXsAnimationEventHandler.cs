/// <summary>
/// Shows visual effects on a character's animation events: each entry of fxEvents names an
/// animation and the VFX reference whose effect is attached to the character when that
/// animation's effect event arrives. The effect ids are also what precaching reads.
/// </summary>
public class FXsAnimationEventHandler : AnimationEventHandler
{
	[System.Serializable]
	public class FXEvent
	{
		public string animationName;
		public string effectId;
	}

	public FXEvent[] fxEvents = new FXEvent[0];

	protected override void DefaultOnAnimationEvent(AnimationEventHandler.EventParameters eventParameters)
	{
		foreach (FXEvent fxEvent in fxEvents)
		{
			if (eventParameters.IsNecessaryEffectEvent(fxEvent.animationName))
			{
				new ActorFX(DungeonUtils.LoadFXPrefab(fxEvent.effectId)).Start(gameObject);
			}
		}
	}
}
