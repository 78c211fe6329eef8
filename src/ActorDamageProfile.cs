/// <summary>
/// Pairs a damage amount with its type, defaulting to zero WHITE damage.
/// </summary>
public class ActorDamageProfile
{
  public int damage = 0;

  public DamageType damageType = DamageType.WHITE;
}
