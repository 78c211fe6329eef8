/*
 * Orders the encounter's stages, rolls monster ids for every combat spawn, and builds the action
 * sequence that plays the stages in order while tracking currentStage. CreateStages must run
 * first: it fills stages, which CreateStagesSequence and every query read, and it fills the
 * per-room monster cache. currentStage advances through an ActionCall after each stage's action,
 * so the queries follow progress during play. The per-room monster map and the per-monster
 * maximums are computed once and cached.
 */
using System.Collections.Generic;
using System.Linq;

public class DungeonStagesResolver : GameProcess
{
	public DungeonStagesResolver(DungeonContext ctx)
	{
		this.ctx = ctx;
	}

	public List<DungeonStage> CreateStages()
	{
		stages = ctx.entities.FindEntitiesByTags<DungeonStage>(ctx.encounter.id).ToList();
		// Sorts by zOrderInQueue ascending; List.Sort is not stable, so stages with equal values
		// may end up in any order.
		stages.Sort((i1, i2) =>
		{
			if(i1.GetCfg().zOrderInQueue < i2.GetCfg().zOrderInQueue) { return -1; }
			if(i1.GetCfg().zOrderInQueue > i2.GetCfg().zOrderInQueue) { return 1; }
			return 0;
		});

		for(int i = 0; i < stages.Count; i++)
		{
			// Ids are rolled before the flow is built and before monster references are gathered,
			// because both read the generated spawns.
			if(stages[i] is CombatStage) { UpdateMonstersLists(stages[i] as CombatStage); }
		}

		ctx.processes.Get<DungeonFlowResolver>().BuildDungeonFlow(stages);
		// GetAllMonstersRefByRooms computes only while monstersRef is null; after that it returns
		// this cached map.
		monstersRef = GetAllMonstersRefByRooms();
		return stages;
	}

	/// <summary>
	/// Each call re-rolls monsterIds for every prespawn, wave and custom wave of the stage.
	/// </summary>
	private void UpdateMonstersLists(CombatStage stage)
	{
		for (int i = 0; i < stage.GetCfg().preSpawns.Length; i++)
		{
			var cfg = stage.GetCfg().preSpawns[i];
			DungeonSpawnResolver.GenerateMonsterIds(cfg);
		}
		for (int i = 0; i < stage.GetCfg().waves.Length; i++)
		{
			var cfg = stage.GetCfg().waves[i];
			DungeonSpawnResolver.GenerateMonsterIds(cfg);
		}
		for (int i = 0; i < stage.GetCfg().customWaves.Length; i++)
		{
			var cfg = stage.GetCfg().customWaves[i];
			DungeonSpawnResolver.GenerateMonsterIds(cfg);
		}
	}

	public ActionSequence CreateStagesSequence()
	{
		stagesSequence = new ActionSequence();
		for(int i = 0; i < stages.Count; i++)
		{
			var stage = stages[i];
			if(stage is IntroStage) { stagesSequence.Add(new DungeonAction_ProcessIntroStage(ctx, stage as IntroStage, ctx.app.conf.combat.instantIntro)); }
			if(stage is OutroStage) { stagesSequence.Add(new DungeonAction_ProcessOutroStage(ctx, stage as OutroStage)); }
			if(stage is TransitionStage) { stagesSequence.Add(new DungeonAction_ProcessTransitionStage(ctx, stage as TransitionStage)); }
			if(stage is CombatStage) { stagesSequence.Add(new DungeonAction_ProcessCombatStage(ctx, stage as CombatStage)); }
			// Added after every stage, whatever its type, so currentStage is the index of the
			// stage now playing.
			stagesSequence.Add(new ActionCall(() => { currentStage++; }));
		}
		return stagesSequence;
	}

	public CombatStage GetLastCombat()
	{
		// Searches backward from the current stage, including it, and returns null if no combat
		// has been reached.
		for(int i = currentStage; i >= 0; i--)
		{
			var stage = stages[i] as CombatStage;
			if(stage != null) { return stage; }
		}
		return null;
	}

	public List<CombatStage> GetCombatStages()
	{
		var list = new List<CombatStage>();
		for(int i = 0; i < stages.Count; i++)
		{
			var stage = stages[i] as CombatStage;
			if (stage != null)
			{
				list.Add(stage);
			}
		}
		return list;
	}

	protected override void Release()
	{
		stagesSequence.Terminate();
		base.Release();
	}

	public List<DungeonStage> GetAllStages()
	{
		return stages;
	}

	public DungeonStage GetCurrentStage()
	{
		return stages[currentStage];
	}

	public CombatStage GetComingCombatStage()
	{
		// Includes the current stage; GetNextCombatStage starts one past it.
		for(int i = currentStage; i < stages.Count; i++)
		{
			if (stages[i] is CombatStage)
			{
				return stages[i] as CombatStage;
			}
		}
		return null;
	}

	public CombatStage GetNextCombatStage()
	{
		for(int i = currentStage + 1; i < stages.Count; i++)
		{
			if (stages[i] is CombatStage)
			{
				return stages[i] as CombatStage;
			}
		}
		return null;
	}

