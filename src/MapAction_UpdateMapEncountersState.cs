/*
 * Refreshes the visual for each encounter that has an active mission. It shows a timer when the
 * mission's timer is managed and present, otherwise the mission's stars, and it clears fog at the
 * encounter's token. Encounters without an active mission are left as they are.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapAction_UpdateMapEncountersState : GameAction 
{
	private MapContext ctx;
	
	public MapAction_UpdateMapEncountersState(MapContext ctx)
	{
		this.ctx = ctx;
	}
	
	public override void Start ()
	{
		base.Start ();
		
		// The loop runs over a copy of the encounter list, not over the entity store itself.
		List<MapEncounter> activeEncounters = new List<MapEncounter>(ctx.entities.GetAll<MapEncounter>());
		
		foreach(var e in activeEncounters)
		{
			UpdateEncounter(e);
		}
		
		Finish();
	}
	
	private void UpdateEncounter(MapEncounter e)
	{		
		Mission mission = ctx.app.coreCtx.missionManager.GetActiveMissionForMapEntity(e);
		if(mission!=null)
		{
			bool idTimerNotManagedOrNotPresent = false;
			GlobalTimers timers = ctx.app.globalTimers;
			TimerState timerState = timers.CheckTimer(mission.timerId, out idTimerNotManagedOrNotPresent);
			
			// Both conditions are needed to show the timer; an unmanaged or absent timer falls
			// back to stars.
			if(!idTimerNotManagedOrNotPresent && timerState != TimerState.NotPresent )
			{
				ctx.AddTimerVisual(e);
			}
			else
			{
				ctx.AddStarsVisual(e, mission.stars);
			}
			
			if(ctx.fogOfWar!=null && e.childToken!=null)
			{
				ctx.fogOfWar.PostMaskCircleBounded(e.childToken.position, 0);
			}
		}
	}
}
