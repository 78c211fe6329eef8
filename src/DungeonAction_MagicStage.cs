/*
 * Runs the ogre's magic stage. It applies the magic stage buff and swaps the boss's hit and
 * approach profiles for those of the magic attack ability's first attack profile. It then waits
 * the magic stage duration plus any running cast. On release it removes the buff's modifications
 * and puts the saved profiles back.
 */
using UnityEngine;

public class DungeonAction_MagicStage : ActionSequence
{
    private DungeonContext _ctx;
    private Dungeon_OgreCustomCombat.CustomCombatState _state;

    private ActorApproachProfile _defaultApproachProfile;
    private ActorHitProfile _defaultHitProfile;

    ActorModification damageWhite;
    ActorModification damageMagic;

    public DungeonAction_MagicStage(DungeonContext ctx, Dungeon_OgreCustomCombat.CustomCombatState state)
    {
        _state = state;
        _ctx = ctx;
    }


    public override void Start()
    {
        if ( ! _state.boss.isAlive)
        {
            Terminate();
            return;
        }

        ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

        actorsResolver.abilityResolver.ApplyAbility(_state.magicStageBuff, _state.boss);

        // The current profiles are saved before being replaced so Release can restore them;
        // Release only does so while the boss is alive and the resolver is running.
        _defaultHitProfile = _state.boss.GetState().hitProfile;
        _defaultApproachProfile = _state.boss.GetState().approachProfile;

        // Only attackProfiles[0] is used, so the array must have at least one entry.
        _state.boss.GetState().hitProfile = _state.magicStageAttack.attackProfiles[0].profile.hitProfile;
        _state.boss.GetState().approachProfile = _state.magicStageAttack.attackProfiles[0].profile.approachProfile;

        Add(new ActionDelaySec(_state.magicStageDuration));
        Add(new DungeonAction_ActorWaitTimeForCast(_ctx, _state.boss));

        base.Start();
    }

    protected override void Release()
    {
        if (ActionState.Started == actionState)
        {
            ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
            if (_state.boss.isAlive && ActionState.Started == actorsResolver.actionState)
            {
                actorsResolver.abilityResolver.RemoveAllTimeSatelites<ModificationSatelite>(_state.boss, _state.magicStageBuff);

                _state.boss.GetState().hitProfile = _defaultHitProfile;
                _state.boss.GetState().approachProfile = _defaultApproachProfile;
            }
        }

        base.Release();
    }
}
