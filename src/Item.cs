/*
 * Item entity holding a reference id, an owner, a slot and an encrypted upgrade level. The effect
 * profile and main property are computed lazily on first use, cached, and recomputed by Upgrade.
 * Equip and UnEquip change only owner and slot; the slot setter raises StateChanged only when the
 * value actually changes.
 */
using System;
using System.Xml.Serialization;
using Zenmetor.RuntimeDataProtection;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Item : Entity
{
	[Serializable]
	[XmlType("Item.Configuration")]
	public class Configuration : EntityConfiguration
	{
		public string refId;
		public string ownerId;
		public ItemSlot slot;
	}

	public bool isNew = false;

	public const int MAX_ITEMREF_ID_LENGTH = 20;
	private bool _referenceValid = true;
	private ItemRef _reference;
	public string refId = string.Empty;
	
	#region CursedBehavior

	public string ownerId = string.Empty;
	private ItemSlot _slot = ItemSlot.INVENTORY;
	
	public ItemSlot slot
	{
		get
		{
			return _slot;
		}
		set
		{
			ItemSlot oldValue = _slot;
			_slot = value;
			if(oldValue != _slot)
			{
				StateChanged();
			}
		}
	}

	#endregion CursedBehavior
	
	#region Upgradable

	private ActorItemEffectProfile _effectProfile;
	
	public Encrypted<int> upgrade = 0;
	#endregion Upgradable

	#region Adapt

	public ItemRef GetReference()
	{
		return Reference.GetReferenceById<ItemRef>(refId, ref _reference, ref _referenceValid);
	}
	
	public ActorItemEffectProfile GetItemEffect()
	{
		if(_effectProfile == null)
		{
			UpdateItemEffect();
		}
		return _effectProfile;
	}

	private void UpdateItemEffect()
	{
		_effectProfile = GetUpgradedItemEffectProfile(this);
	}
	
	private float _mainPropertyValue = float.NaN;// I have to use 'NaN' because 0 could be a valid value

	private ActorProperty _mainProperty = ActorProperty.UNDEFINED;
	/// <summary>
	/// Computes the main property only on the first call; later calls return the cached pair until
	/// Upgrade recomputes it.
	/// </summary>
	public void GetMainProperty(out ActorProperty mainProperty, out float mainPropertyValue, CoreContext core)
	{
		if (float.IsNaN(_mainPropertyValue))
		{
			UpdateMainProperty(core);
		}
		mainProperty = _mainProperty;
		mainPropertyValue = _mainPropertyValue;
	}
	
	private void UpdateMainProperty(CoreContext core)
	{
		ActorConfCalculator.GetUpgradedMainPropertyValue(this, out _mainProperty, out _mainPropertyValue, core);
	}

	/// <summary>
	/// Both caches are rebuilt right away, so upgraded values can be read immediately after this
	/// call.
	/// </summary>
	public void Upgrade(CoreContext core)
	{
		upgrade = upgrade + 1;
		UpdateItemEffect();
		UpdateMainProperty(core);
	}

	/// <summary>
	/// Reads the cached property, so before GetMainProperty or Upgrade has run this returns false.
	/// </summary>
	public bool isUpgradable()
	{
		return _mainProperty != ActorProperty.UNDEFINED;
	}

	/// <summary>
	/// An effect is looked up only when the reference has a non-empty effectId; otherwise null
	/// values are passed with hasEffectRef false.
	/// </summary>
	public static ActorItemEffectProfile GetUpgradedItemEffectProfile(Item item)
	{
		ItemRef itemRef = item.GetReference();
		ItemEffectRef effectReference = null;
		float[] effectValues = null;
		bool hasEffectRef = false;
		
		if(itemRef.effectId.Length > 0)
		{
			effectReference = ItemEffectRef.Find(itemRef.effectId, true);
			effectValues = itemRef.values;
			hasEffectRef = true;
		}
		
		return ActorConfCalculator.GetUpgradedItemEffectProfile(effectValues, effectReference, item.upgrade, hasEffectRef);
	}
	#endregion Upgrade

	public Item()
	{
	}

	/// <summary>
	/// The entity id is copied too, so the copy shares the source's id. Cached values are carried
	/// over to avoid recomputing them; isNew is not copied.
	/// </summary>
	public Item(Item other)
	{
		this.id = other.id;

		refId = other.refId;
		slot = other.slot;
		ownerId = other.ownerId;
		upgrade = other.upgrade;
		_effectProfile = other._effectProfile;
		_mainProperty = other._mainProperty;
		_mainPropertyValue = other._mainPropertyValue;
	}

	#region Adapt

	public static IEnumerable<ItemSlot> AllHeroSlotsReportedToFlurry()
	{
		yield return ItemSlot.HEAD;
		yield return ItemSlot.MAIN_HAND;
		yield return ItemSlot.OFF_HAND;
		yield return ItemSlot.JEWEL_1;
		yield return ItemSlot.JEWEL_2;
		yield return ItemSlot.BODY;
		yield return ItemSlot.FEETS;
	}

	/// <summary>
	/// Matches on refId, not on entity id, and returns the first match or null.
	/// </summary>
	public static Item GetItemByID(CoreContext coreCtx, string refID)
	{
		foreach (Item item in coreCtx.items)
		{
			if (item.refId == refID)
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// Uses the rarity value as an index into rarityTextColors and returns the Color components as
	/// "RGBA(r,g,b,a)".
	/// </summary>
	public string GetEZColorCode( App app )
	{
		ItemRef itemRef = Reference.Get<ItemRef>( this.refId );
		Color rarityColor = app.conf.shopConfig.rarityTextColors[(int)(itemRef.rarity)];

		return "RGBA(" + rarityColor.r + "," + rarityColor.g + "," + rarityColor.b + "," + rarityColor.a + ")";
	}


	/// <summary>
	/// Reads the cached _reference, which only GetReference fills, so GetReference has to run
	/// before this.
	/// </summary>
	public List<ClassHeroRef> GetAllApplyableHeroesRefs( CoreContext ctx )
	{
		List<ClassHeroRef> heroRefs = new List<ClassHeroRef>();


		List<ClassHeroRef> allHeroRefs = Reference.GetList<ClassHeroRef>();
		foreach ( ClassHeroRef heroRef in allHeroRefs )
		{
			if ( _reference.typeRef.firstSlotUsers.Contains(heroRef) || _reference.typeRef.secondSlotUsers.Contains(heroRef))
			{
				heroRefs.Add(heroRef);
			}
		}

		return heroRefs;
	}

	public Item Equip(string ownerId, ItemSlot slot)
	{
		this.ownerId = ownerId;
		this.slot = slot;
		return this;
	}

	public Item UnEquip()
	{
		this.ownerId = string.Empty;
		this.slot = ItemSlot.INVENTORY;
		return this;
	}

	public Configuration GetCfg()
	{
		return this.cfg as Configuration;
	}

	/// <summary>
	/// Upgrade and isNew are not restored from configuration.
	/// </summary>
	public override void Configure (EntityConfiguration cfg)
	{
		base.Configure (cfg);
		
		Configuration itemCfg = this.GetCfg();
		
		this.refId = itemCfg.refId;
		this.ownerId = itemCfg.ownerId;
		this.slot = itemCfg.slot;
	}

	#endregion
}
