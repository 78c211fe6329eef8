/*
 * Builds the entry sequence for a dungeon's intro stage: input is blocked, the combat UI is
 * created, and a coming combat stage is prepared if there is one. The heroes are then brought in
 * by one of three routes before being released to fight: instant placement, a short walk in from
 * an enter formation, or the full intro with a camera flythrough. Formations, camera poses and the
 * current room are sampled while queuing, before the queued MoveTowardNextRoom step runs, so they
 * describe the room that is current at Start.
 */
using UnityEngine;

public class DungeonAction_ProcessIntroStage : ActionSequence
{
    private DungeonContext ctx;
    private IntroStage introStage;
    private bool instant;

    public DungeonAction_ProcessIntroStage(DungeonContext ctx, IntroStage introStage, bool instant)
    {
        this.ctx = ctx;
        this.introStage = introStage;
        this.instant = instant;
    }

    public override void Start()
    {
        DungeonFlowResolver flow = ctx.processes.Get<DungeonFlowResolver>();
        DungeonStagesResolver stages = ctx.processes.Get<DungeonStagesResolver>();
        DungeonRoom firstRoom = flow.GetCurrentRoom();

        DungeonCameraController camera = ctx.processes.Get<DungeonCameraController>();
            
        //проверяем если мы идет с другого подземелья на данное
        bool isHaveTransition = 0 != introStage.GetCfg().prevRoomId.Length;

        Add(new DungeonAction_ChangeInputMode(ctx, CombatInputResolver.InputMode.BLOCKED));
        Add(new ActionCall(() =>
            {
                ctx.processes.Get<CombatInputResolver>().CreateCombatUI();
            }));

        // A combat stage is prepared only if one is coming; otherwise the entry plays without it.
        CombatStage firstCombatStage = stages.GetComingCombatStage();
        if (firstCombatStage != null)
        {
            Add(new DungeonAction_PrepareCombatStage(ctx, firstCombatStage, flow.GetCurrentRoom()));
        }

        Vector3 viewcamPos = Vector3.zero;
        Quaternion viewcamRot = Quaternion.identity;
        flow.SampleViewCameraForSpecifiedRoom(flow.GetCurrentRoom(), out viewcamPos, out viewcamRot);

        Spawn[] heroesEnterFormation = null;
        // The entry formation depends on whether a previous room id is configured: it is the
        // formation from that room, or else the default one.
        Spawn[] heroesEntryFormationFromSpecifiedRoom = isHaveTransition ? flow.GetCurrentEntryFormationFromSpecifiedRoom(introStage.GetCfg().prevRoomId) : flow.GetCurrentEntryFormationDefault();

        Add(new ActionCall(() => {
            camera.SetupShadowCamera(viewcamPos);
            flow.MoveTowardNextRoom();
        }));
			
        // Instant runs and the tutorial intro put the camera at the room view and spawn heroes
        // straight at their entry formation, skipping all movement.
        if (instant || ctx.app.coreCtx.isTutorialIntro)
        {
            Add(new ActionCall(() =>
                {
                    camera.SetCameraLocation(viewcamPos, viewcamRot);
                }));
            Add(new DungeonAction_SpawnHeroesAtFormation(ctx, heroesEntryFormationFromSpecifiedRoom, 0));
        }				
        else
			if (isHaveTransition || introStage.GetCfg().useShortIntro)
            {
                Add(new ActionCall(() =>
                    {
                        camera.SetCameraLocation(viewcamPos, viewcamRot);
                    }));
                heroesEnterFormation = isHaveTransition ? flow.GetCurrentEnterFormationForSpecifiedRoom(introStage.GetCfg().prevRoomId) : flow.GetCurrentEnterFormationByTag("Short");
                Add(new DungeonAction_SpawnHeroesAtFormation(ctx, heroesEnterFormation, 0));
                Add(new ActionWait1Frame());
                Add(new DungeonAction_MoveHeroesToFormation(ctx, heroesEntryFormationFromSpecifiedRoom, true));
            }
            else
            {
                // Full intro: heroes run a sampled multi-step path while the intro camera
                // animates. The room camera then plays its FromIntroCorridor segment while they
                // walk to the entry formation.
                Spawn[][] entryRun = flow.SampleIntroFormationRun(firstRoom);
                heroesEnterFormation = ctx.processes.Get<DungeonFlowResolver>().GetCurrentEnterFormationDefault();

                Add(new ActionCall(() =>
                    {
                        Vector3 pos;
                        Quaternion rot;

                        // The camera starts at the intro animation's pose sampled at 0.
                        flow.SampleCameraForIntroAnimation(firstRoom, out pos, out rot, 0);
                        if (!instant)
                        {
                            camera.SetCameraLocation(pos, rot);
                        }
                    }));
                if (!instant)
                {
                    Add(new ActionCall(() =>
                        {
                            // The far clip is widened for the flythrough and set back to 300 when
                            // the room camera animation starts.
                            camera.SetFarClippingPlane(1500);
                        }));
                    Add(new DungeonAction_SpawnHeroesAtFormation(ctx, heroesEnterFormation, 0));
                    Add(new ActionWait1Frame());
                    Add(new ActionAccord(
                        new DungeonAction_MoveHeroesToFormation(ctx, entryRun),
                        new DungeonAction_AnimateIntroCamera(ctx, flow.GetCurrentRoom(), 0.025f)
                    )); 
                    Add(new ActionAccord(
                        new ActionCall(() =>
                            {
                                camera.SetFarClippingPlane(300);
                            }),					
                        flow.GetRoomCameraAnimationAction(flow.GetCurrentRoom(), DungeonAction_AnimateRoomCamera.Direction.FromIntroCorridor),
                        new DungeonAction_MoveHeroesToFormation(ctx, heroesEntryFormationFromSpecifiedRoom, true)
                    ));
                }
            }
        Add(new ActionDelay(200f));
        // Every route ends the same way: a delay, the START_COMBAT statistics checkpoint, then
        // heroes leave resolver control and lose damage immunity.
        Add(new DungeonAction_CollectCombatStatistics(ctx, DungeonStatisticsResolver.CheckPoint.START_COMBAT));
        Add(new DungeonAction_DoWithAllActors(ctx, Team.HEROES, (a) => {
            a.GetState().underResolverControl = false;
            a.GetState().immunity.forDamage = false;
        }));

        base.Start();
    }

}
