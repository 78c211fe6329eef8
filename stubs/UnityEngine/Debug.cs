// Stand-in for the Unity engine: Debug, logging to the console (stdout).
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public sealed class Debug
	{
		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			Console.Out.WriteLine(prefix + text);
			Console.Out.Flush();
			// Exceptions pass the current call stack and their full ToString(); Unity passes the
			// exception's own trace.
			Application.DispatchLog(text, type == LogType.Exception ? Environment.StackTrace : "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
	}
}
