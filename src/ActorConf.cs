/*
 * Holds an actor's stats as a list of property/value pairs indexed by the ActorProperty enum
 * value, so every lookup is a direct list index rather than a search. ActorConf exposes each stat
 * as a virtual property whose getter reads through propertyByType and whose setter discards the
 * value. MutableActorConf overrides only the setters, so the same properties write through the
 * two-argument propertyByType. CopyTo moves values between instances slot by slot, which relies on
 * both sides having been built by the constructor with the same property count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ActorConf
{
    /// <summary>
    /// One slot of the list: property repeats the slot's index, and value_ holds the stat, starting
    /// at UNDEF_VALUE.
    /// </summary>
    [Serializable]
    public class Pair
    {
        public ActorProperty property;
        public float         value_;
    }

    #region Конструктор

    /// <summary>
    /// Fills every slot from 0 to ActorProperty.NUM_PROPERTIES - 1 with UNDEF_VALUE, so a fresh config has
    /// one entry per property and none missing.
    /// </summary>
    public ActorConf()
    {
        // The enum's sentinel member gives the count, and slot i is later read as property i, so
        // lookups stay correct only while the members run from 0 upward without gaps and end at
        // NUM_PROPERTIES.
        int propCount = (int)ActorProperty.NUM_PROPERTIES;
        _properties = new List<Pair>(propCount);

        for (int i = 0; i < propCount; ++i)
        {
            _properties.Add(new Pair()
            {
                property = (ActorProperty)i,
                value_   = UNDEF_VALUE
            });
        }
    }

    #endregion

    #region Поля

    /// <summary>
    /// Slot i must describe property (ActorProperty)i; reordering, removing or appending entries
    /// breaks every index-based lookup and CopyTo.
    /// </summary>
    protected List<Pair> _properties;

    #endregion

    #region Open Api

    #region Доступ к свойствам по строкам-именам

    /// <summary>
    /// Marks a stat that was never written. As a public static field it can be changed at runtime:
    /// configs built afterwards start with the new value, while existing ones keep the old one.
    /// </summary>
    public static float UNDEF_VALUE = -1000000F;

    /// <summary>
    /// Every stat property below follows this pattern: the getter reads the slot for its enum
    /// member, and the setter discards the value. Assigning through a plain ActorConf therefore
    /// compiles but changes nothing; MutableActorConf overrides the setter to store the value.
    /// </summary>
    public virtual float maxHP
    {
        get { return propertyByType(ActorProperty.MAXHP); }
        set { }
    }

    public virtual float shieldMaxHP
    {
        get { return propertyByType(ActorProperty.SHIELD_MAX_HP); }
        set { }
    }

    public virtual float dispersion
    {
        get { return propertyByType(ActorProperty.DISPERSION); }
        set { }
    }

    public virtual float dispersionOffHand
    {
        get { return propertyByType(ActorProperty.DISPERSION_OFF_HAND); }
        set { }
    }

    public virtual float offHandPower
    {
        get { return propertyByType(ActorProperty.OFF_HAND_POWER); }
        set { }
    }

    public virtual float damage
    {
        get { return propertyByType(ActorProperty.DAMAGE); }
        set { }
    }

    public virtual float damageOffHand
    {
        get { return propertyByType(ActorProperty.DAMAGE_OFF_HAND); }
        set { }
    }

    public virtual float defence
    {
        get { return propertyByType(ActorProperty.DEFENCE); }
        set { }
    }

    public virtual float damageMagic
    {
        get { return propertyByType(ActorProperty.MAGIC_DAMAGE); }
        set { }
    }

    public virtual float damageMagicOffHand
    {
        get { return propertyByType(ActorProperty.MAGIC_DAMAGE_OFF_HAND); }
        set { }
    }

    public virtual float magicDefence
    {
        get { return propertyByType(ActorProperty.MAGIC_DEFENCE); }
        set { }
    }

    public virtual float firerate
    {
        get { return propertyByType(ActorProperty.FIRERATE); }
        set { }
    }

    public virtual float hitRate
    {
        get { return propertyByType(ActorProperty.HITRATE); }
        set { }
    }

    public virtual float dodgeRate
    {
        get { return propertyByType(ActorProperty.DODGERATE); }
        set { }
    }

    public virtual float xpRate
    {
        get { return propertyByType(ActorProperty.XPRATE); }
        set { }
    }

    public virtual float softRate
    {
        get { return propertyByType(ActorProperty.SOFTRATE); }
        set { }
    }

    public virtual float cooldownReduction
    {
        get { return propertyByType(ActorProperty.COOLDOWN_REDUCTION); }
        set { }
    }

    public virtual float critRate
    {
        get { return propertyByType(ActorProperty.CRITRATE); }
        set { }
    }

    public virtual float critRateCoef
    {
        get { return propertyByType(ActorProperty.CRITRATECOEF); }
        set { }
    }

    public virtual float blockRate
    {
        get { return propertyByType(ActorProperty.BLOCKRATE); }
        set { }
    }

    public virtual float aggro
    {
        get { return propertyByType(ActorProperty.AGGRO); }
        set { }
    }

    public virtual float speed
    {
        get { return propertyByType(ActorProperty.SPEED); }
        set { }
    }

    public virtual float attackRate
    {
        get { return propertyByType(ActorProperty.ATTACKRATE); }
        set { }
    }

    public virtual float castRate
    {
        get { return propertyByType(ActorProperty.CASTRATE); }
        set { }
    }

    public virtual float vampirism
    {
        get { return propertyByType(ActorProperty.VAMPIRISM); }
        set { }
    }

    public virtual float damageReflection
    {
        get { return propertyByType(ActorProperty.DAMAGE_REFLECTION); }
        set { }
    }

    public virtual float thorns
    {
        get { return propertyByType(ActorProperty.THORNS); }
        set { }
    }
    #endregion

    #region Методы доступа к свойствам

    /// <summary>
    /// Reads the slot by casting the enum to an int index; NUM_PROPERTIES or any value outside
    /// 0..count-1 throws ArgumentOutOfRangeException. An unwritten slot returns UNDEF_VALUE.
    /// </summary>
    public float propertyByType(ActorProperty property_)
    {
        return _properties[(int)property_].value_;
    }

    /// <summary>
    /// Writes value_ in place on the existing Pair whatever the runtime type, so this works even on
    /// a plain ActorConf whose property setters do nothing.
    /// </summary>
    public void propertyByType(ActorProperty property_, float value_)
    {
        _properties[(int)property_].value_ = value_;
    }

    #endregion

    #region Методы копирования объекта

    /// <summary>
    /// Gives other fresh Pair objects carrying this instance's values, so later writes to either
    /// config do not affect the other. It walks this list's count and writes by index into other's
    /// list, so other needs at least as many slots; a null other throws NullReferenceException.
    /// </summary>
    public void CopyTo(ActorConf other)
    {
        // Copying onto itself would only swap in equal pairs, so it is skipped.
        if (this == other)
            return;

        for (int i = 0; i < _properties.Count; ++i)
        {
            // A new Pair is needed because Pair is a class: storing _properties[i] directly would
            // make both configs share one object and change together.
            other._properties[i] = new Pair()
            {
                property = _properties[i].property,
                value_   = _properties[i].value_
            };
        }
    }
    #endregion

    #endregion

    // End Of Class
}

/// <summary>
/// Writable variant: each override below supplies only a setter, inherits the getter, and stores
/// through propertyByType so later reads see the value.
/// </summary>
public class MutableActorConf : ActorConf
{
    /// <summary>
    /// The base constructor still runs first, so a new MutableActorConf also starts with every slot
    /// at UNDEF_VALUE.
    /// </summary>
    public MutableActorConf()
    {
    }
    #region Доступ к свойствам

    public override float dispersion
    {
        set { propertyByType(ActorProperty.DISPERSION, value); }
    }

    public override float dispersionOffHand
    {
        set { propertyByType(ActorProperty.DISPERSION_OFF_HAND, value); }
    }

    public override float offHandPower
    {
        set { propertyByType(ActorProperty.OFF_HAND_POWER, value); }
    }

    public override float maxHP
    {
        set { propertyByType(ActorProperty.MAXHP, value); }
    }

     public override float shieldMaxHP
    {
        set { propertyByType(ActorProperty.SHIELD_MAX_HP, value); }
    }

    public override float damage
    {
        set { propertyByType(ActorProperty.DAMAGE, value); }
    }

    public override float damageOffHand
    {
        set { propertyByType(ActorProperty.DAMAGE_OFF_HAND, value); }
    }

    public override float defence
    {
        set { propertyByType(ActorProperty.DEFENCE, value); }
    }

    public override float damageMagic
    {
        set { propertyByType(ActorProperty.MAGIC_DAMAGE, value); }
    }

    public override float damageMagicOffHand
    {
        set { propertyByType(ActorProperty.MAGIC_DAMAGE_OFF_HAND, value); }
    }

    public override float magicDefence
    {
        set { propertyByType(ActorProperty.MAGIC_DEFENCE, value); }
    }

    public override float firerate
    {
        set { propertyByType(ActorProperty.FIRERATE, value); }
    }

    public override float hitRate
    {
        set { propertyByType(ActorProperty.HITRATE, value); }
    }

    public override float dodgeRate
    {
        set { propertyByType(ActorProperty.DODGERATE, value); }
    }

    public override float xpRate
    {
        set { propertyByType(ActorProperty.XPRATE, value); }
    }

    public override float softRate
    {
        set { propertyByType(ActorProperty.SOFTRATE, value); }
    }

    public override float cooldownReduction
    {
        set { propertyByType(ActorProperty.COOLDOWN_REDUCTION, value); }
    }

    public override float critRate
    {
        set { propertyByType(ActorProperty.CRITRATE, value); }
    }

    public override float critRateCoef
    {
        set { propertyByType(ActorProperty.CRITRATECOEF, value); }
    }

    public override float blockRate
    {
        set { propertyByType(ActorProperty.BLOCKRATE, value); }
    }

    public override float aggro
    {
        set { propertyByType(ActorProperty.AGGRO, value); }
    }

    public override float speed
    {
        set { propertyByType(ActorProperty.SPEED, value); }
    }

    public override float attackRate
    {
        set { propertyByType(ActorProperty.ATTACKRATE, value); }
    }

    public override float castRate
    {
        set { propertyByType(ActorProperty.CASTRATE, value); }
    }

    public override float vampirism
    {
        set { propertyByType(ActorProperty.VAMPIRISM, value); }
    }

    public override float damageReflection
    {
        set { propertyByType(ActorProperty.DAMAGE_REFLECTION, value); }
    }

    public override float thorns
    {
        set { propertyByType(ActorProperty.THORNS, value); }
    }
    #endregion

    // End Of Class
}
