/*
 * Shows the defeat dialog and routes the player's choice. On start it logs the failure, reads the
 * dungeon statistics and the last combat's reward, and sums looted currencies by ref id. It then
 * builds a result for each filled party slot from -1 to -4, marking the hero dead with no XP
 * gained. The dialog callback finishes the action, then retreats, restarts, resurrects the party
 * or opens the inventory, depending on the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_ShowFailWnd : GameAction
{
    private DungeonContext ctx;

    public DungeonAction_ShowFailWnd(DungeonContext ctx)
    {
        this.ctx = ctx;
    }

    public override void Start()
    {
        base.Start();

        GameAnalytics.LogFlurry_DUNGEON_FAILED(ctx);

        List<string> items = new List<string>();
        foreach (Item item in ctx.app.coreCtx.itemsInIventory)
        {
            float f = Random.Range(0, 10);
            if (f < 2)
            {
                items.Add(item.refId);
            }
        }

        DungeonStatisticsResolver stat = ctx.processes.Get<DungeonStatisticsResolver>();

        DungeonLootResolver.Reward combatReward =
            ctx.processes.Get<DungeonLootResolver>().GetRewardForCombat(
                            ctx.processes.Get<DungeonStagesResolver>().GetLastCombat());

        // Aggregate currencies by refs ids.
        Dictionary<string, int> lootCurrencies = new Dictionary<string, int>();
        // Entries may share a ref id, and their amounts are summed after each is truncated to int.
        // For example, entries of 10.7 and 5.2 for one id give 10 + 5 = 15.
        foreach (PlayerData.Currency currency in stat.lootCurrencies)
        {
            if (lootCurrencies.ContainsKey(currency.refId))
            {
                lootCurrencies[currency.refId] += (int)(currency.amount);
            }
            else
            {
                lootCurrencies.Add(currency.refId, (int)(currency.amount));
            }
        }

        // Fill dictionary with hero ref id as a key and HeroBattleResult as value.
        Dictionary<string, HeroBattleResult> battleResult = new Dictionary<string, HeroBattleResult>();
        Dictionary<int, Hero> heroesInParty = ctx.app.coreCtx.heroesInPartyDictionary;
        // Party slots are keyed by negative numbers, counted down from -1 to -4; empty slots are
        // skipped.
        for (int slot = -1; slot >= -4; --slot)
        {
            if (heroesInParty.ContainsKey(slot))
            {
                Hero hero = heroesInParty[slot];
                HeroBattleResult res = new HeroBattleResult();
                res.oldNextLevelDeltaXP = hero.GetNextLvlXP(ctx.app.coreCtx);
                // A hero counts as already at the cap when its level reaches the number of level
                // references.
                res.oldMaximumLevel = hero.level >= ctx.app.coreCtx.heroLevelRefs.Count;
                
                // Old and new values are equal and receivedXP is 0, because a lost combat changes
                // neither training nor XP.
                res.oldTrainingState = hero.training;
                res.newTrainingState = hero.training;
                
                res.oldDeltaXP = (int)hero.deltaXp;
                res.newDeltaXP = (int)hero.deltaXp;
                res.oldLevel = hero.level;
                res.receivedXP = 0;
                res.dead = true;
                

                // Results are keyed by hero ref id, so two party heroes sharing a ref would share
                // one entry, and the later slot would overwrite the earlier one.
                battleResult[hero.GetHeroRef().id] = res;
            }
        }
        
        // The soft and hard totals each add the statistics reward to the last combat's reward,
        // with the combat part cast to int.
        WinLoseDialog.ShowDialog(ctx.app.coreCtx, 
                                 ctx.isInMission,
                                 ctx.processes.Get<DungeonStagesResolver>().GetProgress(),
                                 battleResult,
                                 stat.lootItems,
                                 lootCurrencies,
                                 stat.GetSoftReward() + (int)combatReward.soft, 
                                 stat.GetHardReward() + (int)combatReward.hard,
                                 (result) =>
                                 {
                                     switch (result)
                                     {
                                         case WinLoseDialog.Result.Revive:
                                             Handle_Revive();
                                             break;
                                         case WinLoseDialog.Result.Restart:
                                             Handle_Restart();
                                             break;
                                         case WinLoseDialog.Result.Close:
                                             Handle_DialogClosed();
                                             break;
                                         // BackToMap is handled like Close: both end in a retreat.
                                         case WinLoseDialog.Result.BackToMap:
                                             Handle_DialogClosed();
                                             break;
                                         case WinLoseDialog.Result.GoToInventory:
                                             Handle_Inventory();
                                             break;
                                     }
                                 });

        SoundManager.PlaySound("Defeat");
    }

    /// <summary>
    /// Every handler calls Finish first, so the action is complete before the context changes
    /// state.
    /// </summary>
    private void Handle_DialogClosed()
    {
        Finish();
        ctx.Retreat();
    }

    private void Handle_Restart()
    {
        Finish();
        ctx.Restart();
    }

    private void Handle_Revive()
    {
        Finish();
        ctx.processes.Get<DungeonEventsResolver>().StartRessurect();
        // Battle music is restarted here because the defeat sequence faded the music out.
        ctx.app.soundManager.PlayMusicByID("BattleMusic");
    }

    private void Handle_Inventory()
    {
        Finish();
        
        // Only retreat preparation runs before the inventory screen opens; unlike
        // Handle_DialogClosed, Retreat itself is not called.
        ctx.RetreatPreparation();
        ctx.app.SwitchToInventoryScreenFromDungeon();
    }
}
