/// <summary>
/// The item slot the item would fit in on the hero
/// </summary>
public enum ItemSlot
{
	HEAD = 0,
	MAIN_HAND,
	OFF_HAND,
	BOTH_HANDS,
	JEWEL_1,
	JEWEL_2,
	BODY,
	FEETS,

	INVENTORY
}

/// <summary>
/// The item slot the item would fit in on the hero, with special consideration for the GUI
/// </summary>
public enum ItemSlotGUI
{
	/// <summary>
	/// There is no BOTH_HANDS here, so values from JEWEL_1 on differ from ItemSlot, e.g. BODY is 5
	/// here but 6 there.
	/// </summary>
	HEAD			= 0,
	MAIN_HAND,
	OFF_HAND,
	JEWEL_1,
	JEWEL_2,
	BODY,
	FEETS,
	
	NONE
}

/// <summary>
/// Determines the rarity of an item. 1 is common, 5 is epic. In general rule-of-thumb interms of value and power...
///  RARITY_1 = RARE_1
///  RARITY_2 = RARE_2
///  RARITY_3 = LEGENDARY
///  RARITY_4 = EPIC
///  RARITY_5 = GODLIKE
/// </summary>
public enum ItemRarity
{
	RARITY_1,
	RARITY_2,
	RARITY_3,
	RARITY_4,
	RARITY_5,
	/// <summary>
	/// NUM_RARITIES is 5, a count rather than a rarity.
	/// </summary>
	NUM_RARITIES
}
