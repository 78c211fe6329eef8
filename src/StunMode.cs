using LitJson;

/// <summary>
/// Item effect that sets a stun profile on the main-hand or off-hand hit profile, depending on the
/// slot.
/// </summary>
public class StunMode : ActorItemEffectProfile
{
    private ActorStunProfile _stunProfile;
    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _stunProfile = AbilityXmlHelper.StunProfile(conf.params_);
        // values needs at least two entries. values[0] is a percentage, so 25 becomes a rate of
        // 0.25, and 0 keeps the parsed rate.
        if (values[0] != 0f)
        {
            _stunProfile.rate = values[0] / 100;
        }
        if (values[1] > 0)
        {
            // Only a positive values[1] replaces the parsed animation time.
            _stunProfile.animProfile.time = values[1];
        }
    }
    public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
        // OFF_HAND goes to the off-hand profile, and every other slot, including BOTH_HANDS, goes
        // to main-hand.
        if (slot == ItemSlot.OFF_HAND)
        {
            actor.GetState().hitProfile.offHand.stunProfile = _stunProfile;
        }
        else
        {
            actor.GetState().hitProfile.mainHand.stunProfile = _stunProfile;
        }
    }
}
