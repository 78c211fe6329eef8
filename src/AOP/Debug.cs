namespace AOP
{
	/// <summary>
	/// The name a file takes in place of UnityEngine.Debug (using Debug=AOP.Debug). No file logs
	/// through it, so it holds nothing.
	/// </summary>
	public static class Debug
	{
	}
}
