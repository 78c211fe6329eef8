/*
 * Synchronous action that reconciles every mine with the global timers. For each mine, its two
 * timers decide whether it is overtaken now, whether the mine's timer handler is attached, whether
 * a stale timer is unregistered, and whether a timer visual is placed.
 */
using System.Collections.Generic;

public class MapAction_UpdateMinesOnStart : GameAction
{
	private MapContext _ctx;
	private GlobalTimers _timers;

	public MapAction_UpdateMinesOnStart(MapContext ctx)
	{
		_ctx = ctx;
		_timers = _ctx.app.globalTimers;
	}

	public override void Start()
	{
		base.Start();

		// The loop runs over a list of the mines taken before any of them is updated.
		List<MapMine> mines = new List<MapMine>(_ctx.entities.GetAll<MapMine>());
		foreach (var mine in mines)
		{
			UpdateMine(mine);
		}

		Finish();
	}

    private void UpdateMine(MapMine mine)
	{
		if (mine == null)
		{
			return;
		}

		string grabTimerName = mine.GetOvertakeTimerId();
		string overtakeTimerName = mine.GetGrabTimerId();
		bool checkResult;
		// This timer comes from GetOvertakeTimerId. If it is absent, an owned mine is overtaken;
		// if it is present and its check passed, the mine is overtaken now; any other state
		// attaches the mine's handler to it.
		var state = _timers.CheckTimer(grabTimerName, out checkResult);
		if (state == TimerState.NotPresent)
		{
			if (mine.isOwnedByPlayer)
			{
				mine.Overtake(_ctx);
			}
		}
		else if (state == TimerState.Present && checkResult)
		{
			mine.Overtake(_ctx);
		}
		else
		{
			_timers.AddTimerCallback(grabTimerName, mine.TimerHandler);
		}

		state = _timers.CheckTimer(overtakeTimerName, out checkResult);
		// This timer comes from GetGrabTimerId. For a mine the player does not own, it is
		// unregistered. For an owned mine, the handler is attached, and a timer visual is added
		// while the check has not yet passed.
		if (state == TimerState.Present || state == TimerState.PresentButUnavailable)
		{
			if (!mine.isOwnedByPlayer)
			{
				_timers.UnregisterTimer(overtakeTimerName);
			}
			else
			{
				_timers.AddTimerCallback(overtakeTimerName, mine.TimerHandler);
				if (!checkResult)
				{
					_ctx.AddTimerVisual(mine);
				}
			}
		}
	}
}
