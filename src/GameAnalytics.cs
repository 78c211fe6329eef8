/*
 * Builds named analytics events from game state and hands them to CFlurry.LogEvent, with a few raw
 * calls to AStats.Flurry and AStats.MobileAppTracking. Most public methods fill a name-to-value
 * dictionary and pass it to LogFlurryEvent, which drops the event while the configured core
 * reports a tutorial, unless the name is whitelisted or the caller forces it through. Methods that
 * spend or earn currency also emit a hard or soft sink or faucet event. The static core is set by
 * Configure and cleared by Finish. While it is null, the tutorial filter lets everything through,
 * and the IAP events cannot read the party level.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;

public static class GameAnalytics
{
	/// <summary>
	/// Set by Configure and cleared by Finish. Read by the tutorial filters for isTutorial and by
	/// LogIAPEvent for partyLevel.
	/// </summary>
	private static CoreContext core;
	/// <summary>
	/// Event names that still pass the tutorial filter. The match is on the exact full name, so
	/// names built by appending text, such as tutorial actions or sub-events, are not found here.
	/// </summary>
	private static List<string> reportedInTutorial = new List<string>() {
        "TUTORIAL_STAGE_SAVE",
        "TUTORIAL_ACTION",
        "PUSH_NOTIFICATION_DEVICE_TOKEN",
	};
	
    /// <summary>
    /// The member name, taken through ToString, is sent as the "Source" parameter of faucet events,
    /// so renaming a member changes the reported value.
    /// </summary>
    public enum FAUCET
    {
        IAP = 0,
        Dungeon,
        Mine,
        ItemSale,
        PartyLevelUp,
        Tapjoy,
    }
    
    /// <summary>
    /// As with FAUCET, the member name is reported as "Source", so renaming a member changes what
    /// the sink events record.
    /// </summary>
    public enum SINK
    {
        Upgrade = 0,
        ItemPurchase,
        FeaturedItemPurchase,
        HeroPurchase,
        ReagentPurchase,
        LevelUp,
        SpeedUpHeroTraining,
        SpeedUpMission,
        DoubleSkillsPoint,
        Revive,
        ReviveAllHero,
    }
    
	/// <summary>
	/// After this, the tutorial filter lets every event through, and LogIAPEvent must not run until
	/// Configure is called again.
	/// </summary>
	public static void Finish()
	{
		core = null;
	}

    /// <summary>
    /// Must run before any IAP event, because LogIAPEvent reads core.partyLevel. It also makes
    /// tutorial filtering take effect.
    /// </summary>
    public static void Configure(CoreContext core)
    {
		GameAnalytics.core = core;
    }

	/// <summary>
	/// Flattens the dictionary into an alternating key/value string array for AStats.Flurry, so
	/// {"a":1,"b":"x"} becomes ["a","1","b","x"]. This path skips the tutorial filter. Every value
	/// must be non-null, because ToString is called on it.
	/// </summary>
	public static void GameLogEvent(string id, Dictionary<string, object> data)
	{
		List<string> eventParams = new List<string>(data.Count * 2);
		foreach (var pair in data)
		{
			eventParams.Add(pair.Key);
			eventParams.Add(pair.Value.ToString());
		}
		
		AStats.Flurry.LogEvent( id, eventParams.ToArray() );
	}

	/// <summary>
	/// Guards InitMobileAppTracking so that AStats.MobileAppTracking.Init runs once per process.
	/// Later calls do nothing.
	/// </summary>
	private static bool _isInitMobileAppTracking = false;
    public static void InitMobileAppTracking()
    {
        if (!_isInitMobileAppTracking)
        {
            AStats.MobileAppTracking.Init();
            _isInitMobileAppTracking = true;
        }
    }

	/// <summary>
	/// Sends HC_SINK or SC_SINK. "Source" is the sink kind, "Currency" is the amount, and "param1"
	/// carries the context id passed by callers, such as a battle, hero or item id.
	/// </summary>
	public static void LogFlurry_CURRENCY_SINK(SINK type, bool isHardCurrency, int amount, string param1)
    {
        string eventName = isHardCurrency ? "HC_SINK" : "SC_SINK";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Source", type.ToString());
        parameters.Add("Currency", amount);
        parameters.Add("param1", param1);

        LogFlurryEvent(eventName, parameters);
    }
    
    /// <summary>
    /// Only the exact, case-sensitive string "hard" counts as hard currency. Any other value,
    /// including null, is logged as soft.
    /// </summary>
    public static void LogFlurry_CURRENCY_SINK(SINK type, string currency, int amount, string param1)
    {
        var isHard = (currency == "hard");
        LogFlurry_CURRENCY_SINK(type, isHard, amount, param1);
    }
    
    /// <summary>
    /// Mirrors the sink method with HC_FAUCET and SC_FAUCET event names, for currency entering the
    /// economy.
    /// </summary>
    public static void LogFlurry_CURRENCY_FAUCET(FAUCET type, bool isHardCurrency, int amount, string param1)
    {
        string eventName = isHardCurrency ? "HC_FAUCET" : "SC_FAUCET";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Source", type.ToString());
        parameters.Add("Currency", amount);
        parameters.Add("param1", param1);
        
        LogFlurryEvent(eventName, parameters);
    }
    
    /// <summary>
    /// As with the sink overload, only the exact string "hard" selects hard currency.
    /// </summary>
    public static void LogFlurry_CURRENCY_FAUCET(FAUCET type, string currency, int amount, string param1)
    {
        var isHard = (currency == "hard");
        LogFlurry_CURRENCY_FAUCET(type, isHard, amount, param1);
    }

    /// <summary>
    /// Emits one HERO_DUNGEON_ENTERED event per party hero, outside the tutorial. It also bumps the
    /// player's encounter counter, which every other dungeon event reports as "Encounter#". That
    /// counter is persisted by raising the Core save flag at the end.
    /// </summary>
    public static void LogFlurry_DUNGEON_ENTERED(DungeonContext ctx)
    {
        if (ctx.app.coreCtx.isTutorial)
            return;
        
        ctx.app.coreCtx.player.flurry_encounterAttempts++;
        
        // Copies the party into a new list so that the sort below does not reorder the collection
        // it came from.
        var heroes = new List<Hero>(ctx.app.coreCtx.heroesInParty.Get());
        // Orders heroes by the absolute value of their slot, smallest first. For slots -2 and 1
        // the comparison is sign(2 - 1) = 1, so the hero in slot 1 is logged first.
        heroes.Sort((i, j) => System.Math.Sign(System.Math.Abs(i.slot) - System.Math.Abs(j.slot)));
        foreach(var Hero in heroes)
        {
            // These two collections build a fixed-width equipment string. Each reported slot
            // contributes exactly MAX_ITEMREF_ID_LENGTH characters, so a character's position
            // tells which slot it came from.
            var itemRefIdBySlot = new Dictionary<ItemSlot, string>();
            var equipmentSlotSortOrder = new List<ItemSlot>();
            
            Dictionary<ItemSlot, Item> equippedItems = Hero.EquipedItems(ctx.app.coreCtx);
            // The order returned by AllHeroSlotsReportedToFlurry fixes the order of segments in
            // "EquipZipped". Slots outside that list never appear, even if they are equipped.
            foreach (var eachSlot in Item.AllHeroSlotsReportedToFlurry())
            {
                equipmentSlotSortOrder.Add(eachSlot);
                
                if (equippedItems.ContainsKey(eachSlot) )
                {
                    itemRefIdBySlot.Add(eachSlot, ClampStringForFlurryAnalytics(equippedItems[eachSlot].refId, Item.MAX_ITEMREF_ID_LENGTH) );
                }
                else
                {
                    // An empty slot is filled with spaces of full width, so the segments after it
                    // keep their offsets.
                    itemRefIdBySlot.Add(eachSlot, new string(' ', Item.MAX_ITEMREF_ID_LENGTH));
                }
            }
            
            // check if a two handed weapon is equipped
            var twoHanded = equippedItems.Values.FirstOrDefault(i => i.slot == ItemSlot.BOTH_HANDS);
            if (twoHanded != null)
            {
                // A two-handed item fills the main-hand segment, and the off-hand segment is
                // marked "(N/A)", padded to the same width. The indexer adds these keys if they
                // were missing, but only slots in equipmentSlotSortOrder are concatenated.
                itemRefIdBySlot[ItemSlot.MAIN_HAND] = ClampStringForFlurryAnalytics(twoHanded.refId, Item.MAX_ITEMREF_ID_LENGTH);
                itemRefIdBySlot[ItemSlot.OFF_HAND] = ClampStringForFlurryAnalytics("(N/A)", Item.MAX_ITEMREF_ID_LENGTH);
            }
            
            // Joins the per-slot segments in reported-slot order. With a width of 8 and three
            // slots, the result is always 24 characters.
            var concatedStr = string.Empty;
            foreach (var eachSlot in equipmentSlotSortOrder)
            {
                concatedStr += itemRefIdBySlot[eachSlot];
            }
            var analytics = ctx.app.coreCtx.analytics;
            // The attempt is registered before it is read back on the next lines, so "Attempt#"
            // already counts this entry. For a first try it reports the count after registration.
            analytics.RegisterHeroDungeonAttempt(Hero.refId, ctx.currentBattle.battleId);
            var eventParams = new Dictionary<string, object>();
            eventParams.Add("Battle", ctx.currentBattle.battleId);
            eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
            eventParams.Add("Attempt#", analytics.GetSpecifiedDungeonAttemptsForSpecifiedHero(Hero.refId, ctx.currentBattle.battleId));
            eventParams.Add("Hero", Hero.refId);
            eventParams.Add("Level", Hero.level);
            // Packs the hero's skill ranks into one value through SkillsTreeCalculator.
            eventParams.Add("Skills", new SkillsTreeCalculator(Hero).GetSkillRanksPacked() );
            eventParams.Add("EquipZipped", concatedStr);
            LogFlurryEvent("HERO_DUNGEON_ENTERED", eventParams);
        }
        
        // Marks core data for saving, so the incremented encounter counter is stored with it.
        ctx.app.saveFlags.Set(SaveManager.SaveType.Core);
    }

    /// <summary>
    /// Emits DUNGEON_CONQUERED, then currency faucets for the rewards, then one
    /// HERO_DUNGEON_CONQUERED event for each surviving owned hero. All of this is skipped during
    /// the tutorial.
    /// </summary>
    public static void LogFlurry_DUNGEON_CONQUERED(DungeonContext ctx, Dictionary<string, int> currencies)
    {
        if (ctx.app.coreCtx.isTutorial)
            return;
        
        var actors = ctx.processes.Get<ActorsResolver>().GetOwnedHeroesSorted();
        // Survivors are the owned hero actors, joined as comma-separated reference ids, for
        // example "knight,archer".
        var survived = JoinToString(actors, h => h.GetState().reference.id);
        var statistics = ctx.processes.Get<DungeonStatisticsResolver>();
        
        int abilitiesUsageCount = 0;
        foreach(var hero in ctx.app.coreCtx.heroesInParty)
        {
            // Adds the number of entries in each party hero's ability dictionary, meaning distinct
            // abilities used, not the usage counts stored as values.
            abilitiesUsageCount += statistics.GetAbilities(hero.refId).Values.Count;
        }
        
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Battle", ctx.currentBattle.battleId);
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        eventParams.Add("Survived", survived);
        eventParams.Add("Soft", statistics.GetSoftReward().ToString());
        eventParams.Add("Hard", statistics.GetHardReward().ToString());
        eventParams.Add("Loot", JoinToString(statistics.lootItems));
        // Encodes currency counts as five comma-separated slots by rarity; see
        // JoinToString(Dictionary).
        eventParams.Add("Currencies", JoinToString(currencies));
        eventParams.Add("AbilitiesUseCount", abilitiesUsageCount);
        LogFlurryEvent("DUNGEON_CONQUERED", eventParams);
		
        // The soft reward faucet is always logged, even when the reward is zero. The hard reward
        // faucet is logged only when the reward is positive.
        LogFlurry_CURRENCY_FAUCET(FAUCET.Dungeon, false, statistics.GetSoftReward(), ctx.currentBattle.battleId);
		if (0 < statistics.GetHardReward())
            LogFlurry_CURRENCY_FAUCET(FAUCET.Dungeon, true, statistics.GetHardReward(), ctx.currentBattle.battleId);            

        foreach(var heroActor in actors)
        {
            LogFlurry_HERO_DUNGEON_CONQUERED(ctx, heroActor);
        }
    }

    /// <summary>
    /// Skipped in the tutorial. Reports the battle, the encounter counter and the id of the room
    /// where the party failed.
    /// </summary>
    public static void LogFlurry_DUNGEON_FAILED(DungeonContext ctx)
    {
        if (ctx.app.coreCtx.isTutorial)
            return;
        
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Battle", ctx.currentBattle.battleId);
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        eventParams.Add("Room", ctx.processes.Get<DungeonFlowResolver>().GetCurrentRoom().id);
        LogFlurryEvent("DUNGEON_FAILED", eventParams);
    }

    /// <summary>
    /// Like DUNGEON_FAILED, but also lists the owned heroes still present, as comma-joined ids.
    /// </summary>
    public static void LogFlurry_DUNGEON_QUIT(DungeonContext ctx)
    {
        if (ctx.app.coreCtx.isTutorial)
            return;
        
        var actors = ctx.processes.Get<ActorsResolver>().GetOwnedHeroesSorted();
        var survived = JoinToString(actors, h => h.GetState().reference.id);
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Battle", ctx.currentBattle.battleId);
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        eventParams.Add("Room", ctx.processes.Get<DungeonFlowResolver>().GetCurrentRoom().id);
        eventParams.Add("Survived", survived);
        LogFlurryEvent("DUNGEON_QUIT", eventParams);
    }

    /// <summary>
    /// This method has no tutorial check of its own. LogFlurryEvent still drops the event during
    /// the tutorial once core is configured.
    /// </summary>
    public static void LogFlurry_DUNGEON_RESTART(DungeonContext ctx)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Battle", ctx.currentBattle.battleId);
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        eventParams.Add("Room", ctx.processes.Get<DungeonFlowResolver>().GetCurrentRoom().id);
        LogFlurryEvent("DUNGEON_RESTART", eventParams);
    }

    /// <summary>
    /// Maps the currency string to its report label. Only "hard" gives "HC"; anything else gives
    /// "SC".
    /// </summary>
    public static string GetCurrencySymbol(string currency)
    {
        return (currency == "hard") ? "HC" : "SC";
    }

    /// <summary>
    /// Logs the revive event, then a ReviveAllHero sink charged in the given currency and tagged
    /// with the battle id.
    /// </summary>
    public static void LogFlurry_DUNGEON_REVIVE_USED(DungeonContext ctx, int price, string currency)
    {
        if (ctx.app.coreCtx.isTutorial)
            return;
        
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Battle", ctx.currentBattle.battleId);
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        eventParams.Add("Room", ctx.processes.Get<DungeonFlowResolver>().GetCurrentRoom().id);
        eventParams.Add("Currency", price);
        eventParams.Add("HC/SC", GetCurrencySymbol(currency));
        LogFlurryEvent("DUNGEON_REVIVE_USED", eventParams);
        LogFlurry_CURRENCY_SINK(SINK.ReviveAllHero, currency, price, ctx.currentBattle.battleId);
    }
    
    /// <summary>
    /// A single-hero revive. It relies on the filter in LogFlurryEvent rather than an early
    /// tutorial return, and it logs a Revive sink for the price.
    /// </summary>
    public static void LogFlurry_DUNGEON_HERO_REVIVE_USED(DungeonContext ctx, string heroRefId, int price, string currency)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Battle", ctx.currentBattle.battleId);
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        eventParams.Add("Room", ctx.processes.Get<DungeonFlowResolver>().GetCurrentRoom().id);
        eventParams.Add("Hero", heroRefId);
        eventParams.Add("Currency", price);
        eventParams.Add("HC/SC", GetCurrencySymbol(currency));
        LogFlurryEvent("DUNGEON_HERO_REVIVE_USED", eventParams);
        LogFlurry_CURRENCY_SINK(SINK.Revive, currency, price, ctx.currentBattle.battleId);
    }

    public static void LogFlurry_MISSION_PLAY_SERVERTIME_FAILED(string missionId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Mission", missionId);
        LogFlurryEvent("MISSION_PLAY_SERVERTIME_FAILED", eventParams);
    }

    /// <summary>
    /// Reports the mine's gold income only. Unlike a grab, a capture emits no faucet event.
    /// </summary>
    public static void LogFlurry_MINE_CAPTURED(MapContext ctx, MapMine mine)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Mine", mine.id);
        eventParams.Add("Currency", mine.goldIncome);
        LogFlurryEvent("MINE_CAPTURED", eventParams);
    }

    /// <summary>
    /// A grab also counts the mine's gold income as a soft-currency faucet, tagged with the mine
    /// id.
    /// </summary>
    public static void LogFlurry_MINE_GRABBED(MapContext ctx, MapMine mine)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Mine", mine.id);
        eventParams.Add("Currency", mine.goldIncome);
        LogFlurryEvent("MINE_GRABBED", eventParams);
        LogFlurry_CURRENCY_FAUCET(FAUCET.Mine, false, mine.goldIncome, mine.id);
    }

    /// <summary>
    /// The treasure's configured gold capacity is always labelled as soft currency. No faucet is
    /// emitted here.
    /// </summary>
    public static void LogFlurry_TREASURE_FOUND(MapContext ctx, MapTreasure treasure)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Treasure", treasure.id);
        eventParams.Add("Currency", treasure.GetCfg().goldCapacity);
        eventParams.Add("HC/SC", "SC");
        LogFlurryEvent("TREASURE_FOUND", eventParams);
    }

    /// <summary>
    /// Reports the dead hero together with the other owned heroes. The dead actor is removed from
    /// the sorted list before joining, so "Survived" excludes it. "Attempt#" is read without
    /// registering a new attempt.
    /// </summary>
    public static void LogFlurry_HERO_DEATH(DungeonContext ctx, Actor deadHero)
    {
        if (ctx.app.coreCtx.isTutorial)
            return;
        
        var actors = ctx.processes.Get<ActorsResolver>().GetOwnedHeroesSorted();
        actors.Remove(deadHero);
        var survived = JoinToString(actors, h => h.GetState().reference.id);
        var deadHeroRef = deadHero.GetState().reference.id;
        var app = ctx.app;
        
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", deadHero.GetState().reference.id);
        eventParams.Add("Battle", ctx.currentBattle.battleId);
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        eventParams.Add("Attempt#", app.coreCtx.analytics.GetSpecifiedDungeonAttemptsForSpecifiedHero(deadHeroRef, ctx.currentBattle.battleId) );
        eventParams.Add("Room", ctx.processes.Get<DungeonFlowResolver>().GetCurrentRoom().id);
        eventParams.Add("Survived", survived);
        LogFlurryEvent("HERO_DEATH", eventParams);
    }
    
    /// <summary>
    /// Reports a hero's XP and how often it used abilities in each of the three skill rows. It
    /// resolves the hero bound to the actor and counts from the dungeon statistics.
    /// </summary>
    public static void LogFlurry_HERO_DUNGEON_CONQUERED(DungeonContext ctx, Actor heroActor)
    {
        if (ctx.app.coreCtx.isTutorial)
            return;
        
        var hero = ctx.processes.Get<ActorsResolver>().GetHeroBindedToActor(heroActor);
        
        var statistics = ctx.processes.Get<DungeonStatisticsResolver>();
        var skillsTree = new SkillsTreeCalculator(hero);
        var abilitiesUsed = statistics.GetAbilities(hero.refId);

        // Rows 1 to 3 start at zero, so a row with no used ability still reports 0.
        var skillsUsing = new Dictionary<int, int>
        {
            {1, 0},
            {2, 0},
            {3, 0}
        };
        
        foreach (string eachAbilityRefId in abilitiesUsed.Keys)
        {
            // Each used ability is mapped to its skill row, and that row's entry is overwritten
            // with the ability's use count. If two abilities share a row, the one enumerated last
            // wins.
            skillsUsing[skillsTree.GetSkillForSpecifiedAbility(Reference.Get<AbilityHeroRef>(eachAbilityRefId)).row] = abilitiesUsed[eachAbilityRefId];
        }
        
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("XP", statistics.GetXp(hero.refId));
        eventParams.Add("Encounter#", ctx.app.coreCtx.player.flurry_encounterAttempts);
        
        // Emits Ability1 up to AbilityN, one per key. For example, a single ability on row 2 used
        // 4 times gives Ability1=0, Ability2=4 and Ability3=0.
        for(int i = 0; i < skillsUsing.Keys.Count; i++)
        {
            eventParams.Add("Ability" + (i + 1).ToString(), skillsUsing[i + 1]);
        }
        
        LogFlurryEvent("HERO_DUNGEON_CONQUERED", eventParams);
    }
    
    public static void LogFlurry_HERO_LEVELUP_TRAINING_AVAILABLE(Hero hero)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("CurrentLevel", hero.level);
        LogFlurryEvent("HERO_LEVELUP_TRAINING_AVAILABLE", eventParams);
    }
    
    /// <summary>
    /// The level has not been raised yet at this point, so the target level is reported as level +
    /// 1.
    /// </summary>
    public static void LogFlurry_HERO_LEVELUP_TAP(Hero hero)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("NewLevel", hero.level + 1);
        LogFlurryEvent("HERO_LEVELUP_TAP", eventParams);
    }
    
    public static void LogFlurry_HERO_LEVELUP_SERVERTIME_FAILED(Hero hero)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("NewLevel", hero.level + 1);
        LogFlurryEvent("HERO_LEVELUP_SERVERTIME_FAILED", eventParams);
    }
    
    /// <summary>
    /// Logs the start of training with its price and duration in seconds. The price is also
    /// recorded as a soft LevelUp sink.
    /// </summary>
    public static void LogFlurry_HERO_LEVELUP_START(Hero hero, int price, int deltaTimeSec)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("NewLevel", hero.level + 1);
        eventParams.Add("Currency", price);
        eventParams.Add("Time", deltaTimeSec);
        LogFlurryEvent("HERO_LEVELUP_START", eventParams);
        LogFlurry_CURRENCY_SINK(SINK.LevelUp, false, price, hero.refId);
    }
    
    public static void LogFlurry_HERO_LEVELUP_SPEEDUP_TAP(Hero hero)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("NewLevel", hero.level + 1);
        LogFlurryEvent("HERO_LEVELUP_SPEEDUP_TAP", eventParams);
    }
    
    /// <summary>
    /// This event reports hero.level as it is, unlike the other level-up events, which add one. For
    /// soft currency "Currency" is 0, and "SpeedupTime" is -1 when finishing immediately. The sink
    /// still receives the full price.
    /// </summary>
    public static void LogFlurry_HERO_LEVELUP_SPEEDUP_BUY(Hero hero, System.TimeSpan time, int price, string currency, bool finishNow)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("NewLevel", hero.level);
        eventParams.Add("Currency", (currency == "soft") ? 0 : price);
        eventParams.Add("SpeedupTime", finishNow ? -1 : time.TotalSeconds);
        LogFlurryEvent("HERO_LEVELUP_SPEEDUP_BUY", eventParams);
        LogFlurry_CURRENCY_SINK(SINK.SpeedUpHeroTraining, currency, price, hero.refId);
    }
    public static void LogFlurry_HERO_LEVELUP_FINISH(Hero hero)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("NewLevel", hero.level + 1);
        LogFlurryEvent("HERO_LEVELUP_FINISH", eventParams);
    }
    
    public static void LogFlurry_HERO_MENU_BUTTON_TAP()
    {
        LogFlurryEvent("HERO_MENU_BUTTON_TAP", new Dictionary<string, object>());
    }

    /// <summary>
    /// Emits three events: the purchase itself, a sub-event named HERO_PURCHASED_&lt;heroId&gt;
    /// with no parameters, and a HeroPurchase sink.
    /// </summary>
    public static void LogFlurry_HERO_PURCHASED(string heroId, int price, bool isHardCurrency, string heroPackId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", heroId);
        eventParams.Add("Currency", price);
        eventParams.Add("HC/SC", isHardCurrency ? "HC" : "SC");
        eventParams.Add("PackId", heroPackId );
        LogFlurryEvent("HERO_PURCHASED", eventParams);
        LogFlurrySubEvent("HERO_PURCHASED", heroId);
        LogFlurry_CURRENCY_SINK(SINK.HeroPurchase, isHardCurrency, price, heroId);
    }
    
    public static void LogFlurry_HERO_ADDED(string heroId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", heroId);
        LogFlurryEvent("HERO_ADDED", eventParams);
    }
    
    public static void LogFlurry_HERO_DISMISSED(string heroId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", heroId);
        LogFlurryEvent("HERO_DISMISSED", eventParams);
    }
    
    public static void LogFlurry_HERO_HIRE_TAP(string heroId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", heroId);
        LogFlurryEvent("HERO_HIRE_TAP", eventParams);
    }

    // LEARN A SKILL \\

    public static void LogFlurry_HERO_SKILL_LEARNED(Hero hero, AbilityRef ability, int skillRank)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("Skil", ability.id);
        eventParams.Add("Rank", skillRank);
        eventParams.Add("HeroLevel", hero.level);
        LogFlurryEvent("HERO_SKILL_LEARNED", eventParams);
    }

    // RESET HERO'S SKILLS \\
    
    public static void LogFlurry_HERO_SKILL_RESET_TAP(Hero hero, int currency)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("HeroLevel", hero.level);
        eventParams.Add("Currency", currency);
        LogFlurryEvent("HERO_SKILL_RESET_TAP", eventParams);
    }
    
    public static void LogFlurry_HERO_SKILL_RESET_SUCCESS(Hero hero, int currency)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Hero", hero.refId);
        eventParams.Add("HeroLevel", hero.level);
        eventParams.Add("Currency", currency);
        LogFlurryEvent("HERO_SKILL_RESET_SUCCESS", eventParams);
    }
    
    // ITEM UPGRADES \\
    
    public static void LogFlurry_UPGRADE_WINDOW_OPEN(Item item, int itemUpgradeLevel)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", item.refId);
        eventParams.Add("ItemUpgradeLevel", itemUpgradeLevel);
        LogFlurryEvent("UPGRADE_WINDOW_OPEN", eventParams);
    }

    public static void LogFlurry_UPGRADE_REAGENT_PURCHASE_TAP(Item item, int itemUpgradeLevel, string ingredient, int quantity, int price)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", item.refId);
        eventParams.Add("ItemUpgradeLevel", itemUpgradeLevel);
        eventParams.Add("Ingredient", ingredient);
        eventParams.Add("Quanity", quantity);
        eventParams.Add("Currency", price);
        LogFlurryEvent("UPGRADE_REAGENT_PURCHASE_TAP", eventParams);
    }
    
    /// <summary>
    /// The reagent price is always logged as a hard-currency sink, whatever was actually charged.
    /// </summary>
    public static void LogFlurry_UPGRADE_REAGENT_PURCHASE_SUCCESS(Item item, int itemUpgradeLevel, string ingredient, int quantity, int price)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", item.refId);
        eventParams.Add("ItemUpgradeLevel", itemUpgradeLevel);
        eventParams.Add("Ingredient", ingredient);
        eventParams.Add("Quanity", quantity);
        eventParams.Add("Currency", price);
        LogFlurryEvent("UPGRADE_REAGENT_PURCHASE_SUCCESS", eventParams);
        LogFlurry_CURRENCY_SINK(SINK.ReagentPurchase, true, price, item.refId);
    }

    public static void LogFlurry_ITEM_UPGRADE_TAP(Item item, int itemUpgradeLevel, int currency, bool hardCurrency)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", item.refId);
        eventParams.Add("ItemUpgradeLevel", itemUpgradeLevel);
        eventParams.Add("Currency", currency);
        eventParams.Add("HC/SC", hardCurrency ? "HC" : "SC");
        LogFlurryEvent("ITEM_UPGRADE_TAP", eventParams);
    }
    
    /// <summary>
    /// The upgrade cost is logged as a sink whether or not the attempt succeeded. "Success" is sent
    /// as 1 or 0.
    /// </summary>
    public static void LogFlurry_ITEM_UPGRADE_ATTEMPT(Item item, int itemUpgradeLevel, int currency, bool hardCurrency, bool success)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", item.refId);
        eventParams.Add("ItemUpgradeLevel", itemUpgradeLevel);
        eventParams.Add("Currency", currency);
        eventParams.Add("HC/SC", hardCurrency ? "HC" : "SC");
        eventParams.Add("Success", success ? 1 : 0);
        LogFlurryEvent("ITEM_UPGRADE_ATTEMPT", eventParams);
        LogFlurry_CURRENCY_SINK(SINK.Upgrade, hardCurrency, currency, item.refId);
    }

    public static void LogFlurry_STORE_BUTTON_TAP()
    {
        LogFlurryEvent("STORE_BUTTON_TAP", new Dictionary<string, object>());
    }
    
    /// <summary>
    /// Looks up the item's reference by id and returns the Flurry category of its type reference.
    /// </summary>
    private static string GetItemCategory(string itemId)
    {
        return Reference.Get<ItemRef>(itemId).typeRef.flurry_category;
    }
    
    /// <summary>
    /// The featured flag chooses between the FeaturedItemPurchase and ItemPurchase sinks. It is
    /// also reported as the bool "Featured".
    /// </summary>
    public static void LogFlurry_ITEM_PURCHASED(string itemId, int currency, bool isHardCurrency, bool featured)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", itemId);
        eventParams.Add("Currency", currency);
        eventParams.Add("HC/SC", isHardCurrency ? "HC" : "SC");
        eventParams.Add("Category", GetItemCategory(itemId));
        eventParams.Add("Featured", featured);
        LogFlurryEvent("ITEM_PURCHASED", eventParams);
        LogFlurry_CURRENCY_SINK(featured ? SINK.FeaturedItemPurchase : SINK.ItemPurchase, isHardCurrency, currency, itemId);
    }
    
    public static void LogFlurry_ITEM_EQUIPPED(string itemId, string heroId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", itemId);
        eventParams.Add("Hero", heroId);
        eventParams.Add("Category", GetItemCategory(itemId));
        LogFlurryEvent("ITEM_EQUIPPED", eventParams);
    }

    public static void LogFlurry_ITEM_UNEQUIPPED(string itemId, string heroId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", itemId);
        eventParams.Add("Hero", heroId);
        eventParams.Add("Category", GetItemCategory(itemId));
        LogFlurryEvent("ITEM_UNEQUIPPED", eventParams);
    }

    /// <summary>
    /// The earned amount is sent as a string in this event. It is also counted as a soft ItemSale
    /// faucet, tagged with the item id.
    /// </summary>
    public static void LogFlurry_ITEM_SOLD(string itemId, string heroId, int currencyEarned)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Item", itemId);
        eventParams.Add("Hero", heroId);
        eventParams.Add("Currency", currencyEarned.ToString());
        eventParams.Add("Category", GetItemCategory(itemId));
        LogFlurryEvent("ITEM_SOLD", eventParams);
        LogFlurry_CURRENCY_FAUCET(FAUCET.ItemSale, false, currencyEarned, itemId);
    }

    // IN GAME ADS, SOFT IAP, TAPJOY \\
    
    public static void LogFlurry_IAP_SOFT_MENU_BUTTON_TAP()
    {
        LogFlurryEvent("IAP_SOFT_MENU_BUTTON_TAP", new Dictionary<string, object>());
    }
    
    public static void LogFlurry_IAP_MENU_BUTTON_TAP()
    {
        LogFlurryEvent("IAP_MENU_BUTTON_TAP", new Dictionary<string, object>());
    }

    /// <summary>
    /// Shared payload for every IAP event. Reading core.partyLevel means Configure must have run
    /// and Finish must not have been called since.
    /// </summary>
    private static void LogIAPEvent(string eventName, CurrencyShopItem iap)
    {
        LogFlurryEvent(
            eventName,
            new Dictionary<string, object>()
            {
                {"ProductId", iap.productId},
                {"PriceUSD", iap.defaultPrice},
                {"Currency", iap.quantity},
                {"HC/SC", iap.currency == "hard" ? "HC" : "SC"},
                {"PartyLevel", core.partyLevel}
            });
    }
    
    public static void LogFlurry_IAP_CLICKED(CurrencyShopItem iap)
    {
        LogIAPEvent("IAP_CLICKED", iap);
    }
    
    /// <summary>
    /// A completed purchase logs the IAP event, an IAP_PURCHASED_&lt;productId&gt; sub-event, and a
    /// faucet in the product's currency.
    /// </summary>
    public static void LogFlurry_IAP_PURCHASED(CurrencyShopItem iap)
    {
        LogIAPEvent("IAP_PURCHASED", iap);
        LogFlurrySubEvent("IAP_PURCHASED", iap.productId);
        LogFlurry_CURRENCY_FAUCET(FAUCET.IAP, iap.currency, iap.quantity, iap.productId);
    }

    public static void LogFlurry_IAP_CANCELED(CurrencyShopItem iap)
    {
        LogIAPEvent("IAP_CANCELED", iap);
    }
    
    public static void LogFlurry_IAP_FAILED(CurrencyShopItem iap)
    {
        LogIAPEvent("IAP_FAILED", iap);
    }
    
    public static void LogFlurry_IAP_INTERRUPTED(CurrencyShopItem iap)
    {
        LogIAPEvent("IAP_INTERRUPTED", iap);
    }
    
    public static void LogFlurry_PLAYHAVEN_APP_TOKEN(string id)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("AppToken", id);
        LogFlurryEvent("PLAYHAVEN_APP_TOKEN", eventParams);
    }
    
    public static void LogFlurry_RATE_ME_DENIED()
    {
        LogFlurryEvent("RATE_ME_DENIED", new Dictionary<string, object>());
    }
    
    public static void LogFlurry_RATE_ME_TAP()
    {
        LogFlurryEvent("RATE_ME_TAP", new Dictionary<string, object>());
    }
    
    public static void LogFlurry_RATE_ME_CANCEL()
    {
        LogFlurryEvent("RATE_ME_CANCEL", new Dictionary<string, object>());
    }

    /// <summary>
    /// Forced past the tutorial filter. The name is also whitelisted, so it passes either way.
    /// </summary>
    public static void LogFlurry_PUSH_NOTIFICATION_DEVICE_TOKEN(string deviceToken, bool enabled)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("DeviceToken", deviceToken);
        eventParams.Add("Enabled", enabled);
        LogFlurryEvent("PUSH_NOTIFICATION_DEVICE_TOKEN", eventParams, true);
    }

    public static void LogFlurry_TAPJOY_APP_ID(string id)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("AppId", id);
        LogFlurryEvent("TAPJOY_APP_ID", eventParams);
    }
    
    public static void LogFlurry_TAPJOY_BUTTON_TAP()
    {
        LogFlurryEvent("TAPJOY_BUTTON_TAP", new Dictionary<string, object>());
    }
    
    /// <summary>
    /// Tapjoy earnings count as a hard-currency faucet with an empty context id.
    /// </summary>
    public static void LogFlurry_TAPJOY_CURRENCY_EARNED(int currencyEarned)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Currency", currencyEarned);
        LogFlurryEvent("TAPJOY_CURRENCY_EARNED", eventParams);
        LogFlurry_CURRENCY_FAUCET(FAUCET.Tapjoy, true, currencyEarned, string.Empty);
    }

    // TUTORIAL \\
    
    public static void LogFlurry_TUTORIAL_STAGE_SAVE(string stepId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("TutorialStep", stepId);
        LogFlurryEvent("TUTORIAL_STAGE_SAVE", eventParams);
    }

    /// <summary>
    /// Goes straight to mobile app tracking with no parameters, so the tutorial filter does not
    /// apply.
    /// </summary>
    public static void Log_TUTORIAL_COMPLETED()
    {
        AStats.MobileAppTracking.TrackAction("tutorial_complete", new string[0]);
    }

    /// <summary>
    /// Pausing is tracked as "close" and resuming as "open".
    /// </summary>
    public static void Log_APP_PAUSED(bool pause)
    {
        AStats.MobileAppTracking.TrackAction(pause ? "close" : "open", new string[0]);
    }

    /// <summary>
    /// The event text is appended to "TUTORIAL_ACTION" with no separator. The combined name is not
    /// in the whitelist, so the force flag is what lets this event through during the tutorial.
    /// </summary>
    public static void LogFlurry_TUTORIAL_ACTION(Tutorial.TutorialEvent event_)
    {
        LogFlurryEvent("TUTORIAL_ACTION" + event_.ToString(), new Dictionary<string, object>(), true);
    }
    
    // DUNGEON SPEEDUP \\
    
    public static void LogFlurry_DUNGEON_SPEEDUP_TAP(string missionId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("MissionId", missionId);
        LogFlurryEvent("DUNGEON_SPEEDUP_TAP", eventParams);
    }
    
    /// <summary>
    /// Same encoding as the hero speed-up: "Currency" is 0 for soft, "SpeedupTime" is -1 when
    /// finishing now, and the SpeedUpMission sink gets the full price.
    /// </summary>
    public static void LogFlurry_DUNGEON_SPEEDUP_BUY(string missionId, System.TimeSpan time, int price, string currency, bool finishNow)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("MissionId", missionId);
        eventParams.Add("Currency", (currency == "soft") ? 0 : price);
        eventParams.Add("SpeedupTime", finishNow ? -1 : time.TotalSeconds);
        LogFlurryEvent("DUNGEON_SPEEDUP_BUY", eventParams);
        LogFlurry_CURRENCY_SINK(SINK.SpeedUpMission, currency, price, missionId);
    }

	/// <summary>
	/// Returns a string exactly maxChars long. "sword" with a limit of 8 becomes "sword" plus three
	/// spaces, and "longswordx" becomes "longswor". A null input throws.
	/// </summary>
	private static string ClampStringForFlurryAnalytics(string input, int maxChars)
	{
		var output = input.Substring(0, System.Math.Min(input.Length, maxChars));
		output += new string(' ', maxChars - output.Length);
		return output;
		
	}
	
	/// <summary>
	/// Uses a comma as the separator.
	/// </summary>
	private static string JoinToString<T>(IEnumerable<T> items, System.Func<T, string> converter)
	{
        return JoinToString(items, converter, ",");
	}
	
	/// <summary>
	/// Appends the separator after every item, then strips the trailing one by dropping a single
	/// character. This matches the one-character comma used by all callers here. An empty sequence
	/// returns an empty string.
	/// </summary>
	private static string JoinToString<T>(IEnumerable<T> items, System.Func<T, string> converter, string separator)
	{
		var builder = new StringBuilder();
		foreach(var item in items)
		{
			builder.Append(converter(item) + separator);
		}
		var output = builder.ToString();
		if ((separator != string.Empty) && output.EndsWith(separator))
		{
			output = output.Substring(0, output.Length - 1);
		}
		return output;
	}
	
	private static string JoinToString(IEnumerable<string> items)
	{
		return JoinToString<string>(items, s => s);
	}
	
	/// <summary>
	/// Produces five comma-separated amounts, one per rarity from 0 to 4. For example, {gem of
	/// rarity 2: 7} gives "0,0,7,0,0". Unknown keys are skipped, and if two currencies share a
	/// rarity, the one enumerated last wins.
	/// </summary>
	private static string JoinToString(Dictionary<string, int> currencies)
	{
		string result = string.Empty;

        for(int rarityNum = 0; rarityNum < 5; rarityNum++)
        {
            int currenciesAmount = 0;
            foreach(var currency in currencies)
            {
                var currencyRef = Reference.Find<CurrencyRef>(currency.Key);
                if (currencyRef != null && ((int)currencyRef.rarity == rarityNum))
                {
                    currenciesAmount = currency.Value;
                }
            }
            result += currenciesAmount.ToString();
            // Adds a comma after the first four slots only, so there is no trailing separator.
            if (rarityNum < 4)
                result += ",";
        }

		return result;
	}
	
	/// <summary>
	/// Applies the normal tutorial filtering.
	/// </summary>
	private static void LogFlurryEvent(string eventName, Dictionary<string, object> eventParams)
	{
        LogFlurryEvent(eventName, eventParams, false);
    }
    
    /// <summary>
    /// The event is dropped only when all of these hold: it is not forced, core is configured and
    /// in the tutorial, and the exact name is not whitelisted.
    /// </summary>
    private static void LogFlurryEvent(string eventName, Dictionary<string, object> eventParams, bool skipFilteringInTutorial)
	{
        if (!skipFilteringInTutorial && (core != null && core.isTutorial) && !reportedInTutorial.Contains(eventName))
            return;

        StringBuilder output = new StringBuilder(eventName);
        output.Append(": {");
        foreach (var p in eventParams)
        {
            // Every parameter value must be non-null, because ToString is called on it while
            // building this text.
            output.Append(string.Format(" {0}='{1}', ", p.Key, p.Value.ToString()));
        }
        output.Append(" }");

		// The original dictionary, with its untyped values, is what gets sent.
		CFlurry.LogEvent(eventName, eventParams);
	}
	
    /// <summary>
    /// The base name is checked against the whitelist here, and the suffixed name is checked again
    /// in LogFlurryEvent. For example, "HERO_PURCHASED" with "knight" sends "HERO_PURCHASED_knight"
    /// with no parameters.
    /// </summary>
    private static void LogFlurrySubEvent(string eventName, string eventPostFix)
    {
        if (core != null && core.isTutorial && !reportedInTutorial.Contains(eventName))
            return;
        
        LogFlurryEvent(eventName + "_" + eventPostFix, new Dictionary<string, object>());
    }
}
