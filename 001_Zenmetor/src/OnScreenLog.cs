using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the last log messages on screen, for builds where no console is at hand. The game
/// removes it once the App has started.
/// </summary>
public class OnScreenLog : MonoBehaviour
{
	public int maxLines = 20;

	private Queue<string> _lines = new Queue<string>();

	private void OnEnable()
	{
		Application.RegisterLogCallback(HandleLog);
	}

	private void OnDisable()
	{
		Application.RegisterLogCallback(null);
	}

	private void HandleLog(string condition, string stackTrace, LogType type)
	{
		_lines.Enqueue(type == LogType.Log ? condition : type + ": " + condition);
		while (_lines.Count > maxLines)
		{
			_lines.Dequeue();
		}
	}

	private void OnGUI()
	{
		foreach (string line in _lines)
		{
			GUILayout.Label(line);
		}
	}
}
