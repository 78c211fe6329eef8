/*
 * Spawns one piece of loot after a delay. The outer sequence waits delay seconds, converted to the
 * milliseconds ActionDelay takes, then runs LootView. LootView plays a sound, instantiates the
 * loot, places it around the current room's loot area, waits one second and registers a token for
 * the object.
 */
using UnityEngine;

public class DungeonAction_SpawnLoot: ActionSequence
{
	class LootView: ActionSequence
	{
		private DungeonContext _ctx;

		private DungeonLoot _loot;
		private int _idx;
		public LootView(DungeonContext ctx, DungeonLoot loot, int idx)
		{
			_ctx = ctx;
			_loot = loot;
			_idx = idx;
		}

		public override void Start()
		{
			SoundManager.PlaySound("LootFalling");
						DungeonLootResolver lootResolver = _ctx.processes.Get<DungeonLootResolver>();			
			
			GameObject lootGO = lootResolver.InstantiateLoot(_loot);
			
			//bind blinker
			_loot.blinker = lootGO.GetComponent<SimpleBlinker>();
			
			//bind position
			DungeonFlowResolver flowResolver = _ctx.processes.Get<DungeonFlowResolver>();
			Area lootArea = flowResolver.GetLootForSpecifiedRoom(flowResolver.GetCurrentRoom());
			
			Vector3 srcPos = lootArea.GetCfg().location.position;
			// The index picks both angle and distance: 65° steps around the vertical axis from
			// Vector3.left, at radius 1 + 0.5·(idx+1). Index 0 lands 1.5 units out at 0°, and
			// index 2 lands 2.5 units out at 130°, so later drops spread further away.
			Vector3 sectorRay = Quaternion.AngleAxis(65 * _idx, Vector3.up) * Vector3.left;
			sectorRay = sectorRay.normalized * (1f + 0.5f * (_idx+1));
			Vector3 finPos = srcPos + sectorRay;
			lootGO.transform.position = finPos;
			
			Add(new ActionDelay(1000));
			
			Add(new DungeonAction_SpawnLootToken(_ctx, lootGO, _loot));
			
			base.Start();
		}
	}

	public DungeonAction_SpawnLoot(DungeonContext ctx, DungeonLoot loot, float delay, int idx)
	{
		Add(new ActionDelay(1000f * delay));
		Add(new LootView(ctx, loot, idx));
	}
	
	public override void Start()
	{
		base.Start();
	}
}
