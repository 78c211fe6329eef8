/*
 * Scripts the ice demon fight as an endless alternation of fire and stone stages. When the boss
 * appears, its five custom abilities are looked up and stored in the shared state that the stage
 * actions read. The stage loop is then raced against the boss's death, after which the fight waits
 * for every monster to die and ends. Each loop pass numbers its stages so the stone stage can
 * enrage periodically.
 */
using UnityEngine;


public class Dungeon_IcedemonCustomCombat : ActionCreator, DungeonSpawnResolver.ICustomCombat
{
    private DungeonContext _ctx;
    private CustomCombatState _state = new CustomCombatState();
    /// <summary>
    /// Counts loop passes from 0; handed to both stages of a pass.
    /// </summary>
    private int _numberSequence;

    public Dungeon_IcedemonCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx = ctx;

        _state.combat = stage.GetCfg();
        _state.room = room;

        // stageDurations[0] is the fire stage and [1] the stone stage.
        _state.fireStageDuration = _state.combat.boss.stageDurations[0];
        _state.stoneStageDuration = _state.combat.boss.stageDurations[1];
        _state.stoneStageEnragePeriod = _state.combat.boss.enragePeriod;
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

        string id = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);

        // waiting boss
        result.Add(new DungeonAction_WaitActorWithId(_ctx, id, (actor) =>
        {
            _state.boss.actor = actor;
            // customAbilities must list, in order, fire breath, stomp, the stone buff, the enraged
            // stone buff and life steal.
            _state.fireBreath = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[0]);
            _state.stomp = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[1]);
            _state.stoneStageBuff = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[2]);
            _state.stoneStageBuff3 = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[3]);
            _state.lifeSteal = actorsResolver.abilityResolver.CustomAbilityByRefId(actor, _state.combat.boss.customAbilities[4]);
            // Clears the off-hand of the fire breath's first hit profile.
            _state.fireBreath.attackProfiles[0].profile.hitProfile.offHand = null;
        }));

        result.Add(new ActionCall(() =>
                                  {
                                      spawns.EnableAIForRecentPrespawns();
                                      spawns.ClearRecentPrespawnsList();
                                  }));


        // This object is passed as the ActionCreator for the loop, and the death wait is raced
        // against it.
        result.Add(new ActionWaitFirst(new ActionLoop(this),
                                            new DungeonAction_ActorWaitDeath(_ctx, _state.boss)
                                      )
                  );

        // dying
        result.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
        result.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(id));

        return result;
    }

    /// <summary>
    /// Builds one pass: a fire stage then a stone stage sharing the current number, then advances
    /// it, so the first pass uses 0 and the second 1.
    /// </summary>
    public GameAction CreateAction()
    {
        ActionSequence result = new ActionSequence();

        result.Add(new DungeonAction_IcedemonFireStage(_ctx, _state, _numberSequence));
        result.Add(new DungeonAction_IcedemonStoneStage(_ctx, _state, _numberSequence));
        ++_numberSequence;

        return result;
    }
    public class CustomCombatState
    {
        public CombatStage.Configuration combat;

        public SimpleActorHandler boss = new SimpleActorHandler();
        
        public ActorAbilityProfile fireBreath;
        public ActorAbilityProfile stomp;
        public ActorAbilityProfile stoneStageBuff;
        public ActorAbilityProfile stoneStageBuff3;
        public ActorAbilityProfile lifeSteal;
        public DungeonRoom room;
        public float fireStageDuration;
        public float stoneStageDuration;
        public int stoneStageEnragePeriod;
    }
}
