/*
 * Turns the loading splash on, then waits one frame before calling the given action.
 */
using System;

public class ActionLoadingSplashTurnOn : ActionSequence
{
	public ActionLoadingSplashTurnOn(Action action)
	{
		Add(new ActionWait1Frame());
		Add(new ActionCall(action));
	}

	public override void Start()
	{
		Loader.LoadingSplashTurnOn();
		base.Start();
	}
}
