/*
 * Describes a damage-over-time hit: damage profile, period, duration, attack modifications and an
 * optional time effect, with null, NaN and -1 meaning unset.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorDotProfile
{
  public List<ActorModification> forAttack = null;

  public ActorDamageProfile damageProfile = null;

  public float period = float.NaN;

  public float duration = float.NaN;

  public int withEffect = -1;

  public ActorTimeEffect effect = null;

  /// <summary>
  /// Takes only the fields other has set; effect is never copied, so a copy starts with effect
  /// null.
  /// </summary>
  public ActorDotProfile(ActorDotProfile other)
  {
    LangUtils.Override<List<ActorModification>>(ref this.forAttack,    other.forAttack);
    LangUtils.Override<ActorDamageProfile>     (ref this.damageProfile, other.damageProfile);

    if (!float.IsNaN(other.period))
      this.period = other.period;

    if (!float.IsNaN(other.duration))
      this.duration = other.duration;

    if (other.withEffect != -1)
      this.withEffect = other.withEffect;
  }

  public ActorDotProfile()
  { }
}
