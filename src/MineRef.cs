/// <summary>
/// Class data for city mine struct. Represents one instance of the mines
/// </summary>
public class MineRef : ReferenceItem 
{
	/// <summary>
	/// Name of the battle location used in the mine
	/// </summary>
	public string battleId;
	
	/// <summary>
	/// Minimum mine occupation time, before the raid is available
	/// </summary>
	public float minOwningTime;
	
	/// <summary>
	/// Maximum mine occupation time, after which the raid is available
	/// </summary>
	public float maxOwningTime;
	
	/// <summary>
	/// How often passive mine income is generated (in minutes)
	/// </summary>
	public float goldIncomePeriod;
	
	/// <summary>
	/// How much gold is received on each generation period
	/// </summary>
	public int income;

	/// <param name='id'>
	/// ID of the mine data ref field
	/// </param>
	public MineRef (string id) : base(id) { }
}
