using System.Collections.Generic;

/// <summary>
/// requires and dependsOn start as empty lists, not null, so a mission with neither still yields
/// empty lists.
/// </summary>
public class MissionRef : ReferenceItem
{
	public string sourceEntityId;
	public List<string> battleIds;
	public List<string> targetEntityIds;
	
	/// <summary>
	/// For now is used only for tutorial missions
	/// </summary>
	public MissionCategory category;
	
	/// <summary>
	/// ID of the entity blocker, that should disappear after mission completion
	/// </summary>
	public string blockerId;
	
	/// <summary>
	/// ID of the unit, that should be spawned after mission completion
	/// </summary>
	public string requiredHeroId;
	
	/// <summary>
	/// Amount of the stars need to have completed the mission
	/// </summary>
	public int requiredStars;

	public bool isElite;
	
	/// <summary>
	/// List of the missions, that should be completed in order for this mission to be unlocked
	/// </summary>
	public List<string> requires = new List<string>();
	
	/// <summary>
	/// List of similar missions, that you could do in parallel so you will not have to complete this mission to go forward
	/// </summary>
	public List<string> dependsOn = new List<string>();
	
	public int minDependencies;

	
	/// <summary>
	/// image to slide from left (sprite texture 'name' field)
	/// </summary>
	public string leftImage;
	
	/// <summary>
	/// image to slide from right (sprite texture 'name' field)
	/// </summary>
	public string rightImage;
	
	/// <param name='id'>
	/// ID of the mission data ref field
	/// </param>
	public MissionRef (string id) : base(id) { }
}
