using UnityEngine;

/// <summary>
/// Plays one animation clip starting at the normalized time _from, and finishes when it reaches _to
/// or stops playing.
/// </summary>
public class ActionPlay : GameAction
{
    private Animation _animation;
    private string _clipName;
	private float _from;
	private float _to;

    public ActionPlay(Animation animation, string clipName, float from, float to)
    {
        _animation = animation;
        _clipName = clipName;
		_from = from;
		_to = to;
    }

	/// Sets all neccessary data to start animation. Also enables the animation clip,
	/// so it can be played without state engine.
	public override void Start()
	{
		base.Start();
        // Enabling the clip and sampling it applies the start pose right away, before Play.
        _animation[_clipName].enabled = true;
		_animation[_clipName].normalizedTime=_from;
        _animation.Sample();
        _animation.Play(_clipName);
        App.Instance().unityApplication.OnUpdate += Update;
    }

    /// Removes update call from application in case this action gets terminated
    /// before completion, to prevent further calls
    protected override void Release()
    {
        if (this.actionState == ActionState.Started)
        {
            App.Instance().unityApplication.OnUpdate -= Update;
        }
        base.Release();
    }

    /// Checks whether the animation has already passed
    public void Update()
	{
		// Allows 1% slack because normalizedTime may never land exactly on _to. For example, with
		// _to = 1 it finishes at 0.99.
		if (_animation[_clipName].normalizedTime >= _to*0.99 ||
			!_animation.isPlaying)
		{
            _animation[_clipName].enabled = false;
            _animation.Stop();
			Finish();
		}
	}
}
