/*
 * Describes a projectile and a separate effect. Each is usable only when both its prefab and its
 * timing value, velocity or delay, are set. The merging constructor builds a profile from other,
 * filling gaps from origin, or an empty one when other carries nothing.
 */
using UnityEngine;

public class ActorProjectileProfile
{
  public float velocity = float.NaN;

  public GameObject prefab = null;

  public int selfGuided = -1;

  public float delay = float.NaN;

  public GameObject effectPrefab = null;

  public ActorProjectileProfile(ActorProjectileProfile origin, ActorProjectileProfile other)
  {    
    // Merges only when other has a usable projectile, a usable effect or an explicit selfGuided.
    // Each unset field of other then falls back to origin when origin exists; for example, other
    // with a prefab and velocity but NaN delay takes its delay from origin.
    if (!other.isEmpty || !other.isEffectEmpty || (-1 != other.selfGuided))
    {
      this.velocity       = (float.IsNaN(other.velocity) && (null != origin)) ? origin.velocity : other.velocity;
      this.prefab         = ((null == other.prefab) && (null != origin)) ? origin.prefab : other.prefab;
      this.selfGuided     = ((-1 == other.selfGuided) && (null != origin)) ? origin.selfGuided : other.selfGuided;
      this.delay          = ((float.IsNaN(other.delay) && (null != origin))) ? origin.delay : other.delay;
      this.effectPrefab   = ((null == other.effectPrefab) && (null != origin)) ? origin.effectPrefab : other.effectPrefab;
    }
    else
      Clear();
  }

  public ActorProjectileProfile()
  {   }

  private void Clear()
  {
    velocity = float.NaN;
    prefab = null;
    selfGuided = -1;
    delay = float.NaN;
    effectPrefab = null;
  }

  public bool isEmpty
  { 
    get
    {
      // A null prefab or a NaN velocity makes the projectile unusable.
      return (null == prefab) || float.IsNaN(velocity);
    }
  }

  public bool isEffectEmpty
  { 
    get
    {
      return (null == effectPrefab) || float.IsNaN(delay);
    }
  }
}
