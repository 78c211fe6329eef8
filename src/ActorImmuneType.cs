/// <summary>
/// Effects an actor can be made immune to, such as stun, fear or knockback.
/// </summary>
public enum ActorImmuneType
{
	STUN = 0,
	FEAR,
	TAUNT,
	TURN_TO_EVIL,
	KNOCKBACK,
	REVIVE,
}
