/*
 * String constants naming switches for logging, the debug to critical log levels, and assertions.
 */
namespace Zenmetor.Diagnostics
{
	public static class DiagnosticsDefine
	{
		/// <summary>
		/// Being const, each value is compiled into its callers and can be an attribute argument.
		/// </summary>
		public const string LoggingEnabled = "LOGGING_ENABLED";
		public const string LoggingLevelDebug = "LOGGING_LEVEL_DEBUG";
		public const string LoggingLevelInfo = "LOGGING_LEVEL_INFO";
		public const string LoggingLevelWarn = "LOGGING_LEVEL_WARN";
		public const string LoggingLevelError = "LOGGING_LEVEL_ERROR";
		public const string LoggingLevelCritical = "LOGGING_LEVEL_CRITICAL";
		public const string AssertionEnabled = "ASSERTION_ENABLED";
	}
}
