/*
 * Builds a row of portraits for party slots -1 to -4 and keeps one slot selected. Init creates a
 * portrait per slot, using the "None" prefab for empty slots, and lays them out from the plate's
 * left edge. It subscribes to their presses and selects slot -1. SlotPressed moves the selection
 * highlight, and UpdateSlot rebuilds one portrait after the party changes while keeping its
 * position and selection.
 */
using System.Collections.Generic;
using Generic = System.Collections.Generic;
using UnityEngine;

public class PartyButtonsPlate : MonoBehaviour
{
	private CoreContext _coreContext;
	private int _selectedSlot;
    /// <summary>
    /// Gap between portraits and before the first one.
    /// </summary>
    static float spacing = 40;
	
	private Generic.Dictionary<int, HeroPortrait> _slotPortraits = new Generic.Dictionary<int, HeroPortrait>();

    public int selectedSlot
    {
        get { return _selectedSlot; }
        // Assigning goes through SlotPressed, so the highlight moves with the value.
        set { SlotPressed(value); }
    }

	public void Init(CoreContext coreContext)
	{
		_coreContext = coreContext;

        Dictionary<int, Hero> heroes = coreContext.heroesInPartyDictionary;

		float currentX = spacing;

        float width = gameObject.GetComponent<PackedSprite>().width;

        for (int slot = -1; slot >= -4; slot--)
        {
            string texture = "None";

            if (heroes.ContainsKey(slot))
            {
                texture = Reference.Find<ClassHeroRef>(heroes[slot].refId).texturePortrait;
            }

            GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait" + texture);
			HeroPortrait portrait = go.GetComponent<HeroPortrait>();

			portrait.PortraitWithSlotPressed += SlotPressed;

			portrait.selected = false;

			portrait.slot = slot;

			go.transform.parent = transform;

			// Places the portrait's left edge currentX units from the plate's left edge. For a
			// 600-wide plate and 100-wide portraits, the first sits at 50 + 40 - 300 = -210 and
			// currentX becomes 180.
			go.transform.localPosition = new Vector3(portrait.GetSize().x /2 + currentX - width/2, 0, 0);

			currentX += portrait.GetSize().x + spacing;

			_slotPortraits[slot] = portrait;
        }
		
		// _selectedSlot starts at 0, so selecting -1 passes the equality check.
		SlotPressed(-1);
    }

	private void SlotPressed(int slot)
	{
		// Pressing the selected slot again does nothing.
		if (slot == _selectedSlot)
			return;
		
		// 0 means nothing is selected yet.
		if (_selectedSlot != 0 && _slotPortraits.ContainsKey(_selectedSlot))
			_slotPortraits[_selectedSlot].selected = false;
			
		_selectedSlot = slot;
		
		// A slot with no portrait is still stored as selected, but nothing is highlighted.
		if (_slotPortraits.ContainsKey(_selectedSlot))
		{
			_slotPortraits[_selectedSlot].selected = true;
        }			
	}

	public void UpdateSlot(int slot)
	{
		// The slot must already exist from Init; otherwise the dictionary indexer throws.
		bool selected = _slotPortraits[slot].selected;
		Vector3 pos = _slotPortraits[slot].transform.localPosition;
		
		Destroy(_slotPortraits[slot].gameObject);
		
        string texture = "None";

        if (_coreContext.heroesInPartyDictionary.ContainsKey(slot))
        {
            texture = Reference.Find<ClassHeroRef>(_coreContext.heroesInPartyDictionary[slot].refId).texturePortrait;
        }

        GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait" + texture);
		go.transform.parent = transform;
		go.transform.localPosition = pos;
		HeroPortrait portrait = go.GetComponent<HeroPortrait>();
		portrait.selected = selected;
		portrait.slot = slot;
		portrait.PortraitWithSlotPressed += SlotPressed;
		_slotPortraits[slot] = portrait;
	}
}
