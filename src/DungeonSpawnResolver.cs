/*
 * Builds the game actions that spawn dungeon monsters and decide when a combat stage counts as
 * passed, plus static helpers that turn comma-separated monster id lists into monster references
 * and spawn profiles. GenerateProcessCombat puts a whole fight together: it hands prespawned
 * actors to the AI, waits on the prespawn objectives, then runs each wave's spawn sequence
 * followed by its passing condition, spawns the boss if it was not prespawned, and finishes with
 * GenerateEndOfCombat. Prespawn generators keep their actors under resolver control in
 * recentPrespawns until EnableAIForRecentPrespawns releases them. Spawn-point picking uses two
 * static buffers that every instance shares, and each generator clears them before it starts.
 */
using System.Collections.Generic;
using System.Globalization;
using Zenmetor;
using UnityEngine;

public class DungeonSpawnResolver : GameProcess
{
	/// <summary>
	/// Set to the 1-based number of the running wave when that wave starts in
	/// GenerateProcessCombat, and reset to 0 by the last step of GenerateEndOfCombat.
	/// </summary>
	public int currentWave;
	
	private DungeonContext _ctx;
	/// <summary>
	/// Working lists passed by ref to RandomUtils.GetUniqueElement together with the full point
	/// set. Because they are static, every resolver instance shares them, and GetValidSpawnPoint
	/// reuses _bufferWaveSpawns for its own search.
	/// </summary>
	private static List<Spawn> _bufferWaveSpawns = new List<Spawn>();
	private static List<Spawn> _bufferInstantSpawns = new List<Spawn>();
	private static char[] delimiterChars = { ',' };
	/// <summary>
	/// Keyed by the path relative to App.texturesDungeonMonstersPath; Release unloads every entry.
	/// </summary>
	private Dictionary<string, Texture> monstersTextureCache = new Dictionary<string, Texture>();

	/// <summary>
	/// Actors spawned by prespawn sequences, including a prespawned boss, that stay under resolver
	/// control until EnableAIForRecentPrespawns; GenerateProcessCombat clears the list right after
	/// releasing them.
	/// </summary>
	public List<Actor> recentPrespawns = new List<Actor>();

	public ICustomCombat customCombat { get; set; }

	public DungeonSpawnResolver(DungeonContext ctx)
	{
		_ctx = ctx;
	}
	
	/// <summary>
	/// Clears underResolverControl and readies each actor through ActorsResolver.PrepareToCombat,
	/// but leaves the list intact, so the caller must call ClearRecentPrespawnsList afterwards.
	/// </summary>
	public void EnableAIForRecentPrespawns()
	{
		foreach (var a in recentPrespawns)
		{
			a.GetState().underResolverControl = false;
			_ctx.processes.Get<ActorsResolver>().PrepareToCombat(a);
		}
	}
	
	public Texture CreateTexture(string path)
	{
		Texture t = null;
		// An empty path returns null without touching the cache; a null result from the loader is
		// cached too, so later calls for that path return null without loading again.
		if (0 < path.Length && !monstersTextureCache.TryGetValue(path, out t))
		{
			t = AssetBundlesUtils.LoadTexture(App.texturesDungeonMonstersPath + path);
			monstersTextureCache.Add(path , t);
		}
		return t;
	}
	
	protected override void Release()
	{
		// Unloads each cached texture before the base release; the dictionary itself is not
		// emptied.
		foreach (var tex in monstersTextureCache) Resources.UnloadAsset(tex.Value);
		base.Release();
	}

	public void ClearRecentPrespawnsList()
	{
		recentPrespawns.Clear();
	}

