/// <summary>
/// Preloads monster models, extra models, projectiles, effects and textures, sized by the
/// per-monster maximums that the stages resolver reports. Each key is a monster id, and its value
/// is the number passed to every cache call for that monster.
/// </summary>
public class DungeonAction_MonstersPrecacher : GameAction
{
	private DungeonStagesResolver _stagesResolver;
	private DungeonSpawnResolver _spawnResolver;

	public DungeonAction_MonstersPrecacher(DungeonContext ctx)
	{
		_stagesResolver = ctx.processes.Get<DungeonStagesResolver>();
		_spawnResolver = ctx.processes.Get<DungeonSpawnResolver>();
	}

	public override void Start()
	{
		base.Start();
		
		var dict = _stagesResolver.GetMonstersMaximums();
		if(dict == null)
		{
			// With no maximums this finishes at once.
			Finish();
			return;
		}
		foreach(var kv in dict)
		{
			// Keys are trimmed before lookup; ids with no monster reference are skipped.
			var r = DungeonSpawnResolver.GetMonsterRef(kv.Key.Trim());
			if(r == null) {
				continue;
			}

			ActorViewHelper.PrecacheActorPrefab(
				AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + r.modelPrefabName), kv.Value);
			
			foreach(var extraModeData in r.extraModelsParsed)
			{
				var prefab = ActorViewHelper.GetModelPrefab(extraModeData.prefabName, true);
				if (prefab != null)
				{
					GameObjectCache.PrecacheGameObject(prefab, kv.Value);
				}
			}

			ActorViewHelper.PrecacheProjectile(r.rangeAttackPrefabName, kv.Value);
			ActorViewHelper.PrecacheFXs(r, r.extraModelsParsed, kv.Value);
			
			_spawnResolver.CreateTexture(r.texture);
		}

		// The hero health-bar prefab is cached only when at least one monster entry exists.
		if (0 < dict.Count)
		{
			GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.dungeonPath + HealthBar.PrefabNameByType(HealthBar.Type.HERO)), 2);
		}

		Finish();
	}
}
