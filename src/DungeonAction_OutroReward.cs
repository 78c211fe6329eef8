/*
 * Settles a won dungeon. It builds a HeroBattleResult for each party hero, grants experience, pays
 * soft, hard and looted currencies, and adds looted items. It then reports analytics, map progress
 * and achievements, and saves. The win dialog shows the results unless the outro is forced. Either
 * way the chosen WinLoseDialog.Result goes to the caller's callback before the action finishes, so
 * the caller can route the player afterwards.
 */
using System.Collections.Generic;

public class DungeonAction_OutroReward : GameAction
{
    private DungeonContext ctx;
    private bool _forceOutro;
    private System.Action<WinLoseDialog.Result> _actionResult;

    public DungeonAction_OutroReward(DungeonContext ctx, bool forceOutro, System.Action<WinLoseDialog.Result> actionResult)
    {
        this.ctx = ctx;
        _forceOutro = forceOutro;
        _actionResult = actionResult;
    }

    public override void Start()
    {
        base.Start();

        // ChangeCore runs only for a tutorial that is not at STAGE_4_DUNGEON.
        if (ctx.app.coreCtx.isTutorial && ctx.app.coreCtx.tutorial.stage != Tutorial.Stage.STAGE_4_DUNGEON)
            ctx.app.coreCtx.tutorial.ChangeCore(ctx.app.coreCtx);

        DungeonStatisticsResolver statistics = ctx.processes.Get<DungeonStatisticsResolver>();
        ActorsResolver actorsResolver = ctx.processes.Get<ActorsResolver>();

        IList<Actor> heroActors = actorsResolver.allHeroes;
        Dictionary<string, HeroBattleResult> heroBattleResult = new Dictionary<string, HeroBattleResult>();
        // For live hero actors, old values are read before AddXp and new ones after, so the result
        // holds both sides of the change. Results are keyed by hero ref id.
        foreach (Actor heroActor in heroActors)
        {
            Hero heroData = actorsResolver.FindHeroByActor(heroActor);
            if (heroData != null)
            {
                int xp = statistics.GetXp(heroData.refId);
                HeroBattleResult battleResult = new HeroBattleResult();
                battleResult.oldNextLevelDeltaXP = heroData.GetNextLvlXP(ctx.app.coreCtx);
                // A hero counts as maximum level once its level reaches the number of level refs.
                battleResult.oldMaximumLevel = heroData.level >= ctx.app.coreCtx.heroLevelRefs.Count;
                battleResult.oldTrainingState = heroData.training;
                battleResult.oldDeltaXP = (int)heroData.deltaXp;
                battleResult.oldLevel = heroData.level;
                battleResult.receivedXP = xp;
                battleResult.dead = false;
                heroData.AddXp(ctx.app.coreCtx, xp);
                battleResult.newDeltaXP = (int)heroData.deltaXp;
                battleResult.newTrainingState = heroData.training;
                heroBattleResult[heroData.GetHeroRef().id] = battleResult;
            }
        }

        //берем результат битвы для мертвых героев
        Dictionary<int, Hero> allHeroesInParty = ctx.app.coreCtx.heroesInPartyDictionary;
        // Party keys -1 to -4 are scanned. Any hero there without a result from the actor loop is
        // recorded as dead, with zero XP and unchanged values.
        for (int i = -1; i >= -4; i--)
        {
            if (allHeroesInParty.ContainsKey(i))
            {
                Hero thisHero = allHeroesInParty[i];
                if (!heroBattleResult.ContainsKey(thisHero.GetHeroRef().id))
                {
                    HeroBattleResult battleResult = new HeroBattleResult();
                    battleResult.oldNextLevelDeltaXP = thisHero.GetNextLvlXP(ctx.app.coreCtx);
                    battleResult.oldMaximumLevel = thisHero.level >= ctx.app.coreCtx.heroLevelRefs.Count;
                    battleResult.oldTrainingState = thisHero.training;
                    battleResult.newTrainingState = thisHero.training;
                    battleResult.oldDeltaXP = (int)thisHero.deltaXp;
                    battleResult.newDeltaXP = (int)thisHero.deltaXp;
                    battleResult.oldLevel = thisHero.level;
                    battleResult.receivedXP = 0;
                    battleResult.dead = true;
                    heroBattleResult[thisHero.GetHeroRef().id] = battleResult;
                }
            }
        }

        int totalSoft = statistics.GetSoftReward();
        int totalHard = statistics.GetHardReward();
        // Rewards are applied to player data here, before the dialog, so they stand whatever the
        // player picks.
        ctx.app.coreCtx.player.soft += totalSoft;
        ctx.app.coreCtx.player.hard += totalHard;
        statistics.lootItems.ForEach((string id) => {
            Item item = new Item();
            item.refId = id;
            // Each looted ref id becomes a new inventory item marked isNew, with id "Loot" plus
            // the ref id.
            item.id = "Loot" + id;
            item.slot = ItemSlot.INVENTORY;
            item.isNew = true;
            ctx.app.coreCtx.entities.Add(item);
        });
        statistics.lootCurrencies.ForEach((PlayerData.Currency c) => {
            ctx.app.coreCtx.player.AddCurrency(c);
        });

        // Sums loot amounts per currency ref id for analytics and the dialog, truncating each
        // amount to int; amounts 3 and 4 under one ref id give 7.
        Dictionary<string, int> currenciesList = new Dictionary<string, int>();
        foreach (PlayerData.Currency c in statistics.lootCurrencies)
        {
            if (currenciesList.ContainsKey(c.refId))
            {
                currenciesList[c.refId] += (int)c.amount;
            }
            else
            {
                currenciesList.Add(c.refId, (int)c.amount);
            }
        }
        GameAnalytics.LogFlurry_DUNGEON_CONQUERED(ctx, currenciesList);

        if (ctx.app.coreCtx.isTutorial)
        {
            ctx.app.coreCtx.tutorial.CompleteStage();
        }

        // Map progress and achievements are recorded before Save, so the saved state includes this
        // win.
        ctx.app.mapCtx.DungeonFinished(ctx.GetDungeonOutput(BattleResult.Win));
        CheckAchievements(statistics, totalSoft, totalHard);
        ctx.app.Save();
        SoundManager.PlaySound("Win");
        ctx.app.uiCtx.ResetFeaturedItem();

        // A forced outro skips the dialog and reports Close straight away.
        if (_forceOutro)
        {
            LangUtils.InvokeEvent(_actionResult, WinLoseDialog.Result.Close);
            HandleDialogClosed();
        }
        else
        {
            // In this branch the action finishes only when the dialog closes, after the callback
            // has received the player's choice.
            WinLoseDialog.ShowDialog(ctx.app.coreCtx, ctx.isInMission, 100, heroBattleResult, statistics.lootItems, currenciesList, totalSoft, totalHard, (WinLoseDialog.Result result) =>
            {
                LangUtils.InvokeEvent(_actionResult, result);
                HandleDialogClosed();
            });
        }
    }

    private void CheckAchievements(DungeonStatisticsResolver statistics, int totalSoft, int totalHard)
    {
        // A win extends the win streak and resets the lose streak before the streak is reported.
        ctx.app.coreCtx.analytics.winAmountInRow++;
        ctx.app.coreCtx.analytics.loseAmountInRow = 0;

        ctx.app.socialHandler.ReportWinBattles(1, false);
        ctx.app.socialHandler.ReportKilledMonsters(statistics.amountKilledMonstersInDungeon, false);
        ctx.app.socialHandler.ReportCollectMoney("soft", totalSoft, false);
        ctx.app.socialHandler.ReportCollectMoney("hard", totalHard, false);
        ctx.app.socialHandler.ReportWinInRow(ctx.app.coreCtx.analytics.winAmountInRow, false);
        // The all-bags report depends on the statistics resolver's check, and the brute-force
        // report goes out only when no ability was used.
        if (statistics.IsAllBagsInTransitionWasCollect())
        {
            ctx.app.socialHandler.ReportCollectAllBags(1, false);
        }
        if (!statistics.IsAnyAbilityUsed())
        {
            ctx.app.socialHandler.ReportBruteForce(false);
        }
    }

    private void HandleDialogClosed()
    {
        Finish();
    }
}