	/// <summary>
	/// If bossId does not resolve, a one-frame wait is returned so the caller still has a step to
	/// sequence. When boss.preSpawn is set, the spawned boss stays under resolver control, joins
	/// recentPrespawns and remembers its spawn point in bossSpawn.
	/// </summary>
	public GameAction GenerateSpawnSequenceForSpecifiedBoss(DungeonRoom room, CombatStage.Boss boss, bool preSpawn)
	{
		var flowResolver = _ctx.processes.Get<DungeonFlowResolver>();
		var monsterRef = GetMonsterRef(boss.bossId);
		if (monsterRef == null)
		{
			return new ActionWait1Frame();
		}
		var pfl = new MonsterSpawnProfile
		{
			reference = monsterRef,
			useSpawnPoint = true,
			spawnPoint = flowResolver.GetEnemyBossSpawnForSpecifiedRoom(room),			
			preSpawn = boss.preSpawn,
		};
		
		return new DungeonAction_SpawnMonster(_ctx, pfl, (Actor bossActor)=>
		{
			if (boss.preSpawn)
			{
				bossActor.GetState().underResolverControl = true;
				recentPrespawns.Add(bossActor);
				bossActor.GetState().bossSpawn = pfl.spawnPoint;
			}
		});
	}
	
	/// <summary>
	/// ClearRoom first turns healers into attackers and then waits until every monster is dead.
	/// TimeLimit ends on whichever comes first, the delay or all monsters killed; objectiveParam is
	/// scaled by 1000, so "30" gives ActionDelay(30000). Any other objective throws.
	/// </summary>
	public GameAction GeneratePassingConditionForSpecifiedSpawn(CombatStage.Spawn spawn)
	{
		if (spawn.objective == CombatStage.Spawn.Objective.ClearRoom)
		{
			var seq = new ActionSequence();
			seq.Add(new DungeonAction_TurningHealersToAttackers(_ctx));
			seq.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
			return seq;
		}
		if (spawn.objective == CombatStage.Spawn.Objective.TimeLimit)
		{
			// objectiveParam is parsed with the invariant culture, so '.' is the decimal
			// separator whatever the device locale.
			return new ActionWaitFirst(new ActionDelay(float.Parse(spawn.objectiveParam, CultureInfo.InvariantCulture) * 1000f),
				new DungeonAction_WaitAllMonstersKilled(_ctx));
		}
		throw new System.Exception("Invalid params");
	}

	public GameAction GeneratePassingConditionForSpecifiedBoss(CombatStage.Boss boss)
	{
		return new DungeonAction_WaitAllMonstersKilled(_ctx);
	}

	/// <summary>
	/// The steps run in order: wait for evil monsters to turn, wait for resurrection to end, turn
	/// healers into attackers, wait one frame, wait for all monsters killed, then reset
	/// currentWave.
	/// </summary>
	public ActionSequence GenerateEndOfCombat()
	{
		return new ActionSequence(
			new DungeonAction_WaitTurnEvilMonsters(_ctx),
			new DungeonAction_WaitResurrectEnd(_ctx),
			new DungeonAction_TurningHealersToAttackers(_ctx),
			new ActionWait1Frame(),
			new DungeonAction_WaitAllMonstersKilled(_ctx),
			new ActionCall(()=>
			{
				currentWave = 0;
			})
		);
	}

	public GameAction GenerateEndOfCombat(string bossId)
	{
		// The kill report is appended after the shared end steps, so it is sent only after every
		// monster is dead.
		var seq = GenerateEndOfCombat();
		seq.Add(new ActionCall(()=>
		{
			_ctx.app.socialHandler.ReportKilledBoss(bossId, false);
		}));
		return seq;
	}

	/// <summary>
	/// Chooses a boss-specific custom combat by exact bossId match. Without a boss, or with an
	/// unmatched id, it falls back to the tutorial check, whose null result means no custom combat.
	/// </summary>
	public ICustomCombat CreateCustomCombat(CombatStage stage, DungeonRoom room)
	{
		var cfgC = stage.GetCfg();
		if (cfgC.boss != null)
		{
			if ("gnoll_boss_1" == cfgC.boss.bossId || "gnoll_boss_2" == cfgC.boss.bossId)
			{
				return new Dungeon_GnollCustomCombat(_ctx, stage, room);
			}
			if ("firelord" == cfgC.boss.bossId || "firelord_dungeon" == cfgC.boss.bossId)
			{
				return new Dungeon_FirelordCustomCombat(_ctx, stage, room);
			}
			if ("ogre_boss" == cfgC.boss.bossId)
			{
				return new Dungeon_OgreCustomCombat(_ctx, stage, room);
			}
			if ("lizard_boss" == cfgC.boss.bossId)
			{
				return new Dungeon_LizardCustomCombat(_ctx, stage, room);
			}
			if ("goblin_boss_f" == cfgC.boss.bossId)
			{
				return new Dungeon_GoblinCustomCombat(_ctx, stage, room);
			}
			if ("icedemon_dungeon" == cfgC.boss.bossId)
			{
				return new Dungeon_IcedemonCustomCombat(_ctx, stage, room);
			}
			if ("dark_knight" == cfgC.boss.bossId)
			{
				return new Dungeon_DarkknightCustomCombat(_ctx, stage, room);
			}
		}
		return CreateTutorialCustomCombat(stage, room);
	}
	