	public Dictionary<string, List<ClassMonsterRef>> GetAllMonstersRefByRooms()
	{
		if (monstersRef != null)
		{
			return monstersRef;
		}
		var monsters = new Dictionary<string, List<ClassMonsterRef>>();
		List<ClassMonsterRef> roomPreSpawnsMonsters = null;
		// Each combat's monsters are filed under the room named by the latest intro (entry room)
		// or transition (target room) before it. For example, Intro(A), Combat1, Transition(B),
		// Combat2 maps A to Combat1's monsters and B to Combat2's.
		for (int i = 0; i < stages.Count; ++i)
		{
			var transitionStage = stages[i] as TransitionStage;
			var introStage = stages[i] as IntroStage;
			if (introStage != null)
			{
				if (!monsters.ContainsKey(introStage.GetCfg().entryRoomId))
				{
					monsters.Add(introStage.GetCfg().entryRoomId, new List<ClassMonsterRef>());
				}
				roomPreSpawnsMonsters = monsters[introStage.GetCfg().entryRoomId];
			}
			if (transitionStage != null)
			{
				if (!monsters.ContainsKey(transitionStage.GetCfg().targetRoomId))
				{
					monsters.Add(transitionStage.GetCfg().targetRoomId, new List<ClassMonsterRef>());
				}
				roomPreSpawnsMonsters = monsters[transitionStage.GetCfg().targetRoomId];
			}
			var combatStage = stages[i] as CombatStage;
			if (combatStage != null)
			{
				DungeonSpawnResolver.AddAllNewMontersRef(roomPreSpawnsMonsters, combatStage);
			}
		}
		return monsters;
	}

	/// <summary>
	/// Within each spawn, copies of an id are counted; the statistic keeps the largest count from
	/// any single spawn, not a sum. For example, waves [x,x,y] and [x] give x=2 and y=1.
	/// </summary>
	static void AddMonsterStatisticFromSpawns(CombatStage.Spawn[] spawns, Dictionary<string, int> statistic)
	{
		foreach (var spawn in spawns)
		{
			var perSpawnStatistic = new Dictionary<string, int>();
			foreach (string monsterId in spawn.monsterIds)
			{
				int currentMonstersAmount = 0;
				perSpawnStatistic.TryGetValue(monsterId, out currentMonstersAmount);
				perSpawnStatistic[monsterId] = currentMonstersAmount + 1;
			}
			foreach (var itr in perSpawnStatistic)
			{
				var currentMaxMonstersAmount = 0;
				statistic.TryGetValue(itr.Key, out currentMaxMonstersAmount);
				statistic[itr.Key] = currentMaxMonstersAmount > itr.Value ? currentMaxMonstersAmount : itr.Value;
			}
		}
	}

	public Dictionary<string, int> GetMonstersMaximums()
	{
		if (_monstersStatistic != null)
		{
			return _monstersStatistic;
		}

		_monstersStatistic = new Dictionary<string, int>(10);
		   
		for (int i = 0; i < stages.Count; ++i)
		{
			var combatStage = stages[i] as CombatStage;
			if (combatStage == null)
			{
				continue;
			}

			AddMonsterStatisticFromSpawns(combatStage.GetCfg().preSpawns, _monstersStatistic);
			AddMonsterStatisticFromSpawns(combatStage.GetCfg().waves, _monstersStatistic);
			AddMonsterStatisticFromSpawns(combatStage.GetCfg().customWaves, _monstersStatistic);

			if (combatStage.GetCfg().boss != null)
			{
				// The boss is recorded as exactly 1 and replaces any count already stored for the
				// same id.
				_monstersStatistic[combatStage.GetCfg().boss.bossId] = 1;
			}
		}

		return _monstersStatistic;
		
	}

	public List<ClassMonsterRef> GetAllMonstersRef()
	{
		var monsters = new List<ClassMonsterRef>();
		var combats = GetCombatStages();
		combats.ForEach(combat =>
		{
			DungeonSpawnResolver.AddAllNewMontersRef(monsters, combat);
		});
		return monsters;
	}

	/// <summary>
	/// Returns the percentage of combats before the current stage, truncated; with no combats it
	/// returns 100. For example, with 3 combats and 1 passed: (int)(1 * 33.33) = 33.
	/// </summary>
	public int GetProgress()
	{
		float totalCombats = 0;
		float fromCombats = 0;
		for(int i = 0; i < stages.Count; i++)
		{
			if(stages[i] is CombatStage)
			{
				// Counts the combats that lie before currentStage.
				if(i < currentStage)
				{
					fromCombats++;
				}
				totalCombats++;
			}
		}
		if(totalCombats == 0)
		{
			return 100;
		}
		return (int)(fromCombats * (100.0f / totalCombats));
	}

	private DungeonContext ctx;
	private ActionSequence stagesSequence;
	private List<DungeonStage> stages;
	private Dictionary<string, List<ClassMonsterRef>> monstersRef;
	private int currentStage;
	private Dictionary<string, int> _monstersStatistic;
}
