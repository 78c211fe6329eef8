/*
 * Builds, then runs, the scripted move of the heroes from the cleared room to the next one. Start
 * queues its actions in order: block input, make heroes intangible, immune and
 * resolver-controlled, wait for a hero, and prepare any upcoming combat. It then takes either a
 * corridor-less hop or a corridor run with optional treasure hunting, and finally restores the
 * heroes and switches input to combat. Rooms, corridor, formations and camera actions are all read
 * from the flow resolver while Start builds the list, so they reflect the room that is current at
 * that moment.
 */
using UnityEngine;

public class DungeonAction_ProcessTransitionStage : ActionSequence
{
	private DungeonContext ctx;
    private float TransitionCameraSpeedFactor = 0.18f;
    /// <summary>
    /// Duration in seconds of the direct room-to-room camera lerp.
    /// </summary>
    private float RoomToRoomCameraLerpTime = 2.0f;
    
    private TransitionStage transitionStage;
	
	public DungeonAction_ProcessTransitionStage(DungeonContext ctx, TransitionStage  transitionStage)
	{
		this.ctx = ctx;
        this.transitionStage = transitionStage;
	}
	
	public override void Start()
	{
        DungeonFlowResolver flow = ctx.processes.Get<DungeonFlowResolver>();
        DungeonStagesResolver stageResolver = ctx.processes.Get<DungeonStagesResolver>();
        
        // Input stays blocked for the whole transition; only the final queued action switches it
        // back to combat mode.
        actions.Add(new DungeonAction_ChangeInputMode(ctx, CombatInputResolver.InputMode.BLOCKED));
        
        actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) =>
        {
            a.GetView().ForceCollider(false);
            a.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_HIDE);
            
            a.GetState().underResolverControl = true;
            a.GetState().target = null;
            
