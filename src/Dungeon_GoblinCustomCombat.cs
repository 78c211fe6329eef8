/*
 * Scripts the goblin boss fight. The combat sequence wakes the prespawned monsters, waits for the
 * boss actor to appear and races a chain of HP threshold phases against the boss's death. It then
 * waits for every monster to die and runs the end-of-combat sequence. At 75, 50 and 25 percent HP
 * the boss casts its first custom ability and summons a wave named for the threshold. It walks off
 * to a wave spawn point hidden from aggro and returns once the room is cleared; a resurrection
 * event cuts the phase short and restores the boss.
 */
using UnityEngine;

public class Dungeon_GoblinCustomCombat : DungeonSpawnResolver.ICustomCombat
{
    private DungeonContext _ctx;
    private CustomCombatState _state = new CustomCombatState();

    public Dungeon_GoblinCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx = ctx;

        _state.combat = stage.GetCfg();
        _state.room = room;
    }

    /// <summary>
    /// The prespawn step is the general one from DungeonSpawnResolver, built from this combat's
    /// configuration and room.
    /// </summary>
    public GameAction GetPrespawnSequence()
    {
        return new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room));
    }

    public GameAction GetCombatSequence()
    {
        ActionSequence result = new ActionSequence();

        DungeonSpawnResolver spawns = _ctx.processes.Get<DungeonSpawnResolver>();

        // AI is enabled only for the monsters the prespawn step just created, and that list is
        // then cleared.
        result.Add(new ActionCall(() =>
        {
            spawns.EnableAIForRecentPrespawns();
            spawns.ClearRecentPrespawnsList();
        }));


        string id = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
        
        // waiting boss
        result.Add(new DungeonAction_WaitActorWithId(_ctx, id, (actor) => { _state.boss.actor = actor; } ));


        // Whichever finishes first wins: the boss dying ends any phase in progress, and the
        // thresholds run strictly in order, each waiting for its HP level before the next starts.
        result.Add(new ActionWaitFirst(
            new ActionSequence(new DungeonAction_HpPartSequence(_ctx, _state, 75),
                               new DungeonAction_HpPartSequence(_ctx, _state, 50),
                               new DungeonAction_HpPartSequence(_ctx, _state, 25)),
             new DungeonAction_ActorWaitDeath(_ctx, _state.boss)
            ));

        // dying
        result.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
        result.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(id));

        return result;
    }


    /// <summary>
    /// State shared by reference between the combat sequence and its phase actions; boss is filled
    /// in when the boss actor appears.
    /// </summary>
    public class CustomCombatState
    {
        public CombatStage.Configuration combat;

        public SimpleActorHandler boss = new SimpleActorHandler();
        public DungeonRoom room;
    }

    /// <summary>
    /// One HP threshold phase, given as a whole percentage.
    /// </summary>
    private class DungeonAction_HpPartSequence : ActionSequence
    {
        private DungeonContext _ctx;
        private CustomCombatState _state;
        private int _partHp;
        private DungeonEventsResolver _eventsResolver;

        public DungeonAction_HpPartSequence(DungeonContext ctx, CustomCombatState state, int partHp)
        {
            _state = state;
            _ctx = ctx;
            _partHp = partHp;

            _eventsResolver = _ctx.processes.Get<DungeonEventsResolver>();
        }


        public override void Start()
        {
            // partHp 75 becomes 0.75, the fraction passed to the HP wait.
            Add(new DungeonAction_ActorWaitPartHp(_ctx, _state.boss, _partHp / 100.0f));

            // The phase runs until either its boss routine completes or a resurrection event
            // fires.
            ActionWaitFirst spawnSequence = new ActionWaitFirst();

            ActionSequence firstVariant = new ActionSequence();

            firstVariant.Add(new DungeonAction_ActorApplyCustomAbility(_ctx, _state.boss, _state.combat.boss.customAbilities[0]));
            firstVariant.Add(new ActionCall(() =>
                                            {
                                                // The resolver takes the boss over and its target is
                                                // dropped before it walks away.
                                                _state.boss.GetActor().GetState().underResolverControl = true;
                                                _state.boss.GetActor().GetState().target = null;
                                            }));
            firstVariant.Add(new ActionDelaySec(1.0f));
            // Wave name built from the threshold, for example "boss_hp_50_percent" for 50.
            firstVariant.Add(new DungeonAction_BossSpawnCustomWave(_ctx, _state.boss, _state.combat, _state.room, "boss_hp_" + _partHp + "_percent"));
            firstVariant.Add(new DungeonAction_ActorGoAway(_ctx, _state.room, _state.boss));
            // The boss is excluded, so this waits only for the summoned wave and any other
            // monsters.
            firstVariant.Add(new DungeonAction_WaitAllMonstersKilledWithExeption(_ctx, _state.boss));
            firstVariant.Add(new DungeonAction_ActorGoBack(_ctx, _state.room, _state.boss));

            spawnSequence.Add(firstVariant);

            ActionSequence secondVariant = new ActionSequence();

            // Polls the events resolver's resurrection flag; the boss is then put straight back to
            // normal instead of walking back.
            secondVariant.Add(new ActionTrigger(() => { return _eventsResolver.isRessurect; }));
            secondVariant.Add(new ActionCall(() =>
                                        {
                                            DungeonAction_ActorGoBack.ReturnActorInNormalState(_state.boss);
                                        }));

            spawnSequence.Add(secondVariant);

            Add(spawnSequence);

            base.Start();
        }
    }

    /// <summary>
    /// Sends the boss to a random enemy wave spawn of the room, hidden from aggro lists and with
    /// its health bar hidden, and waits until it gets there.
    /// </summary>
    private class DungeonAction_ActorGoAway : ActionSequence
    {
        private DungeonContext _ctx;
        private IActorHandler _actorHandler;
        private Actor _actor;

        private DungeonRoom _room;

        public DungeonAction_ActorGoAway(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
        {
            _ctx = ctx;
            _actorHandler = actorHandler;
            _room = room;
        }


        public override void Start()
        {
            _actor = _actorHandler.GetActor();
            Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_room, string.Empty);

            // A dead boss or a room with no wave spawns adds no steps, so the boss stays where it
            // is.
            if (_actor.isAlive && 0 < spawns.Length)
            {
                Actor.State state = _actor.GetState();
                state.invisibleForAggroList = true;
                Vector3 targetPosition = RandomUtils.GetElement(spawns).GetCfg().location.position;
                state.targetPosition = new Vector2(targetPosition.x, targetPosition.z);
                state.movingToTransitionPoint = true;
                state.targetPositionActual = true;
                state.underResolverControl = true;
                state.target = null;

                _actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_HIDE);

                _ctx.processes.Get<ActorsResolver>().RemoveTarget(_actor);

                Add(new DungeonAction_ActorWaitFinishMoving(_ctx, _actor));

                // After arrival, and only if still alive, the boss is marked as moving to the
                // visible area and removed from targets once more.
                Add(new ActionCall(() =>
                {
                    if (state.isAlive)
                    {
                        state.movingToVisibleArea = true;

                        _ctx.processes.Get<ActorsResolver>().RemoveTarget(_actor);
                    }
                }));
            }

            base.Start();
        }
    }


    /// <summary>
    /// Places the boss at a random wave spawn, sends it to that spawn's rally point and restores
    /// its normal state on arrival.
    /// </summary>
    private class DungeonAction_ActorGoBack : ActionSequence
    {
        private DungeonContext _ctx;
        private IActorHandler _actorHandler;
        private Actor _actor;

        private DungeonRoom _room;

        public DungeonAction_ActorGoBack(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
        {
            _ctx = ctx;
            _actorHandler = actorHandler;
            _room = room;
        }


        public override void Start()
        {
            _actor = _actorHandler.GetActor();
            Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_room, string.Empty);

            if (_actor.isAlive && 0 < spawns.Length)
            {
                Actor.State state = _actor.GetState();
                Spawn spawn = RandomUtils.GetElement(spawns);
                Vector3 spawnPosition = spawn.GetCfg().location.position;
                _actor.GetView().MoveTo(new Vector2(spawnPosition.x, spawnPosition.z));
                Area area = _ctx.processes.Get<DungeonFlowResolver>().GetRallyPointForSpecifiedWaveSpawn(spawn);
                Vector3 targetPosition = area.GetCfg().location.position;
                state.targetPosition = new Vector2(targetPosition.x, targetPosition.z);
                state.targetPositionActual = true;
                state.movingToVisibleArea = true;
                // Resolver control is released here already, while the aggro and health bar flags
                // wait for ReturnActorInNormalState.
                state.underResolverControl = false;

                Add(new DungeonAction_ActorWaitFinishMoving(_ctx, _actor));

                Add(new ActionCall(() => { ReturnActorInNormalState(_actor); }));
            }

            base.Start();
        }

        /// <summary>
        /// Clears every flag that GoAway set and stops forcing the health bar; does nothing for a
        /// dead actor. Also used directly by the resurrection branch.
        /// </summary>
        public static void ReturnActorInNormalState(IActorHandler actorHandler)
        {
            Actor actor = actorHandler.GetActor();
            Actor.State state = actor.GetState();
            if (state.isAlive)
            {
                state.underResolverControl = false;
                state.invisibleForAggroList = false;
                state.movingToVisibleArea = false;
                state.movingToTransitionPoint = false;

                actor.GetView().ForceHealthBar(HealthBar.ForcingMode.DONT_FORCE);
            }
        }
    }
}
