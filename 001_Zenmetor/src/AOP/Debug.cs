using System.Diagnostics;

namespace AOP
{
	/// <summary>
	/// Debug output that a file takes in place of UnityEngine.Debug (using Debug=AOP.Debug): the
	/// engine's log calls, compiled only when LOGGING_ENABLED is defined.
	/// </summary>
	public static class Debug
	{
		[Conditional(Zenmetor.Diagnostics.DiagnosticsDefine.LoggingEnabled)]
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(message);
		}

		[Conditional(Zenmetor.Diagnostics.DiagnosticsDefine.LoggingEnabled)]
		public static void LogWarning(object message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		[Conditional(Zenmetor.Diagnostics.DiagnosticsDefine.LoggingEnabled)]
		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}
