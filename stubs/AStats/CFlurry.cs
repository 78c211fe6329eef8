// Stand-in for the CFlurry Flurry analytics wrapper: each event is printed and recorded in Events.
using System;
using System.Collections.Generic;
using System.Text;

public static class CFlurry
{
	/// <summary>
	/// Every call in order, e.g. "AppStop {}".
	/// </summary>
	public static readonly List<string> Events = new List<string>();

	public static void LogEvent(string name, Dictionary<string, object> parameters)
	{
		StringBuilder text = new StringBuilder(name);
		text.Append(" {");
		foreach (KeyValuePair<string, object> pair in parameters)
		{
			text.Append(" " + pair.Key + "=" + pair.Value + ";");
		}
		text.Append(" }");
		Events.Add(text.ToString());
		Console.WriteLine("[Flurry] " + text);
	}

	public static void StopSession()
	{
		Events.Add("StopSession");
		Console.WriteLine("[Flurry] StopSession");
	}
}
