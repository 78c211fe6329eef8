/*
 * Describes a stun-like effect with a type, rate, animation and effect flag, using UNDEF, NaN,
 * null and -1 as unset markers.
 */
using System;

public class ActorStunProfile
{
  public enum Type { STUN, FEAR, RESURRECT, SPAWN, UNDEF }

  public Type type = Type.UNDEF;

  public float rate = float.NaN;

  public ActorAnimationProfile animProfile = null;

  public int showEffect = -1;

  public ActorStunProfile(ActorStunProfile other)
  {
    // this.animProfile is still null here, so the animation profile is built from other's alone.
    if (other.animProfile != null)
      this.animProfile = new ActorAnimationProfile(this.animProfile, other.animProfile);

    if (!float.IsNaN(other.rate))
      this.rate = other.rate;

    if (Type.UNDEF != other.type)
      this.type = other.type;

    if (other.showEffect != -1)
      this.showEffect = other.showEffect;
  }

  public ActorStunProfile()
  { }
}
