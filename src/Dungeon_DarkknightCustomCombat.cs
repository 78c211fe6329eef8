/*
 * Runs the Darkknight boss combat with only general steps. The prespawn step uses the spawn
 * resolver's general pre-spawn sequence. The combat sequence wakes the prespawned monsters, waits
 * until all monsters are killed and then appends the resolver's end-of-combat for the boss id.
 */
using UnityEngine;

public class Dungeon_DarkknightCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	public Dungeon_DarkknightCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
	{
		_ctx = ctx;
		
		_state.combat = stage.GetCfg();
		_state.room = room;
	}
	
	public GameAction GetPrespawnSequence()
	{
		var seq = new ActionSequence(_ctx.processes.Get<DungeonSpawnResolver>().GenerateGeneralPreSpawnSequence(_state.combat, _state.room, true));
		return seq;
	}
	
	public GameAction GetCombatSequence()
	{
		ActionSequence sequence = new ActionSequence();
		
		DungeonSpawnResolver spawns = _ctx.processes.Get<DungeonSpawnResolver>();
		// The call runs when the sequence reaches it, not when it is built. It enables AI for the
		// prespawns recorded at that moment and then clears that list.
		sequence.Add(new ActionCall(() => { 
			spawns.EnableAIForRecentPrespawns();
			spawns.ClearRecentPrespawnsList();
		}));
		
		
		
		string bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
		
		sequence.Add(new DungeonAction_WaitAllMonstersKilled(_ctx));
		sequence.Add(_ctx.processes.Get<DungeonSpawnResolver>().GenerateEndOfCombat(bossId));
		
		return sequence;
	}
	
	
	private DungeonContext _ctx;
	private CustomCombatState _state = new CustomCombatState();
	
	
	
	public class CustomCombatState
	{
		public CombatStage.Configuration combat;

		public DungeonRoom room;
	}
}
