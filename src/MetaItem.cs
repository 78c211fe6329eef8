/*
 * Bundles what is known about one item: its reference data, the player's owned instance, its shop
 * entry and its UI element. It also keeps a set of flags telling which of these are present. The
 * constructor and every property setter call UpdateState, which recomputes the flags. UpdateState
 * also rebuilds itemProperties from the owned item when there is one, from the reference
 * otherwise, and sets it to null when neither is present.
 */
using System;
using UnityEngine;

public class MetaItem
{
	//////////////////////////////////////////////////
	// Public variables
	//////////////////////////////////////////////////
	
	public struct Profile
	{
		public ItemRef itemRef;
		public Item item;
		public ItemShopItem shopItem;
		/// <summary>
		/// The UI element.
		/// </summary>
		public ItemStoreElement uiElement;
	}
	
	[Flags]
	public enum State
	{
		/// <summary>
		/// The flags combine: an owned item listed in the shop with a UI element has OWNED | INSHOP
		/// | HAS_UI, and EMPTY is set only when itemRef is null.
		/// </summary>
		EMPTY = 1 << 0,
		INSHOP = 1 << 1,
		OWNED = 1 << 2,
		HAS_UI = 1 << 3,
	}
	
	public ItemRef itemRef
	{
		get { return _itemRef; }
		set 
		{
			_itemRef = value;
			// The setters read the core context from App.Instance(), so the app must exist before
			// any field is assigned, including during construction.
			UpdateState(App.Instance().coreCtx);
		}
	}
	
	public Item item
	{
		get { return _item; }
		set 
		{
			_item = value;
			UpdateState(App.Instance().coreCtx);
		}
	}
	
	public ItemShopItem shopItem
	{
		get { return _shopItem; }
		set 
		{
			_shopItem = value;
			UpdateState(App.Instance().coreCtx);
		}
	}
	
	public ItemStoreElement uiElement
	{
		get { return _uiElement; }
		set 
		{
			_uiElement = value;
			UpdateState(App.Instance().coreCtx);
		}
	}
	
	public ItemProperties itemProperties { 
		get { return _itemProperties; }
		set
		{
		}
	}
	
	public FlagsWrapper<State> state
	{ get { return _state; } }
	
	//////////////////////////////////////////////////
	// Construction
	//////////////////////////////////////////////////
	
	public MetaItem(MetaItem.Profile profile, CoreContext core)
	{
		itemRef = profile.itemRef;
		item = profile.item;
		shopItem = profile.shopItem;
		uiElement = profile.uiElement;
		if (item != null && itemRef != null && item.refId != itemRef.id)
		{
		}
		if (item != null && shopItem != null && item.refId != shopItem.nameId)
		{
		}
		
		// Each of the constructor's four assignments has already recomputed the state; this last
		// call repeats it using the context that was passed in.
		UpdateState(core);
	}
	//////////////////////////////////////////////////
	// Private variables
	//////////////////////////////////////////////////
	
	private ItemRef _itemRef;
	private Item _item;
	private ItemShopItem _shopItem;
	private ItemStoreElement _uiElement;
	private ItemProperties _itemProperties;
	private FlagsWrapper<State> _state = new FlagsWrapper<State>();
	
	//////////////////////////////////////////////////
	// Private functions
	//////////////////////////////////////////////////
	
	private void UpdateState(CoreContext core)
	{
		_state.Set(State.EMPTY, itemRef == null);
		_state.Set(State.OWNED, item != null);
		_state.Set(State.INSHOP, shopItem != null);
		_state.Set(State.HAS_UI, uiElement != null);
		if (item != null)
		{
			_itemProperties = new ItemProperties(item,core);
		}
		else if (itemRef != null)
		{
			_itemProperties = new ItemProperties(itemRef);
		}
		else
		{
			_itemProperties = null;
		}
	}
}
