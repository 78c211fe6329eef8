/*
 * Sets off a two-part area effect at the ability's inherited position. Init reads knock-back
 * settings from the app's resurrect configuration, and it must run before EmmitAction, which uses
 * them. Each emission starts two AOE actions from the same start parameters: a knock-back ring of
 * the configured radius, then a resurrect-bomb pass with unbounded reach.
 */
using UnityEngine;

public class AOE_Bomb : ActorAbilityProfile
{
    private float _knockBackRadius;
    private ActorKnockBackProfile _knockBackProfile;

    public override void Init()
    {
        _knockBackRadius = App.Instance().conf.resurrect.bombKnockBackRadius;
        // Setting ignoreImmune to 1 marks this knock-back to ignore immunity; speed and distance
        // come from the same configuration block as the radius.
        _knockBackProfile = new ActorKnockBackProfile {
            speed = App.Instance().conf.resurrect.bombKnockBackSpeed,
            distance = App.Instance().conf.resurrect.bombKnockBackDistance,
            ignoreImmune = 1
        };
    }


    public override void EmmitAction(ActorsResolver resolver, Actor actor, int callNumber)
    {
        // knockback
        AOEStartParams startParams = new AOEStartParams(position, Vector2.one);

        AOE aoe1 = new AOE(resolver, Team.HEROES, ActorTargets.ENEMIES);
        aoe1.form = new ActorFormProfile
        {
            distance = _knockBackRadius,
            type = ActorFormProfile.Type.CIRCLE
        };

        aoe1.doDelegate = new AOEKnockBack(_knockBackProfile, null);
        // The knock-back is started before the resurrect pass, and both AOEs share one startParams
        // instance.
        resolver.abilityResolver.StartAction<AOEStartParams>(aoe1, startParams);

        // resurrect action
        AOE aoe2 = new AOE(resolver, Team.HEROES, ActorTargets.ENEMIES);
        aoe2.form = new ActorFormProfile
        {
            distance = float.PositiveInfinity,
            type = ActorFormProfile.Type.CIRCLE
        };
        aoe2.doDelegate = new AOEResurrectBomb(null);
        resolver.abilityResolver.StartAction<AOEStartParams>(aoe2, startParams);
    }
}
