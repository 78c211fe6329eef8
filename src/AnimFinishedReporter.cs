using System;
using UnityEngine;

/// <summary>
/// Watches the Animation on its object and reports, by name, each of animationsToReport that
/// stops playing. Init is called once animationsToReport is set; looping clips never report.
/// </summary>
public class AnimFinishedReporter : MonoBehaviour
{
	public string[] animationsToReport = new string[0];

	public event Action<string> OnAnimationFinished;

	private Animation _animation;
	private bool[] _wasPlaying = new bool[0];

	public void Init()
	{
		_animation = GetComponent<Animation>();
		_wasPlaying = new bool[animationsToReport.Length];
		for (int i = 0; i < animationsToReport.Length; i++)
		{
			_wasPlaying[i] = IsPlaying(animationsToReport[i]);
		}
	}

	private bool IsPlaying(string animationName)
	{
		return _animation != null && !string.IsNullOrEmpty(animationName) && _animation.IsPlaying(animationName);
	}

	// Runs after Update so an animation started and stopped in the same frame by a handler is seen
	// in its final state.
	private void LateUpdate()
	{
		for (int i = 0; i < _wasPlaying.Length; i++)
		{
			bool playing = IsPlaying(animationsToReport[i]);
			if (_wasPlaying[i] && !playing)
			{
				_wasPlaying[i] = false;
				LangUtils.InvokeEvent(OnAnimationFinished, animationsToReport[i]);
			}
			else
			{
				_wasPlaying[i] = playing;
			}
		}
	}
}
