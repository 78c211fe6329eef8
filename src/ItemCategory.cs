/// <summary>
/// The order differs from ItemSlot, so convert between them by name, not numeric value.
/// </summary>
public enum ItemCategory
{
	MAIN_HAND,
	BOTH_HANDS,
	OFF_HAND,
	BODY,
	HEAD,
	FEETS,
	JEWEL,
	
	NONE, // for SE only
};