	public ICustomCombat CreateTutorialCustomCombat(CombatStage stage, DungeonRoom room)
	{
		var cfgC = stage.GetCfg();
		// All three must hold: a tutorial is running, the stage has a tutorial config, and that
		// config's stage equals the running tutorial stage.
		if (_ctx.app.coreCtx.isTutorial && cfgC.tutorial != null && _ctx.app.coreCtx.tutorial.stage == stage.GetCfg().tutorial.stage)
		{
			return new Dungeon_TutorialCustomCombat(_ctx, stage, room);
		}
		return null;
	}

	/// <summary>
	/// With custom, only the first custom wave tagged "prespawn" is used; without it, every entry
	/// of preSpawns gets its own sequence. If custom is true but customWaves is null, no wave
	/// prespawns are made. A prespawned boss is appended in both modes.
	/// </summary>
	public List<GameAction> GenerateGeneralPreSpawnSequence(CombatStage.Configuration combat, DungeonRoom room, bool custom = true)
	{
		var prespawns = new List<GameAction>();
		if (custom && combat.customWaves != null)
		{
			var prespawnWave = GetWaveByTag(combat.customWaves, "prespawn");
			if (prespawnWave != null)
			{
				var monsters = GenerateMonsterSpawnProfiles(prespawnWave);
				prespawns.Add(GeneratePreSpawnSequence(room, prespawnWave, monsters));
			}
		}
		else if (!custom && combat.preSpawns != null)
		{
			for (int i = 0; i < combat.preSpawns.Length; ++i)
			{
				prespawns.Add(GeneratePreSpawnSequence(room, combat.preSpawns[i]));
			}
		}

		if (combat.boss != null && combat.boss.preSpawn)
			prespawns.Add(GenerateSpawnSequenceForSpecifiedBoss(room, combat.boss, true));
		
		return prespawns;
	}

