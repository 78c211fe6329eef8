/*
 * Keeps running fresh actions from an ActionCreator, waiting one frame between runs, and finishes
 * when a running child is terminated.
 */
using UnityEngine;

public class ActionLoop : GameAction
{
    private GameAction _childAction;
    private ActionCreator _actionCreator;

    public ActionLoop(ActionCreator actionCreator)
    {
        _actionCreator = actionCreator;
    }
	
	public override void Start ()
	{
		base.Start();
        // Passing null marks the initial start, so the first child starts without a frame wait.
        Handle_Finish(null);
	}

    private void Handle_Terminate(GameAction cmd)
    {
        Finish();
    }

    private void StartAction()
    {
        _childAction = _actionCreator.CreateAction();
        _childAction.OnTerminate += Handle_Terminate;
        _childAction.OnFinish += Handle_Finish;
        _childAction.Start();
    }

    private void Handle_Finish(GameAction cmd)
    {
        if (null == cmd)
        {
            // Initial start
            StartAction();
        }
        else
        {
            // The frame wait keeps a child that finishes inside its own Start from restarting the
            // loop recursively within one call.
            var action = new ActionWait1Frame();
            _childAction = action;
            action.OnFinish += (GameAction obj) => { StartAction(); };
            action.Start();
        }
    }

    protected override void Release()
    {
        if (null != _childAction && ActionState.Started <= _childAction.actionState)
        {
            // The handlers are removed first so that terminating the child here does not call
            // Finish again.
            _childAction.OnTerminate -= Handle_Terminate;
            _childAction.OnFinish -= Handle_Finish;
            _childAction.Terminate();
        }
        base.Release();
    }
}
