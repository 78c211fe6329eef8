using System.Collections.Generic;
using Zenmetor.Localization;

public class HeroPackRef : ReferenceItem {
	public enum PackRarity
	{
		// gray
		COMMON = 0,
		// green
		UNCOMMON = 1,
		// blue
		RARE = 2
	}
	
	/// <summary>
	/// name of the hero in pack
	/// </summary>
	public string heroRef;
	
	/// <summary>
	/// hero level in pack
	/// </summary>
	public int level;
	public PackRarity rarity;
	public string specialAbility;
	
	/// <summary>
	/// Items supplied with this hero unit upon purchase
	/// </summary>
	public List<string> items;

	/// <summary>
	/// Abilities supplied with this hero unit upon purchase
	/// </summary>
	public List<string> abilities;

	
	/// <summary>
	/// price in hard currency to purchase the hero pack for the first time
	/// </summary>
	public int price;
	
	/// <summary>
	/// price in hard currency to extra purchase the hero pack 
	/// </summary>
	public int extraPriceCoef;
	
	/// <summary>
	/// currency to purchase with
	/// </summary>
	public string currency;

	/// <summary>
	/// hero level to unlock for free
	/// </summary>
	public int unlockLevel;

	/// <summary>
	/// price in soft currency to unlock by purchasing
	/// </summary>
	public int unlockPrice;

	/// <summary>
	/// currency to unlock with
	/// </summary>
	public string unlockCurrency;

	/// <summary>
	/// xml id for the description of hero pack
	/// </summary>
	public string descriptionId; 

	
	/// <summary>
	/// list of pre-built Item references for items field
	/// </summary>
	public List<ItemRef> itemRefs;


	public string description {
		get { return Strings.GetString( descriptionId); }
		private set {}
	}



	
	public HeroPackRef (string id) : base(id) {}

	public override void OnDeserialized ()
	{
		// Rebuilt from scratch on each call, so loading again does not duplicate entries.
		itemRefs = new List<ItemRef>();
		// pre-build ItemRefs list according to ids specified in xml
		if (items != null) {
			items.ForEach(itemId => {
				var itemRef = Reference.Find<ItemRef>(itemId);
				if (itemRef != null) {
					itemRefs.Add(itemRef);
				}
			});
		}
		// The base call runs only after itemRefs is filled.
		base.OnDeserialized();
	}
	
}
