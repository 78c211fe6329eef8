using System.Diagnostics;

namespace Zenmetor.Diagnostics
{
	/// <summary>
	/// A named logger a class: the class derives a Logger from this and names it in its
	/// constructor with SetLoggerName. The log calls print "[name] message" to the engine's log;
	/// each is compiled only when LOGGING_ENABLED or its level's LOGGING_LEVEL_* symbol is defined.
	/// </summary>
	public abstract class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
	{
		private static T _instance = null;
		private static string _loggerName = typeof(T).Name;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
				}
				return _instance;
			}
		}

		public static string LoggerName
		{
			get
			{
				// Creating the instance runs the constructor, which names the logger.
				T instance = Instance;
				return _loggerName;
			}
		}

		public static void SetLoggerName(string name)
		{
			_loggerName = name;
		}

		[Conditional(DiagnosticsDefine.LoggingEnabled), Conditional(DiagnosticsDefine.LoggingLevelDebug)]
		public static void Debug(string message)
		{
			UnityEngine.Debug.Log(Format(message));
		}

		[Conditional(DiagnosticsDefine.LoggingEnabled), Conditional(DiagnosticsDefine.LoggingLevelInfo)]
		public static void Info(string message)
		{
			UnityEngine.Debug.Log(Format(message));
		}

		[Conditional(DiagnosticsDefine.LoggingEnabled), Conditional(DiagnosticsDefine.LoggingLevelWarn)]
		public static void Warn(string message)
		{
			UnityEngine.Debug.LogWarning(Format(message));
		}

		[Conditional(DiagnosticsDefine.LoggingEnabled), Conditional(DiagnosticsDefine.LoggingLevelError)]
		public static void Error(string message)
		{
			UnityEngine.Debug.LogError(Format(message));
		}

		private static string Format(string message)
		{
			return "[" + LoggerName + "] " + message;
		}
	}
}
