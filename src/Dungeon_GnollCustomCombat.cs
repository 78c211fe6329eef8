/*
 * Runs the Gnoll boss combat. At the start, prespawned monsters other than the boss are handed to
 * combat AI and tracked, while the boss is recorded and kept under resolver control. Once those
 * monsters die or the boss is injured, the boss is activated if still alive. At 75% and then 50%
 * HP it applies its first custom ability and spawns a named wave, and the combat ends after all
 * monsters are killed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dungeon_GnollCustomCombat : DungeonSpawnResolver.ICustomCombat
{
	public Dungeon_GnollCustomCombat(DungeonContext ctx, CombatStage stage, DungeonRoom room)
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
		string bossId = DungeonSpawnResolver.GetMonsterId(_state.combat.boss.bossId);
		
		sequence.Add(new ActionCall(() => { 
			// Sorts the recent prespawns by reference id. Only the actor matching the boss id
			// becomes the boss, and all others join prespawnMonsters.
			spawns.recentPrespawns.ForEach(actor => {
				if(actor.GetState().reference.id != bossId)
				{
					actor.GetState().underResolverControl = false;
					_ctx.processes.Get<ActorsResolver>().PrepareToCombat(actor);	
					_state.prespawnMonsters.Add(actor);
				}
				else
				{
					_state.boss.actor = actor;
					actor.GetState().movingToVisibleArea = false;
				}});
			spawns.ClearRecentPrespawnsList();
		}));
		
		
		
		// Whichever comes first releases the boss: either every tracked prespawn dies, or the boss
		// gets injured.
		ActionWaitFirst waitWhileBraveHeroHpIsAbove50Percent = new ActionWaitFirst();
		waitWhileBraveHeroHpIsAbove50Percent.Add(new DungeonAction_WaitAllMonstersKilled(_ctx, _state.prespawnMonsters));
		waitWhileBraveHeroHpIsAbove50Percent.Add(new DungeonAction_ActorWaitInjuring(_ctx, _state.boss, true));
		sequence.Add(waitWhileBraveHeroHpIsAbove50Percent);
		
		sequence.Add(new ActionCall(() => {
			// The boss may already have died during the first phase, and it is activated only if
			// alive.
			if(_state.boss.actor.isAlive)
		    {
				_state.boss.actor.GetState().underResolverControl = false; 
				_state.boss.actor.GetView().ForceHealthBar(HealthBar.ForcingMode.FORCE_SHOW);
				_ctx.processes.Get<ActorsResolver>().PrepareToCombat(_state.boss.actor);
			}
		}));
		
		
		
		// These parts run in order, and each blocks until the boss's HP fraction reaches its
		// threshold, so 50 is only watched after 75.
		sequence.Add(new DungeonAction_HpPartSequence(_ctx, _state, 75));
		sequence.Add(new DungeonAction_HpPartSequence(_ctx, _state, 50));
		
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
		
		public SimpleActorHandler	boss = new SimpleActorHandler();
		public List<Actor>			prespawnMonsters = new List<Actor>();
	}
	
	/// <summary>
	/// Builds its children in Start, so it uses the boss handle and config as they are when this
	/// phase begins. A partHp of 75 waits for the 0.75 fraction and spawns the wave named
	/// "boss_hp_75_percent".
	/// </summary>
	private class DungeonAction_HpPartSequence: ActionSequence
	{
		private DungeonContext _ctx;
		private Dungeon_GnollCustomCombat.CustomCombatState _state;
		private int _partHp;
		
		public DungeonAction_HpPartSequence(DungeonContext ctx, Dungeon_GnollCustomCombat.CustomCombatState state, int partHp)
		{
			_state = state;
			_ctx = ctx;
			_partHp = partHp;
		}
		
		public override void Start()
		{
			Add(new DungeonAction_ActorWaitPartHp(_ctx, _state.boss, _partHp / 100f));
			Add(new DungeonAction_ActorApplyCustomAbility(_ctx, _state.boss, _state.combat.boss.customAbilities[0]));
			Add(new DungeonAction_BossSpawnCustomWave(_ctx, _state.boss, _state.combat, _state.room, "boss_hp_" + _partHp.ToString() + "_percent"));
			base.Start();
		}
	}
}