	public GameAction GeneratePreSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg)
	{
		return GeneratePreSpawnSequence(room, cfg, GenerateMonsterSpawnProfiles(cfg));
	}
	
	/// <summary>
	/// Mutates the given profiles: each is forced to preSpawn and useSpawnPoint and given a point
	/// from the room's prespawn points for the revalidated tag. Each spawned actor is put under
	/// resolver control and added to recentPrespawns.
	/// </summary>
	public GameAction GeneratePreSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg, List<MonsterSpawnProfile> monsters)
	{
		var wave = new ActionSequence();
		var flow = _ctx.processes.Get<DungeonFlowResolver>();
		var actualTag = flow.RevalidateActualPreSpawnTag(room, cfg.spawnPoint);
		var spawnPoints = flow.GetEnemyPreSpawnsForSpecifiedRoom(room, actualTag);
		
		var counter = 0;
		_bufferWaveSpawns.Clear();
		monsters.ForEach((pfl) =>
		{
			pfl.preSpawn = true;
			pfl.useSpawnPoint = true;
			pfl.spawnPoint = RandomUtils.GetUniqueElement(ref _bufferWaveSpawns, spawnPoints);
			wave.Add(new DungeonAction_SpawnMonster(_ctx, pfl, (Actor actor)=>
			{
				actor.GetState().underResolverControl = true;
				recentPrespawns.Add(actor);
			}));
			++counter;
		});
		return wave;
	}

	public GameAction GenerateSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg)
	{
		return GenerateSpawnSequence(room, cfg, GenerateMonsterSpawnProfiles(cfg));
	}

	/// <summary>
	/// Profiles are mutated in place. Normal monsters get a wave spawn point, and the full wave set
	/// is kept as alternatives. Instant monsters get an instant point and no rally point. Other
	/// scenarios get no spawn point from this method.
	/// </summary>
	public GameAction GenerateSpawnSequence(DungeonRoom room, CombatStage.Spawn cfg, List<MonsterSpawnProfile> monsters)
	{
		var wave = new ActionSequence();
		var flow = _ctx.processes.Get<DungeonFlowResolver>();
		var actualTag = flow.RevalidateActualWaveSpawnTag(room, cfg.spawnPoint);
		var actualInstantTag = flow.RevalidateActualInstantSpawnTag(room, cfg.spawnPoint);
		var spawnPoints = flow.GetEnemyWaveSpawnsForSpecifiedRoom(room, actualTag);
		var instantSpawnPoints = flow.GetEnemyInstantSpawnsForSpecifiedRoom(room, actualInstantTag);
		var rallyPointsInArea = flow.GetRallyPointsInAreaForSpecifiedRoom(room);

		var counter = 0;
		var counter2 = 0;
		_bufferWaveSpawns.Clear();
		_bufferInstantSpawns.Clear();
		monsters.ForEach((pfl) =>
		{
			pfl.preSpawn = false;
			var instantSpawn = false;
			switch (pfl.reference.spawnScenario)
			{
				case SpawnScenario.Normal:
					pfl.useSpawnPoint = true;
					pfl.spawnPoint = RandomUtils.GetUniqueElement(ref _bufferWaveSpawns, spawnPoints);
                    pfl.alternativeSpawnPoints = spawnPoints;
					break;

				case SpawnScenario.Instant:
					pfl.useSpawnPoint = true;
					instantSpawn = true;
					pfl.spawnPoint = RandomUtils.GetUniqueElement(ref _bufferInstantSpawns, instantSpawnPoints);
					break;

				default:
				break;
			}
			if (!instantSpawn)
			{
				pfl.useRallyPoint = true;
				pfl.rallyPoint = flow.GetRallyPointForSpecifiedWaveSpawn(pfl.spawnPoint).GetCfg().location.position;
				// Visible-area rally points are given out round-robin over non-instant monsters.
				// For example, with 3 area points the fourth such monster reuses index 0 because
				// counter2 % 3 == 0.
				pfl.useRallyPointInVisibleArea = 0 < rallyPointsInArea.Length && pfl.reference.moveInArea;
           		if (pfl.useRallyPointInVisibleArea)
            	    pfl.rallyPointInVisibleArea = rallyPointsInArea[counter2 % rallyPointsInArea.Length].GetCfg().location.position;
				++counter2;
			}
			
			wave.Add(new DungeonAction_SpawnMonster(_ctx, pfl, (Actor actor)=>
			{
			}));
			// After each spawn: wait one frame, then a random float delay between minDelaySec and
			// maxDelaySec, then wait for any resurrection to end before the next monster.
			wave.Add(new ActionWait1Frame());
			wave.Add(new ActionDelaySec(Random.Range(cfg.minDelaySec, cfg.maxDelaySec)));
			wave.Add(new DungeonAction_WaitResurrectEnd(_ctx));
			++counter;
		});
		return wave;
	}
	
	bool BossExists(CombatStage.Configuration combat)
	{
		return combat.boss != null;
	}

	/// <summary>
	/// A configured boss is either prespawned or spawned after the waves, so these two predicates
	/// never both hold.
	/// </summary>
	bool BossHasBeenPrespawned(CombatStage.Configuration combat)
	{
		return combat.boss != null && combat.boss.preSpawn;
	}

	bool BossNeedToBeSpawnedAfterWavesComplete(CombatStage.Configuration combat)
	{
		return combat.boss != null && !combat.boss.preSpawn;
	}

	public GameAction GenerateProcessCombat(CombatStage stage, CombatStage.Configuration combat)
	{
		var sequence = new List<GameAction>();
		var flow = _ctx.processes.Get<DungeonFlowResolver>();

		// With prespawnedMonstersWaitInjuring, monsters stop heading to the visible area and the
		// team waits for injury before the prespawns are released to the AI.
		if (stage.GetCfg().prespawnedMonstersWaitInjuring)
		{
			sequence.Add(new DungeonAction_DoWithAllActors(_ctx, Team.MONSTERS, (Actor a) => { a.GetState().movingToVisibleArea = false; }));
			sequence.Add(new DungeonAction_TeamWaitInjuring(_ctx, Team.MONSTERS, true));
		}
		sequence.Add(new ActionCall(() => { EnableAIForRecentPrespawns(); ClearRecentPrespawnsList(); }));

		// Holds the passing conditions of all prespawn groups as a single step before any wave.
		var prespawnSeq = new ActionAccord();
		for (int i = 0; i < combat.preSpawns.Length; ++i)
		{
			prespawnSeq.Add(GeneratePassingConditionForSpecifiedSpawn(combat.preSpawns[i]));
		}
		sequence.Add(prespawnSeq);

		int waveNumber = 0;
		int totalWaves = stage.GetCfg().waves.Length;
		string waveMessage = _ctx.GetMessage(DungeonContext.TypeMessage.WAVE);

		// With a prespawned boss no waves run; the fight is the prespawns plus the boss condition.
		if (!BossHasBeenPrespawned(combat))
		{
			foreach (var wave in stage.GetCfg().waves)
			{
				if (0 < wave.delayBeforeSec)
				{
					sequence.Add(new ActionDelaySec(wave.delayBeforeSec));
				}
				// waveNumber is captured by the closure and incremented when the action runs, not
				// while the sequence is built, so the third wave sets currentWave to 3.
				sequence.Add(new ActionCall(() =>
				{
					waveNumber++;
					currentWave = waveNumber;
				}));
				// The current room is read when the sequence is built, not when the wave starts.
				sequence.Add(GenerateSpawnSequence(flow.GetCurrentRoom(), wave));
				sequence.Add(GeneratePassingConditionForSpecifiedSpawn(wave));
			}
		}

		if (BossNeedToBeSpawnedAfterWavesComplete(combat))
		{
			sequence.Add(GenerateSpawnSequenceForSpecifiedBoss(flow.GetCurrentRoom(), combat.boss, false));
			sequence.Add(new ActionDelay(100));
		}
		if (BossExists(combat))
		{
			sequence.Add(GeneratePassingConditionForSpecifiedBoss(combat.boss));
		}

		sequence.Add(GenerateEndOfCombat());
		return new ActionSequence(sequence);
	}

	/// <summary>
	/// Returns spawn if it is not a wall for this radius. Otherwise it tries the alternatives other
	/// than spawn in random order, and returns null if there are none or all are walls. If
	/// alternative holds only spawn, the buffer is empty after Remove and null comes back at once.
	/// It overwrites the shared _bufferWaveSpawns.
	/// </summary>
	public Spawn GetValidSpawnPoint(Spawn spawn, Spawn[] alternative, float radius, bool prespawn)
	{
		var path = _ctx.processes.Get<DungeonPathfindingResolver>();
		if (!path.SpawnPointIsWall(spawn, radius, prespawn))
		{
			return spawn;
		}
		if (alternative != null)
		{
			_bufferWaveSpawns.Clear();
			_bufferWaveSpawns.InsertRange(0, alternative);
			_bufferWaveSpawns.Remove(spawn);
			
			while (0 < _bufferWaveSpawns.Count)
			{
				var alternativeSpawn = RandomUtils.GetUniqueElement(ref _bufferWaveSpawns, alternative);
				if (!path.SpawnPointIsWall(alternativeSpawn, radius, prespawn))
				{
					return alternativeSpawn;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Lets a custom combat supply its own prespawn sequence and combat sequence.
	/// </summary>
	public interface ICustomCombat
	{
		GameAction GetPrespawnSequence();
		GameAction GetCombatSequence();
	}
	
	
	public static string GetMonsterId(string id)
	{
		// Whitespace around the id is trimmed, so " orc" gives "monster_orc".
		return "monster_" + id.Trim();
	}

	public static string[] SplitMonsterList(string idsStr)
	{
		// Splits on commas only and keeps empty entries; spaces are left for GetMonsterId to trim.
		return idsStr.Split(delimiterChars);
	}
		
	/// <summary>
	/// Ids that resolve to no reference are skipped silently; duplicates are kept.
	/// </summary>
	public static List<ClassMonsterRef> DeserializeMonsters(string idsStr)
	{
		var monsters = new List<ClassMonsterRef>();
		var ids = SplitMonsterList(idsStr);
		for (int i = 0; i < ids.Length; i++)
		{
			var monster = GetMonsterRef(ids[i]);
			if (monster != null)
			{
				monsters.Add(monster);
			}
		}
		return monsters;
	}

	public static ClassMonsterRef GetMonsterRef(string id)
	{
		return Reference.Find<ClassMonsterRef>(GetMonsterId(id));
	}

	/// <summary>
	/// Reads monsterIds, which GenerateMonsterIds fills, not monstersEssential. Unresolved ids are
	/// dropped, so there can be fewer profiles than ids.
	/// </summary>
	public static List<MonsterSpawnProfile> GenerateMonsterSpawnProfiles(CombatStage.Spawn cfg)
	{
		var profiles = new List<MonsterSpawnProfile>();
		for (int i = 0; i < cfg.monsterIds.Length; i++)
		{
			var monsterProfile = GetMonsterRef(cfg.monsterIds[i]);
			if (monsterProfile != null)
			{
				var pfl = new MonsterSpawnProfile();
				pfl.reference = monsterProfile;
				profiles.Add(pfl);
			}
		}
		return profiles;
	}

	public static void GenerateMonsterIds(CombatStage.Spawn spawn)
	{
		// The integer Random.Range excludes its maximum, so the count lies in [monstersMin,
		// monstersMax - 1], or is monstersMin when the two are equal.
		var amountMonsters = Random.Range(spawn.monstersMin, spawn.monstersMax);
		var string_monstersEssentialArray =  SplitMonsterList(spawn.monstersEssential);
		spawn.monsterIds = new string[amountMonsters];
		for (var i = 0; i < amountMonsters;  i++)
		{
			// Cycles through the essential list, so "a,b" with a count of 5 gives a,b,a,b,a.
			// monsterIds is replaced on every call.
			spawn.monsterIds[i] = string_monstersEssentialArray[i % string_monstersEssentialArray.Length];
		}
	}

	/// <summary>
	/// Gathers distinct references from preSpawns, waves, customWaves and the boss. Spawn entries
	/// use monstersEssential rather than the rolled monsterIds.
	/// </summary>
	public static void AddAllNewMontersRef(List<ClassMonsterRef> monsters, CombatStage combat)
	{
		AddAllNewMonstersRef(monsters, combat.GetCfg().preSpawns);
		AddAllNewMonstersRef(monsters, combat.GetCfg().waves);
		AddAllNewMonstersRef(monsters, combat.GetCfg().customWaves);
		AddAllNewMonstersRef(monsters, combat.GetCfg().boss);
	}

	public static void AddAllNewMonstersRef(List<ClassMonsterRef> monsters, CombatStage.Spawn[] spawns)
	{
		foreach (CombatStage.Spawn spawn in spawns)
		{
			var mockMonsters = DeserializeMonsters(spawn.monstersEssential);
			mockMonsters.ForEach(m =>
			{
				if (!monsters.Contains(m))
				{
					monsters.Add(m);
				}
			});
		}
	}

	public static void AddAllNewMonstersRef(List<ClassMonsterRef> monsters, CombatStage.Boss boss)
	{
		if (boss == null)
		{
			return;
		}
		var monsterProfile = GetMonsterRef(boss.bossId);
		if (monsterProfile != null && !monsters.Contains(monsterProfile))
		{
			monsters.Add(monsterProfile);
		}
	}	

	/// <summary>
	/// Returns the first spawn whose tags contain tag, or null when none do.
	/// </summary>
	public static CombatStage.Spawn GetWaveByTag(CombatStage.Spawn[] spawns, string tag)
	{
		foreach (CombatStage.Spawn spawn in spawns)
		{
			if (spawn.tags.Contains(tag))
			{
				return spawn;
			}
		}
		return null;
	}
}
