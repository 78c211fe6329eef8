using UnityEngine;

/// <summary>
/// Monster spawn configuration.
/// </summary>
public class MonsterSpawnProfile
{
    /// <summary>
    /// Monster type.
    /// </summary>
    public ClassMonsterRef reference = null;

    /// <summary>
    /// True, if monster has spawn position.
    /// </summary>
    public bool useSpawnPoint = false;

    /// <summary>
    /// True, if monster has to pre spawn when battle ground in danger.
    /// </summary>
    public bool preSpawn = false;

    /// <summary>
    /// Spawn position.
    /// </summary>
    public Spawn spawnPoint = null;

    /// <summary>
    /// True, if monster has rally point.
    /// </summary>
    public bool useRallyPoint = false;

    /// <summary>
    /// Monster rally position.
    /// </summary>
    public Vector3 rallyPoint = Vector3.zero;

    /// <summary>
    /// True, if monster has rally point in visible area.
    /// </summary>
    public bool useRallyPointInVisibleArea = false;

    /// <summary>
    /// Monster rally position in visible area.
    /// </summary>
    public Vector3 rallyPointInVisibleArea = Vector3.zero;

    /// <summary>
    /// Delay after monster spawn.
    /// </summary>
    public float delayAfterSpawnSec = 0.0f;

    /// <summary>
    /// Alternative spawn positions. Uses, if spawn point are block.
    /// </summary>
    public Spawn[] alternativeSpawnPoints = null;
}

/// <summary>
/// Add and spawn [one monster] in dungeon.
/// </summary>
public class DungeonAction_SpawnMonster : GameAction
{
    /// <summary>
    /// Spawn settings; the reference must not be null when a spawn point is used.
    /// </summary>
    private MonsterSpawnProfile cfg = null;
    private DungeonContext ctx = null;
    private System.Action<Actor> result = null;

    /// <summary>
    /// Add and spawn [one monster] in dungeon.
    /// </summary>
    /// <param name="ctx">The game context.</param>
    /// <param name="cfg">Monster spawn configuration.</param>
    /// <param name="result">Spawned monster.</param>
    public DungeonAction_SpawnMonster(DungeonContext ctx, MonsterSpawnProfile cfg, System.Action<Actor> result)
    {
        this.ctx = ctx;
        this.cfg = cfg;
        this.result = result;
    }

    /// <summary>
    /// Handles normal spawn [move to spawn position].
    /// </summary>
    /// <param name="actor">Spawned actor.</param>
    private void StartNormalSpawn(Actor actor)
    {
        // Rally points keep only x and z; the y value is dropped for the 2D move target.
        Actor.State state = actor.GetState();
        state.targetPosition = new Vector2(cfg.rallyPoint.x, cfg.rallyPoint.z);
        state.targetPositionActual = true;

        var waitMove = new DungeonAction_ActorWaitFinishMoving(ctx, actor);
        // Combat preparation waits until the move is done, or until the actor dies, since that
        // also finishes the wait.
        waitMove.OnFinish += (obj) =>
        {
            // schedule for preparation to fight
            ctx.processes.Get<ActorsResolver>().PrepareToCombat(actor);
            
            // do in second stage (move to visible area)
            if (cfg.useRallyPointInVisibleArea)
            {
                // The second leg is ordered only after the first move ends.
                actor.GetAutopilot().Move(cfg.rallyPointInVisibleArea);
            }
        };
        ctx.processes.Get<ActorsResolver>().abilityResolver.StartAction(waitMove);
    }

    /// <summary>
    /// Handles instant spawn [out of viewing area].
    /// </summary>
    /// <param name="actor">Spawned actor.</param>
    private void StartInstantSpawn(Actor actor)
    {
        // A stun with the spawn animation holds the actor still; it starts hidden under ground
        // with no health bar until combat preparation.
        Actor.State state = actor.GetState();
        state.stunProfile = new ActorStunProfile()
        {
            rate = 1.0f,
            type = ActorStunProfile.Type.SPAWN,
            animProfile = new ActorAnimationProfile()
            {
                animationName = "spawn",
            },
        };
        actor.GetView().HideUnderGround(true);
        actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_HIDE);
        
        var waitSpawn = new DungeonAction_ActorWaitFinishStun(ctx, actor);
        waitSpawn.OnFinish += (obj) =>
        {
            ctx.processes.Get<ActorsResolver>().PrepareToCombat(actor);
        };
        ctx.processes.Get<ActorsResolver>().abilityResolver.StartAction(waitSpawn);
    }

    /// <summary>
    /// Start spawning process.
    /// </summary>
    public override void Start()
    {
        // description of resolvers that uses
        ActorsSpawner aspawner = ctx.processes.Get<ActorsSpawner>();
        DungeonSpawnResolver spawnResolver = ctx.processes.Get<DungeonSpawnResolver>();

        // we don't want to spawn in the dark places, do we?
        Spawn spawnPoint = null;
        // When no valid spawn point or alternative is free, the action finishes without spawning
        // and without calling the result callback.
        if (cfg.useSpawnPoint)
        {
            spawnPoint = spawnResolver.GetValidSpawnPoint(cfg.spawnPoint, cfg.alternativeSpawnPoints, cfg.reference.agentSize, cfg.preSpawn);
            if (spawnPoint == null)
            {
                Finish();
                return;
            }
        }

        // here we go again!!
        ClassMonsterRef reference = (cfg.reference as ClassMonsterRef);
        Actor actor = aspawner.AddMonster(spawnPoint, reference, 1);
        // Every new monster starts out moving into the visible area and off aggro lists.
        actor.GetState().movingToVisibleArea = true;
        actor.GetState().invisibleForAggroList = true;
        // A rally point takes priority. A pre-spawn with no rally point gets no spawn handling
        // here and no combat preparation.
        if (cfg.useRallyPoint)
        {
            StartNormalSpawn(actor);
        }
        else if(!cfg.preSpawn)
        {
            StartInstantSpawn(actor);
        }

        // The callback gets the actor before the wait actions queued above have finished.
        LangUtils.InvokeEvent(result, actor);
        Finish();
    }
}
