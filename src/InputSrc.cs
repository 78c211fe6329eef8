/// <summary>
/// Identifiers for input sources, including hardware, software and programmatic ones
/// </summary>
public enum InputSrc
{
	/// <summary>
	/// There is no zero member, so default(InputSrc) matches no named source.
	/// </summary>
	PCKeyboard = 1,
	Mouse = 2,
	TouchPad = 3,
	MouseLeft = 10,
	MouseRight = 11,
	MouseMiddle = 12,
	Finger1 = 20,
	Finger2 = 21,
	Finger3 = 22
}
