// Stand-in for the EZGUI UI package: the animation class, of which the game names only the easing kinds.
public class EZAnimation
{
	public enum EASING_TYPE
	{
		Default = -1,
		Linear
	}
}
