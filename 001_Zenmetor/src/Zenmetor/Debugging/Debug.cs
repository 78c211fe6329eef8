using System.Diagnostics;

namespace Zenmetor.Debugging
{
	/// <summary>
	/// The framework's debug output: the engine's log calls, compiled only when LOGGING_ENABLED is
	/// defined, so a release build drops them.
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
