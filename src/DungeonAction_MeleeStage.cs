/*
 * Runs the ogre's melee stage in three timed steps. Swipe is granted with a fresh cooldown for the
 * melee stage duration. Enrage is then applied and the boss tinted red for the enrage duration,
 * and finally the stage waits for any cast to end. Release removes enrage's modifications, swipe
 * and the tint.
 */
using UnityEngine;

public class DungeonAction_MeleeStage : ActionSequence
{
    private DungeonContext _ctx;
    private Dungeon_OgreCustomCombat.CustomCombatState _state;

    private ActorAbilityProfile _enrageBuff;

    public DungeonAction_MeleeStage(DungeonContext ctx, Dungeon_OgreCustomCombat.CustomCombatState state)
    {
        _state = state;
        _ctx = ctx;
    }


    public override void Start()
    {
        if (! _state.boss.isAlive)
        {
            Terminate();
            return;
        }

        ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

        _state.swipe.ApplyCoolDown(actorsResolver, _state.boss);
        actorsResolver.abilityResolver.AddAbility(_state.swipe, _state.boss);

        Add(new ActionDelaySec(_state.meleeStageDuration));

        // Runs after the first delay, so the boss is checked again; if it died meanwhile the stage
        // terminates instead of enraging.
        Add(new ActionCall(
            () =>
            {
                if (_state.boss.isAlive)
                {
                    actorsResolver.abilityResolver.ApplyAbility(_state.enrage, _state.boss);
                    _state.boss.GetView().SetConstantHighlight(new Color(0.3f, 0.0f, 0.0f, 1.0f), 1);
                }
                else
                {
                    Terminate();
                }
            }));
        
        Add(new ActionDelaySec(_state.meleeEnrageStageDuration));
        Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _state.boss));

        base.Start();
    }


    protected override void Release()
    {
        if ( ActionState.Started == actionState)
        {
            ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

            // Cleanup is skipped for a dead boss or a stopped resolver; the tint reset uses the
            // same second argument, 1, as the red tint.
            if (_state.boss.isAlive && ActionState.Started == actorsResolver.actionState)
            {
                actorsResolver.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>(_state.boss, _state.enrage);
                actorsResolver.abilityResolver.RemoveAbility(_state.swipe, _state.boss);

                _state.boss.GetView().SetConstantHighlight(Color.black, 1);
            }
        }

        base.Release();
    }
}
