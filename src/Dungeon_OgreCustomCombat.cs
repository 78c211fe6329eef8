/*
 * Scripts the ogre fight as an endless cycle of a melee stage followed by a magic stage. The
 * boss's four custom abilities are looked up when it appears and kept in the shared state the
 * stages read. The cycle is raced against the boss's death, and the fight ends once every monster
 * is dead.
 */
using UnityEngine;

public class Dungeon_OgreCustomCombat : ActionCreator, DungeonSpawnResolver.ICustomCombat
{
    private DungeonContext _ctx;

    /// <summary>
    /// Unlike the other fights, the state itself is the boss handle: it implements IActorHandler
    /// over a plain Actor field, so it is handed straight to the death wait.
    /// </summary>
    public class CustomCombatState : IActorHandler
    {
        public CombatStage.Configuration combat;

        public Actor boss;

        public ActorAbilityProfile swipe;
        public ActorAbilityProfile enrage;
        public ActorAbilityProfile magicStageBuff;
        public ActorAbilityProfile magicStageAttack;
        public DungeonRoom room;
        public float meleeStageDuration;
        public float meleeEnrageStageDuration;
        public float magicStageDuration;

        public Actor GetActor()
        {
            return boss;
        }
    }

    private CustomCombatState _state = new CustomCombatState();

    public Dungeon_OgreCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx = ctx;

        _state.combat = stage.GetCfg();
        _state.room = room;

        // stageDurations must hold at least three entries: melee, enrage and magic, in that order.
        _state.meleeStageDuration = _state.combat.boss.stageDurations[0];
        _state.meleeEnrageStageDuration = _state.combat.boss.stageDurations[1];
        _state.magicStageDuration = _state.combat.boss.stageDurations[2];
    }

    public GameAction GetPrespawnSequence()
    {
        return new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room));
    }
    public GameAction GetCombatSequence()
    {
        ActionSequence result = new ActionSequence();

        DungeonSpawnResolver spawns = _ctx.processes.Get<DungeonSpawnResolver>();
        ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

        // enable AI of the prespawned monsters before the boss appears
        result.Add(new ActionCall(() =>
        {
            spawns.EnableAIForRecentPrespawns();
            spawns.ClearRecentPrespawnsList();
        }));

        string id = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);

        // waiting boss
        result.Add(new DungeonAction_WaitActorWithId(_ctx, id,
            (actor) => {
                _state.boss = actor;
                // customAbilities are read by index: swipe, enrage, magic stage buff, magic stage
                // attack.
                _state.swipe = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[0]);
                _state.enrage = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[1]);
                _state.magicStageBuff = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[2]);
                _state.magicStageAttack = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[3]);
        }));

        // The ogre stages check _state.boss.isAlive on start, so they must not run before the boss
        // is found; the wait above comes first in the sequence.
        result.Add(new ActionWaitFirst(new ActionLoop(this),
                                            new DungeonAction_ActorWaitDeath(_ctx, _state)
                                      )
            );

        // dying
        result.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
        result.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(id));

        return result;
    }
    /// <summary>
    /// Builds one cycle: melee stage then magic stage, both sharing the same state; unlike the ice
    /// demon there is no pass counter.
    /// </summary>
    public GameAction CreateAction()
    {
        ActionSequence result = new ActionSequence();

        result.Add(new DungeonAction_MeleeStage(_ctx, _state));
        result.Add(new DungeonAction_MagicStage(_ctx, _state));

        return result;
    }
}
