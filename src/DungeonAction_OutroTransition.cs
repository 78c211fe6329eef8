/*
 * Walks the heroes out toward the tutorial's first-encounter outro room. It puts them under
 * resolver control with no target and moves them to the exit formation, flagged as heading to a
 * transition point. It then clears the flag and runs them along the direct path. Both formations
 * are resolved when Start runs, before any step executes.
 */
using UnityEngine;

public class DungeonAction_OutroTransition : ActionSequence
{
    DungeonContext _ctx;


    public DungeonAction_OutroTransition(DungeonContext ctx)
    {
        _ctx = ctx;
    }

    public override void Start()
    {
        DungeonFlowResolver flow = _ctx.processes.Get<DungeonFlowResolver>();
        Spawn[] heroesExitFormation = flow.GetExitFormationToSpecifiedRoom(_ctx.app.conf.tutorial.firstEncounterOutroRoomId);
        Spawn[][] heroesExtractionRun = flow.GetHeroesDirectPathToSpecifiedRoom(_ctx.app.conf.tutorial.firstEncounterOutroRoomId);

        Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, (a) =>
            {
                a.GetState().underResolverControl = true;
                a.GetState().target = null;
                a.GetState().movingToTransitionPoint = true;
            }));
        Add(new DungeonAction_MoveHeroesToFormation(_ctx, heroesExitFormation, false));
        Add(new DungeonAction_DoWithAllActors(_ctx, Team.HEROES, (a) =>
            {
                a.GetState().movingToTransitionPoint = false;
            }));
        Add(new DungeonAction_MoveHeroesToFormation(_ctx, heroesExtractionRun));

        base.Start();
    }

}
