/*
 * Holds the core game state and the lookup tables derived from reference data. Initialize builds
 * filtered views over one shared entity list and fills the caches in a fixed order. Then either
 * SetDefaultEntities for a fresh game or ConfigurationEntities for loaded entities supplies the
 * player, features, analytics and tutorial singletons. Pack and speed-up pricing read those
 * caches, and currency or tutorial changes mark the core save through app.saveFlags. Party level
 * is a sum of hero levels kept in an encrypted field and announced through events when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.RuntimeDataProtection;
using Zenmetor.Localization;

public class CoreContext
{
	/// <summary>
	/// Shutdown drops every subscriber to the party level event.
	/// </summary>
	public class Events
	{
		public Action<int, int> OnPartyLevelChanged;

		public Events()
		{}

		public void Shutdown()
		{
			OnPartyLevelChanged = null;
		}
	}

	public Events events = new Events();

	public IList<ProgressLevelRef> heroLevelRefs;
	public IList<ItemUpgradeRef> upgradeRefs;
	public IList<TierRef> tierRefs;
	public List<float> baseValues; // baseValues[i] - базовое значение свойства ActorProperty i

	public List<List<ItemRef>> lootItemRefs = new List<List<ItemRef>>(); // index - rarity, ItemRef sorted by level

	public EntityList entities;
	public EntityClassFilter<Hero> heroes;
	public EntityClassFilter<Hero> heroesInParty;
	public EntityClassFilter<Hero> heroesInReserve;

	/// <summary>
	/// Indexed [rarity][from][to - from - 1]; each entry sums the costs of upgrade steps from
	/// through to - 1.
	/// </summary>
	private List<List<List<CoreContext.UpgradePrice>>> _upgradePricesCache;

	public EntityClassFilter<Item> items;
	public EntityClassFilter<Item> itemsInIventory;
	public EntityClassFilter<Item> itemsPutOn;

	/// <summary>
	/// Entry i sums the finish-now prices for the training times of heroLevelRefs 1 through i, and
	/// entry 0 is 0. It is read with level - 1.
	/// </summary>
	private List<int> _generalSpeedUpTrainingCost;
	/// <summary>
	/// Sorted by descending seconds, so the first match in GetSpeedupRef is the largest threshold
	/// not above the time left.
	/// </summary>
	private List<SpeedupRef> _speedUpRefs;

	/// <summary>
	/// First speed-up with price 0, or null if there is none.
	/// </summary>
	private SpeedupRef _freeSpeedUp;

	private List<List<Dictionary<string, ItemRef>>> scaledItemRefs = new List<List<Dictionary<string, ItemRef>>>(); // rarity, level, dictionary typeId - ItemRef
	
	public PlayerData player;
	public Features features;
	public Tutorial tutorial;
	public AnalyticsData analytics;
	
	private MissionManager _missionManager;

	public App app;

	// В целях баланса были изменены способности на новое дерево, нужно извещать игрока
	public bool heroAbilitiesVersionDeprecated = false;

	public CoreContext(App app)
	{
		this.app = app;
		events = new Events();
	}

	/// <summary>
	/// Sorts item references by level and splits them into five rarity buckets. Loot items go to
	/// lootItemRefs, keeping level order, and the rest fill scaledItemRefs by rarity, level and
	/// typeId. Rarity values must lie in 0 to 4, or the bucket lookup throws.
	/// </summary>
	private void CachItemsConfData()
	{
		List<ItemRef> itemRefs = Reference.GetList<ItemRef>();

		for (int i = 0; i < 5; ++i)
		{
			lootItemRefs.Add(new List<ItemRef>());
			scaledItemRefs.Add(new List<Dictionary<string, ItemRef>>());
		}

		// List.Sort is not stable, so items of equal level may end up in any order.
		itemRefs.Sort(delegate(ItemRef x, ItemRef y)
						{
							if (x.level == y.level) return 0;
							return x.level < y.level ? -1 : 1;
						});

		itemRefs.ForEach(delegate (ItemRef r)
		{
			if (r.inLoot == 1) 
				lootItemRefs[(int)r.rarity].Add(r);
			else 
			{
				List<Dictionary<string, ItemRef>> list = scaledItemRefs[(int)r.rarity];
				// Grows the level list until index r.level exists; a level 3 item on an empty list
				// adds four dictionaries, for levels 0 to 3.
				while (r.level >= list.Count)
				{
					list.Add(new Dictionary<string, ItemRef>());
				}
				Dictionary<string, ItemRef> dict = list[r.level];
				ItemRef itemRefOld;
				// For a repeated typeId at the same rarity and level, the reference with the lower
				// main property value is kept. On a tie, the earlier one stays.
				if (dict.TryGetValue(r.typeId, out itemRefOld))
				{
					ActorProperty mainProperty;
					float value;
				
					itemRefOld.GetMainProperty(out mainProperty, out value);
					float value2;

					r.GetMainProperty(out mainProperty, out value2);

					if (value2 < value)
						dict[r.typeId] = r;
				}
				else dict[r.typeId] = r;
			}
					
		});
	}

	/// <summary>
	/// Order matters: heroLevelRefs must be sorted before CacheSpeedUp reads its count and timings.
	/// Likewise, upgradeRefs must be set before CacheUpgradePrices sums over them.
	/// CacheItemRefsMaxProperty runs last, after all other tables exist.
	/// </summary>
	private void CacheConfData()
	{
		List<ProgressLevelRef> progressLevelRefs = Reference.GetList<ProgressLevelRef>();
		progressLevelRefs.Sort(delegate(ProgressLevelRef x, ProgressLevelRef y)
		{
			if (x.number == y.number) return 0;
			return x.number < y.number ? -1 : 1;
		});
		heroLevelRefs = progressLevelRefs.AsReadOnly();



		CachItemsConfData();

		// One slot for each property index from 0 to 26. A slot stays NaN unless a limited
		// property in the combat configuration names that index, and the first match wins.
		baseValues = new List<float>(27);
		List<App.Configuration.Combat.LimitedProperty> limitedProperty = app.conf.combat.limitedProperties;
		for (int i = 0; i < 27; ++i)
		{
			baseValues.Add(float.NaN);
			for (int j = 0; j < limitedProperty.Count; ++j)
			{
				if (i == (int)limitedProperty[j].name)
				{
					baseValues[i] = limitedProperty[j].baseValue;
					break;
				}
			}
		}

		List<ItemUpgradeRef> upgradeRefList = Reference.GetList<ItemUpgradeRef>();
		upgradeRefList.Sort(delegate(ItemUpgradeRef x, ItemUpgradeRef y)
		{
			if (x.number == y.number) return 0;
			return x.number < y.number ? -1 : 1;
		});
		upgradeRefs = upgradeRefList.AsReadOnly();

		List<TierRef> tierRefList = Reference.GetList<TierRef>();
		tierRefList.Sort(delegate(TierRef x, TierRef y)
		{
			if (x.number == y.number) return 0;
			return x.number < y.number ? -1 : 1;
		});
		tierRefs = tierRefList.AsReadOnly();

		CacheUpgradePrices();
		CacheSpeedUp();
		CacheItemRefsMaxProperty();
	}

	/// <summary>
	/// For every non-common hero pack, looks up the scaled reference of each of its items at levels
	/// 1 through 6.
	/// </summary>
	private void CheckHeroPackScaledItems()
	{
		List<HeroPackRef> heroPackRefs = Reference.GetList<HeroPackRef>();
		heroPackRefs.ForEach(delegate (HeroPackRef heroPackRef)
		{
			if (heroPackRef.rarity != HeroPackRef.PackRarity.COMMON)
			{	
					heroPackRef.itemRefs.ForEach(delegate (ItemRef itemRef)
					{
						for (int level = 1; level < 7; level++)
						{
							ItemRef itemRef1 = GetScaledItemRef(itemRef, level); 
						}
					});
				 
			}
		});
	}

	/// <summary>
	/// Builds a new dictionary on every read, keyed by slot; if two heroes share a slot, the one
	/// enumerated later wins.
	/// </summary>
	public Dictionary<int, Hero> heroesInPartyDictionary
	{
		get
		{
			Dictionary<int, Hero> dictionary = new Dictionary<int, Hero>();
			foreach (Hero hero in heroesInParty)
			{
				dictionary[hero.slot] = hero;
			}
			return dictionary;
		}
	}

	/// <summary>
	/// Same pattern over all heroes, keyed by refId.
	/// </summary>
	public Dictionary<string, Hero> heroesRefIDs
	{
		get
		{
			Dictionary<string, Hero> dictionary = new Dictionary<string, Hero>();
			foreach (Hero hero in heroes)
			{
				dictionary[hero.refId] = hero;
			}
			return dictionary;
		}
	}

	/// <summary>
	/// 0 stands for not yet computed, so the getter recomputes the sum whenever the stored value is
	/// 0.
	/// </summary>
	public Encrypted<int> _partyLevel = 0;

	public int partyLevel
	{
		get
		{
			if (_partyLevel == 0)
			{
				_partyLevel = GetPartyLevel(heroes.Get(), 0);
			}
			return _partyLevel;
		}
		private set
		{
		}
	}

	/// <summary>
	/// Always recomputes and always refreshes the top bar, but raises OnPartyLevelChanged with the
	/// old and new values only when they differ.
	/// </summary>
	public void RecalculatePartyLevel()
	{
		int prevLevel = _partyLevel;
		_partyLevel = GetPartyLevel(heroes.Get(), 0);

		if (prevLevel != _partyLevel)
		{
			LangUtils.InvokeEvent<int, int>(events.OnPartyLevelChanged, prevLevel, _partyLevel);
		}

		app.uiCtx.UpdateTopBar();
	}

	/// <summary>
	/// Adds every hero's level to startSumm; heroes at levels 3 and 5 with startSumm 4 give 12.
	/// </summary>
	private static int GetPartyLevel(List<Hero> heroes, int startSumm)
	{
		int levelSumm = startSumm;
		heroes.ForEach(delegate(Hero h) { levelSumm += h.level; });
		return levelSumm;
	}

	/// <summary>
	/// Sum over all heroes plus the given hero's level.
	/// </summary>
	public int GetPartyLevelWithExtraHero(Hero hero)
	{
		return GetPartyLevel(heroes.Get(), hero.level);
	}

	/// <summary>
	/// Common packs use their own level. Uncommon packs take the highest of the pack level and each
	/// hero's level halved by integer division, so pack level 3 with heroes at 7 and 10 gives 5.
	/// Rare packs take the highest of the pack level and the hero levels. Any other rarity yields
	/// 0.
	/// </summary>
	public int GetLevelForPack(HeroPackRef heroPackRef)
	{
		switch (heroPackRef.rarity)
		{
			case HeroPackRef.PackRarity.COMMON:
				return heroPackRef.level;
			case HeroPackRef.PackRarity.UNCOMMON:
				int levelResult = heroPackRef.level;
				foreach (Hero hero in heroes)
				{
					int heroLevelDivided = hero.level/2;
					if (heroLevelDivided > levelResult)
					{
						levelResult = heroLevelDivided;
					}
				}
				return levelResult;
			case HeroPackRef.PackRarity.RARE:
				int levelResultRare = heroPackRef.level;
				foreach (Hero hero in heroes)
				{
					if (hero.level > levelResultRare)
					{
						levelResultRare = hero.level;
					}
				}
				return levelResultRare;
		}
		return 0;
	}

	/// <summary>
	/// Items priced in soft currency are converted to hard by dividing by the shop multiplier and
	/// rounding up; other items return their price unchanged.
	/// </summary>
	private int GetItemHardCost(ItemRef itemRef)
	{
		int price = itemRef.price;
		bool fromSoftCurrency = "soft" == itemRef.currency;
		if (fromSoftCurrency)
		{
			return Mathf.CeilToInt(price / app.conf.shopConfig.hardToSoftMultiplyer);
		}
		return price;
	}

	/// <summary>
	/// Non-common packs cost extra: the hard cost of each item scaled to the unlocked item level,
	/// plus the cumulative training speed-up cost for the pack level. That sum is multiplied by the
	/// coefficient and rounded up, so items worth 20, a training cost of 30 and a coefficient of
	/// 0.5 give 25. level must run from 1 to the number of hero level refs.
	/// </summary>
	private int GetExtraPriceForPack(HeroPackRef heroPackRef, int level, float extraPriceCoef)
	{
		if (heroPackRef.rarity == HeroPackRef.PackRarity.COMMON)
		{
			return 0;
		}
		int itemsCost = 0;
		heroPackRef.itemRefs.ForEach(delegate (ItemRef itemRef) 
			{ 
				ItemRef itemRef1 = GetScaledItemRef(itemRef, app.uiCtx.itemUnlockedLevel);
				if (itemRef1 != null)
					itemsCost += GetItemHardCost(itemRef1);
			});
		return Mathf.CeilToInt(extraPriceCoef *(itemsCost + _generalSpeedUpTrainingCost[level - 1]));
	}

	public int GetPriceForPack(HeroPackShopItem shoptItem, HeroPackRef heroPackRef)
	{
		int level = GetLevelForPack(heroPackRef);
		return shoptItem.price + GetExtraPriceForPack(heroPackRef, level, shoptItem.extraPriceCoef);
	}

	/// <summary>
	/// Returns the input when it already has the requested level, or when no non-loot reference of
	/// the same rarity, level and typeId was cached.
	/// </summary>
	public ItemRef GetScaledItemRef(ItemRef itemRef, int scaledLevel)
	{		
		if (itemRef.level == scaledLevel) return itemRef;
		List<Dictionary<string, ItemRef>> rarityList = scaledItemRefs[(int)itemRef.rarity];
		ItemRef scaledItem;
		if (scaledLevel < rarityList.Count && rarityList[scaledLevel].TryGetValue(itemRef.typeId, out scaledItem)) return scaledItem;
		
		return itemRef;
	}

	/// <summary>
	/// A tutorial object exists only until RemoveTutorial runs; the setter ignores its value.
	/// </summary>
	public bool isTutorial
	{
		get { return (null != tutorial); }
		set {}
	}
	
	public bool isTutorialIntro
	{
		get { return (null != tutorial && Tutorial.Stage.STAGE_1_DUNGEON == tutorial.stage); }
		set {}
	}

    public MissionManager missionManager
	{
		get { return _missionManager; }
		private set { _missionManager = value; }
	}

	/// <summary>
	/// Stores on each item reference its main property value at upgrade level 10, as computed by
	/// ActorConfCalculator with this context.
	/// </summary>
	private void CacheItemRefsMaxProperty()
	{
		List<ItemRef> itemRefs = Reference.GetList<ItemRef>();

		foreach (ItemRef itemRef in itemRefs)
		{
			ActorProperty ap;
			float mainPropertyValue;
			ActorConfCalculator.GetUpgradedMainPropertyValue(itemRef, 
												10, // хардкод максимального уровня предмета!
												out ap, out mainPropertyValue, this);
			itemRef.maxMainProperty = mainPropertyValue;
		}
	}

	/// <summary>
	/// Precomputes every from/to upgrade range per rarity and, thanks to the null guard, runs only
	/// once. With three upgrade refs, the list for from 0 holds the sums of step 0, steps 0 to 1
	/// and steps 0 to 2, while the list for from 2 holds step 2 alone.
	/// </summary>
	private void CacheUpgradePrices()
	{
		if (_upgradePricesCache != null) return;
		_upgradePricesCache = new List<List<List<UpgradePrice>>>();

		for (int rarity = 0; rarity < 5; rarity++) // ItemRarity.FOR_QUEST is skiped!
		{
			_upgradePricesCache.Insert(rarity, new List<List<UpgradePrice>>());
			// Reads upgradeRefs through app.coreCtx, so that reference must already point at a
			// context whose upgradeRefs are filled.
			for (int upgradeNumberFrom = 0; upgradeNumberFrom < app.coreCtx.upgradeRefs.Count; upgradeNumberFrom++)
			{
				_upgradePricesCache[rarity].Insert(upgradeNumberFrom, new List<UpgradePrice>());
				for (int upgradeNumberTo = upgradeNumberFrom + 1; upgradeNumberTo <= app.coreCtx.upgradeRefs.Count; upgradeNumberTo++)
				{
					UpgradePrice upgradePrice = new UpgradePrice();
					for (int upgradeNumberCur = upgradeNumberFrom; upgradeNumberCur < upgradeNumberTo; upgradeNumberCur++)
					{
						ItemUpgradeRef itemUpgradeRef = app.coreCtx.upgradeRefs[upgradeNumberCur];
						upgradePrice.sumSoftPrice += itemUpgradeRef.softPrices[rarity];

						foreach (PlayerData.Currency currency in itemUpgradeRef.currencies[rarity])
						{
							upgradePrice.AddCurrency(currency);
						}
					}

					_upgradePricesCache[rarity][upgradeNumberFrom].Add(upgradePrice);
				}
			}
		}
	}

	/// <summary>
	/// Summed cost of a range of item upgrades: a soft total plus an amount for each currency.
	/// </summary>
	public class UpgradePrice
	{
		public Dictionary<CurrencyRef, int> currencies = new Dictionary<CurrencyRef, int>();
		public int sumSoftPrice;

		/// <summary>
		/// Adds to an existing amount, or starts a new entry for a currency not seen before.
		/// </summary>
		public void AddCurrency(CurrencyRef currencyRef, int increaser)
		{
			if (currencies.ContainsKey(currencyRef))
			{
				currencies[currencyRef] += increaser;
			}
			else
			{
				currencies[currencyRef] = increaser;
			}
		}

		public void AddCurrency(PlayerData.Currency currency)
		{
			AddCurrency(currency.GetReference(), (int)currency.amount);	
		}

		public int CurrencyAmount(CurrencyRef currencyRef)
		{
			if (currencies.ContainsKey(currencyRef)) return currencies[currencyRef];
			else return 0;
		}

		public override string ToString()
		{
			string result = "soft: " + sumSoftPrice + ". ";
			foreach (KeyValuePair<CurrencyRef, int> pair in currencies)
			{
				result += pair.Key.name + ": " + pair.Value + ". ";
			}
			return result;
		}

		/// <summary>
		/// When b holds no currencies, a &gt; b is true and a &lt; b is false; the soft totals are
		/// never compared.
		/// </summary>
		public static bool operator >(CoreContext.UpgradePrice a, CoreContext.UpgradePrice b)
		{ //are enough a currencies to buy b
			bool res = true;
			foreach (var pair in b.currencies)
			{
				if (pair.Value > a.CurrencyAmount(pair.Key)) res = false;
			}
			return res;
		}

		public static bool operator <(CoreContext.UpgradePrice a, CoreContext.UpgradePrice b)
		{ //not enough b currencies to buy a
			bool res = false;
			foreach (var pair in b.currencies)
			{
				if (pair.Value > a.CurrencyAmount(pair.Key)) res = true;
			}
			return res;
		}
	}

	/// <summary>
	/// upgradeTo must exceed upgradeFrom. Going from 1 to 3 reads entry 1 of the from-1 list, which
	/// is the sum of steps 1 and 2.
	/// </summary>
	public UpgradePrice GetUpgradePrice(int upgradeFrom, int upgradeTo, ItemRarity rarity)
	{
		return _upgradePricesCache[(int)rarity][upgradeFrom][upgradeTo - (upgradeFrom + 1)];
	}

	/// <summary>
	/// Must run before either entity setup method. Entity filters are built before CacheConfData,
	/// and analytics is configured last.
	/// </summary>
	public void Initialize()
	{
		entities = new EntityList();
		heroes = new EntityClassFilter<Hero>(entities);
		heroesInParty = new EntityClassFilter<Hero>(entities, (h => h.slot < 0));
		heroesInReserve = new EntityClassFilter<Hero>(entities, (h => 0 <= h.slot));
		itemsInIventory = new EntityClassFilter<Item>(entities, (i => i.slot == ItemSlot.INVENTORY));
		itemsPutOn = new EntityClassFilter<Item>(entities, (i => i.slot != ItemSlot.INVENTORY));
		items = new EntityClassFilter<Item>(entities);

		CacheConfData();
		_missionManager = new MissionManager();
		
		GameAnalytics.Configure(this);
	}

	public void Shutdown()
	{
		GameAnalytics.Finish();

		UnsetPlayer();

		events.Shutdown();
	}

	/// <summary>
	/// Clears all entities and rebuilds a fresh game. The defaultCore configurations must include
	/// the player. New features, analytics and tutorial objects are added, and features get every
	/// version marked as set by default. Every hero then has its skills reset and its default items
	/// added.
	/// </summary>
	public void SetDefaultEntities()
	{
		entities.Clear();
		
		List<EntityConfiguration> configurationList;
		Factory.LoadEntityConfigurationList(out configurationList, "defaultCore");
		foreach (EntityConfiguration configuration in configurationList)
		{
			entities.Add(Factory.CreateEntityByConfiguration(configuration));
		}

		SetPlayer(entities.Get<PlayerData>());

		features = new Features();
		SetFeatures(features);
		entities.Add(features);
		app.conf.features.versions.ForEach(delegate (Features.FeatureVersionConf v)
		{
			if (v.setByDefault) features.SetFeatureVersion(v);
		});

		analytics = new AnalyticsData();
		entities.Add(analytics);

		tutorial = new Tutorial();
		tutorial.Configure(app.conf.tutorial);
		entities.Add(tutorial);
		
		foreach (Hero hero in heroes)
		{
			hero.ResetSkills();
			Hero.AddDefaulItems(hero.refId, this);
		}		
	}

	/// <summary>
	/// Does nothing once the tutorial is gone, so completion is saved and reported a single time.
	/// </summary>
	public void RemoveTutorial()
	{
		if (isTutorial)
		{
			entities.Remove(tutorial);
			tutorial = null;
			app.saveFlags.Set(SaveManager.SaveType.Core);
			app.socialHandler.ReportTutorialFinished(false);
            GameAnalytics.Log_TUTORIAL_COMPLETED();
            PlayHavenHandler.SetTutorialFinishedInThisSession();
		}
	}

	/// <summary>
	/// A hard currency change only marks the core data for saving, as the soft handler below does.
	/// </summary>
	public void Handle_HardChanged(int oldValue, int newValue)
	{
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}

	public void Handle_SoftChanged(int oldValue, int newValue)
	{
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}

	private void SetPlayer(PlayerData player_)
	{
		player = player_;
		player.OnHardChanged += new Action<int, int>(Handle_HardChanged);
		player.OnSoftChanged += new Action<int, int>(Handle_SoftChanged);
	}

	/// <summary>
	/// Removing a freshly created delegate works because delegates with the same target and method
	/// compare equal.
	/// </summary>
	private void UnsetPlayer()
	{
		if (player != null)
		{
			player.OnHardChanged -= new Action<int, int>(Handle_HardChanged);
			player.OnSoftChanged -= new Action<int, int>(Handle_SoftChanged);
		}
	}

	private void SetFeatures(Features features_)
	{
		features = features_;
	}

	/// <summary>
	/// Creates a features object if one is missing. If the abilitiesTree version is deprecated, it
	/// resets every hero's skills, records the current version and leaves
	/// heroAbilitiesVersionDeprecated set.
	/// </summary>
	public void CheckFeatureVersions()
	{
		if (features == null)
		{
			features = new Features();
			entities.Add(features);
			app.saveFlags.Set(SaveManager.SaveType.Core);
		}

		heroAbilitiesVersionDeprecated = features.IsVersionDeprecated("abilitiesTree", app.conf.features.versions);

		if (heroAbilitiesVersionDeprecated)
		{
			foreach (Hero hero in heroes)
			{
				hero.ResetSkills();
			}

			features.SetFeatureVersionByName("abilitiesTree", app.conf.features.versions);
			app.saveFlags.Set(SaveManager.SaveType.Core);
		}
	}

	/// <summary>
	/// Adds one notification for each hero still training, timed to fire when its training time
	/// runs out.
	/// </summary>
	public void AddHeroNotifications(List<GameNotifications.LocalNotification> notifications)
	{
		string alertBody = Strings.GetString("IDS_LN_HERO_TRAINING_COMPLETED");
		heroes.Get().ForEach(delegate(Hero h)
			{
				HeroTrainingState heroTrainingState = new HeroTrainingState(h, app);
				heroTrainingState.Update();
				if (heroTrainingState.GetState() == HeroTrainingState.State.TRAINING)
					notifications.Add(new GameNotifications.LocalNotification(heroTrainingState.timeLeft, 
						                                                    string.Format(alertBody, h.GetReference().name), 
						                                                    LocalNotificationType.HERO
						));
			});
	}

	/// <summary>
	/// Adds loaded entities: heroes only if their class reference exists, and items always. Each
	/// singleton type is accepted only while its field is still null, so later duplicates are
	/// dropped. Loaded analytics rebuild their attempt dictionary, feature versions are checked
	/// afterwards, and the result is always true.
	/// </summary>
	public bool ConfigurationEntities(List<Entity> entities_)
	{
		entities_.ForEach(delegate(Entity e)
			{
				Hero hero = e as Hero;
				Item item = e as Item;
				PlayerData player_ = e as PlayerData;
				Tutorial tutorial_ = e as Tutorial;
				AnalyticsData analytics_ = e as AnalyticsData;
				Features features_ = e as Features;
				
				if (hero != null && Reference.Find<ClassHeroRef>(hero.refId) != null) entities.Add(hero);
				if (item != null) entities.Add(item);

				//player is singleton
				if (player_ != null && null == player)
				{
					entities.Add(player_);
					SetPlayer(player_);
				}

				//tutorial is singleton
				if (tutorial_ != null && null == tutorial)
				{
					entities.Add(tutorial_);
					tutorial = tutorial_;
					tutorial.BindConfiguration(app.conf.tutorial);
				}

				//analytics is singleton
				if (analytics_ != null && analytics == null)
				{
					entities.Add(analytics_);
					analytics = analytics_;
					analytics_.HandleDeserialization();
				}
				
				if (features_ != null && features == null)
				{
					entities.Add(features_);
					SetFeatures(features_);
				}
			}
		);

		CheckFeatureVersions();
		return true;
	}

	/// <summary>
	/// Moves on to the next mission index in the rate-me list.
	/// </summary>
	public void RateMeRemind() // Remind me later
	{
		GameAnalytics.LogFlurry_RATE_ME_DENIED();
		player.rateMeMissionNumber++;
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}

	/// <summary>
	/// Setting the index to the list length makes OpenRateMeDlg return false from then on.
	/// </summary>
	public void RateMeStop() //Stop asking me
	{
		GameAnalytics.LogFlurry_RATE_ME_CANCEL();
		player.rateMeMissionNumber = app.conf.player.rateMeMissionIds.Count;
		app.saveFlags.Set(SaveManager.SaveType.Core);
	}

	/// <summary>
	/// Awards 5 hard currency when the build property check passes; further prompts stop in every
	/// case.
	/// </summary>
	public void RateMe()
	{
		GameAnalytics.LogFlurry_RATE_ME_TAP();
		Application.OpenURL(AJavaTools.Internet.GetGameURL());
		if (AJavaTools.Properties.IsBuildGoogle())
		{
			App.Instance().coreCtx.player.hard += 5;
			AJavaTools.UI.ShowToast("5 Zenmetor Credits have been awarded !!!");
		}
		RateMeStop();
	}
    
    /// <summary>
    /// Offers the dialog only when the mission at the current rate-me index exists and is
    /// completed.
    /// </summary>
    public bool OpenRateMeDlg()
    {
        if (player.rateMeMissionNumber < app.conf.player.rateMeMissionIds.Count)
        {
            Mission rateMeMission = missionManager.GetMissionById(app.conf.player.rateMeMissionIds[player.rateMeMissionNumber]);
            return (null != rateMeMission && rateMeMission.isCompleted);
        }
        return false;
    }

	public SpeedupRef GetFreeSpeedup()
	{
		return _freeSpeedUp;
	}

	public SpeedupRef GetSpeedupRef(TimeSpan time)
	{
		return GetSpeedupRef((float)time.TotalSeconds);
	}

	/// <summary>
	/// Returns the first priced ref whose threshold is at most the time left; with thresholds of
	/// 3600, 600 and 60 seconds, 900 seconds picks 600. Returns null when the time is below every
	/// priced threshold.
	/// </summary>
	private SpeedupRef GetSpeedupRef(float seconds)
	{
		foreach (SpeedupRef speedupRef in _speedUpRefs)
		{
			if (seconds >= speedupRef.seconds &&
				speedupRef.price != 0)
			{
				return speedupRef;
			}
		}
		return null;
	}

	public int CalculateFinishNowPrice(TimeSpan timeLeft)
	{
		return CalculateFinishNowPrice((float)timeLeft.TotalSeconds);
	}

	/// <summary>
	/// Falls back to a price of 1 when no priced speed-up applies.
	/// </summary>
	public int CalculateFinishNowPrice(float seconds)
	{
		SpeedupRef speedupRef = GetSpeedupRef(seconds);
		if (speedupRef == null)
		{
			return 1;
		}
		return speedupRef.price;
	}

	private void CacheSpeedUp()
	{
		_speedUpRefs = Reference.GetList<SpeedupRef>();
		// b - a sorts by descending seconds.
		_speedUpRefs.Sort(
			delegate(SpeedupRef a, SpeedupRef b)
			{
				return b.seconds - a.seconds;
			});
		_freeSpeedUp = _speedUpRefs.Find(delegate (SpeedupRef a)
			{
				return a.price == 0;
			});

		// Cumulative training cost: if the second and third level refs' times price at 10 and 25,
		// the list becomes 0, 10, 35.
		_generalSpeedUpTrainingCost = new List<int>(heroLevelRefs.Count);
		int cost = 0;
		_generalSpeedUpTrainingCost.Add(cost);
		for (int i = 1; i < heroLevelRefs.Count; i++)
		{
			int costLeft = CalculateFinishNowPrice((float)heroLevelRefs[i].timeSec);
			int totalCost = cost + costLeft;
			cost = totalCost;
			_generalSpeedUpTrainingCost.Add(totalCost);
		}
	}
}
