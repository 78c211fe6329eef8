/// <summary>
/// Duration defaults to 1 rather than NaN, so a copy keeps 1 unless other sets a duration.
/// </summary>
public class ActorTurnToEvilProfile
{
  public float duration = 1.0f;

  public float rate = float.NaN;

  public ActorTurnToEvilProfile(ActorTurnToEvilProfile other)
  {
    if (!float.IsNaN(other.duration))
      this.duration = other.duration;

    if (!float.IsNaN(other.rate))
      this.rate = other.rate;
  }

  public ActorTurnToEvilProfile()
  { }
}
