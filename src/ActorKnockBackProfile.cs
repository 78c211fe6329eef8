/// <summary>
/// Knockback settings where NaN and -1 mean unset; the copy constructor takes only the fields other
/// has set, leaving the rest at NaN or -1.
/// </summary>
public class ActorKnockBackProfile
{
  public float distance = float.NaN;

  public float speed = float.NaN;

  public int ignoreImmune = -1;

  public float rate = float.NaN;

  public ActorKnockBackProfile(ActorKnockBackProfile other)
  {
    if (!float.IsNaN(other.distance))
      this.distance = other.distance;

    if (!float.IsNaN(other.speed))
      this.speed = other.speed;
    
    if (!float.IsNaN(other.rate))
      this.rate = other.rate;

    if (other.ignoreImmune != -1)
      this.ignoreImmune = other.ignoreImmune;
  }

  public ActorKnockBackProfile()
  { }
}
