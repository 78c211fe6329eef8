/*
 * Holds item upgrade step data, with a cost element, soft price, hard price, probability and
 * coefficient for each of five rarities. After deserialization these flat fields are regrouped
 * into arrays indexed by rarity minus one.
 */
using System.Xml;
using System.Collections.Generic;

public class ItemUpgradeRef : ReferenceItem {

	public static int NUMBER_UPGRADE_WITH_EFFECT = 2;
	
	public int number;

	/// <summary>
	/// this is xml element strings.
	/// format is name=value/name=value/...../name=value
	/// </summary>
	public XmlElement costRarity1;
	public XmlElement costRarity2;
	public XmlElement costRarity3;
	public XmlElement costRarity4;
	public XmlElement costRarity5;
	
	public int softRarity1;
	public int hardRarity1;
	public int probability1;
	
	public int softRarity2;
	public int hardRarity2;
	public int probability2;
	
	public int softRarity3;
	public int hardRarity3;
	public int probability3;
	
	public int softRarity4;
	public int hardRarity4;
	public int probability4;
	
	public int softRarity5;
	public int hardRarity5;
	public int probability5;
		
	public float KRarity1;
	public float KRarity2;
	public float KRarity3;
	public float KRarity4;
	public float KRarity5;
	
	/// <summary>
	/// deserialized xml values
	/// </summary>
	public List<PlayerData.Currency>[] currencies;
	public float[] KRarities;
	public int[] softPrices;
	public int[] hardPrices;
	public int[] softProbabilities;

	
	public ItemUpgradeRef (string id) : base(id) { }

	public override void OnDeserialized ()
	{
		// Each array keeps the field order, so index 0 is rarity 1 and index 4 is rarity 5;
		// softPrices[2], for example, is softRarity3.
		KRarities = new float[] {KRarity1, KRarity2, KRarity3, KRarity4, KRarity5};
		softPrices = new int[] {softRarity1, softRarity2, softRarity3, softRarity4, softRarity5};
		hardPrices = new int[] {hardRarity1, hardRarity2, hardRarity3, hardRarity4, hardRarity5};
		softProbabilities = new int[] {probability1, probability2, probability3, probability4, probability5};
		// Always five slots, each filled from the matching costRarity element through
		// ActorXmlHelper.GetUpgradeCost.
		currencies = new List<PlayerData.Currency>[5];
		currencies[0] = ActorXmlHelper.GetUpgradeCost(costRarity1);
		currencies[1] = ActorXmlHelper.GetUpgradeCost(costRarity2);
		currencies[2] = ActorXmlHelper.GetUpgradeCost(costRarity3);
		currencies[3] = ActorXmlHelper.GetUpgradeCost(costRarity4);
		currencies[4] = ActorXmlHelper.GetUpgradeCost(costRarity5);
		
		// ReferenceItem's OnDeserialized is empty, so calling it last does not change the arrays.
		base.OnDeserialized ();
	}
}
