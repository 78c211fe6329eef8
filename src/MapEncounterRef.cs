/// <summary>
/// Plain data for an encounter. The ';' lists are kept as raw strings and are not split here.
/// </summary>
[System.Serializable]
public class MapEncounterRef : ReferenceItem {

	/// <summary>
	/// map id for beginning of story mode and id of the mission sata to encounter
	/// </summary>
	public string regionId;

	public string mode;

	/// <summary>
	/// ';' separated list of missions
	/// </summary>
	public string assignments;

	/// <summary>
	/// ';' separated list of locations
	/// </summary>
	public string locations;
	
	/// <summary>
	/// ';' separated list of scenes
	/// </summary>
	public string battlescenes;

	/// <summary>
	/// sequential scene in pool. number 'sceneNumber' follows number 'maxSceneNumber'
	/// </summary>
	public int minSceneNumber;
	/// <summary>
	/// Upper bound paired with minSceneNumber.
	/// </summary>
	public int maxSceneNumber;


	/// <summary>
	/// amount of treasure encounters in chain
	/// </summary>
	public int treasureHuntQuantity;

	/// <summary>
	/// ';' separated list of item ids to pick a reward from when killing the important monster
	/// </summary>
	public string treasures;

	/// <summary>
	/// treasure hunt location
	/// </summary>
	public string treasureHuntScene;

	/// <summary>
	/// probability for the encounter to appear (0.0 - 1.0)
	/// </summary>
	public float treasureHuntChance;

	
	/// <summary>
	/// ';' separated list of scenes
	/// </summary>
	public string waves;
	
	/// <summary>
	/// sequential wave in pool. number 'wave' follows number 'maxSceneNumber'
	/// </summary>
	public int minWaveNumber;
	/// <summary>
	/// Upper bound paired with minWaveNumber.
	/// </summary>
	public int maxWaveNumber;
	
	/// <summary>
	/// quantity of waves to add for each additional party level
	/// </summary>
	public float wavePerLevel;
	
	/// <summary>
	/// hit point value that allows use of next scene. modified for players level
	/// </summary>
	public float hitPointPerScene;
	

	/// <summary>
	/// respawn time in seconds
	/// </summary>
	public float respawnTime;
	
	public MapEncounterRef (string id) : base(id) { }
	
}
