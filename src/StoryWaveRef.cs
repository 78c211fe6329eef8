public class StoryWaveRef : ReferenceItem
{
	public string missionId;
	
	/// <summary>
	/// 1-based; StoryMissionRef stores this wave at index sceneNumber-1.
	/// </summary>
	public int sceneNumber;
	public string locationId;
	public string sceneId; // battle scene to spawn
	
	public string condition;
	public float timeLimit;

	public int waveNumber;
	public string wave; // wave id
	
	public StoryWaveRef(string id) : base(id) {}
}
