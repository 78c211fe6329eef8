/// <summary>
/// Three states of a timer; Present is zero, the default value.
/// </summary>
public enum TimerState
{
	Present = 0,
	NotPresent = 1,
	PresentButUnavailable = 2
}
