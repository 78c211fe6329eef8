using UnityEngine;

/// <summary>
/// Finishes on the first update whose frame number differs from the one at start.
/// </summary>
public class ActionWait1Frame : GameAction
{
    private UnityApplication app;
    private int startFrame;
	
    /// Waits a single frame
    public ActionWait1Frame()
    {
    }

    /// Sets up a call at every update
    public override void Start()
    {
        base.Start();
        app = UnityApplication.GetGlobalComponent<UnityApplication>();
        app.OnUpdate += OnUpdate;
        startFrame = Time.frameCount;
    }

    /// Checks whether a frame has passed already
    private void OnUpdate()
    {
        if (startFrame != Time.frameCount)
        {
            Finish();
        }
    }

    /// Removes update call from application in case this action gets terminated
    /// before completion, to prevent further calls
    protected override void Release()
    {
        // Release does not call base.Release.
        if (null != app)
        {
            app.OnUpdate -= OnUpdate;
        }
    }
}
