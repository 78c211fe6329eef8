/*
 * Opens the active mission's dialog for an encounter the hero reached. If the mission's timer is
 * present but unavailable, a server-time dialog is shown instead. With no active mission nothing
 * is shown, and the action finishes in every case.
 */
using System;
using UnityEngine;

public class MapAction_MeetEncounter : GameAction 
{
	MapContext _ctx;
	MapEncounter _encounter;
	
	public MapAction_MeetEncounter(MapContext ctx, MapEncounter encounter)
	{
		_ctx = ctx;
		_encounter = encounter;
	}

    bool CanOpenDialog(string timerId)
    {
        if(String.IsNullOrEmpty(timerId))
        {
            return true;
        }
        bool timerNotPresentManaged;
        TimerState state = _ctx.app.globalTimers.CheckTimer(timerId, out timerNotPresentManaged);
        // A null or empty id always allows the dialog. Otherwise an unmanaged or absent timer
        // allows it, and of the remaining states only PresentButUnavailable blocks it.
        return timerNotPresentManaged || !(state == TimerState.PresentButUnavailable);
    }

	public override void Start()
	{
		base.Start ();

		Mission mission = _ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(_encounter);
		if( mission != null )
		{
            if(CanOpenDialog(mission.timerId))
            {
                MapAction_OpenMissionDialog action = new MapAction_OpenMissionDialog(_ctx, mission);
                action.Start();
            }
            else
            {
                StandardDialog.ShowServerTimeNotAvailableDialog(_ctx.app);
            }
		}

		Finish();
	}
}
