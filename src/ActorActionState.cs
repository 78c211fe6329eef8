/// <summary>
/// States an actor can be in, from idle through attacking, moving, stunned and dead.
/// </summary>
public enum ActorActionState
{
	IDLE = 0,
    ATTACK,
    ABILITY,
    MOVE,
	FORCE_MOVE,
	STUN,
	DEATH
}
