/*
 * Scripts the lizard boss fight. After waking the prespawned monsters and finding the boss, it
 * runs two HP phases, at 66 and 33 percent, raced against the boss's death, then waits for all
 * monsters to die and ends the combat. In each phase the boss casts its first custom ability and
 * teleports away, and a mirror wave spawns with HP matching the boss's remaining fraction. Once
 * the mirrors are killed or 30 seconds pass, leftover monsters are killed and the boss teleports
 * back near its target. A resurrection event skips straight to restoring the boss.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dungeon_LizardCustomCombat : DungeonSpawnResolver.ICustomCombat
{
    /// <summary>
    /// Upper limit on a mirror phase before leftover monsters are killed.
    /// </summary>
    private const float MIRRORS_TIME_SEC = 30.0f;

    private DungeonContext _ctx;
    private CustomCombatState _state = new CustomCombatState();

    public Dungeon_LizardCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
    {
        _ctx = ctx;

        _state.combat = stage.GetCfg();
        _state.room = room;
    }

    public GameAction GetPrespawnSequence()
    {
        return new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room));
    }

    public GameAction GetCombatSequence()
    {
        ActionSequence result = new ActionSequence();

        DungeonSpawnResolver spawns = _ctx.processes.Get<DungeonSpawnResolver>();

        result.Add(new ActionCall(() =>
        {
            spawns.EnableAIForRecentPrespawns();
            spawns.ClearRecentPrespawnsList();
        }));


        string id = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);

        // waiting boss
        result.Add(new DungeonAction_WaitActorWithId(_ctx, id, (actor) => { _state.boss.actor = actor; } ));


        // Each threshold waits for its own HP level, so the 33 phase only starts after the 66
        // phase has finished.
        result.Add(new ActionWaitFirst(
                                            new ActionSequence(new DungeonAction_HpPartSequence(_ctx, _state, 66),
                                                               new DungeonAction_HpPartSequence(_ctx, _state, 33)
                                            ),
            
                                             new DungeonAction_ActorWaitDeath(_ctx, _state.boss)
                                       )
                  );

        // dying
        result.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
        result.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(id));

        return result;
    }


    public class CustomCombatState
    {
        public CombatStage.Configuration combat;

        public SimpleActorHandler boss = new SimpleActorHandler();
        public DungeonRoom room;
    }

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


        /// <summary>
        /// Kills every actor of monster origin except the boss, not only mirror wave members. Works
        /// on a copy of allActors so the loop does not enumerate the live collection while
        /// KillActor runs.
        /// </summary>
        private void KillAllMirrors()
        {
            ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();

            List<Actor> actors = new List<Actor>(actorsResolver.allActors);
            foreach ( Actor actor in actors )
            {
                if (Team.MONSTERS == actor.GetState().originTeam && actor != _state.boss.GetActor() )
                {
                    actorsResolver.KillActor(actor);
                }
            }
        }

        /// <summary>
        /// Gives each non-boss monster the boss's current HP fraction of its own maximum: with the
        /// boss at 0.6 and a mirror of maxHP 500, the mirror's hp becomes 300.
        /// </summary>
        private void SetMirrorsHp()
        {
            ActorsResolver actorsResolver = _ctx.processes.Get<ActorsResolver>();
            
            List<Actor> actors = new List<Actor>(actorsResolver.allMonsters);
            foreach ( Actor actor in actors )
            {
                if (Team.MONSTERS == actor.GetState().originTeam && actor != _state.boss.GetActor() )
                {
                    float hp = _state.boss.GetActor().GetState().partHp;
                    actor.GetState().hp = hp * actor.GetState().conf.maxHP;
                }
            }
        }

        public override void Start()
        {
            // 66 becomes 0.66 as the HP fraction to wait for.
            Add(new DungeonAction_ActorWaitPartHp(_ctx, _state.boss, _partHp / 100.0f));

            ActionWaitFirst spawnSequence = new ActionWaitFirst();

            ActionSequence firstVariant = new ActionSequence();

            firstVariant.Add(new DungeonAction_ActorApplyCustomAbility(_ctx, _state.boss, _state.combat.boss.customAbilities[0]));
            firstVariant.Add(new ActionCall(() =>
            {
                // The boss is taken under resolver control and loses its target before
                // teleporting.
                _state.boss.GetActor().GetState().underResolverControl = true;
                _state.boss.GetActor().GetState().target = null;
            }));
            firstVariant.Add(new ActionDelaySec(1.0f));
            firstVariant.Add(new DungeonAction_ActorTeleportAway(_ctx, _state.room, _state.boss));
            firstVariant.Add(new DungeonAction_BossSpawnCustomWave(_ctx, _state.boss, _state.combat, _state.room, "mirror"));
            // The wave is given one frame before SetMirrorsHp scans allMonsters.
            firstVariant.Add(new ActionWait1Frame());
            firstVariant.Add(new ActionCall(() => { SetMirrorsHp(); }));

            // The mirror fight ends when all monsters but the boss are dead or MIRRORS_TIME_SEC
            // has passed, whichever comes first.
            ActionWaitFirst firstVariantWaitMirrorsSequence = new ActionWaitFirst();
            firstVariantWaitMirrorsSequence.Add(new DungeonAction_WaitAllMonstersKilledWithExeption(_ctx, _state.boss));
            firstVariantWaitMirrorsSequence.Add(new ActionDelaySec(MIRRORS_TIME_SEC));
            firstVariant.Add(firstVariantWaitMirrorsSequence);

            // Clears any mirrors left after a timeout, then waits 1.5 seconds before the boss
            // returns.
            firstVariant.Add(new ActionCall(() => { KillAllMirrors(); }));
            firstVariant.Add(new ActionDelaySec(1.5f));
            firstVariant.Add(new DungeonAction_ActorTeleportBack(_ctx, _state.room, _state.boss));

            spawnSequence.Add(firstVariant);

            ActionSequence secondVariant = new ActionSequence();

            // On a resurrection event the phase stops and the boss is restored in place, without
            // teleporting back.
            secondVariant.Add(new ActionTrigger(() => { return _eventsResolver.isRessurect; }));
            secondVariant.Add(new ActionCall(() =>
                                        {
                                            DungeonAction_ActorTeleportBack.ReturnActorInNormalState(_state.boss);
                                        }));

            spawnSequence.Add(secondVariant);

            Add(spawnSequence);

            base.Start();
        }
    }


    /// <summary>
    /// Moves the boss instantly to a random enemy wave spawn of the room, hides it from aggro lists
    /// and targeting, and hides its health bar; it adds no waiting steps.
    /// </summary>
    private class DungeonAction_ActorTeleportAway : ActionSequence
    {
        private DungeonContext _ctx;
        private IActorHandler _actorHandler;
        private Actor _actor;

        private DungeonRoom _room;

        public DungeonAction_ActorTeleportAway(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
        {
            _ctx = ctx;
            _actorHandler = actorHandler;
            _room = room;
        }


        public override void Start()
        {
            _actor = _actorHandler.GetActor();
            Spawn[] spawns = _ctx.processes.Get<DungeonFlowResolver>().GetEnemyWaveSpawnsForSpecifiedRoom(_room, string.Empty);

            // With a dead boss or no wave spawns nothing happens and the boss stays put.
            if (_actor.isAlive && 0 < spawns.Length)
            {
                Actor.State state = _actor.GetState();
                state.invisibleForAggroList = true;
                state.movingToTransitionPoint = true;
                state.targetPositionActual = true;
                state.underResolverControl = true;
                state.target = null;

                _actor.GetView().position = RandomUtils.GetElement(spawns).GetCfg().location.position;
                _ctx.processes.Get<ActorsResolver>().RemoveTarget(_actor);

                _actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_HIDE);
            }

            base.Start();
        }
    }



    /// <summary>
    /// Brings the boss back next to a target from its aggro list, plays a two-second spawn stun and
    /// clears the away flags at once.
    /// </summary>
    private class DungeonAction_ActorTeleportBack : ActionSequence
    {
        private DungeonContext _ctx;
        private IActorHandler _actorHandler;
        private Actor _actor;

        public DungeonAction_ActorTeleportBack(DungeonContext ctx, DungeonRoom room, IActorHandler actorHandler)
        {
            _ctx = ctx;
            _actorHandler = actorHandler;
        }


        public override void Start()
        {
            _actor = _actorHandler.GetActor();
            if (_actor.isAlive)
            {
                Actor.State state = _actor.GetState();

                // The target is picked first; the boss is turned to face it after the move.
                state.target = _ctx.processes.Get<ActorsResolver>().CheckAggroList(_actor);
                DungeonPathfindingResolver pathRes = _ctx.processes.Get<DungeonPathfindingResolver>();

                bool res;
                // Looks for a spot within attack distance first and falls back to any teleport
                // position when that search reports failure through res.
                Vector2 position = pathRes.FindNearestPositionForTeleport(_actor, out res, state.approachProfile.attackDistance);
                if (!res)
                {
                    position = pathRes.FindAnyPositionForTeleport(_actor, out res);
                }

                _actor.GetView().MoveTo(position);
                _actor.GetView().LookAt3DPosition(state.target.GetView().position);

                // The stun plays the "spawn" animation for 2 seconds.
                ActorStunProfile profile = new ActorStunProfile();
                profile.animProfile = new ActorAnimationProfile {animationName = "spawn", time = 2.0f};
                profile.type = ActorStunProfile.Type.STUN;
                profile.showEffect = 0;
                _actor.GetAutopilot().Stun(profile);


                // Normal state is restored right away, not after the stun.
                ReturnActorInNormalState(_actor);
            }

            base.Start();
        }

        /// <summary>
        /// Same reset as the goblin fight's GoBack helper: clears the away flags and stops forcing
        /// the health bar, only for a living actor.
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
