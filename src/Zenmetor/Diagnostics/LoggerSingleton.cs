namespace Zenmetor.Diagnostics
{
	/// <summary>
	/// A named logger a class: the class derives a Logger from this and names it in its
	/// constructor with SetLoggerName. No file logs through it yet, so it only keeps the name.
	/// </summary>
	public abstract class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
	{
		private static string _loggerName = typeof(T).Name;

		public static void SetLoggerName(string name)
		{
			_loggerName = name;
		}
	}
}
