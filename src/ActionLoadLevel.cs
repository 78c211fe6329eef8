/// <summary>
/// Runs a Loader for one level as a game action. The action finishes when the loader raises the
/// event chosen by the wait type. This ties the action's end to scene loading, context loading or
/// both.
/// </summary>
public class ActionLoadLevel : GameAction
{
	public enum WaitType
	{
		WAIT_SCENE,
		WAIT_CONTEXT,
		WAIT_BOTH
	}

	private WaitType _waitType;

	private string _levelName;

	private ContextAsyncOperation _contextProgress;

	private bool _hideSplash;

	public ActionLoadLevel(string levelName, ContextAsyncOperation contextProgress, WaitType waitType, bool hideSplash)
	{
		_levelName = levelName;
		_contextProgress = contextProgress;
		_waitType = waitType;
		_hideSplash = hideSplash;
	}

	public override void Start()
	{
		base.Start();
		Loader loader = new Loader(_levelName, _contextProgress, _hideSplash);
		// WAIT_SCENE and WAIT_CONTEXT each finish on their own loader event, and WAIT_BOTH falls
		// through to OnFinish.
		if (_waitType == WaitType.WAIT_SCENE)
		{
			loader.OnSceneDone += Finish;
		}
		else if (_waitType == WaitType.WAIT_CONTEXT)
		{
			loader.OnContextDone += Finish;
		}
		else
		{
			loader.OnFinish += delegate
			{
				Finish();
			};
		}
		loader.Start();
	}
}