            a.GetState().immunity.forDamage = true;
            // Clearing the target and removing active ability influences here keeps combat effects
            // from carrying into the transition.
            ctx.processes.Get<ActorsResolver>().abilityResolver.RemoveActorsInfluences(a);
           
        }));
            
        actions.Add(new ActionWait1Frame()); // 1 frame out safety
        actions.Add(new DungeonAction_WaitAtLeastOneHeroExists(ctx));
        
        CombatStage comingCombat = stageResolver.GetComingCombatStage();
        // Combat preparation is queued only when the stage resolver reports an upcoming combat
        // stage, and it is aimed at the room after the current one.
        if (comingCombat != null)
            actions.Add(new DungeonAction_PrepareCombatStage(ctx, comingCombat, flow.GetRoomNextToCurrent())); // prepare coming combat
        
        // A null corridor between the current and next room selects the branch below; any corridor
        // selects the animated corridor branch further down, and exactly one of the two runs.
        DungeonCorridor corridor = flow.GetCorridorForRoomsSpecified(flow.GetCurrentRoom(), flow.GetRoomNextToCurrent());
            
            // Both formations are read now, while the room being left is still the current one.
            Spawn[] transitionRootPoint = flow.GetExitFormationToNextRoom();
            Spawn[] transitionNextPoint = flow.GetEntryFormationForRoomNextToCurrent();

            bool isLastRoom = corridor == null;
            if (isLastRoom) // no more open corridors, simple scroll
            {
                actions.Add(new DungeonAction_Loot(ctx, ctx.app.coreCtx.isTutorialIntro));
                actions.Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.FINISH_COMBAT));
                
                Spawn[][] pathToNextRoom = flow.GetHeroesDirectPathToNextRoom();
                
                // movingToTransitionPoint brackets the walk to the exit formation: it is set
                // before that walk and cleared right after it.
                actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) =>
                {
                	a.GetState().movingToTransitionPoint = true;
                }));
                	
                // move heroes to transition position
                actions.Add(new DungeonAction_MoveHeroesToFormation(ctx, transitionRootPoint));
                
                 actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) =>
                {
                	a.GetState().movingToTransitionPoint = false;
                }));

                // With isDirectTransition the camera lerps straight between the two rooms' view
                // poses. Otherwise the current room plays its leaving animation, then the next
                // room its entering one.
                if (transitionStage.GetCfg().isDirectTransition)
                {    
                         // MoveTowardNextRoom is wrapped in ActionCall so the room switch happens
                         // when the action executes, not while Start is building the list. The
                         // camera actions grouped beside it were already bound to their rooms at
                         // build time.
                         actions.Add(new ActionAccord(
                    
                    	new DungeonAction_ScrollCameraToNextRoom(ctx, RoomToRoomCameraLerpTime),
                            
                       new ActionSequence(
                            
                           new ActionCall(()=>
                           {
                               flow.MoveTowardNextRoom();
                           }),
                           new DungeonAction_MoveHeroesToFormation(ctx, pathToNextRoom)
                       )
                    ));
                }
                else
                {
                    actions.Add(new ActionAccord(
                    
                                new ActionSequence(
                                    flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.ToJoiningRoom),
                                    flow.GetRoomCameraAnimationAction(flow.GetRoomNextToCurrent(), DungeonAction_AnimateRoomCamera.Direction.FromJoiningRoom)
                                ),
                            
                               new ActionSequence(
                                    
                                   new ActionCall(()=>
                                   {
                                       flow.MoveTowardNextRoom();
                                   }),
                                   new DungeonAction_MoveHeroesToFormation(ctx, pathToNextRoom)
                                )
                        ));   
                }
            }
        
            if (corridor != null) // there is a corridor, do animation
            {
                // Corridor run data: the formation at sample position 0 and the step-by-step
                // formations along the corridor.
                Spawn[] transitionRootPositions = flow.SampleTransitionFormation(corridor, 0.0f);
                Spawn[][] transitionPathMoves = flow.SampleTransitionFormationRun(corridor);
                
               
                Vector3 camPosFrom;
                Quaternion camRotFrom;
                flow.SampleCameraForTransition(corridor, out camPosFrom, out camRotFrom, 0.0f);
                Vector3  camPosTo;
                Quaternion camRotTo;
                flow.SampleCameraForTransition(corridor, out camPosTo, out camRotTo, 1.0f);
                
                actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) =>
                {
                	a.GetState().movingToTransitionPoint = true;
                }));
                
                // Here looting is grouped with the walk to the corridor entrance, whereas the
                // corridor-less branch queues looting before the walk.
                actions.Add(new ActionAccord(
                    // move to corridors entrance position
                    new DungeonAction_Loot(ctx, ctx.app.coreCtx.isTutorialIntro),

					new DungeonAction_MoveHeroesToFormation(ctx, transitionRootPoint)
                ));     
                
                
                actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) =>
                {
                	a.GetState().movingToTransitionPoint = false;
                }));    
                
                actions.Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.FINISH_COMBAT));
     
                // When configured, treasure hunting is switched on before the heroes enter the
                // corridor and switched off after the run, so it spans the whole corridor walk.
                bool hasMiniGame = transitionStage.GetCfg().hasMiniGame;
                
                if (hasMiniGame)
                {
                     actions.Add(new DungeonAction_ActivateTreasureHunting(ctx, transitionStage, corridor));
                }
    

                actions.Add(new ActionAccord(
                    
                    // move heroes to transition position
					new DungeonAction_MoveHeroesToFormation(ctx, transitionRootPositions, true),
                    
                    // animate camera
                    flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.ToTransitionCorridor)
                ));
                	
                // move to corridor next point
                actions.Add(new ActionAccord(
                    
                     new DungeonAction_MoveHeroesToFormation(ctx, transitionPathMoves),
                    
                     new DungeonAction_AnimateTransitionCamera(ctx, corridor, TransitionCameraSpeedFactor)
                ));
                
    
                if (hasMiniGame)
                {
                    actions.Add(new DungeonAction_DeactivateTreasureHunting(ctx, transitionStage, corridor));
                }


                // The next room's camera animation is bound to the room after the current one at
                // build time. MoveTowardNextRoom runs inside the grouped sequence, just before the
                // heroes take the next room's entry formation.
                actions.Add(new ActionAccord(
                   // animate camera
                     flow.GetRoomCameraAnimationAction(flow.GetRoomNextToCurrent(), DungeonAction_AnimateRoomCamera.Direction.FromTransitionCorridor),
                     
                     // move to corridors exit position and show next open room
               
                    new ActionSequence(
                        new ActionCall(()=> {flow.MoveTowardNextRoom();}),
                        new DungeonAction_MoveHeroesToFormation(ctx, transitionNextPoint, true)     
                    )
               ));  
            }
            
        
            // Both branches converge here: start-of-combat statistics are recorded, then every
            // hero gets collider, health bar, own control and damage vulnerability back, undoing
            // the setup step.
            actions.Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.START_COMBAT));
        	actions.Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) =>
            {
                a.GetView().ForceCollider(true);
                 a.GetView().ForceHealthBar(HealthBar.ForcingMode.DONT_FORCE);
                a.GetState().underResolverControl = false;
                a.GetState().immunity.forDamage = false;
                
            }));   
            actions.Add(new DungeonAction_ChangeInputMode(ctx, CombatInputResolver.InputMode.COMBAT));
		
		// The base sequence starts only once the action list is complete.
		base.Start();
	}
}
