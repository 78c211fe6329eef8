using UnityEngine;

/// <summary>
/// Counts the frames drawn each second of real time and shows the count on screen. The game
/// removes it once the App has started.
/// </summary>
public class FpsCounter : MonoBehaviour
{
	public float fps { get; private set; }

	private int _frames;
	private float _intervalStart;

	private void Start()
	{
		_intervalStart = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		_frames++;
		float elapsed = Time.realtimeSinceStartup - _intervalStart;
		if (elapsed >= 1f)
		{
			fps = _frames / elapsed;
			_frames = 0;
			_intervalStart = Time.realtimeSinceStartup;
		}
	}

	private void OnGUI()
	{
		GUILayout.Label("FPS: " + fps.ToString("0.0"));
	}
}
