/*
 * Runs a drop-down group selector for a shop: one selected-group button sits at the container
 * origin, and clicking it opens or closes a list of every configured group. Opening instantiates
 * one button per group, stacks them downward below the selected button, calls BringIn on each and
 * adds a shadow child. Closing, or picking a listed group, records the selection, has the item
 * container show it, fades out the listed buttons and removes the shadow. Init must run first,
 * because Fold and Unfold use the stored config and item container.
 */
using System;
using System.Collections.Generic;
using Zenmetor.AssetBundles;
using UnityEngine;

public class ComboStoreFrontGroupContainer : StoreFrontGroupContainer
{
	private enum State
	{
		Folding,
		Unfolding
	}

	public GameObject ShadowPrefab;

	public GameObject SelectedGroupPrefab;

	private GameObject _selectedGroupButton;

	private ShopConfigGroup _selectedShopConfigGroup;

	/// <summary>
	/// Decides what a click on the selected button does: in Folding it opens the list, in Unfolding
	/// it closes it.
	/// </summary>
	private ComboStoreFrontGroupContainer.State _state;

	private List<ComboStoreFrontGroupButton> _groupButtons;

	private StoreFrontItemContainer _itemContainer;

	private ShopConfig _shopConfig;

	public List<ComboStoreFrontGroupButton> groupButtons
	{
		get
		{
			return this._groupButtons;
		}
	}

	public override ShopConfigGroup GetSelectedGroup()
	{
		return this._selectedShopConfigGroup;
	}

	private void Awake()
	{
		this._state = ComboStoreFrontGroupContainer.State.Folding;
	}

	public override void Init(ShopConfig shopConfig, StoreFrontItemContainer itemContainer)
	{
		this._shopConfig = shopConfig;
		this._itemContainer = itemContainer;
		this.Clear();
		// With no groups, Fold never runs and no selected button exists, so Unfold, which reads
		// that button's height, needs a prior Fold.
		if (shopConfig.groups.Count > 0)
		{
			this.Fold(shopConfig.groups[0]);
		}
	}

	public override void Clear()
	{
		this._groupButtons = null;
		this._state = ComboStoreFrontGroupContainer.State.Folding;
	}

	public override void SelectGroup(ShopConfigGroup shopConfigGroup)
	{
		this.Fold(shopConfigGroup);
	}

	private void AddGroupButton(ComboStoreFrontGroupButton comboStoreFrontGroupButton)
	{
		if (this._groupButtons == null)
		{
			this._groupButtons = new List<ComboStoreFrontGroupButton>();
		}
		// Parenting to the container makes the later localPosition values relative to it.
		comboStoreFrontGroupButton.gameObject.transform.parent = base.transform;
		comboStoreFrontGroupButton.gameObject.transform.localPosition = Vector3.zero;
		comboStoreFrontGroupButton.SetOnClickDelegate(new StoreFrontGroupButton.OnClickDelegate(this.OnGroupClicked));
		this._groupButtons.Add(comboStoreFrontGroupButton);
	}

	private void RemoveGroupButtons()
	{
		if (this._groupButtons != null)
		{
			using (List<ComboStoreFrontGroupButton>.Enumerator enumerator = this._groupButtons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ComboStoreFrontGroupButton current = enumerator.Current;
					current.FadeOut();
				}
			}
			// The reference is dropped after FadeOut is called on each button, so the next Unfold
			// starts a new list.
			this._groupButtons = null;
		}
	}

	private void Unshadow()
	{
		// Looks up the name that Shadow assigns. Detaching first keeps the object out of this
		// lookup, since Destroy only takes effect at the end of the frame.
		Transform transform = base.transform.FindChild("__storeShadow");
		if (transform != null)
		{
			transform.parent = null;
			UnityEngine.Object.Destroy(transform.gameObject);
		}
	}

	public void Fold(ShopConfigGroup shopConfigGroup)
	{
		this._state = ComboStoreFrontGroupContainer.State.Folding;
		this._selectedShopConfigGroup = shopConfigGroup;
		this._itemContainer.ShowGroup(this._selectedShopConfigGroup);
		// The selected button is created once and reused, then re-initialised with the new group
		// on every Fold.
		if (this._selectedGroupButton == null)
		{
			this._selectedGroupButton = (UnityEngine.Object.Instantiate(this.SelectedGroupPrefab) as GameObject);
			this._selectedGroupButton.transform.parent = base.gameObject.transform;
			this._selectedGroupButton.transform.localPosition = Vector3.zero;
		}
		ComboStoreFrontGroupButton component = this._selectedGroupButton.GetComponent<ComboStoreFrontGroupButton>();
		component.SetOnClickDelegate(new StoreFrontGroupButton.OnClickDelegate(this.OnSelectedGroupButtonClicked));
		component.Init(this._selectedShopConfigGroup, this);
		this.RemoveGroupButtons();
		this.Unshadow();
	}

	private void Shadow()
	{
		if (this.ShadowPrefab != null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.ShadowPrefab) as GameObject;
			gameObject.name = "__storeShadow";
			gameObject.transform.parent = base.gameObject.transform;
		}
	}

	public void Unfold()
	{
		this._state = ComboStoreFrontGroupContainer.State.Unfolding;
		// Buttons stack downward from the selected button's bottom edge. With a selected height of
		// 40 and list buttons of 30, they sit at -40, -70 and -100.
		float buttonY = -1f * this._selectedGroupButton.GetComponent<ComboStoreFrontGroupButton>().height;
		foreach (ShopConfigGroup current in this._shopConfig.groups)
		{
			// Resources is tried first, with asset bundles as the fallback for the same prefab
			// path.
			UnityEngine.Object original = Resources.Load(current.prefab);
			if (original == null)
			{
				original = global::Zenmetor.AssetBundles.AssetBundles.Load(current.prefab);
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
			ComboStoreFrontGroupButton component = gameObject.GetComponent<ComboStoreFrontGroupButton>();
			component.Init(current, this);
			this.AddGroupButton(component);
			Vector3 zero = new Vector3(0f, buttonY, 0f);
			component.transform.localPosition = zero;
			buttonY -= component.height;
		}
		// BringIn runs only after every button has been placed.
		foreach (ComboStoreFrontGroupButton current2 in this._groupButtons)
		{
			current2.BringIn();
		}
		// Each Unfold adds a shadow, and each Fold removes one by name.
		this.Shadow();
	}

	private void OnSelectedGroupButtonClicked(StoreFrontGroupButton groupButton)
	{
		switch (this._state)
		{
		case ComboStoreFrontGroupContainer.State.Folding:
			this.Unfold();
			break;
		case ComboStoreFrontGroupContainer.State.Unfolding:
			// When the list is open, clicking the selected button folds back onto its own group.
			this.Fold(groupButton.shopConfigGroup);
			break;
		}
	}

	private void OnGroupClicked(StoreFrontGroupButton groupButton)
	{
		this.Fold(groupButton.shopConfigGroup);
	}
}
