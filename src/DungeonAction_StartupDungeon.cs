/*
 * Brings a dungeon up as one long action sequence whose progress can be polled as an async
 * operation. Start first builds the dungeon's entities synchronously from the scene and encounter
 * configuration lists. It then queues level loading, token spawning, resolver setup, the
 * precaching actions, achievements, camera and pathfinding setup, and finally the start of the
 * stage sequence. One-frame waits between the heavy steps spread the work across frames.
 */
using System.Collections.Generic;

public class DungeonAction_StartupDungeon : ActionSequence, ContextAsyncOperation
{
	private DungeonContext ctx = null;

    public DungeonAction_StartupDungeon(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    /// <summary>
    /// True as soon as the state has moved past Created, so it reports done once the sequence has
    /// started, not when the last step finishes.
    /// </summary>
    public bool isDone { get { return actionState > ActionState.Created; } }

    public float progress
    {
        get
        {
            // Fraction of the queued steps already passed: a pointer of 6 with 24 steps gives
            // 0.25. An empty list counts as complete.
            return actions.Count == 0 ? 1.0f : ((float)curActionPtr / (float)actions.Count);
        }
    }

    private void SetupDungeon()
    {
        var list = new List<EntityConfiguration>();
        List<EntityConfiguration> scene;
        // Configuration lists are loaded by the scene id plus a suffix, merged, and each entry
        // becomes one entity plus a stored configuration.
        Factory.LoadEntityConfigurationList(out scene, ctx.currentBattle.sceneId + "_scene");
        LangUtils.AddCollection(list, scene);
        List<EntityConfiguration> encounter;
        Factory.LoadEntityConfigurationList(out encounter, ctx.currentBattle.sceneId + "_encounters");
        LangUtils.AddCollection(list, encounter);
        foreach (var item in list)
        {
            ctx.entities.Add(Factory.CreateEntityByConfiguration(item));
            ctx.configurations.Add(item);
        }

        var encounterEntity = ctx.entities.Get<DungeonEncounter>(ctx.currentBattle.encounterId);
        ctx.entities.Add(encounterEntity);
        ctx.encounter = encounterEntity;
    }

    public override void Start()
	{
        GameAnalytics.LogFlurry_DUNGEON_ENTERED(ctx);
        
        SetupDungeon();
        
			Add(new ActionLoadLevel(ctx.currentBattle.sceneId, this, ActionLoadLevel.WaitType.WAIT_SCENE, true));
			Add(new ActionWait1Frame());

        // init spots
        foreach(var token in ctx.filter_allTokens)
        {
			Add(new ActionSpawnToken(token));
			Add(new ActionWait1Frame());
		}

		// setup camera
		Add(new ActionCall(() =>
		{
			// Runs after the level and tokens exist and before the precaching steps below, which
			// read the stages and loot resolvers.
			ctx.processes.Get<DungeonCameraController>().Init();
			ctx.processes.Get<DungeonStagesResolver>().CreateStages();
			ctx.processes.Get<DungeonLootResolver>().InitLootForCombats();
		}));

        // fx prefab precaching
        Add(new DungeonAction_FXPrecaching(ctx));
			Add(new ActionWait1Frame());

			// enemies precaching
			Add(new DungeonAction_MonstersPrecacher(ctx));
			Add(new ActionWait1Frame());

			// heroes precaching
			Add(new DungeonAction_HeroesPrecaching(ctx));
			Add(new ActionWait1Frame());

			// precaching other UI
			Add(new DungeonAction_UIPrecaching(ctx));
			Add(new ActionWait1Frame());
			
			// social
			Add(new ActionCall(() =>
			{
				ctx.app.socialHandler.SendAchievements();
			}));
			Add(new ActionWait1Frame());

		// generaing fields
		Add(new ActionCall(() =>
		{
			ctx.processes.Get<DungeonCameraController>().SetupCamera(37.0f, 0.05f, 1000.0f);
			ctx.processes.Get<DungeonPathfindingResolver>().CalculateAllLargeFields();
		}));
		Add(new ActionWait1Frame());

		// start stage
		Add(new ActionCall(() =>
		{
            if (!ctx.app.coreCtx.isTutorialIntro)
            {
                ctx.app.soundManager.PlayMusicByID("BattleMusic");
            }
            // The stage sequence is started on its own rather than added here, so this sequence
            // does not wait for the stages.
            ctx.processes.Get<DungeonStagesResolver>().CreateStagesSequence().Start();
		}));
		
		// The tutorial intro gets a half-second delay and two extra frames before the sequence
		// ends; battle music is also skipped for it.
		if (ctx.app.coreCtx.isTutorialIntro)
		{
            Add(new ActionDelaySec(0.5f));
            Add(new ActionWait1Frame());
            Add(new ActionWait1Frame());
        }

        base.Start();
	}
}
