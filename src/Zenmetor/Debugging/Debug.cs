namespace Zenmetor.Debugging
{
	/// <summary>
	/// The framework's debug output, named by App (using ZenmetorDebug = Zenmetor.Debugging.Debug).
	/// No file logs through it, so it holds nothing.
	/// </summary>
	public static class Debug
	{
	}
}
