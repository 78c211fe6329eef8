using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-hand part of a hit; Override layers another profile over this one field by field.
/// </summary>
public class ActorHitOneHandProfile
{
  /// <summary>
  /// Influence profile deals damage, stuns, make blind, turn to evil etc.
  /// </summary>
  public List<IInfluenceSatelite> satelitesForTarget = null;

  //---- Effects related to attack with weapon ------//
  //NOTE: This profile is not for hit damage - it is about weapon(for example sword hitting enemy relative position)
  //IF weapon does graphical effect in some relative position AND after time we apply damage - than we need to make this time equal to time of attack anim playout in anim graph
  public ActorProjectileProfile projectile = null;

  /// <summary>
  /// Reference replaced, not merged, when other sets it; same for the profiles below.
  /// </summary>
  public ActorAOEProfile aoe = null;
  //---- attack damage  --------//
  public int makeDamage = -1;

  public ActorStunProfile stunProfile = null;
  public ActorKnockBackProfile knockBack = null;
  public ActorTurnToEvilProfile turnToEvil = null;
  public ActorDotProfile dot = null;
  public ActorShakeProfile shake = null;
  public ActorFormProfile form = null;

  public string hitSoundId = string.Empty;
  public string attackSoundId = string.Empty;

  //----- Animation profile ----//
  public ActorAnimationProfile animProfile = null;
  public ActorAnimationProfile critAnimProfile = null;
  public DamageType mainDamageType = DamageType.UNDEF;
  public int defaultAnimationTime = -1;


  public ActorHitOneHandProfile(ActorHitOneHandProfile other)
  {
    this.Override(other);
  }
  public ActorHitOneHandProfile()
  { }


  /// <summary>
  /// The damage type not used as main: MAGIC when main is WHITE, otherwise WHITE, including when
  /// main is UNDEF.
  /// </summary>
  public DamageType secondDamageType
  {
    get
    {
      return (DamageType.WHITE == mainDamageType) ? DamageType.MAGIC : DamageType.WHITE;
    }
  }

  public ActorHitOneHandProfile Override(ActorHitOneHandProfile other)
  {
    LangUtils.Override<ActorStunProfile>(ref this.stunProfile, other.stunProfile);
    LangUtils.Override<ActorKnockBackProfile>(ref this.knockBack, other.knockBack);
    LangUtils.Override<ActorTurnToEvilProfile>(ref this.turnToEvil, other.turnToEvil);
    LangUtils.Override<List<IInfluenceSatelite>>(ref this.satelitesForTarget, other.satelitesForTarget);

    LangUtils.Override<ActorFormProfile>(ref this.form, other.form);
    LangUtils.Override<ActorDotProfile>(ref this.dot, other.dot);
    LangUtils.Override<ActorShakeProfile>(ref this.shake, other.shake);

    LangUtils.Override<ActorAOEProfile>(ref this.aoe, other.aoe);

    // Animation and projectile profiles are merged into new objects rather than replaced, so
    // other's unset fields keep this one's values.
    if (other.animProfile != null)
      this.animProfile = new ActorAnimationProfile(this.animProfile, other.animProfile);

    if (other.projectile != null)
      this.projectile = new ActorProjectileProfile(this.projectile, other.projectile);

    if (other.critAnimProfile != null)
      this.critAnimProfile = new ActorAnimationProfile(this.critAnimProfile, other.critAnimProfile);

    if (other.mainDamageType != DamageType.UNDEF)
      this.mainDamageType = other.mainDamageType;

    if (0 <= other.defaultAnimationTime)
      this.defaultAnimationTime = other.defaultAnimationTime;

    if (0 <= other.makeDamage)
      this.makeDamage = other.makeDamage;

    // Sound ids need a non-empty string to override; a null id in other would throw here.
    if (0 < other.hitSoundId.Length)
      this.hitSoundId = other.hitSoundId;

    if (0 < other.attackSoundId.Length)
      this.attackSoundId = other.attackSoundId;

    return this;
  }

  public bool useProjectile
  { 
    get
    {
      // True only when either a prefab with velocity or an effect with delay is fully set.
      return (null != projectile) && ((!projectile.isEmpty) || (!projectile.isEffectEmpty));
    }
  }

  /// <summary>
  /// Creates a copy of other when there is no origin, so callers can assign the result
  /// unconditionally.
  /// </summary>
  public static ActorHitOneHandProfile Override(ActorHitOneHandProfile origin, ActorHitOneHandProfile other)
  {
    if (null != origin)
      return origin.Override(other);

    return new ActorHitOneHandProfile(other);
  }
}

/// <summary>
/// Whole attack: per-attack flags plus main and off hand profiles.
/// </summary>
public class ActorHitProfile
{
  public bool crit = false;

  public bool miss = false;

  public bool isOffHand = false;

  /// <summary>
  /// alwaysCrit, blockAbilityCast and alwaysHit use -1 as unset; crit, miss and isOffHand are not
  /// copied by Override.
  /// </summary>
  public int alwaysCrit = -1;

  public int blockAbilityCast = -1;

  public int alwaysHit = -1;

  public List<ActorModification> forAttack = null;

  public ActorHitOneHandProfile mainHand = null;

  public ActorHitOneHandProfile offHand = null;

  public float timeByFireRate = 0.0f;

  public ActorHitProfile(ActorHitProfile other)
  {
    Override(other);
  }
  public ActorHitProfile()
  { }

  public ActorHitProfile Override(ActorHitProfile other)
  {
    LangUtils.Override<List<ActorModification>>(ref forAttack, other.forAttack);

    if (other.offHand != null)
      this.offHand = ActorHitOneHandProfile.Override(offHand, other.offHand);

    if (other.mainHand != null)
      this.mainHand = ActorHitOneHandProfile.Override(mainHand, other.mainHand);

    if (0 <= other.alwaysCrit)
      this.alwaysCrit = other.alwaysCrit;

    if (0 <= other.blockAbilityCast)
      this.blockAbilityCast = other.blockAbilityCast;

    if (0 <= other.alwaysHit)
      this.alwaysHit = other.alwaysHit;

    return this;
  }

  public bool useOffHand
  {
    // Off hand is usable only if it has the animation matching the crit state.
    get { return ((!crit && (null != offHand && null != offHand.animProfile)) || (crit && (null != offHand && null != offHand.critAnimProfile))); }
  }

  public ActorHitOneHandProfile currentOneHandProfile
  {
    // May be null if the chosen hand was never set.
    get { return isOffHand ? offHand : mainHand; }
  }
}
