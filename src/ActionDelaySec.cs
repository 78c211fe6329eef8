using UnityEngine;

/// <summary>
/// Waits a number of seconds measured with Time.time, so a Time.timeScale other than 1 changes the
/// wall-clock wait.
/// </summary>
public class ActionDelaySec : GameAction
{
    private UnityApplication app;
    private float startTime;
    private float time;

	/// Waits a time given in seconds
	public ActionDelaySec(float timeSec)
	{
        time = timeSec;
	}

    /// Sets up a call at every update
	public override void Start()
	{
		base.Start();
        app = UnityApplication.GetGlobalComponent<UnityApplication>();
		app.OnUpdate += OnUpdate;
        startTime = Time.time;
	}
	
    /// Checks whether the time passed already
    private void OnUpdate()
    {
        // A time of zero or less finishes on the first update after start.
        if (Time.time - startTime >= time)
        {
            Finish();
        }
	}

    /// Removes update call from application in case this action gets terminated
    /// before completion, to prevent further calls
    protected override void Release()
    {
        // The handler is removed only while the state is still Started, because Finish and
        // Terminate call Release before they change the state.
        if (this.actionState == ActionState.Started)
        {
            app.OnUpdate-=OnUpdate;
        }
        base.Release();
    }

}
