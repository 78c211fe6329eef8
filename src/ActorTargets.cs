/// <summary>
/// Target groups an effect can pick: self, the current target, enemies, ALLIENS or all.
/// </summary>
public enum ActorTargets
{
	SELF = 0,
	CURRENT,
	ENEMIES,
	ALLIENS,
	ALL,
}
