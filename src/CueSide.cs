/// <summary>
/// Two sides for a cue, with LEFT as the zero default.
/// </summary>
public enum CueSide
{
	LEFT = 0,
	RIGHT
}
