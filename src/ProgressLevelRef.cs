/// <summary>
/// One data row per level; nothing is derived after loading.
/// </summary>
public class ProgressLevelRef : ReferenceItem
{	
	/// <summary>
	/// id for the level [1..20] instead of ref.id = levelX. X=[1..20]
	/// </summary>
	public int number;
	
	/// <summary>
	/// xp to be earned in order to reach this level
	/// </summary>
	public float xp;

	/// <summary>
	/// difference between xp on the previous level and xp on the current level
	/// </summary>
	public float deltaXp;
	
	/// <summary>
	/// soft currency price to upgrade the level
	/// </summary>
	public int softPrice;
	
	/// <summary>
	/// skill points to recieve after upgetading the level
	/// </summary>
	public int skillPoints;
	
	/// <summary>
	/// total amount of hard currency plus equal soft currency to get after upgrading level
	/// </summary>
	public int reward;

	/// <summary>
	/// level reward currency type to receive after level up
	/// </summary>
	public string currency;

	/// <summary>
	/// extra reward time in seconds to receive after level up
	/// </summary>
	public int timeSec;

	public ProgressLevelRef(string id) : base(id) { }
}
