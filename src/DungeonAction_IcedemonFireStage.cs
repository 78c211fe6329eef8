/*
 * Runs one fire stage of the ice demon fight. Against a living boss it resets the cooldowns of the
 * fire breath and life steal abilities and grants both. It then waits the configured fire stage
 * duration and for the boss to finish any cast. On release it removes both abilities again, but
 * only if the stage had started, the boss is still alive and the actors resolver is still running.
 */
using UnityEngine;

public class DungeonAction_IcedemonFireStage : ActionSequence
{
    private DungeonContext _ctx;
    private Dungeon_IcedemonCustomCombat.CustomCombatState _state;
    private Actor _boss;

    public DungeonAction_IcedemonFireStage(DungeonContext ctx, Dungeon_IcedemonCustomCombat.CustomCombatState state, int number)
    {
        _state = state;
        _ctx = ctx;
    }

    
    public override void Start()
    {
        _boss = _state.boss.GetActor();
        // A dead boss ends the stage before anything is granted or queued.
        if ( !_boss.isAlive)
        {
            Terminate();
            return;
        }

        ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

        _state.fireBreath.ApplyCoolDown(actorsResolver, _boss);
        actorsResolver.abilityResolver.AddAbility(_state.fireBreath, _boss);

        _state.lifeSteal.ApplyCoolDown(actorsResolver, _boss);
        actorsResolver.abilityResolver.AddAbility(_state.lifeSteal, _boss);

        Add(new ActionDelaySec(_state.fireStageDuration));
        Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));

        base.Start();
    }


    protected override void Release()
    {
        if ( ActionState.Started == actionState)
        {
            ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
            if (null != _boss && _boss.isAlive && ActionState.Started == actorsResolver.actionState)
            {
                actorsResolver.abilityResolver.RemoveAbility(_state.fireBreath, _boss);
                actorsResolver.abilityResolver.RemoveAbility(_state.lifeSteal, _boss);
            }
        }

        base.Release();
    }
}
