/// <summary>
/// Operators for applying a value: ABSOLUT, PERCENT or ASSIGN; NUM_OPERATORS equals their count,
/// three.
/// </summary>
public enum ActorOperator
{
	ABSOLUT = 0,
	PERCENT,
	ASSIGN,
	NUM_OPERATORS
}
