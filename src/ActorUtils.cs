/*
 * Turns class, item and upgrade reference data into actor stat configurations, prepares the visual
 * extras and effects an actor needs, and reads actor settings from XML. ActorConfCalculator builds
 * a base conf from a class reference, adds equipped item values, and then layers modifications on
 * top. Those modifications go into a per-property table of add, multiply and override slots, where
 * NaN marks an empty slot. ActorViewHelper gathers extra models for equipped items, resolves
 * default hero gear and warms GameObjectCache with prefabs and effects. ActorXmlHelper converts
 * XML nodes into targeting, movement, loot, cost and effect settings, and turns percent attributes
 * into fractions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public static class ActorConfCalculator
{
    /// <summary>
    /// Rescales a property's gain over its core base value through the piecewise linear
    /// limitedPropertyCurve, whose points are (input gain %, output gain %). For example, with base
    /// 50 and a current value of 75, the gain is 50%. Against the points (20,20) and (100,60), the
    /// 50 falls in the second segment: ratio (50-20)/80 = 0.375, giving 20 + 0.375*40 = 35%, so the
    /// property becomes 67.5.
    /// </summary>
    static void LimitPropertyToCurve(ActorProperty property_, ActorConf newConf)
    {
        if (!App.IsInitialized()) return;
        float start = App.Instance().coreCtx.baseValues[(int)property_];
        // A NaN base means the core has no reference value for this property, so the property is
        // left as it is.
        if (float.IsNaN(start)) return;
        float value = 100.0f * newConf.propertyByType(property_) / start - 100.0f;
        // Only gains are limited; values at or below the base pass through unchanged.
        if (value <= 0.0f) return;
        List<Vector2> curve = App.Instance().conf.combat.limitedPropertyCurve;
        float prevPoint = 0.0f;
        float prevValue = 0.0f;
        for (int i = 0; i < curve.Count; ++i)
        {
            // Points must be in ascending x order: the first point whose x exceeds the gain
            // defines the segment, and the segment starts at the previous point (or at 0,0).
            if (value < curve[i].x)
            {
                float ratio = (value - prevPoint) / (curve[i].x - prevPoint);
                float valueRange = curve[i].y - prevValue;
                value = prevValue + ratio * valueRange;
                break;
            }
            prevPoint = curve[i].x;
            prevValue = curve[i].y;
        }
        // A gain past the last point is not interpolated, so it is clamped to the last point's
        // output.
        float maxValue = curve[curve.Count - 1].y;
        if (maxValue < value) value = maxValue;
        newConf.propertyByType(property_, start + value * start / 100.0f);
    }

    public static void CalculateActorPropertyLimited(ActorProperty property_, List<List<float>> accumulateValues, ActorConf newConf)
    {
        CalculateActorProperty(property_, accumulateValues, newConf, true);
    }

    /// <summary>
    /// Applies one property's accumulated slots to newConf: slot 0 is added, slot 1 is a percent
    /// multiplier applied after the add, and slot 2 replaces the value. For example, existing 10,
    /// add 5 and multiply 20 gives (10+5)*1.2 = 18. An override in slot 2 ignores the other slots
    /// and skips curve limiting. When all three slots are NaN, nothing changes.
    /// </summary>
    public static void CalculateActorProperty(ActorProperty property_, List<List<float>> accumulateValues, ActorConf newConf, bool limit)
    {
        List<float> values = accumulateValues[(int)property_];
        bool noBase = float.IsNaN(values[2]);
        bool nonAdd = float.IsNaN(values[0]);
        bool nonMul = float.IsNaN(values[1]);
        if (noBase && (!nonAdd || !nonMul))
        {
            float existingValue = newConf.propertyByType(property_);
            if (!nonAdd) existingValue += values[0];
            if (!nonMul) existingValue *= (1.0f + values[1] / 100.0f);
            newConf.propertyByType(property_, existingValue);
            // Limiting runs on the already combined value, so the curve sees the total gain from
            // both the add and the multiply.
            if (limit) LimitPropertyToCurve(property_, newConf);
        }
        else if (!noBase)
        {
            newConf.propertyByType(property_, values[2]);
        }
    }

    /// <summary>
    /// Folds each modification into the slot selected by its property and operator. The slot is
    /// read, passed by ref to Apply and written back, so several modifications on the same pair
    /// build on one another. The table must have been set up by PrepareAccumulateValues first, or
    /// the enum indexes fall outside it.
    /// </summary>
    public static void AccumulateValues(List<List<float>> accumulateValues, List<ActorModification> modifications)
    {
        foreach (ActorModification mod in modifications)
        {
            float value = accumulateValues[(int)mod.property_][(int)mod.operator_];
            mod.Apply(mod.value_, ref value);
            accumulateValues[(int)mod.property_][(int)mod.operator_] = value;
        }
    }

    /// <summary>
    /// Only damage, magic damage and dispersion have off-hand counterparts; any other property maps
    /// to UNDEFINED.
    /// </summary>
    public static ActorProperty GetOffHandProperty(ActorProperty property_)
    {
        if (property_ == ActorProperty.DAMAGE)
        {
            return ActorProperty.DAMAGE_OFF_HAND;
        }
        else if (property_ == ActorProperty.MAGIC_DAMAGE)
        {
            return ActorProperty.MAGIC_DAMAGE_OFF_HAND;
        }
        else if (property_ == ActorProperty.DISPERSION)
        {
            return ActorProperty.DISPERSION_OFF_HAND;
        }
        else
        {
            return ActorProperty.UNDEFINED;
        }
    }
    
    /// <summary>
    /// Ensures a 27-row by 3-slot table with every slot set to NaN, the empty marker that
    /// CalculateActorProperty tests for. A null table is allocated; an existing one is reset in
    /// place, keeping its list instances and sizes so callers can reuse it across recalculations.
    /// </summary>
    public static void PrepareAccumulateValues(ref List<List<float>> accumulateValues)
    {
        const int propertyCount = 27;
        const int operatorCount = 3;
        if (accumulateValues == null)
        {
            accumulateValues = new List<List<float>>(propertyCount);
            for (int propertyIndex = 0; propertyIndex < propertyCount; ++propertyIndex)
            {
                accumulateValues.Add(new List<float>(operatorCount));
                for (int operatorIndex = 0; operatorIndex < operatorCount; ++operatorIndex)
                {
                    accumulateValues[propertyIndex].Add(float.NaN);
                }
            }
        }
        else
        {
            accumulateValues.ForEach(x => {
                for (int i = 0; i < x.Count; ++i) { x[i] = float.NaN; }});
        }
    }

    /// <summary>
    /// A class counts as off-hand capable exactly when it has a non-empty off-hand animation name.
    /// GetHeroStateDamage relies on this check.
    /// </summary>
    public static bool UseOffHand(ClassRef reference)
    {
        return 0 < reference.offHandAnimation.Length;
    }

    /// <summary>
    /// Level scaling is linear from level 1. For example, baseHP 100 with hpPerLevel 10 at level 5
    /// gives 100 + 4*10 = 140.
    /// </summary>
    public static void InitHeroConfByReference(ClassRef reference, int level, out MutableActorConf conf)
    {
        float hp = reference.baseHP + (level - 1) * reference.hpPerLevel;
        float damage = reference.damage + (level - 1) * reference.damagePerLevel;
        InitConfByReference(reference, damage, hp, out conf);
    }

    /// <summary>
    /// Scales are percents added on top of the base. For example, damage 20 with scaleDamage 50
    /// gives 20*1.5 = 30; a scale of -100 gives 0.
    /// </summary>
    public static void InitMonsterConfByReference(ClassRef reference, float scaleDamage, float scaleHp, out MutableActorConf conf)
    {
        float damage = reference.damage * (1.0f + scaleDamage / 100.0f);
        float hp = reference.baseHP * (1.0f + scaleHp / 100.0f);
        InitConfByReference(reference, damage, hp, out conf);
    }
    
    /// <summary>
    /// Always creates a fresh conf, so any earlier contents of the out variable are discarded. Item
    /// bonuses are meant to be added on top afterwards by the InitConfBy*Item methods.
    /// </summary>
    public static void InitConfByReference(ClassRef reference, float damage, float maxHp, out MutableActorConf conf)
    {
        conf = new MutableActorConf();
        conf.maxHP = maxHp;
        // Damage goes only to the channel matching the class damage type; any other type leaves
        // both channels at zero.
        conf.damage = reference.damageType == DamageType.WHITE ? damage : 0f;
        conf.damageMagic = reference.damageType == DamageType.MAGIC ? damage : 0f;
        // Off-hand damage starts equal to main-hand damage, so hand items added later raise both
        // from the same base.
        conf.damageOffHand = conf.damage;
        conf.damageMagicOffHand = conf.damageMagic;
        conf.dispersion = 0f;
        conf.dispersionOffHand = 0f;
        // offHandPower is stored as a fraction, for example 50 becomes 0.5, and GetHeroStateDamage
        // multiplies it directly.
        conf.offHandPower = reference.offHandPower / 100f;
        conf.xpRate = reference.xpRate;
        conf.magicDefence = reference.magicDefence;
        conf.dodgeRate = reference.dodgeRate;
        conf.firerate = reference.fireRate;
        conf.hitRate = reference.hitRate;
        conf.critRate = reference.critRate;
        conf.critRateCoef = reference.critRateCoef;
        conf.blockRate = reference.blockRate;
        conf.defence = reference.defence;
        conf.aggro = reference.aggro;
        conf.speed = reference.speed;
        conf.shieldMaxHP = 0f;
        conf.attackRate = 1.0f;
        conf.castRate = 1.0f;
        conf.softRate = 100.0f;
        conf.cooldownReduction = 0.0f;
        conf.thorns = 0.0f;
        conf.damageReflection = 0.0f;
        conf.vampirism = 0.0f;
    }
    
    /// <summary>
    /// Adds the item's main property value to defence whatever property it reports, and shields
    /// also add their block rate.
    /// </summary>
    public static void InitConfByArmorItem(ArmorItemRef reference, Item item, MutableActorConf conf, CoreContext core)
    {
        ActorProperty prop;
        float defValue;
        item.GetMainProperty(out prop, out defValue, core);
        conf.defence += defValue;
        if (reference is ShieldItemRef)
        {
            conf.blockRate += (reference as ShieldItemRef).blockRate;
        }
    }

    /// <summary>
    /// A hand artefact adds its main value to both the main-hand and the off-hand channel of
    /// whichever damage type it reports.
    /// </summary>
    public static void InitConfByHandArtefactItem(HandArtefactItemRef reference, Item item, MutableActorConf conf, CoreContext core)
    {
        ActorProperty prop;
        float defValue;
        item.GetMainProperty(out prop, out defValue, core);
        conf.damage += (prop == ActorProperty.DAMAGE ? defValue : 0f);
        conf.damageMagic += (prop == ActorProperty.MAGIC_DAMAGE ? defValue : 0f);
        conf.damageOffHand += (prop == ActorProperty.DAMAGE ? defValue : 0f);
        conf.damageMagicOffHand += (prop == ActorProperty.MAGIC_DAMAGE ? defValue : 0f);
    }

    /// <summary>
    /// Only the hand the item occupies is updated, and a two-handed item counts as main hand.
    /// Dispersion is converted from percent and averaged with the current value rather than summed.
    /// For example, starting from 0 with a weapon dispersion of 30 gives (0+0.3)/2 = 0.15.
    /// </summary>
    public static void InitConfByWeaponItem(WeaponItemRef reference, Item item, MutableActorConf conf, CoreContext core)
    {
        ActorProperty prop;
        float defValue;
        item.GetMainProperty(out prop, out defValue, core);
        if (item.slot == ItemSlot.MAIN_HAND || item.slot == ItemSlot.BOTH_HANDS)
        {
            conf.damage += (prop == ActorProperty.DAMAGE ? defValue : 0f);
            conf.damageMagic += (prop == ActorProperty.MAGIC_DAMAGE ? defValue : 0f);
            conf.dispersion = (conf.dispersion + reference.dispersion / 100f) / 2f;
        }
        if (item.slot == ItemSlot.OFF_HAND)
        {
            conf.damageOffHand += (prop == ActorProperty.DAMAGE ? defValue : 0f);
            conf.damageMagicOffHand += (prop == ActorProperty.MAGIC_DAMAGE ? defValue : 0f);
            conf.dispersionOffHand = (conf.dispersionOffHand + reference.dispersion / 100f) / 2f;
        }
    }
    
    /// <summary>
    /// Type tests run in order and the first match wins, so a reference matching several types
    /// takes the earlier branch. References of any other type leave conf unchanged.
    /// </summary>
    public static void InitConfByItem(ItemRef reference, Item item, MutableActorConf conf, CoreContext core)
    {
        if (reference is HandArtefactItemRef)
        {
            InitConfByHandArtefactItem(reference as HandArtefactItemRef, item, conf, core);
        }
        else if (reference is WeaponItemRef)
        {
            InitConfByWeaponItem(reference as WeaponItemRef, item, conf, core);
        }
        else if (reference is ArmorItemRef)
        {
            InitConfByArmorItem(reference as ArmorItemRef, item, conf, core);
        }
    }

    /// <summary>
    /// Applies upgrade steps 0 to upgrade-1 in sequence, each step feeding on the previous result.
    /// A NaN main value, or an upgrade of 0, returns the reference value unchanged.
    /// </summary>
    public static void GetUpgradedMainPropertyValue(ItemRef itemRef, int upgrade, out ActorProperty property_, out float value_, CoreContext core)
    {
        itemRef.GetMainProperty(out property_, out value_);
        if (!float.IsNaN(value_))
        {
            for(int i = 0; i < upgrade; ++i)
            {
                value_ = GetUpgradedMainValue(itemRef, value_, core, i);
            }
        }
    }

    public static void GetUpgradedMainPropertyValue(Item item, out ActorProperty property_, out float value_, CoreContext core)
    {
        GetUpgradedMainPropertyValue(item.GetReference(), item.upgrade, out property_, out value_, core);
    }

    public static bool DoesUpgradeAddEffect(Item item)
    {
        return false;
    }

    /// <summary>
    /// Rescales a value from the item's tier coefficient to the upgrade step's coefficient for the
    /// same rarity, rounding up. For example, 10 with an upgrade K of 1.5 over a tier K of 1.0
    /// gives ceil(15) = 15. Rounding up at each step makes repeated steps grow by at least the
    /// rounding.
    /// </summary>
    static float GetUpgradedMainValue(ItemRef itemRef, float startValue, CoreContext core, int upgrade)
    {
        int rarityIndex = (int)itemRef.rarity;
        return Mathf.CeilToInt(startValue * core.upgradeRefs[upgrade].KRarities[rarityIndex] / core.tierRefs[itemRef.level].KRarities[rarityIndex]);
    }
    
    /// <summary>
    /// Adds one per-upgrade increment for each upgrade from startUpgrade through upgrade inclusive,
    /// writing into the caller's array. For example, upgrade 5 with start 3 gives 3 steps, so
    /// upgrV1 = 2 adds 6 before rounding up. When upgrade is below startUpgrade, the values stay
    /// unchanged.
    /// </summary>
    static void UpgradeEffectValues(float[] listValues, ItemEffectRef itemEffectRef, int upgrade, int startUpgrade)
    {
        int upgradeCount = upgrade - startUpgrade + 1;
        if (0 < upgradeCount)
        {
            listValues[0] = Mathf.CeilToInt(listValues[0] + upgradeCount * itemEffectRef.upgrV1);
            listValues[1] = Mathf.CeilToInt(listValues[1] + upgradeCount * itemEffectRef.upgrV2);
            listValues[2] = Mathf.CeilToInt(listValues[2] + upgradeCount * itemEffectRef.upgrV3);
        }
    }
    
    /// <summary>
    /// Returns null when either input is missing. Only items with a self effect get upgrade
    /// increments, and those increments modify the passed values array in place before the profile
    /// is created from it.
    /// </summary>
    public static ActorItemEffectProfile GetUpgradedItemEffectProfile(float[] values, ItemEffectRef itemEffectRef, int upgrade, bool itemHasSelfEffect)
    {
        if (values == null || itemEffectRef == null) return null;
        if (itemHasSelfEffect)
        {
            UpgradeEffectValues(values, itemEffectRef, upgrade, ItemUpgradeRef.NUMBER_UPGRADE_WITH_EFFECT);
        }
        return ActorItemEffectProfile.CreateInstance(itemEffectRef, values);
    }

    /// <summary>
    /// Uses the damage channel of the class's damage type and adds the off-hand share for classes
    /// that have an off-hand animation. For example, damage 10 with off-hand damage 8 at
    /// offHandPower 0.5 gives 14.
    /// </summary>
    public static float GetHeroStateDamage(ClassRef reference, ActorConf conf)
    {
        float damage = 0.0f;
        if (reference.damageType == DamageType.MAGIC)
        {
            damage = conf.damageMagic;
            if (UseOffHand(reference))
            {
                damage += conf.damageMagicOffHand * conf.offHandPower;
            }
        }
        else
        {
            damage = conf.damage;
            if (UseOffHand(reference))
            {
                damage += conf.damageOffHand * conf.offHandPower;
            }
        }
        return damage;
    }
}

public static class ActorViewHelper
{
    /// <summary>
    /// Builds a new list of extra models from every item, in item order, using each item's current
    /// slot.
    /// </summary>
    public static List<ExtraModelData> GetExtraModels(List<Item> items)
    {
        List<ExtraModelData> result = new List<ExtraModelData>(); 
        items.ForEach(i =>
        {
            ItemRef reference = i.GetReference();
            AddExtraModels(reference, i.slot, result);
        });
        return result;
    }

    /// <summary>
    /// Only for two-handed weapons placed in a single hand. Models marked for the main hand are
    /// re-targeted to the dummy of the hand the item occupies, models marked for the off hand are
    /// dropped, and all other models are kept. For any other slot, nothing is added.
    /// </summary>
    static void AddTwoHandArtefactItemExtraModels(TwoHandWeaponItemRef reference, ItemSlot slot, List<ExtraModelData> list)
    {
        if (slot == ItemSlot.MAIN_HAND || slot == ItemSlot.OFF_HAND)
        {
            reference.extraModelsParsed.ForEach(extraModel =>
            {
                if (extraModel.dummyType == DummyMgr.Type.MAIN_HAND)
                {
                    list.Add(new ExtraModelData(extraModel.prefabName, slot == ItemSlot.MAIN_HAND ? DummyMgr.Type.MAIN_HAND : DummyMgr.Type.OFF_HAND, extraModel.vfxRef));
                }
                else if (extraModel.dummyType != DummyMgr.Type.OFF_HAND)
                {
                    list.Add(extraModel);
                }
            });
        }
    }

    static void AddExtraModels(ItemRef reference, ItemSlot slot, List<ExtraModelData> list)
    {
        if (reference is TwoHandWeaponItemRef)
        {
            AddTwoHandArtefactItemExtraModels(reference as TwoHandWeaponItemRef, slot, list);
        }
        else
        {
            reference.extraModelsParsed.ForEach(extraModel =>
            {
                list.Add(extraModel);
            });
        }

    }
    /// <summary>
    /// Searches the monster or hero item folder first, then the common folder. An empty path, or a
    /// prefab found in neither folder, yields null.
    /// </summary>
    public static GameObject GetModelPrefab(string path, bool forMonster = false)
    {
        GameObject modelPrefab = null;
        if (0 < path.Length)
        {
            modelPrefab = AssetBundlesUtils.LoadPrefab((forMonster ? App.dungeonMonstersItemsPath : App.dungeonHeroesItemsPath) + path);
            if (null == modelPrefab)
            {
                modelPrefab = AssetBundlesUtils.LoadPrefab(App.dungeonCommonItemsPath + path);
            }
        }
        return modelPrefab;
    }
    
    /// <summary>
    /// Uses the hero's level-1 pack to fill in default gear. Without such a pack, only the
    /// currently equipped items are returned.
    /// </summary>
    public static List<Item> GetItemsWithDefaults(string ownerId, CoreContext core)
    {
        HeroPackRef heroPack = Reference.GetList<HeroPackRef>().Find(h => { return h.heroRef == ownerId && h.level == 1; });
        Dictionary<ItemSlot, Item> itemsPutOn = Hero.EquipedItems(ownerId, core);
        if (heroPack != null)
        {
            return GetDefaultItemsForPack(heroPack, itemsPutOn, core);
        }
        return new List<Item>(itemsPutOn.Values);
    }
    
    /// <summary>
    /// Note that when itemsPutOn is given, it is filled in place, so the caller's dictionary also
    /// receives the defaults.
    /// </summary>
    public static List<Item> GetDefaultItemsForPack(HeroPackRef heroPack, Dictionary<ItemSlot, Item> itemsPutOn, CoreContext core)
    {
        Dictionary<ItemSlot, Item> items = itemsPutOn == null ? new Dictionary<ItemSlot, Item>() : itemsPutOn;
        foreach (ItemRef prevItemRef in heroPack.itemRefs)
        {
            // Common packs use their item references directly, while other rarities are scaled to
            // the player's unlocked item level.
            ItemRef itemRef = heroPack.rarity == HeroPackRef.PackRarity.COMMON ? prevItemRef : core.GetScaledItemRef(prevItemRef, core.app.uiCtx.itemUnlockedLevel);
            Item item = new Item()
            {
                id = itemRef.id,
                refId = itemRef.id,
                slot = ItemSlot.INVENTORY
            };
            // Each item starts in the inventory and takes a slot only if EquipItem moves it. Only
            // moved items are stored, replacing whatever that slot held, so a later pack item
            // overrides an earlier one in the same slot.
            Hero.EquipItem(heroPack.heroRef, item, items, false);
            if (item.slot != ItemSlot.INVENTORY) items[item.slot] = item;
        }
        return new List<Item>(items.Values);
    }

    /// <summary>
    /// Warms the cache with the given number of copies of every ability effect, attack effect,
    /// class effect, extra model effect and health bar, so that several monsters of one type can
    /// spawn without loading delays.
    /// </summary>
    public static void PrecacheFXs(ClassMonsterRef monsterRef, List<ExtraModelData> extraModels, int amount)
    {
        monsterRef.abilitiesRef.ForEach(a =>
        {
            PrecacheAbilityFXs(a, amount);
        });
        PrecacheAttackFXs(monsterRef, amount);
        PrecacheFXs(monsterRef.FXsParsed, amount);
        PrecacheFXs(extraModels, amount);
        PrecacheHealthBar(monsterRef, amount);
    }
    
    /// <summary>
    /// Heroes are unique on the field, so one copy of each effect is precached. Abilities are
    /// looked up by id, and ids that match no ability are skipped.
    /// </summary>
    public static void PrecacheFXs(ClassHeroRef heroRef, List<ExtraModelData> extraModels, List<string> abilities)
    {
        abilities.ForEach(a =>
        {
            PrecacheAbilityFXs(Reference.Find<AbilityRef>(a), 1);
        });
        PrecacheAttackFXs(heroRef, 1);
        PrecacheFXs(heroRef.FXsParsed, 1);
        PrecacheFXs(extraModels, 1);
        PrecacheHealthBar(heroRef, 1);
    }

    static void PrecacheHealthBar(ClassRef reference, int amount)
    {
        GameObjectCache.PrecacheGameObject(AssetBundlesUtils.LoadPrefab(App.dungeonPath + HealthBar.PrefabNameByType(reference.healthBar)), amount);
    }

    static void PrecacheAbilityFXs(AbilityRef abilityRef, int amount)
    {
        if (null != abilityRef)
        {
            PrecacheFXs(abilityRef.effects, amount);
        }
    }

    static void PrecacheFXs(List<ExtraModelData> FXs, int amount)
    {
        if (null != FXs)
        {
            FXs.ForEach(e =>
            {
                GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(e.vfxRef), amount);
            });
        }
    }

    static void PrecacheFXs(List<string> effects, int amount)
    {
        if (null != effects)
        {
            effects.ForEach(e =>
            {
                GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(e), amount);
            });
        }
    }
    
    /// <summary>
    /// An attack slot with an empty id, or with an id that matches no attack, contributes nothing.
    /// </summary>
    static void PrecacheAttackFXs(ClassRef classRef, int amount)
    {
        AttackRef attack1 = classRef.attackId1.Length == 0 ? null : Reference.Find<AttackRef>(classRef.attackId1);
        if (attack1 != null)
        {
            PrecacheFXs(attack1.effects, amount);
        }
        AttackRef attack2 = classRef.attackId2.Length == 0 ? null : Reference.Find<AttackRef>(classRef.attackId2);     
        if (attack2 != null)
        {
            PrecacheFXs(attack2.effects, amount);
        }
    }

    /// <summary>
    /// Instantiates one temporary copy to read the FX events attached to its animations and
    /// precaches those effects. It then precaches amount - 1 more copies of the actor, so with the
    /// default of 1 only the effects are cached.
    /// </summary>
    public static void PrecacheActorPrefab(GameObject actorPefab, int amount = 1)
    {
        if (actorPefab != null)
        {
            GameObject tempActor = GameObjectCache.Instantiate(actorPefab);
            var handler = tempActor.GetComponent<FXsAnimationEventHandler>();
            if (null != handler)
            {
                foreach (var ev in handler.fxEvents)
                {
                    GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(ev.effectId), amount);
                }
            }
            GameObjectCache.Destroy(tempActor);
            if (0 < amount - 1)
            {
                GameObjectCache.PrecacheGameObject(actorPefab, amount - 1);
            }
        }
    }

    public static void PrecacheProjectile(string projectileId, int amount)
    {
        GameObjectCache.PrecacheGameObject(DungeonUtils.LoadFXPrefab(projectileId), amount);
    }
}

public static class ActorXmlHelper
{
    /// <summary>
    /// Returns the lock-in chance as a fraction, for example v="25" gives 0.25, and returns 0 when
    /// the node is absent.
    /// </summary>
    public static float LockInOnTargetProbability(XmlNode data)
    {
        XmlNode node = data.SelectSingleNode("lock_in_on_target");
        if (node == null) return 0.0f;
        return XmlHelper.FloatAttribute(node, "v") / 100.0f;
    }
    
    public static bool RandomTarget(XmlElement data)
    {
        XmlNode node = data.SelectSingleNode("random");
        return (null != node);
    }

    /// <summary>
    /// Maps each child element name to a preference weight in fractions. This returns null when
    /// there is no prefer node, but an empty dictionary when the node has no children; a repeated
    /// name keeps its last value.
    /// </summary>
    public static Dictionary<string, float> PreferTargets(XmlNode data)
    {
        XmlNode node = data.SelectSingleNode("prefer");
        if (node == null) return null;
        Dictionary<string, float> preferTargets = new Dictionary<string, float>();
        foreach (XmlNode child in node.ChildNodes)
        {
            preferTargets[child.Name] = XmlHelper.FloatAttribute(child, "v") / 100.0f;
        }
        return preferTargets;
    }
    
    public static ActorImmuneType ImmuneType(XmlNode data)
    {
        return XmlHelper.EnumAttribute<ActorImmuneType>(data);
    }
    
    /// <summary>
    /// Reads one model per child element. The fx attribute is optional and an empty value leaves
    /// vfxRef null. A null node yields an empty list rather than null.
    /// </summary>
    public static List<ExtraModelData> ExtraModels(XmlNode data)
    {
        if (data != null)
        {
            List<ExtraModelData> models = new List<ExtraModelData>(data.ChildNodes.Count);
            foreach (XmlElement element in data.ChildNodes)
            {
                string vfxRefStr = XmlHelper.StringOrEmptyAttribute(element, "fx");
                VFXRef vfxRef = null;
                if (0 < vfxRefStr.Length)
                {
                    vfxRef = Reference.Find<VFXRef>(vfxRefStr);
                }
                ExtraModelData model = new ExtraModelData(
                    XmlHelper.StringAttribute(element, "p"), 
                    XmlHelper.EnumAttribute<DummyMgr.Type>(element),
                    vfxRef);
                models.Add(model);
            }
            return models;
        }
        return new List<ExtraModelData>();
    }
        
    /// <summary>
    /// Unlike ExtraModels, the fx attribute here is used as the model name and no VFX reference is
    /// attached.
    /// </summary>
    public static List<ExtraModelData> FXs(XmlNode data)
    {
        List<ExtraModelData> models = new List<ExtraModelData>(data.ChildNodes.Count);
        foreach (XmlElement element in data.ChildNodes)
        {
            ExtraModelData model = new ExtraModelData(
                XmlHelper.StringAttribute(element, "fx"), 
                XmlHelper.EnumAttribute<DummyMgr.Type>(element),
                null);
            models.Add(model);
        }
        return models;
    }

    /// <summary>
    /// Default item ids are the reference id with a "default_" prefix, which keeps them apart from
    /// ids given to player items.
    /// </summary>
    public static List<Item> DefaultItems(XmlNode data)
    {
        List<Item> items = new List<Item>(data.ChildNodes.Count);
        foreach (XmlElement element in data.ChildNodes)
        {
            Item item = new Item()
            {
                refId = XmlHelper.StringAttribute(element, "id"),
                slot = XmlHelper.EnumAttribute<ItemSlot>(element),
                id = "default_" + XmlHelper.StringAttribute(element, "id")
            };
            items.Add(item);
        }
        return items;
    }

    /// <summary>
    /// The presence of an instant node selects scenario value 1; otherwise it selects 0.
    /// </summary>
    public static SpawnScenario GetSpawnScenario(XmlElement data)
    {
        int scenario = data.SelectSingleNode("instant") != null ? 1 : 0;
        return (SpawnScenario)scenario;
    }

    public static bool MoveInArea(XmlNode data)
    {
        XmlNode node = data.SelectSingleNode("move_in_area");
        return (null != node);
    }
    
    public static bool BreakMovingToRallyPoint(XmlNode data)
    {
        XmlNode node = data.SelectSingleNode("break_moving_to_rally_point");
        return (null != node);
    }
    
    /// <summary>
    /// Returns null when there is no move node. hp_part is set only when positive and converted to
    /// a fraction, and type is set only when present; otherwise both keep the conf's defaults.
    /// </summary>
    public static Actor.State.ChangePositionConf GetChangePositionConf(XmlNode data)
    {
        XmlNode node = data.SelectSingleNode("move");
        if (node == null) return null;
        Actor.State.ChangePositionConf result = new Actor.State.ChangePositionConf()
        {
            rate = XmlHelper.FloatAttribute(node, "v") / 100.0f,
            period = XmlHelper.FloatAttribute(node, "period")
        };
        int hpPart = XmlHelper.IntOrNegativeAttribute(node, "hp_part");
        if (0 < hpPart)
        {
            result.hpPart = hpPart / 100.0f;
        }
        string type = XmlHelper.StringOrEmptyAttribute(node, "type");
        if (0 < type.Length)
        {
            result.type = LangUtils.StringToEnum<ActorApproachProfile.Type>(type);
        }
        return result;
    }

    /// <summary>
    /// Item types are looked up by the "itemType_" prefix plus each child name, and unknown names
    /// are skipped. The five rarity weights and the five currency rarity weights are each
    /// normalized separately.
    /// </summary>
    public static BattleRef.LootConf GetLootConf(BattleRef reference)
    {
        XmlNode loot = reference.loot.SelectSingleNode("loot");
        BattleRef.LootConf conf = new BattleRef.LootConf();
        if (loot != null && loot.ChildNodes.Count != 0)
        {
            conf.itemTypes = new List<ItemTypeRef>(loot.ChildNodes.Count);
            foreach (XmlNode node in loot.ChildNodes)
            {
                ItemTypeRef type = Reference.Find<ItemTypeRef>("itemType_" + node.Name);
                if (type != null) conf.itemTypes.Add(type);
            }
        }
        List<float> rarities = new List<float>(5);
        rarities.Add(reference.r_1_p);
        rarities.Add(reference.r_2_p);
        rarities.Add(reference.r_3_p);
        rarities.Add(reference.r_4_p);
        rarities.Add(reference.r_5_p);
        conf.rarities = RandomUtils.Normalize(rarities);
        rarities = new List<float>(5);
        rarities.Add(reference.c_r_1_p);
        rarities.Add(reference.c_r_2_p);
        rarities.Add(reference.c_r_3_p);
        rarities.Add(reference.c_r_4_p);
        rarities.Add(reference.c_r_5_p);
        conf.currencyRarities = RandomUtils.Normalize(rarities);
        // An explicit item list is used only when the first loot id is non-empty and at least one
        // id resolves. Otherwise conf.items keeps its default.
        if (reference.lootIds.Count != 0 && 0 < reference.lootIds[0].Length)
        {
            List<ItemRef> refs = new List<ItemRef>();
            foreach (string id in reference.lootIds)
            {
                ItemRef itemRef = Reference.Find<ItemRef>(id);
                if (null != itemRef)
                {
                    refs.Add(itemRef);
                }
            }
            if (0 < refs.Count)
            {
                conf.items = refs;
            }
        }
        conf.minLevel = reference.minLevel;
        conf.maxLevel = reference.maxLevel;
        return conf;
    }
    
    /// <summary>
    /// Overrides only the attributes present in XML, and passive abilities are left untouched.
    /// skip_first_cast of 1 sets the flag, any other non-negative value clears it, and an absent
    /// attribute keeps the current flag. The animation profile is always rebuilt, merging the
    /// existing profile with the XML one.
    /// </summary>
    public static void OverrideAbilityAutoCast(ActorAbilityProfile profile, XmlElement data)
    {
        if (profile == null || data == null || profile.reference.passive) return;
        float hpPart = XmlHelper.FloatOrNanAttribute(data, "hp_part");
        if (!float.IsNaN(hpPart))
        {
            profile.hpPart = hpPart / 100.0f;
        }
        int skipFirstCast = XmlHelper.IntOrNegativeAttribute(data, "skip_first_cast");
        if (0 <= skipFirstCast)
        {
            profile.skipFirstCast = 1 == skipFirstCast;
        }
        float cooldown = XmlHelper.FloatOrNanAttribute(data, "cooldown");
        if (!float.IsNaN(cooldown))
        {
            profile.cooldownSec = cooldown;
        }
        profile.animProfile = new ActorAnimationProfile(profile.animProfile, AbilityXmlHelper.AnimationProfile(data));
    }

    /// <summary>
    /// Each child element names a currency by the "currency_" prefix. Children that match no
    /// currency, or whose amount is not positive, are left out, and null data yields an empty list.
    /// </summary>
    public static List<PlayerData.Currency> GetUpgradeCost(XmlElement data)
    {
        List<PlayerData.Currency> currencies = new List<PlayerData.Currency>();
        if (null != data)
        {
            foreach (XmlElement child in data.ChildNodes)
            {
                CurrencyRef currency = Reference.Get<CurrencyRef>("currency_" + child.Name);
                if (null != currency)
                {
                    int amount = XmlHelper.IntAttribute(child, "c");
                    if (0 < amount)
                    {
                        currencies.Add(new PlayerData.Currency() { amount = amount, refId = currency.id });
                    }
                }
            }
        }
        return currencies;
    }

    /// <summary>
    /// An empty effect id, or one that matches no effect reference, returns null.
    /// </summary>
    public static ActorItemEffectProfile GetItemEffectProfile(string effectId, float[] values)
    {
        ActorItemEffectProfile profile = null;
        if (effectId.Length != 0)
        {
            ItemEffectRef itemEffectRef = ItemEffectRef.Find(effectId, true);
            if (null != itemEffectRef)
            {
                profile = ActorItemEffectProfile.CreateInstance(itemEffectRef, values);
            }
        }
        return profile;
    }
}
