/*
 * Spawns the party heroes at the formation's hero spawns, puts them under resolver control with
 * damage immunity, and can play a resurrection effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DungeonAction_SpawnHeroesAtFormation : GameAction {
	DungeonContext ctx;
	Spawn[] _formation;
	float _resurrectionTime;

	public DungeonAction_SpawnHeroesAtFormation(DungeonContext ctx, Spawn[] formation, float resurrectionTime) {
		this.ctx = ctx;
		_formation = formation;
		_resurrectionTime = resurrectionTime;
	}

	public override void Start() {
		base.Start();
		ActorsSpawner spawner = ctx.processes.Get<ActorsSpawner>();
		var heroSpawns = new List<Spawn>() {
			_formation.FirstOrDefault(i => i.tags.Contains("Hero1")),
			_formation.FirstOrDefault(i => i.tags.Contains("Hero2")),
			_formation.FirstOrDefault(i => i.tags.Contains("Hero3")),
			_formation.FirstOrDefault(i => i.tags.Contains("Hero4")),
		};

		// Sorted by descending slot, so slots 1 to 4 map as 4 to Hero1, 3 to Hero2, 2 to Hero3 and
		// 1 to Hero4. More than four heroes would index past heroSpawns.
		var heroes = ctx.app.coreCtx.heroesInParty.Get().OrderBy(h => -h.slot).ToList();
		for (var i = 0; i < heroes.Count; i++) {
			var hero = spawner.AddHero(heroes[i], heroSpawns[i]);
			hero.GetState().underResolverControl = true;
			hero.GetState().immunity.forDamage = true;
			// A zero or negative time skips the resurrect effect.
			if (0 < _resurrectionTime) {
				hero.GetView().Resurrect(_resurrectionTime);
			}
		}
		
		Finish();
	}
}
