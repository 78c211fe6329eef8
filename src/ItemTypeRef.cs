using System.Collections.Generic;

public class ItemTypeRef : ReferenceItem
{
	/// <summary>
	/// Deserialized slot string
	/// </summary>
	public ItemSlot firstSlot;
	/// <summary>
	/// Deserialized slot string.
	/// </summary>
	public ItemSlot secondSlot;

	/// <summary>
	/// Deserialized slot 1 users list
	/// </summary>
	public List<ClassHeroRef> firstSlotUsers;
	/// <summary>
	/// Deserialized slot 2 users list
	/// </summary>
	public List<ClassHeroRef> secondSlotUsers;

	/// <summary>
	/// Slot string
	/// </summary>
	public string slot1;
	/// <summary>
	/// Slot 1 users list
	/// </summary>
	public string slot1Users;
	/// <summary>
	/// Slot string
	/// </summary>
	public string slot2;
	/// <summary>
	/// Slot 2 users list
	/// </summary>
	public string slot2Users;
	
	public string type;

	public ItemCategory storeCategory;
	/// <summary>
	/// string represents name of category in google analytics
	/// </summary>
	public string flurry_category;

	public ItemTypeRef(string id) : base(id) {}

	public override void OnDeserialized ()
	{
		// Only an exact empty string falls back to INVENTORY. Any other text, including null, goes
		// to StringToEnum.
		if (slot1 == string.Empty) {
			firstSlot = ItemSlot.INVENTORY;
		}else{
			firstSlot = LangUtils.StringToEnum<ItemSlot>(slot1);
		}
		if (slot2 == string.Empty) {
			secondSlot = ItemSlot.INVENTORY;
		}else{
			secondSlot = LangUtils.StringToEnum<ItemSlot>(slot2);
		}
		
		// Hero user lists are parsed again from the raw strings on every call.
		firstSlotUsers = Reference.DeserializeHeroes(slot1Users);
		secondSlotUsers = Reference.DeserializeHeroes(slot2Users);
	}
}
