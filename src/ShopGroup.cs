/// <summary>
/// Possible shop groups
/// </summary>
public enum ShopGroup
{
	/// <summary>
	/// Values run implicitly from zero, so new groups appended at the end keep existing numbers.
	/// </summary>
	HEROES,
	CURRENCY,
	CURRENCY_SOFT,
	CURRENCY_PLAYHAVEN,
	ITEMS,
  	HERO_PACKS
};
