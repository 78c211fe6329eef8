/*
 * Works out a hero's combat stats, tracks hero training, records per-player feature versions and
 * handles hero slots, equipment and experience. HeroState starts from the hero's class reference
 * at a level derived from party level, then applies equipped items and passive abilities. Items
 * reach it from CoreContext.itemsPutOn, matched on ownerId equal to the hero's refId. Training
 * follows a fixed order: AddXp sets NEED when the threshold is reached, StartTraining registers a
 * global timer and sets UNDER, HeroTrainingState polls that timer by the same id, and LevelUp
 * resets to UNDEF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Zenmetor.RuntimeDataProtection;
using UnityEngine;
using System.Collections;

public class HeroState
{
	public HeroState(Hero hero, List<Item> items, int partyLevel, CoreContext core)
	{
		Init(hero, items, partyLevel, core);
	}

	/// <summary>
	/// Picks the hero's items by comparing ownerId with hero.refId, so a hero's refId also serves
	/// as its owner id.
	/// </summary>
	public HeroState(Hero hero, CoreContext core)
	{
		List<Item> itemsPerHero = core.itemsPutOn.Where((i) => { return i.ownerId == hero.refId; }).ToList();
		Init(hero, itemsPerHero, core.partyLevel, core);
	}

	/// <summary>
	/// One buffer is shared by every HeroState, so each Init prepares it again before summing its
	/// own modifications into it.
	/// </summary>
	static List<List<float>> _accumulateValues = null;


	/// <summary>
	/// Items whose reference cannot be found add nothing. Each found item adds its base values to
	/// conf and its effect modifications, tagged with the item's slot, to the list.
	/// </summary>
	void InitConfByItems(List<Item> items, MutableActorConf conf, List<ActorModification> modifications, CoreContext core)
	{
		foreach (Item item in items)
		{
			ItemRef itemRef = Reference.Find<ItemRef>(item.refId);
			if(itemRef != null)
			{
				ActorConfCalculator.InitConfByItem(itemRef, item, conf, core);
				ActorItemEffectProfile effectProfile = item.GetItemEffect();
				if (effectProfile != null)
				{
					effectProfile.GetModifications(modifications, item.slot);
				}
			}
		}
	}

	/// <summary>
	/// Only abilities whose reference exists and is marked passive add anything; their passiveBuff
	/// modifications are appended unchanged.
	/// </summary>
	void InitConfByPassiveAbilities(List<string> abilities, List<ActorModification> modifications)
	{
		foreach (string abilityRefId in abilities)
		{
			AbilityHeroRef abilityRef = Reference.Find<AbilityHeroRef>(abilityRefId);
			if(abilityRef != null && abilityRef.passive)
			{
				ActorAbilityProfile profile = ActorAbilityProfile.CreateInstance(abilityRef);
				if (profile.passiveBuff != null)
				{
					profile.passiveBuff.ForEach(m =>
					{
						modifications.Add(m);
					});
				}
			}
		}
	}

	void Init(Hero hero, List<Item> items, int partyLevel, CoreContext core)
	{
		ClassHeroRef heroRef = Reference.Get<ClassHeroRef>(hero.refId);
		
		MutableActorConf conf;
		// Integer division sets the stat level: with partyLevel 7 and levelUpHeroStatesEachLevel 3
		// the level is 1 + 2 = 3. A divisor of zero throws DivideByZeroException.
		ActorConfCalculator.InitHeroConfByReference(heroRef, 1 + partyLevel / core.app.conf.player.levelUpHeroStatesEachLevel, out conf);
		
		List<ActorModification> modifications = new List<ActorModification>();
		InitConfByItems(items, conf, modifications, core);
		InitConfByPassiveAbilities(hero.abilities_v2, modifications);
		ActorConfCalculator.PrepareAccumulateValues(ref _accumulateValues);
		ActorConfCalculator.AccumulateValues(_accumulateValues, modifications);
		
		// All five damage-related properties must be applied to conf before GetHeroStateDamage
		// reads it.
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.OFF_HAND_POWER, _accumulateValues, conf);
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAGIC_DAMAGE, _accumulateValues, conf);
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAGIC_DAMAGE_OFF_HAND, _accumulateValues, conf);
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.DAMAGE, _accumulateValues, conf);
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.DAMAGE_OFF_HAND, _accumulateValues, conf);
		this.damage = ActorConfCalculator.GetHeroStateDamage(heroRef, conf);
		this.damageType = heroRef.damageType;
		
		// Both defence properties are applied, but only conf.defence is exposed.
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.DEFENCE, _accumulateValues, conf);
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAGIC_DEFENCE, _accumulateValues, conf);
		this.defence = conf.defence;
		
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.MAXHP, _accumulateValues, conf);
		this.hp = conf.maxHP;
		
		ActorConfCalculator.CalculateActorPropertyLimited(ActorProperty.SOFTRATE, _accumulateValues, conf);
		this.softRate = conf.softRate;
	}

	/// <summary>
	/// These values are set only in Init and do not change after construction.
	/// </summary>
	public float hp { get; private set; }
	public float damage { get; private set; }
	public float defence { get; private set; }
	public float softRate { get; private set; }
	public DamageType damageType { get; private set; }
}

/// <summary>
/// Combines the hero's training flag with the state of its global timer. GetState reads flags
/// cached by the last Update, so Update has to be called to refresh them.
/// </summary>
public class HeroTrainingState
{
	public enum State
	{
		NEED_TRAINING,
		TRAINING,
		TRAINING_COMPLETE,
		UNAVAILABLE,
		UNDEFINED,
	}

	public TimeSpan timeLeft { get; private set; }

	/// <summary>
	/// UNDEF and NEED map directly. Any other value, such as UNDER, falls back on the cached flags,
	/// where completion wins over unavailability; before the first Update this returns TRAINING.
	/// </summary>
	public State GetState()
	{
		switch(_hero.training)
		{
		case Hero.TrainingState.UNDEF:
			return State.UNDEFINED;
		case Hero.TrainingState.NEED:
			return State.NEED_TRAINING;
		default:
			if(_trainingComplete)
			{
				return State.TRAINING_COMPLETE;
			}
			if(_timerPresentButUnavailable)
			{
				return State.UNAVAILABLE;
			}
			return State.TRAINING;
		}
	}

	public HeroTrainingState(Hero hero, App app)
	{
		_hero = hero;
		_app = app;
		// The timer id is captured once, so a later change to the hero's refId is not followed.
		_timerId = _hero.trainingTimerId;
	}

	/// <summary>
	/// Completion is latched: once seen, polling stops. The unavailable flag is cleared on each
	/// poll and set again only when the timer reports PresentButUnavailable.
	/// </summary>
	public void Update()
	{
		if(_trainingComplete)
		{
			return;
		}

		_timerPresentButUnavailable = false;
		bool completed = false;
		// The completed flag and timeLeft are used only when the timer is Present; any other state
		// leaves timeLeft at its previous value.
		TimerState timerState = _app.globalTimers.CheckTimer(_timerId, out completed);
		if(timerState == TimerState.Present)
		{
			timeLeft = _app.globalTimers.TimeLeft(_timerId);
			_trainingComplete = completed;
		}
		else if(timerState == TimerState.PresentButUnavailable)
		{
			_timerPresentButUnavailable = true;
		}
	}

	private App _app;
	private Hero _hero;
	private bool _trainingComplete = false;
	private bool _timerPresentButUnavailable = false;

	private string _timerId;
}

public class Features : Entity
{
	public Features()
	{ 
	}

	public List<FeatureVersion> featureVersions = new List<FeatureVersion>();
	
	/// <summary>
	/// Does nothing when the config has no entry with this name; otherwise it updates or creates
	/// the player's entry. Find returns the first match, so later duplicates are ignored.
	/// </summary>
	public void SetFeatureVersionByName(string name, List<FeatureVersionConf> featureVersionsConf)
	{
		FeatureVersionConf featureVersionConf = featureVersionsConf.Find(fv => fv.name == name);
		if(featureVersionConf != null)
		{
			FeatureVersion featureVersion = featureVersions.Find(fv => fv.name == name);
			if(featureVersion == null)
			{
				featureVersions.Add(featureVersion = new FeatureVersion());
			}
			featureVersion.name = name;
			featureVersion.version = featureVersionConf.version;
		}
	}

	/// <summary>
	/// Updates the entry with the same name, or adds one if none exists.
	/// </summary>
	public void SetFeatureVersion(FeatureVersion versionConf)
	{
		FeatureVersion featureVersion = featureVersions.Find(fv => fv.name == versionConf.name);
		if(featureVersion == null)
		{
			featureVersions.Add(featureVersion = new FeatureVersion());
		}
		featureVersion.name = versionConf.name;
		featureVersion.version = versionConf.version;
	}

	public int GetVersionByName(string name)
	{
		return GetVersionByName(name, featureVersions);
	}

	/// <summary>
	/// A missing entry counts as version 0 on either side. Player 1 against config 2 gives true, a
	/// player with no entry against config 1 gives true, and no entry on either side gives 0 &lt;
	/// 0, which is false.
	/// </summary>
	public bool IsVersionDeprecated(string name, List<FeatureVersionConf> featureVersionsConf)
	{
		var playerFeatureVersion = GetVersionByName(name);
		var currentFeatureVersion = GetVersionByName(name, featureVersionsConf);

		return playerFeatureVersion < currentFeatureVersion;
	}

	public static int GetVersionByName(string name, List<FeatureVersion> featureVersions)
	{
		FeatureVersion featureVersion = featureVersions.Find(fv => fv.name == name);
		return featureVersion == null ? 0 : featureVersion.version;
	}

	/// <summary>
	/// Needs its own overload because List&lt;T&gt; is not covariant, so a
	/// List&lt;FeatureVersionConf&gt; cannot be passed as a List&lt;FeatureVersion&gt;.
	/// </summary>
	public static int GetVersionByName(string name, List<FeatureVersionConf> featureVersions)
	{
		FeatureVersionConf featureVersion = featureVersions.Find(fv => fv.name == name);
		return featureVersion == null ? 0 : featureVersion.version;
	}

	[Serializable]
	public class FeatureVersion
	{
		public string name;
		public int version; 
	}

	[Serializable]
	public class FeatureVersionConf : FeatureVersion
	{
		public bool setByDefault;
	}

	[Serializable]
	[XmlType("Features.Configuration")]
	public class Configuration : EntityConfiguration
	{
	}
}

public class Hero : Entity
{
	[Serializable]
	[XmlType("Hero.Configuration")]
	public class Configuration : EntityConfiguration
	{
		public string refId;
		public int slot;
		public int level;
		public int deltaXp;
	}

	/// <summary>
	/// Picks the lowest positive number that is not in the shared busy set; with busy {1, 2, 4} it
	/// picks 3. Because _slot starts at 0, this first assignment always goes through the setter and
	/// registers the slot.
	/// </summary>
	public Hero()
	{
		bool isEmptySlot = false;

		int freetSlotId = 0;
		while(!isEmptySlot)
		{
			++freetSlotId;
			isEmptySlot = !_busySlotsProxy.Contains(freetSlotId);
		}
		slot = freetSlotId;
	}

	public string refId;
	private int _slot;
	public Encrypted<int> spentSkillPoints;

	/// <summary>
	/// Acts only when the value changes: it raises StateChanged and adds the new slot to the shared
	/// busy set, so heroes constructed later skip it.
	/// </summary>
	public int slot
	{
		get
		{
			return _slot;
		}
		set
		{
			if(value != _slot)
			{
				_slot = value;
				StateChanged();
				_busySlotsProxy.Add(_slot);
			}
		}
	}

	private Encrypted<int> _level = 1;

	public int level
	{
		get 
		{ 
			return _level;
		}
		set 
		{
			_level = value;
		}
	}

	public Encrypted<int> bonusSkillPoints = 0;
	public Encrypted<int> deltaXp = 0;

	public List<string> abilities = new List<string>();
	public List<string> abilities_v2 = new List<string>();

	private bool _referenceValid = true;
	private ClassHeroRef _reference;

	#region Training

	public TrainingState training;
	
	public enum TrainingState
	{
		UNDEF = 0,
		NEED = 1,
		UNDER = 2,
	}

	#endregion

	/// <summary>
	/// Static, so busy slots are shared by all Hero instances; it is created lazily through
	/// _busySlotsProxy.
	/// </summary>
	private static HashSet<int> _busySlots = null;

	#region Adapter

	public ClassHeroRef GetReference()
	{
		return Reference.GetReferenceById<ClassHeroRef>(refId, ref _reference, ref _referenceValid);
	}

	/// <summary>
	/// The new Hero() call reserves a fresh slot first. _slot is then written directly, which skips
	/// StateChanged and the busy set. abilities, bonusSkillPoints and training are not copied.
	/// </summary>
	public Hero Clone()
	{
		Hero hero = new Hero();
		hero.refId = refId;
		hero._slot = _slot;
		hero._level = _level;
		hero.spentSkillPoints = spentSkillPoints;
		hero.deltaXp = deltaXp;

		return hero;
	}

	public Configuration GetCfg()
	{
		return this.cfg as Configuration;
	}

	/// <summary>
	/// Slot is assigned through the property, so the configured slot is registered as busy and
	/// raises StateChanged if it differs from the one chosen by the constructor.
	/// </summary>
	public override void Configure (EntityConfiguration cfg)
	{
		base.Configure (cfg);

		Configuration heroCfg = this.GetCfg();

		refId = heroCfg.refId;
		slot = heroCfg.slot;
		level = heroCfg.level;
		deltaXp = heroCfg.deltaXp;
	}

	HashSet<int> _busySlotsProxy
	{
		get
		{
			return _busySlots ?? ( _busySlots = new HashSet<int>() );
		}
		set
		{
			_busySlots = value;
		}
	}

	/// <summary>
	/// Clears only the abilities list before the skill tree reset; abilities_v2 is not touched
	/// here.
	/// </summary>
	public void ResetSkills()
	{
		if(abilities != null)
		{
			abilities.Clear();
		}

		SkillsTreeCalculator skillsTreeCalculator = new SkillsTreeCalculator(this);
		skillsTreeCalculator.Reset();
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException if two items of the same owner share a slot.
	/// </summary>
	public static Dictionary<ItemSlot, Item> EquipedItems(string ownerId, CoreContext ctx)
	{
		Dictionary<ItemSlot, Item> items = new Dictionary<ItemSlot, Item>();

		foreach (Item item in ctx.itemsPutOn)
		{
			if (item.ownerId == ownerId)
			{
				items.Add(item.slot, item);
			}
		}

		return items;
	}
	
	public Dictionary<ItemSlot, Item> EquipedItems(CoreContext ctx)
	{
		return EquipedItems( refId, ctx );
	}

	public bool CanEquipItem(ItemRef itemRef)
	{
		if (itemRef == null)
		{
			return false;
		}
		
		ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(this.refId);

		return (itemRef.typeRef.firstSlotUsers.Contains(heroRef) || itemRef.typeRef.secondSlotUsers.Contains(heroRef));
	}

	/// <summary>
	/// Only previews the placement and changes nothing. The first slot is preferred. If it is taken
	/// and the hero may use an empty second slot, the second slot is returned; otherwise the first
	/// is returned for replacement. Heroes allowed only in the second slot always get it, and
	/// heroes allowed in neither get INVENTORY.
	/// </summary>
	public ItemSlot WhereEquip(ItemRef itemRef, CoreContext ctx)
	{
		ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(this.refId);
		Dictionary<ItemSlot, Item> equipedItems = this.EquipedItems(ctx); 

		if (itemRef.typeRef.firstSlotUsers.Contains(heroRef) || itemRef.typeRef.secondSlotUsers.Contains(heroRef))
		{
			
			if(itemRef.typeRef.firstSlotUsers.Contains(heroRef))
			{
				if(equipedItems.ContainsKey(itemRef.typeRef.firstSlot))
				{
					if(itemRef.typeRef.secondSlotUsers.Contains(heroRef) && (!equipedItems.ContainsKey(itemRef.typeRef.secondSlot)) )
					{
						return itemRef.typeRef.secondSlot;
					}
					else
					{
						return itemRef.typeRef.firstSlot;
					}
				}
				else
				{
					return itemRef.typeRef.firstSlot;
				}
			}
			else
			{
				return itemRef.typeRef.secondSlot;
			}
		}
		return ItemSlot.INVENTORY;
	}

	/// <summary>
	/// The requested slot must be the type's first or second slot and allowed for this class. Any
	/// item already there is unequipped, which clears its owner and sends it to INVENTORY, before
	/// the new item goes in. Otherwise nothing changes and INVENTORY is returned.
	/// </summary>
	public ItemSlot EquipItem(Item item, ItemSlot slot, CoreContext ctx)
	{
		ItemRef itemRef = Reference.Find<ItemRef>(item.refId);
		ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(refId);
		Dictionary<ItemSlot,Item> equipedItems = this.EquipedItems(ctx);
		
		if (itemRef.typeRef.firstSlot == slot && itemRef.typeRef.firstSlotUsers.Contains(heroRef))
		{
			if(equipedItems.ContainsKey(itemRef.typeRef.firstSlot))
			{
				Item previous = equipedItems[itemRef.typeRef.firstSlot].UnEquip();
			}
			
			return item.Equip(this.refId, itemRef.typeRef.firstSlot).slot;
		}
		
		if (itemRef.typeRef.secondSlot == slot && itemRef.typeRef.secondSlotUsers.Contains(heroRef))
		{
			if(equipedItems.ContainsKey(itemRef.typeRef.secondSlot))
			{
				Item previous = equipedItems[itemRef.typeRef.secondSlot].UnEquip();
			}
			
			return item.Equip(this.refId, itemRef.typeRef.secondSlot).slot;
		}
		
		return ItemSlot.INVENTORY;
	}
	
	public ItemSlot EquipItem(Item item, CoreContext ctx)
	{
		return this.EquipItem(item, this.EquipedItems(ctx), true);
	}

	public ItemSlot EquipItem(Item item, Dictionary<ItemSlot,Item> equipedItems, bool replace )
	{
		return EquipItem( this.refId, item, equipedItems, replace );
	}

	/// <summary>
	/// Applies the same choice that WhereEquip previews. With replace false, an occupied target
	/// slot leaves everything unchanged and returns INVENTORY. The equipedItems dictionary is not
	/// updated, so a caller reusing it for several equips sees the state from before the call.
	/// </summary>
	static public ItemSlot EquipItem(string ownerId, Item item, Dictionary<ItemSlot, Item> equipedItems, bool replace)
	{
		ItemRef itemRef = Reference.Find<ItemRef>(item.refId);
		ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(ownerId);
		
		if (itemRef.typeRef.firstSlotUsers.Contains(heroRef) || itemRef.typeRef.secondSlotUsers.Contains(heroRef))
		{
			if(itemRef.typeRef.firstSlotUsers.Contains(heroRef))
			{
				if(equipedItems.ContainsKey(itemRef.typeRef.firstSlot))
				{
					if(itemRef.typeRef.secondSlotUsers.Contains(heroRef) && (!equipedItems.ContainsKey(itemRef.typeRef.secondSlot)) )
					{
						return item.Equip(ownerId, itemRef.typeRef.secondSlot).slot;
					}
					else if(replace)
					{
						Item previous = equipedItems[itemRef.typeRef.firstSlot].UnEquip();
						return item.Equip(ownerId, itemRef.typeRef.firstSlot).slot;
					}
				}
				else
				{
					return item.Equip(ownerId, itemRef.typeRef.firstSlot).slot;
				}
			}
			else
			{
				if(equipedItems.ContainsKey(itemRef.typeRef.secondSlot))
				{
					if(replace)
					{
						Item previous = equipedItems[itemRef.typeRef.secondSlot].UnEquip();
						return item.Equip(ownerId, itemRef.typeRef.secondSlot).slot;
					}
				}
				else
				{
					return item.Equip(ownerId, itemRef.typeRef.secondSlot).slot;
				}
			}
		}
		return ItemSlot.INVENTORY;
	}

	/// <summary>
	/// Each default item is added as a copy whose ownerId is set to ownerId; the copy keeps the
	/// source item's entity id.
	/// </summary>
	public static void AddDefaulItems(string ownerId, CoreContext coreCtx)
	{
		List<Item> defaultItems = ActorViewHelper.GetItemsWithDefaults(ownerId, coreCtx);
		defaultItems.ForEach(i =>
		{
			coreCtx.entities.Add(new Item(i) { ownerId = ownerId });
		});
	}

	/// <summary>
	/// The value is always derived from refId; assignments are discarded.
	/// </summary>
	public string trainingTimerId
	{
		get
		{
			return GetTrainingTimerId(this);
		}
		set
		{

		}
	}
	
	public static string GetTrainingTimerId(Hero hero)
	{
		// For refId "knight" this gives "knight_hero_training", the id used both when registering
		// the timer and when polling it.
		return hero.refId + "_hero_training";
	}
	
	public void StartTraining(App app, int amountSeconds)
	{
		StartTraining(app, this, amountSeconds);
	}
	
	public void CompleteTraining( App app )
	{
		CompleteTraining( app, this );
	}
	
	/// <summary>
	/// Only unregisters the timer when training is UNDER; the training state itself is left for
	/// LevelUp to reset.
	/// </summary>
	public static void CompleteTraining( App app, Hero hero )
	{
		if(hero.training == TrainingState.UNDER)
		{
			app.globalTimers.UnregisterTimer(GetTrainingTimerId(hero));
		}
	}
	
	/// <summary>
	/// Works only from NEED. The state is set to UNDER before app.Save, so the saved data includes
	/// it.
	/// </summary>
	public static void StartTraining(App app, Hero hero, int amountSeconds)
	{
		if(hero.training == TrainingState.NEED)
		{
			app.globalTimers.RegisterTimerDurationFromNow(GetTrainingTimerId(hero), amountSeconds);
			hero.training = TrainingState.UNDER;
			app.Save();
			app.gameNotifications.ResetLocalNotifications();
		}
	}
	
	/// <summary>
	/// Linear search that returns the first hero with a matching refId, or null.
	/// </summary>
	public static Hero GetHeroById(CoreContext coreCtx, string refID)
	{
		foreach (Hero hero in coreCtx.heroes)
		{
			if (hero.refId == refID)
			{
				return hero;
			}
		}
		return null;
	}
	
	public ClassHeroRef GetHeroRef()
	{
		return Reference.Get<ClassHeroRef>(this.refId);
	}
	
	/// <summary>
	/// levels[level] holds the XP needed to leave the current level. A non-positive total is not
	/// stored. Reaching the threshold sets NEED once, from UNDEF, and clamps the total: with a
	/// threshold of 100, deltaXp 90 plus 25 gives 115, stored as 99. At the cap, deltaXp is zeroed.
	/// </summary>
	public void AddXp(CoreContext coreCtx, int delta)
	{
		IList<ProgressLevelRef> levels = coreCtx.heroLevelRefs;
		int newDeltaXp = (int)deltaXp + delta;
		if(newDeltaXp > 0 && level < levels.Count)
		{
			int xpForLevelUp = Mathf.RoundToInt(levels[level].deltaXp);
			
			if(newDeltaXp < xpForLevelUp)
			{
				deltaXp = newDeltaXp;
			}
			else
			{
				if (this.training == TrainingState.UNDEF)
				{
					GameAnalytics.LogFlurry_HERO_LEVELUP_TRAINING_AVAILABLE(this);
					this.training = TrainingState.NEED;
				}
				deltaXp = newDeltaXp;
				CorrectDeltaXp(levels);
			}
		}
		
		if (level == levels.Count)
		{
			this.deltaXp = 0;
		}
	}
	
	/// <summary>
	/// Returns 0 once the hero is at the last level.
	/// </summary>
	public int GetNextLvlXP(CoreContext coreCtx)
	{
		IList<ProgressLevelRef> levels = coreCtx.heroLevelRefs;
		return level < levels.Count ? Mathf.RoundToInt(levels[level].deltaXp) : 0;
	}
	
	/// <summary>
	/// The level rises only below the cap, but deltaXp and training are reset in every case.
	/// </summary>
	public void LevelUp(CoreContext coreCtx)
	{
		if (this.level < coreCtx.heroLevelRefs.Count)
		{
			this.level++;
            coreCtx.RecalculatePartyLevel();
			coreCtx.app.socialHandler.ReportHeroLevel(this.level, true);
		}
		this.deltaXp = 0;
		this.training = TrainingState.UNDEF;
	}
	
	/// <summary>
	/// Keeps deltaXp strictly below the threshold, so the hero cannot pass the level without
	/// LevelUp.
	/// </summary>
	private void CorrectDeltaXp(IList<ProgressLevelRef> levels)
	{
		if (level < levels.Count)
		{
			int xpForLevelUp = Mathf.RoundToInt(levels[level].deltaXp);
			if((int)deltaXp >= xpForLevelUp)
			{
				deltaXp = xpForLevelUp - 1;
			}
		}
	}
	#endregion
}
