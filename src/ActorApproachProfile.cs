/*
 * Holds how an actor approaches its target, using UNDEF, null, -1 and NaN to mark fields left
 * unset. Override layers another profile onto this one and returns this, so profiles can be
 * stacked from general to specific. Scalar fields are taken from the other profile only when it
 * has set them, and reference fields go through LangUtils.Override; the copy constructor applies
 * the same layering to a blank profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActorApproachProfile
{
  public enum Type { NORMAL, CHARGE, TELEPORT, JUMP, UNDEF }
  public Type type = Type.UNDEF;

  public List<ActorModification> forApproach = null;

  public string[] animations = null;

  public int blockAbilityCast = -1;

  public float attackDistance = float.NaN;

  public int jumpSize = -1;
  
  public ActorChangeTargetProfile changeTargetProfile = null;

  public ActorApproachProfile(ActorApproachProfile other)
  {
    Override(other);
  }
  public ActorApproachProfile()
  {}

  public ActorApproachProfile Override(ActorApproachProfile other)
  {
    if (other.type != Type.UNDEF)
      type = other.type;

    LangUtils.Override<List<ActorModification>>(ref this.forApproach, other.forApproach);
    LangUtils.Override<ActorChangeTargetProfile>(ref changeTargetProfile, other.changeTargetProfile);
    LangUtils.Override<string[]>(ref this.animations, other.animations);

    // Zero counts as set; only negative values such as the default -1 are skipped.
    if (0 <= other.blockAbilityCast)
      this.blockAbilityCast = other.blockAbilityCast;

    if (0 <= other.jumpSize)
      this.jumpSize = other.jumpSize;

    if (!float.IsNaN(other.attackDistance))
      this.attackDistance = other.attackDistance;

    return this;
  }

  public bool isCharge
  {
    get { return Type.CHARGE == type; }
  }

  public bool targetAlwaysReached
  {
    // Any attackDistance above 1000 counts as always in reach; an unset NaN distance compares
    // false, so it gives false.
    get { return 1000.0f < attackDistance; }
  }
}
