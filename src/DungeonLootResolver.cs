/*
 * Plans and hands out dungeon loot. InitLootForCombats splits the current battle's soft, hard,
 * item, currency and XP rewards across the combat stages reported by DungeonStagesResolver, stores
 * one Reward per stage, and sets soft and currency-bag amounts for the combats.Length - 1
 * transitions between stages. At run time, loot exists as DungeonLoot entities made by the
 * Add*Loot methods, and a Token points to its loot through outterEntityId. Picking up a token
 * credits the loot to DungeonStatisticsResolver, shows floating text, plays a selection effect and
 * removes both entities. GetAllRestLoot and RemoveAllLostLoot settle the remaining loot by its
 * canBeLost flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonLootResolver : GameProcess
{
    /// <summary>
    /// Loot planned for one combat stage. Items and currencies stay null until something is added,
    /// so readers must check for null.
    /// </summary>
    public class Reward
    {
        public Zenmetor.RuntimeDataProtection.Encrypted<int> soft;
        public Zenmetor.RuntimeDataProtection.Encrypted<int> hard;

        public List<ItemRef> items;
        public List<PlayerData.Currency> currencies;
    }


    private DungeonContext _ctx;
    /// <summary>
    /// Built by InitLootForCombats. GetAllLootItems and GetRewardForCombat read it, so they need
    /// that call first.
    /// </summary>
    private Dictionary<CombatStage, Reward> _lootForCombats;
    /// <summary>
    /// Filled only by AddCurrenciesToLoot, which appends one entry per planned bag and never clears
    /// the list.
    /// </summary>
    public List<PlayerData.Currency> currenciesForTransition = new List<PlayerData.Currency>();

    public int amountSoftForTransition { get; private set; }
    public int amountCurrenciesForTransition { get; private set; }
    public float amountXpForCombat { get; private set; }

    /// <summary>
    /// Every DungeonLoot in _ctx.entities. Pickup and the end-of-run methods look up loot here.
    /// </summary>
    public EntityClassFilter<DungeonLoot> filter_allLoot;
    int _nextLootId = 0;

    public enum TextType
    {
        ITEM,
        SOFT,
        CURRENCY
    }

    public DungeonLootResolver( DungeonContext ctx )
    {
        this._ctx          = ctx;
        this.filter_allLoot = new EntityClassFilter<DungeonLoot>(ctx.entities);
    }

    /// <summary>
    /// Items from all combats in one list. The null check skips combats that were given no items.
    /// </summary>
    public List< ItemRef > GetAllLootItems()
    {
        var res = new List<ItemRef>();
        foreach(var value in _lootForCombats)
        {
            if(value.Value.items != null)
                res.AddRange( value.Value.items );
        }
        return res;
    }

    /// <summary>
    /// The Dictionary indexer throws KeyNotFoundException for a stage that InitLootForCombats did
    /// not register.
    /// </summary>
    public Reward GetRewardForCombat(CombatStage combat)
    {
        return _lootForCombats [combat];
    }

    /// <summary>
    /// One static buffer shared by every instance and cleared at the start of each GetItemRef call.
    /// </summary>
    static List<ItemRef> _tmpLootRefs = new List<ItemRef>();

    /// <summary>
    /// Picks a rarity with RaffleOff, then gathers items of that rarity whose level is within
    /// [minLevel, maxLevel] and whose type is allowed. It returns one of them at random, or null if
    /// the raffle gives a negative index or nothing matches.
    /// </summary>
    private ItemRef GetItemRef( BattleRef.LootConf lootConf )
    {
        _tmpLootRefs.Clear();
        var rarityIndex = RandomUtils.RaffleOff( lootConf.rarities );

        if(rarityIndex >= 0)
        {
            var itemsRefsInRarity = _ctx.app.coreCtx.lootItemRefs [rarityIndex];

            for(int i = 0; i < itemsRefsInRarity.Count; i++)
            {
                var itemRef = itemsRefsInRarity [i];
                // The break on the first item above maxLevel ends the scan, so items after it are
                // never considered. This gives the full range only when each rarity list is
                // ordered by ascending level.
                if(itemRef.level >= lootConf.minLevel)
                {
                    if(itemRef.level <= lootConf.maxLevel)
                    {
                        // A null itemTypes means any item type is allowed.
                        if(lootConf.itemTypes == null || lootConf.itemTypes.Contains( itemRef.typeRef ))
                            _tmpLootRefs.Add( itemRef );
                    }
                    else
                        break;
                }

            }
            if(_tmpLootRefs.Count == 0)
                return null;
            // The int overload of Random.Range excludes its upper bound, so every buffered item
            // can be picked.
            return _tmpLootRefs [UnityEngine.Random.Range( 0, _tmpLootRefs.Count )];
        }
        _tmpLootRefs.Clear();
        return null;
    }

    private static CurrencyRef GetCurrencyRefByRarity(int rarity)
    {
        // Compares the rarity enum by its int value. If several currencies share that rarity, one
        // is picked uniformly.
        var refs = Reference.GetList<CurrencyRef>().Where(c => (int)c.rarity == rarity).ToList();
        if(0 < refs.Count)
            return refs[UnityEngine.Random.Range(0, refs.Count)];
        return null;
    }

    private CurrencyRef GetCurrencyRef(BattleRef.LootConf lootConf)
    {
        var rarityIndex = RandomUtils.RaffleOff(lootConf.currencyRarities);
        CurrencyRef res = null;
        if(rarityIndex >= 0)
            return GetCurrencyRefByRarity(rarityIndex);
        return res;
    }

    /// <summary>
    /// Adds up the party's bonuses as percentages over a base of 100. For example, heroes with
    /// softRate 110 and 120 give 100 + 10 + 20 = 130.
    /// </summary>
    float GetSoftRate()
    {
        float softRate = 100f;
        _ctx.app.coreCtx.heroesInParty.Get().ForEach(h =>
                                                     {
                                                         var heroState = new HeroState(h, _ctx.app.coreCtx);
                                                         softRate += heroState.softRate - 100;
                                                     }
                                                    );
        return softRate;
    }

    /// <summary>
    /// Item amount is drawn from minAmount..maxAmount inclusive, hence the +1 with the exclusive
    /// int Range. The exclude list is shared by every draw in this call.
    /// </summary>
    private void AddItemsToLoot( CombatStage[] combats )
    {
        var lootConf = _ctx.currentBattle.battleRef.lootConf;
        var amount = UnityEngine.Random.Range( _ctx.currentBattle.battleRef.minAmount, _ctx.currentBattle.battleRef.maxAmount + 1 );

        List<CombatStage> exclude = new List<CombatStage>();

        var startCombats = combats;
        // With fixed items and more than one combat, random items skip combats[0]. For example,
        // with 3 combats, random items land only on combats[1] or combats[2].
        if(combats.Length > 1 && lootConf.items != null)
        {
            startCombats = new CombatStage[combats.Length - 1];
            Array.Copy(combats, 1, startCombats, 0, combats.Length - 1);
        }

        for(int i = 0; i < amount; i++)
        {
            var itemRef = GetItemRef( lootConf );
            if(itemRef != null)
            {
                var combat = _lootForCombats[RandomUtils.GetUniqueElement<CombatStage>(ref exclude, startCombats)];
                if(combat.items == null)
                    combat.items = new List<ItemRef>();
                combat.items.Add( itemRef );
            }
        }
        // Fixed items go to the last combat in the tutorial and to combats[0] otherwise, whatever
        // the variable name says.
        var firstCombat = _lootForCombats[combats[_ctx.app.coreCtx.isTutorial ? combats.Length-1 : 0]];
        if(lootConf.items != null)
        {
            if(firstCombat.items == null)
                firstCombat.items = new List<ItemRef>();

            foreach(var lootItem in lootConf.items)
            {
                firstCombat.items.Add(lootItem);
            }
        }
    }

    /// <summary>
    /// Runs after AddSoftToLoot, which creates each Reward with hard = 0. Only combats[0] gets the
    /// hard reward, and only when it is positive.
    /// </summary>
    private void AddHardToLoot( CombatStage[] combats )
    {
        var firstCombat = _lootForCombats [combats [0]];
        if(0 < _ctx.currentBattle.battleRef.hardReward)
            firstCombat.hard = _ctx.currentBattle.battleRef.hardReward;
    }

    /// <summary>
    /// Must run first in InitLootForCombats, because it creates the Reward entries that later steps
    /// index into. It also needs at least one combat.
    /// </summary>
    private void AddSoftToLoot( CombatStage[] combats )
    {
        var totalSoftRate = GetSoftRate();
        // Scales the battle's soft reward by the party rate. For example, 100 soft at rate 130
        // gives 130.
        var totalSoft = _ctx.currentBattle.battleRef.softReward * totalSoftRate / 100f;
        var missionSoftPart = _ctx.app.conf.loot.missionSoftRewardPart;
        var transitionSoftPart = _ctx.app.conf.loot.transitionSoftRewardPart;
        var missionSoft =  1f - missionSoftPart;

        // Each combat gets ceil(totalSoft * (1 - missionSoftPart) / n). For example, 130 soft,
        // part 0.2 and 3 combats give ceil(34.67) = 35 each.
        int amountOfCombatSoft = Mathf.CeilToInt( totalSoft * missionSoft / combats.Length );
        foreach(var cs in combats)
            _lootForCombats [cs] = new Reward() { soft = amountOfCombatSoft, hard = 0 };

        var firstCombat = _lootForCombats [combats [combats.Length - 1]];
        // The last combat also gets ceil(softReward * missionSoftPart), from the unscaled reward.
        // Continuing the example, it gets 35 + 20 = 55.
        firstCombat.soft += Mathf.CeilToInt( _ctx.currentBattle.battleRef.softReward * missionSoftPart );

        // Transition soft uses the scaled total over n - 1 transitions. For example, round(130 *
        // 0.25 / 2) = 16. A single combat has no transitions and gets 0.
        amountSoftForTransition = combats.Length <= 1 ? 0 : Mathf.RoundToInt( totalSoft * transitionSoftPart / (combats.Length - 1) );
    }

    /// <summary>
    /// Plans currency bags. Each bag goes to a combat and also adds a smaller bag to
    /// currenciesForTransition. The counter first counts bags, then becomes bags per transition.
    /// </summary>
    private void AddCurrenciesToLoot(CombatStage[] combats)
    {
        amountCurrenciesForTransition = 0;
        var lootConf = _ctx.currentBattle.battleRef.lootConf;
        var amount = UnityEngine.Random.Range(_ctx.currentBattle.battleRef.minBag, _ctx.currentBattle.battleRef.maxBag + 1);

        var exclude = new List<CombatStage>();
        for(int i = 0; i < amount; i++)
        {
            var currencyRef = GetCurrencyRef(lootConf);
            if(currencyRef != null)
            {
                var combat = _lootForCombats[RandomUtils.GetUniqueElement(ref exclude, combats)];
                if(combat.currencies == null)
                    combat.currencies = new List<PlayerData.Currency>();

                // Draws an integer from minInBag..maxInBag inclusive, then a float between half of
                // it and all of it. For example, 10 becomes a value in 5..10 before the
                // multiplier.
                float amountCurrency = UnityEngine.Random.Range(_ctx.currentBattle.battleRef.minInBag, _ctx.currentBattle.battleRef.maxInBag + 1);
                amountCurrency = UnityEngine.Random.Range(amountCurrency/2f, amountCurrency);
                combat.currencies.Add(new PlayerData.Currency() { refId = currencyRef.id, amount = Mathf.CeilToInt(amountCurrency * currencyRef.multiplier) });

                // Uses the raw bag amount before the multiplier. The multiplier of the transition
                // currency is applied below, and the result is at least 1.
                var amountForTransition = amountCurrency * _ctx.app.conf.loot.transitionCurrenciesRewardPart;
                // A transition bag uses a currency one rarity lower, clamped at rarity 0, or the
                // same currency if that rarity has none.
                var currencyRefForTransition = GetCurrencyRefByRarity(Mathf.Max(0, (int)currencyRef.rarity-1)) ?? currencyRef;

                currenciesForTransition.Add(new PlayerData.Currency()
                                                { refId = currencyRefForTransition.id,
                                                    amount = Mathf.Max(1, Mathf.CeilToInt(amountForTransition * currencyRefForTransition.multiplier))
                                                });
                amountCurrenciesForTransition++;
            }
        }
        // Spreads the bag count over n - 1 transitions, rounding up. For example, 5 bags and 3
        // combats give ceil(5 / 2) = 3.
        amountCurrenciesForTransition = combats.Length <= 1 ? 0 : Mathf.CeilToInt((float)amountCurrenciesForTransition / (combats.Length-1));
    }

    /// <summary>
    /// Replaces any earlier plan. The call order matters: soft creates the entries, then hard,
    /// items and currencies fill them. XP is split evenly as a float.
    /// </summary>
    public void InitLootForCombats()
    {
        _lootForCombats = new Dictionary<CombatStage, Reward>();

        var combats = _ctx.processes.Get< DungeonStagesResolver >().GetCombatStages().ToArray();

        AddSoftToLoot( combats );
        AddHardToLoot( combats );
        AddItemsToLoot( combats );
        AddCurrenciesToLoot( combats );

        amountXpForCombat = (float)_ctx.currentBattle.battleRef.xpReward / combats.Length;
    }

    /// <summary>
    /// Pre-increments, so the first id is 1 and loot ids read "loot 1", "loot 2" and so on.
    /// </summary>
    int nextLootId
    {
        get{ return ++_nextLootId; }
    }

    public  DungeonLoot AddMoneyLoot( int amount, bool canBeLost, string currency )
    {
        var loot = new DungeonLoot();
        // Only the exact string "hard" makes hard loot. Any other value, null included, makes soft
        // loot.
        loot.type = "hard"== currency ? DungeonLoot.LootType.HARD : DungeonLoot.LootType.SOFT;
        loot.amount = amount;
        loot.canBeLost = canBeLost;
        loot.id = "loot " + nextLootId;

        _ctx.entities.Add( loot );

        return loot;
    }

    public  DungeonLoot AddItemLoot( string itemId, bool isEpic, bool canBeLost )
    {
        var loot = new DungeonLoot();
        loot.type = isEpic ? DungeonLoot.LootType.EPIC_ITEM : DungeonLoot.LootType.ITEM;
        loot.refId = itemId;
        loot.canBeLost = canBeLost;
        loot.id = "loot " + nextLootId;

        _ctx.entities.Add( loot );

        return loot;
    }

    public DungeonLoot AddCurrencyLoot(PlayerData.Currency currency, bool canBeLost)
    {
        var loot = new DungeonLoot();
        loot.type = DungeonLoot.LootType.CURRENCY;
        loot.canBeLost = canBeLost;
        loot.id = "loot " + nextLootId;
        loot.currency = currency;

        _ctx.entities.Add(loot);

        return loot;
    }

    /// <summary>
    /// Shows nothing without a token. Rarities outside RARITY_1..RARITY_5 keep the generic combat
    /// style.
    /// </summary>
    void ShowItemInfo( ItemRef itemRef, Token token )
    {
        if ( token != null )
        {
            Vector3 position = _ctx.WorldToUIPosition(token.position);

            UIFloatingStyle style = UIFloatingStyle.COMBAT_GENERIC;
            switch (itemRef.rarity)
            {
                case ItemRarity.RARITY_1:
                    style = UIFloatingStyle.COMBAT_LOOT_RARITY1;
                    break;
                case ItemRarity.RARITY_2:
                    style = UIFloatingStyle.COMBAT_LOOT_RARITY2;
                    break;
                case ItemRarity.RARITY_3:
                    style = UIFloatingStyle.COMBAT_LOOT_RARITY3;
                    break;
                case ItemRarity.RARITY_4:
                    style = UIFloatingStyle.COMBAT_LOOT_RARITY4;
                    break;
                case ItemRarity.RARITY_5:
                    style = UIFloatingStyle.COMBAT_LOOT_RARITY5;
                    break;
            }

            UIFloatingManager.AddItem( itemRef, position, style );
        }
    }

    void ShowCurrencyInfo(PlayerData.Currency currency, Token token)
    {
        if (token != null)
        {
            Vector3 position = _ctx.WorldToUIPosition(token.position);

            UIFloatingStyle style = UIFloatingStyle.COMBAT_LOOT_CURRENCY;
            
            UIFloatingManager.AddCurrency(currency, position, style);
        }
    }

    void ShowMoneyInfo( bool isHard, int quantity, string currency, Token token )
    {
        if ( token != null )
        {
            Vector3 position = _ctx.WorldToUIPosition(token.position);

            UIFloatingStyle style;
            // The chosen string is used as a format string, and {0} takes the quantity.
            var text = "hard" == currency ? Zenmetor.Localization.Strings.GetString( "IDS_LOOT_FLOATING_TEXT_GEMS" ) : Zenmetor.Localization.Strings.GetString( "+ {0} coins" );
            if("hard" == currency)
                style = UIFloatingStyle.COMBAT_LOOT_HARD;
            else
                style = UIFloatingStyle.COMBAT_LOOT_SOFT;
            text = String.Format( text, quantity );

            UIFloatingManager.AddText( text, position, style );
        }
    }

    public void CollectLootItem( string itemId )
    {
        _ctx.processes.Get< DungeonStatisticsResolver >().lootItems.Add( itemId );
    }

    public void CollectLootSoft( int amount )
    {
        _ctx.processes.Get< DungeonStatisticsResolver >().generalSoftInDungeon += amount;
    }

    public void CollectLootHard(int amount)
    {
        _ctx.processes.Get<DungeonStatisticsResolver>().generalHardInDungeon += amount;
    }

    public void CollectLootCurrency(PlayerData.Currency currency)
    {
        _ctx.processes.Get<DungeonStatisticsResolver>().lootCurrencies.Add(currency);
    }

    /// <summary>
    /// SOFT, HARD and CURRENCY are handled on their own. Every other type, ITEM and EPIC_ITEM
    /// included, is treated as an item by refId. A null loot does nothing.
    /// </summary>
    void GetLoot( DungeonLoot loot, Token token )
    {
        if(loot != null)
        {
            if(loot.type == DungeonLoot.LootType.SOFT)
            {
                CollectLootSoft( loot.amount );
                ShowMoneyInfo( false, loot.amount, "soft", token );
            }
            else
                if(loot.type == DungeonLoot.LootType.HARD)
                {
                    CollectLootHard( loot.amount );
                    ShowMoneyInfo( false, loot.amount, "hard", token );
                }
                else if (loot.type == DungeonLoot.LootType.CURRENCY)
                {
                    var currencyRef = Reference.Get<CurrencyRef>(loot.currency.refId);
                    CollectLootCurrency(loot.currency);
                    ShowCurrencyInfo(loot.currency, token);
                }
                else
                {
                    var itemRef = Reference.Get< ItemRef >( loot.refId );

                    CollectLootItem( loot.refId );
                    ShowItemInfo( itemRef, token );
                }

            // Removes the loot entity after crediting it, so the same loot cannot be collected
            // twice.
            _ctx.entities.Remove( loot );
        }
    }

    /// <summary>
    /// Finds the loot whose id matches the token's outterEntityId. If none matches, nothing is
    /// credited, but the effect still plays and the token is still removed.
    /// </summary>
    public void TryGetLootByToken( Token token )
    {
        TryGetLootByToken(filter_allLoot.FirstOrDefault(l => l.id == token.outterEntityId), token);
    }

    void RemoveToken(Token token)
    {
        if(token != null)
        {
            token.RemoveFromScene();
            _ctx.entities.Remove( token );
        }

    }

    /// <summary>
    /// A null token still lets the loot be credited. Only the floating text, effect and token
    /// removal are skipped.
    /// </summary>
    void TryGetLootByToken( DungeonLoot loot, Token token )
    {
        GetLoot( loot, token );

        if(token != null)
        {
            var fx = new ActorFX(DungeonUtils.LoadFXPrefab( _ctx.app.conf.globalEffects.selectionEffectName ));
            fx.Start( token.position, 0.4f );
        }

        RemoveToken( token );
    }

    /// <summary>
    /// The ToList call copies the loot before the loop, because each pass removes entities from
    /// _ctx.entities, which the filter is built over. Loot without a matching token is credited
    /// with no visuals.
    /// </summary>
    public void GetAllRestLoot()
    {
        List<DungeonLoot> restLoot = filter_allLoot.Where(l => !l.canBeLost).ToList();
        foreach(var loot in restLoot)
        {
            TryGetLootByToken( loot, _ctx.filter_allTokens.FirstOrDefault(t => loot.id == t.outterEntityId) );
        }
    }

    /// <summary>
    /// Lost loot is removed without being credited. The statistics flag is set only when at least
    /// one such loot existed.
    /// </summary>
    public void RemoveAllLostLoot()
    {
        var st = _ctx.processes.Get<DungeonStatisticsResolver>();
        List<DungeonLoot> lostLoot = filter_allLoot.Where( l => l.canBeLost ).ToList();
        foreach(var loot in lostLoot)
        {
            _ctx.entities.Remove( loot );
            RemoveToken( _ctx.filter_allTokens.FirstOrDefault( t => loot.id == t.outterEntityId ) );
            st.bagsInTransitionsWasLost = true;
        }
    }

    /// <summary>
    /// Maps each loot type to the name of its prefab, loaded through DungeonUtils.LoadFXPrefab.
    /// </summary>
    public GameObject GetLootPrefab( DungeonLoot.LootType type )
    {
        string loot = string.Empty;
        switch(type)
        {
            case DungeonLoot.LootType.ITEM:
                loot = "b_lootItem";
                break;
            case DungeonLoot.LootType.EPIC_ITEM:
                loot = "b_lootEpicItem";
                break;
            case DungeonLoot.LootType.SOFT:
                loot = "b_lootSoft";
                break;
            case DungeonLoot.LootType.HARD:
                loot = "b_lootHard";
                break;
            case DungeonLoot.LootType.CURRENCY:
                loot = "b_lootCurrency";
                break;

        }
        return DungeonUtils.LoadFXPrefab( loot );
    }

    /// <summary>
    /// Creates the scene object through GameObjectCache, using the prefab that GetLootPrefab
    /// chooses for the loot's type.
    /// </summary>
    public GameObject InstantiateLoot( DungeonLoot loot )
    {
        return GameObjectCache.Instantiate( GetLootPrefab( loot.type ) );
    }
}
