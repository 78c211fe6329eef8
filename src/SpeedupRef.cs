/// <summary>
/// speedup class to accelerate involved processes ( i.e. crafting ) via hard purchase
/// </summary>
public class SpeedupRef : ReferenceItem {
	public int seconds;
	
	/// <summary>
	/// xml key for currency field to buy speedup
	/// </summary>
	public string currency;
	
	/// <summary>
	/// value for currency field to buy speedup
	/// </summary>
	public int price;
	
	public SpeedupRef (string id) : base(id) {}
}
