/*
 * Manages a hero's equipment slot panel. Init collects every EquipingSlot under this object into a
 * map keyed by its GUI slot and forwards their presses as SlotGUISelected. SetHero resets all
 * slots. With no hero it shows filter mode; otherwise it fills the slots with the hero's equipped
 * items, picks the class silhouette and hides class-specific slots. HighlightSlots marks one slot
 * as selected and shows its item in the preview.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SlotsContainer : MonoBehaviour
{
	public SelectedItemPreview itemPreview;
	public LevelPlate levelPlate;
	public StatsBoard statsBoard;
	public PackedSprite maleSiluette;
	public PackedSprite femaleSiluette;
	
	public event Action<ItemSlotGUI> SlotGUISelected;
	public ItemSlotGUI highlightedSlot { get; private set; }
	
	Dictionary<ItemSlotGUI, EquipingSlot> _slotsButtons = new Dictionary<ItemSlotGUI, EquipingSlot>();
	
	//////////////////////////////////////////////////
	// Public methods
	//////////////////////////////////////////////////
	
	public void HighlightSlots(ItemSlotGUI slot)
	{
		List<ItemSlotGUI> slotsList = new List<ItemSlotGUI>();
		slotsList.Add(slot);
		HighlightSlots(slotsList);
	}
	
	public void HighlightSlots(List<ItemSlotGUI> slotsList)
	{
		// Every slot is deselected first; then only the first list entry is marked, and later
		// entries are ignored.
		foreach(KeyValuePair<ItemSlotGUI, EquipingSlot> entry in _slotsButtons)
		{
			entry.Value.selected = false;
		}
		
		for (int i = 0; i < slotsList.Count; i++)
		{
			if (_slotsButtons.ContainsKey(slotsList[i]) && i == 0)
				_slotsButtons[slotsList[i]].selected = true;
		}
		
		// An empty list, or a first slot missing from the map, clears the highlight to NONE and
		// empties the preview.
		if (slotsList.Count != 0 && _slotsButtons.ContainsKey(slotsList[0]))
		{
			itemPreview.currentItem = _slotsButtons[slotsList[0]].item;
			highlightedSlot = slotsList[0];
		}
		else
		{
			highlightedSlot = ItemSlotGUI.NONE;
			itemPreview.currentItem = null;
		}
	}
	
	private void SetSlotsText(string text)
	{
		foreach(KeyValuePair<ItemSlotGUI, EquipingSlot> entry in _slotsButtons)
		{
			entry.Value.slotLabel.Text = text;
		}
	}
	
	public void Init()
	{
		highlightedSlot = ItemSlotGUI.NONE;
		
		EquipingSlotInitializer[] slotsList = gameObject.GetComponentsInChildren<EquipingSlotInitializer>();
		foreach(EquipingSlotInitializer slot in slotsList)
		{
			slot.GetSlot().Init();
			slot.GetSlot().OnGUISlotPressed += OnSlotButtonTaped;
			// Slots that share a GUI slot value overwrite each other in the map, so the last one
			// found wins, though every one stays subscribed.
			_slotsButtons[slot.GetSlot().guiSlot] = slot.GetSlot();
		}
	}
	
	void OnDestroy()
	{
		// Setting the event to null drops all outside subscribers when the panel is destroyed.
		SlotGUISelected = null;
		_slotsButtons.Clear();
	}
	
	public void SetHero(Hero hero, CoreContext core)
	{
		levelPlate.SetHero(hero);
		statsBoard.SetHero(hero);
		levelPlate.gameObject.SetActiveRecursively(hero != null);
		statsBoard.gameObject.SetActiveRecursively(hero != null);
		itemPreview.currentItem = null;
		// Highlighting an empty list resets highlightedSlot to NONE; slot items and hidden flags
		// are then cleared before the hero's data is applied.
		HighlightSlots(new List<ItemSlotGUI>());
		foreach(KeyValuePair<ItemSlotGUI, EquipingSlot> entry in _slotsButtons)
		{
			entry.Value.item = null;
		}
		
		foreach(KeyValuePair<ItemSlotGUI, EquipingSlot> entry in _slotsButtons)
		{
			entry.Value.SetHided(false);
		}
		
		if (hero == null)
		{
			maleSiluette.gameObject.SetActiveRecursively(false);
			femaleSiluette.gameObject.SetActiveRecursively(false);

			SetSlotsText(Zenmetor.Localization.Strings.GetString("Tap to Filter"));
		}
		else
		{
			SetSlotsText(Zenmetor.Localization.Strings.GetString("Tap to Add"));
			
			ClassHeroRef classHeroRef = Reference.Find<ClassHeroRef>(hero.refId);
			maleSiluette.gameObject.SetActiveRecursively(classHeroRef.sex == ClassHeroRef.Sex.male);
			femaleSiluette.gameObject.SetActiveRecursively(classHeroRef.sex == ClassHeroRef.Sex.female);
		
			// Hiding runs after the unhiding above, so only the slots listed for this class stay
			// hidden.
			foreach (ItemSlotGUI guiSlot in classHeroRef.hidedGuiSlotsList)
			{
				if (_slotsButtons.ContainsKey(guiSlot))
				{
					_slotsButtons[guiSlot].SetHided(true);
				}
			}
			
			foreach (KeyValuePair<ItemSlot, Item> equiped in hero.EquipedItems(core))
			{
				MetaItem metaItem = new MetaItem(new MetaItem.Profile()
				                                 {
					itemRef = Reference.Find<ItemRef>(equiped.Value.refId),
					item = equiped.Value,
				}, core);
				
				// One equipped item can fill several GUI slots: the same MetaItem is placed in
				// every slot that AccordingSlots lists and that exists in the map.
				List<ItemSlotGUI> forSlots = EquipingSlot.AccordingSlots(equiped.Key);
				foreach (ItemSlotGUI guiSlot in forSlots)
				{
					if (_slotsButtons.ContainsKey(guiSlot))
					{
						_slotsButtons[guiSlot].item = metaItem;
					}
				}
			}
		}
	}
	
	void OnSlotButtonTaped(ItemSlotGUI slot)
	{
		LangUtils.InvokeEvent(SlotGUISelected, slot);
	}
}
