/*
 * Turns the rewards of the last combat into loot. It unlocks input, then either collects each
 * soft, hard, item and currency reward at once (forceLoot) or queues a staggered spawn action for
 * it. The spawns run together in an accord. After that, a wait-first step races the check on the
 * remaining loot amount against a timer that blinks the loot and then collects whatever is left.
 * When the sequence finishes, Handle_Finish locks input again, and Release unsubscribes that
 * handler.
 */
using Zenmetor.Localization;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_Loot : ActionSequence
{
	private DungeonContext _ctx;
	private bool _forceLoot;
	
	public DungeonAction_Loot(DungeonContext ctx, bool forceLoot)
	{
		_ctx = ctx;
		_forceLoot = forceLoot;
	}
	
	public override void Start()
	{
		OnFinish += Handle_Finish;
		
		_ctx.processes.Get<TransitionInputResolver>().UnlockInput();
		
		DungeonLootResolver lootResolver = _ctx.processes.Get<DungeonLootResolver>();
		
		List<GameAction> cmds = new List<GameAction>();
		float LOOT_DELAY = App.Conf().loot.delayBetweenLootSec;
		// Starts one step below zero so the first `delay += LOOT_DELAY` gives 0. With a 0.2 s
		// step, successive spawns start at 0, 0.2, 0.4 s, and number counts them 0, 1, 2 across
		// all reward kinds.
		float delay = -LOOT_DELAY;
		
		DungeonLootResolver.Reward rewards = lootResolver.GetRewardForCombat(_ctx.processes.Get<DungeonStagesResolver>().GetLastCombat());
		
		int number = 0;
		int amount;
		
		amount = (int)rewards.soft;
		if (0 < amount)
		{
			if (_forceLoot)
			{
				lootResolver.CollectLootSoft(amount);
			}
			else
			{
				// Random.Range with int arguments excludes its upper bound, so the +1 makes
				// maxAmountSoftHeaps an allowed heap count. Each part from Divide gets its own
				// spawn.
				RandomUtils.Divide(amount, Random.Range(App.Conf().loot.minAmountSoftHeaps, App.Conf().loot.maxAmountSoftHeaps + 1))
						.ForEach(v =>
						{
							cmds.Add(new DungeonAction_SpawnLoot(_ctx, lootResolver.AddMoneyLoot(v, false, "soft"), delay += LOOT_DELAY, number++));
						});
			}
		}
		
		amount = (int)rewards.hard;
		if (0 < amount)
		{
			if (_forceLoot)
			{
				lootResolver.CollectLootHard(amount);
			}
			else
			{
				cmds.Add(new DungeonAction_SpawnLoot(_ctx, lootResolver.AddMoneyLoot(amount, false, "hard"), delay += LOOT_DELAY, number++));
			}
		}
		
		if (null != rewards.items)
		{
			rewards.items.ForEach(itemRef =>
			{
				if (_forceLoot)
				{
					lootResolver.CollectLootItem(itemRef.id);
				}
				else
				{
					cmds.Add(new DungeonAction_SpawnLoot(_ctx, lootResolver.AddItemLoot(itemRef.id, itemRef.rarity > 0, false), delay += LOOT_DELAY, number++));
				}
			});
		}
		
		if (null != rewards.currencies)
		{
			rewards.currencies.ForEach(currency =>
			{
				if (_forceLoot)
				{
					lootResolver.CollectLootCurrency(currency);
				}
				else
				{
					cmds.Add(new DungeonAction_SpawnLoot(_ctx, lootResolver.AddCurrencyLoot(currency, false), delay += LOOT_DELAY, number++));
				}
			});
		}
		
		// if nothing found
		if(cmds.Count == 0)
		{
			// Nothing was queued, either because there is no reward or because everything was
			// collected directly. Starting and finishing at once still raises OnFinish, so input
			// is locked again.
			base.Start();
			Finish();
			return;
		}
		
		Add(new ActionAccord(cmds));
		
		ActionSequence chainBlinking = new ActionSequence();
		// Waits until blinkingDuration before delayForCollectionSec, so the blink ends exactly
		// when the collection delay runs out.
		chainBlinking.Add(new ActionDelaySec(App.Conf().loot.delayForCollectionSec - App.Conf().loot.blinkingDuration));
		chainBlinking.Add(new DungeonAction_BlinkLoot(_ctx));
		chainBlinking.Add(new ActionDelaySec(App.Conf().loot.blinkingDuration));
		chainBlinking.Add(new ActionCall(() => {
			lootResolver.GetAllRestLoot();
		}));
		
		// Whichever child finishes first ends this step: either the loot check or the
		// blink-and-collect timer.
		ActionWaitFirst waitFirst = new ActionWaitFirst();
		waitFirst.Add(new DungeonAction_CheckAmountLoot(_ctx));
		waitFirst.Add(chainBlinking);
		Add(waitFirst);
		
		base.Start();
	}

	protected override void Release()
    {
        OnFinish-= Handle_Finish;
        base.Release();
    }
    
	private void Handle_Finish(GameAction cmd)
    {
    	_ctx.processes.Get<TransitionInputResolver>().LockInput();
    }
}
