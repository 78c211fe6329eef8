/// <summary>
/// Currency pack to be bought in the shop
/// </summary>
public class CurrencyRef : ReferenceItem {
	public string nameId;
	public string lootPrefab;
	public string texture;
	public string currency;
	public int price;
	public int discountPrice;
	public ItemRarity rarity;
	public int multiplier;
	

	/// <summary>
	/// Looked up from nameId on every read. The setter ignores any value.
	/// </summary>
	public string name {
		get { return Zenmetor.Localization.Strings.GetString( nameId); }
		private set {}
	}

	public CurrencyRef (string id) : base(id) {
	}
}
