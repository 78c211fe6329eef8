/*
 * Runs one stone stage of the ice demon fight: grants stomp with a fresh cooldown, applies a stone
 * buff and tints the boss grey, then waits the stone stage duration and for any cast to finish.
 * Release undoes all three, provided the stage started, the boss is alive and the resolver is
 * still running.
 */
using UnityEngine;

public class DungeonAction_IcedemonStoneStage : ActionSequence
{
    private DungeonContext _ctx;
    private Dungeon_IcedemonCustomCombat.CustomCombatState _state;

    private int _number;
    private ActorAbilityProfile _stoneStageBuff;

    private Actor _boss;

    public DungeonAction_IcedemonStoneStage(DungeonContext ctx, Dungeon_IcedemonCustomCombat.CustomCombatState state, int number)
    {
        _state = state;
        _ctx = ctx;
        _number = number;
    }

    public override void Start()
    {
        _boss = _state.boss.GetActor();

        if (!_boss.isAlive)
        {
            Terminate();
            return;
        }


        ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

        _state.stomp.ApplyCoolDown(actorsResolver, _boss);
        actorsResolver.abilityResolver.AddAbility(_state.stomp, _boss);

        // Every enrage-period-th stone stage gets the stronger buff: with a period of 3, numbers 0
        // and 1 give stoneStageBuff, and number 2 gives stoneStageBuff3 because (2 + 1) % 3 == 0.
        _stoneStageBuff = (_number + 1) % _state.stoneStageEnragePeriod == 0 ? _state.stoneStageBuff3 : _state.stoneStageBuff;
        actorsResolver.abilityResolver.ApplyAbility(_stoneStageBuff, _boss);

        _boss.GetView().SetConstantHighlight(new Color(0.3f, 0.3f, 0.3f, 1.0f), 2);

        Add(new ActionDelaySec(_state.stoneStageDuration));
        Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _boss));

        base.Start();
    }

    protected override void Release()
    {
        if (ActionState.Started == actionState)
        {
            if (null != _boss && _boss.isAlive)
            {
                ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

                if ( ActionState.Started == actorsResolver.actionState)
                {
                    // Stays null if Start ended early on a dead boss.
                    if (null != _stoneStageBuff)
                    {
                        actorsResolver.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>(_boss, _stoneStageBuff);
                    }

                    _boss.GetView().SetConstantHighlight(Color.black, 2);

                    actorsResolver.abilityResolver.RemoveAbility(_state.stomp, _boss);
                }
            }
        }

        base.Release();
    }
}
