/// <summary>
/// Holds shake magnitude and duration; both default to zero, with no unset marker.
/// </summary>
public class ActorShakeProfile
{
  public float magnitude;

  public float duration;
  
}
