/// <summary>
/// Holds tier data whose five per-rarity coefficients are copied into KRarities after
/// deserialization, with index 0 holding KRarity1 and index 4 holding KRarity5.
/// </summary>
public class TierRef : ReferenceItem {
	public int number;
	
	public float KRarity1;
	public float KRarity2;
	public float KRarity3;
	public float KRarity4;
	public float KRarity5;
	
	/// <summary>
	/// deserialized xml values
	/// </summary>

	public float[] KRarities;
	
	public TierRef (string id) : base(id) { }

	public override void OnDeserialized ()
	{
		KRarities = new float[] {KRarity1, KRarity2, KRarity3, KRarity4, KRarity5};
		base.OnDeserialized ();
	}
}
