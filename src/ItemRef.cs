using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Zenmetor.Localization;

public class ItemRef : ReferenceItem {
	/// <summary>
	/// item required level
	/// </summary>
	public int level;
	
	/// <summary>
	/// item effect id
	/// </summary>
	public string effectId;
	
	/// <summary>
	/// item type id
	/// </summary>
	public string typeId;

	/// <summary>
	/// item type id
	/// </summary>
	public ItemTypeRef typeRef;

	/// <summary>
	/// item rarity
	/// </summary>
	public ItemRarity rarity;

	/// <summary>
	/// item texture
	/// </summary>
	public string texture;
	
	/// <summary>
	/// whether item is in shop or not
	/// </summary>
	public int inShop;

	/// <summary>
	/// whether item is in always in shop and has fixed price
	/// </summary>
	public int inShopAlways;
	
	/// <summary>
	/// whether item is in loot or not
	/// </summary>
	public int inLoot;

	/// <summary>
	/// whether item is in chest 1
	/// </summary>
	public int inChest1;

	/// <summary>
	/// whether item is in chest 2
	/// </summary>
	public int inChest2;

	/// <summary>
	/// whether item is in chest 3
	/// </summary>
	public int inChest3;
		
	/// <summary>
	/// STR - for STR  hero, DEX - for DEX hero, INT - for INT hero.
	/// Values are distinct for heroes:
	/// For weapons it is a damage
	/// For armors it is a defence value
	/// For protection it is a magicDefence value
	/// For artifacts it could be anything really
	/// </summary>
	public float value1;

	/// <summary>
	/// secondary value usage is config dependent - i.e. block 15% melee damage
	/// </summary>
	public float value2;

	/// <summary>
	/// a value to use by a gear script. currently used in artifacts
	/// </summary>
	public float value3;

	// item localized name and description texts
	
	public string nameId;
	public string name { 
		get { return Zenmetor.Localization.Strings.GetString( nameId); }
		private set {}
	}
	public string descriptionId; // may contain place holdrs for parameters from classParam
	public string description {
		get { return Zenmetor.Localization.Strings.GetString( descriptionId); }
		private set {}
	}

	/// <summary>
	/// Each read allocates a new array ordered value1, value2, value3. Writing into it, or
	/// assigning the property, leaves the fields unchanged.
	/// </summary>
	public float[] values {
		get { return new float[]{value1, value2, value3}; }
		set {}
	}
	
	/// <summary>
	/// soft currency value to buy item in shop
	/// </summary>
	public string currency;

	/// <summary>
	/// price value to buy items in shop
	/// </summary>
	public int price;

	/// <summary>
	/// old shop price for the base cost comparison
	/// </summary>
	public int oldPrice;
	
	/// <summary>
	/// price value to buy items in shop. overrides one specified in xml
	/// </summary>
	public int priceShopOverride = -1;

	/// <summary>
	/// soft currency to buy items in shop. overrides one specified in xml
	/// </summary>
	public string currencyShopOverride = string.Empty;


	/// <summary>
	/// util item for shop display
	/// </summary>

	public bool featured;
	
	public XmlElement extraModels;
	
	public List<ExtraModelData> extraModelsParsed;

	public float maxMainProperty;

	public ItemRef (string id) : base(id) { }
	
	/// <summary>
	/// Base items report UNDEFINED with NaN. Subclasses that have a main stat override this, so
	/// callers should check value_ for NaN before using it.
	/// </summary>
	public virtual void GetMainProperty(out ActorProperty property, out float value_) {
		property = ActorProperty.UNDEFINED;
		value_ = float.NaN;
	}

	public override void OnDeserialized()
	{
		base.OnDeserialized();
		// The type id gets a prefix, e.g. "sword" becomes "itemType_sword". typeRef stays null
		// when no such type is loaded.
		typeRef = Reference.Find<ItemTypeRef>("itemType_" + typeId);
		extraModelsParsed = ActorXmlHelper.ExtraModels(extraModels);
	}
}

public class HandArtefactItemRef : ItemRef {
	public float damage;
	public DamageType damageType;

	public HandArtefactItemRef (string id) : base(id) { }

	/// <summary>
	/// MAGIC damage reports as MAGIC_DAMAGE; every other damage type reports as DAMAGE.
	/// </summary>
	public override void GetMainProperty(out ActorProperty property, out float value_) {
		property = damageType == DamageType.MAGIC ? ActorProperty.MAGIC_DAMAGE : ActorProperty.DAMAGE;
		value_ = damage;
	}
}

/// <summary>
/// Adds nothing of its own; damage and GetMainProperty come from WeaponItemRef.
/// </summary>
public class TwoHandWeaponItemRef : WeaponItemRef {
	public TwoHandWeaponItemRef (string id) : base(id) { }
}

public class WeaponItemRef : ItemRef {
	public float damage;
	public float dispersion;
	public DamageType damageType;

	public WeaponItemRef (string id) : base(id) { }

	/// <summary>
	/// MAGIC maps to MAGIC_DAMAGE and everything else to DAMAGE, the same rule as
	/// HandArtefactItemRef.
	/// </summary>
	public override void GetMainProperty(out ActorProperty property, out float value_) {
		property = damageType == DamageType.MAGIC ? ActorProperty.MAGIC_DAMAGE : ActorProperty.DAMAGE;
		value_ = damage;
	}
}

public class ProjectileItemRef : WeaponItemRef {
	public string projectileFx;
	public float projectileVelocity;

	public ProjectileItemRef (string id) : base(id) { }
}

public class ArmorItemRef : ItemRef {
	public float defence;
	public float magicDefence;

	public ArmorItemRef (string id) : base(id) { }

	/// <summary>
	/// Only defence is reported as the main property; magicDefence is left out.
	/// </summary>
	public override void GetMainProperty(out ActorProperty property, out float value_) {
		property = ActorProperty.DEFENCE;
		value_ = defence;
	}
}

public class ShieldItemRef : ArmorItemRef {
	public int blockRate;

	public ShieldItemRef (string id) : base(id) { }
}
