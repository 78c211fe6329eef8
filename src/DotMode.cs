using System;
using System.Collections.Generic;

/// <summary>
/// Item effect that applies a damage-over-time profile parsed from the effect parameters to the
/// actor.
/// </summary>
public class DotMode : ActorItemEffectProfile
{
    private ActorDotProfile _dotProfile;

    /// <summary>
    /// Static list shared by every instance and passed to the parser on each Init.
    /// </summary>
    private static List<string> _tmpEffects = new List<string>();
    protected override void Init(ItemEffectRef conf, float[] values)
    {
        _dotProfile = AbilityXmlHelper.DotProfile(conf.params_, _tmpEffects);
        // values must hold at least one entry, and the damage is rounded up: 12.2 becomes 13.
        _dotProfile.damageProfile.damage = (int)Math.Ceiling(values[0]);
    }

    public override void Apply(Actor actor, ActorsResolver resolver, ItemSlot slot)
    {
        resolver.abilityResolver.Dot(null, actor, _dotProfile, true);
    }
}
