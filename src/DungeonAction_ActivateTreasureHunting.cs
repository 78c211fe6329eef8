/*
 * Scatters treasure in a transition corridor. It takes the corridor's treasure spawn points and
 * fills most of them with piles of soft money split from the loot resolver's budget. It then puts
 * the resolver's queued valuable currencies on the spawns kept back for them. Each loot item
 * becomes a Token bound to its instantiated view and registered in the dungeon entities. Input is
 * unlocked and the action finishes within the same Start call, so nothing here waits on the
 * player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_ActivateTreasureHunting : GameAction
{
    DungeonContext _ctx;
    DungeonCorridor _corridor;
    DungeonStatisticsResolver _statistics;

    public DungeonAction_ActivateTreasureHunting(DungeonContext ctx, TransitionStage transition, DungeonCorridor corridor)
    {
        _ctx = ctx;
        _corridor = corridor;
        _statistics = ctx.processes.Get<DungeonStatisticsResolver>();
    }

    /// <summary>
    /// Places one loot view at the spawn's configured position and wraps it in a Token with id
    /// "token_" plus the loot id, carrying the spawn's tags. The token is added to the entities
    /// before BindToScene, and the shared statistics resolver is flagged that this transition holds
    /// bags.
    /// </summary>
    void CreateToken(DungeonLootResolver lootResolver, Spawn spawn, DungeonLoot loot)
    {
        GameObject view = lootResolver.InstantiateLoot(loot);
        view.transform.position = spawn.GetCfg().location.position;
        Token token = new Token();
        token.preCached = true;
        token.Configure(new Token.Configuration() { type = Token.TokenType.BindedToGameObject, bindedGameObject = view, id = "token_" + loot.id, location = new Location(view.transform), outterEntityId = loot.id, tags = spawn.tags });
        _ctx.entities.Add(token);
        token.BindToScene();
        _statistics.thereIsBagsInTransitions = true;
    }

    void FillSpawnPoints(Spawn[] treasureSpawns)
    {
        DungeonLootResolver lootResolver = _ctx.processes.Get<DungeonLootResolver>();

        // With no spawn points there is no money and no valuables, and the loot resolver's budgets
        // are left untouched.
        if (treasureSpawns.Length == 0)
        {
            return;
        }

        int amountSoft = lootResolver.amountSoftForTransition;
        int amountNonSoftCurrency = lootResolver.amountCurrenciesForTransition;
        // Money goes on 60–80% of the spawns not reserved for valuables, rounded up. Example: 10
        // spawns and 2 valuables with a factor of 0.7 give ceil(5.6) = 6 money spawns.
        int amountSpawns = Mathf.CeilToInt(UnityEngine.Random.Range(0.6f, 0.8f) * (treasureSpawns.Length - amountNonSoftCurrency));
        // The average pile plus 2 caps a pile, and the minimum sits 4 below that, never below 0;
        // the zero check avoids a division by zero. Example: 100 soft over 6 spawns gives
        // ceil(16.67) + 2 = 19 and a minimum of 15, and since int Random.Range excludes its
        // maximum, piles draw 15–18.
        int maxPileSize = (amountSpawns == 0) ? 0 : Mathf.CeilToInt((float)amountSoft / (float)amountSpawns) + 2;
        int minPileSize = Math.Max(0, maxPileSize - 4);
        int amountHandledMoneySpawns = 0;

        List<Spawn> availableSpawns = new List<Spawn>(treasureSpawns);
        //ложим пачек денег
        while (amountNonSoftCurrency < availableSpawns.Count)
        {
            // The loop condition stops money placement once only amountNonSoftCurrency spawns are
            // left, keeping those for the valuables loop.
            Spawn currentSpawn = RandomUtils.GetUniqueElement(ref availableSpawns, treasureSpawns, false);
            if (amountSoft > 0)
            {
                amountHandledMoneySpawns++;
                int pileSoft = Math.Min(amountSoft, UnityEngine.Random.Range(minPileSize, maxPileSize));
                // On the (amountSpawns − 1)-th money spawn the pile takes all remaining soft. With
                // 6 planned spawns the fifth gets the rest, and later spawns find amountSoft at 0
                // and get no token.
                if (amountHandledMoneySpawns == amountSpawns - 1)
                    pileSoft = amountSoft;
                amountSoft -= pileSoft;
                // A zero pile creates no token; Range can return 0 when minPileSize is 0.
                if (pileSoft > 0)
                {
                    CreateToken(lootResolver, currentSpawn, lootResolver.AddMoneyLoot(pileSoft, true, "soft"));
                }
            }
        }

        //ложим ценности
        for (int i = 0; availableSpawns.Count > 0 && lootResolver.currenciesForTransition.Count > 0 && i < amountNonSoftCurrency; i++)
        {
            // Stops at whichever runs out first: free spawns, queued currencies, or the reserved
            // count.
            Spawn currentSpawn = RandomUtils.GetUniqueElement(ref availableSpawns, treasureSpawns, false);
            // Currencies are taken from the end of the resolver's list and each is removed, so
            // this placement consumes the shared list.
            PlayerData.Currency aC = lootResolver.currenciesForTransition[lootResolver.currenciesForTransition.Count - 1];
            lootResolver.currenciesForTransition.RemoveAt(lootResolver.currenciesForTransition.Count - 1);
            CreateToken(lootResolver, currentSpawn, lootResolver.AddCurrencyLoot(aC, true));
        }
    }

    public override void Start()
    {
        base.Start();

        _ctx.processes.Get<TransitionInputResolver>().UnlockInput();
        Spawn[] treasureSpawns = _ctx.processes.Get<DungeonFlowResolver>().GetTreasureSpawnsForSpecifiedCorridor(_corridor);

        FillSpawnPoints(treasureSpawns);
        _ctx.processes.Get<TransitionInputResolver>().UnlockInput();
        Finish();
    }
}
