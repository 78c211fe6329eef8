using System.Collections.Generic;
using System.Linq;

public class WaveRef : ReferenceItem {
	
	//monsters that always spawn
	public List<string> monstersEssential;

	//monsters that comprise random monsters list and used to generateMonsterCount from them
	public List<string> monstersRandom;
	
	public int minMonsterPerWave;
	public int maxMonsterPerWave;
	
	/// <summary>
	/// quantity of monsters to add for each additional party level
	/// </summary>
	public float monsterPerLevel;
	
	/// <summary>
	/// hit points for the wave to spawn or combine with next waves into a group. modified for players level
	/// </summary>
	public int hitPointLimit;

	
	// used to compare with limit. modified for players level
	public int hitPointPerWave;

	//time waited before each monster spawn in a wave
	public float minDelay;
	public float maxDelay;
	
	// time to wait before spawning an overlapping wave or group of waves when overlap is > 0
	// previous wave or group of waves may not be completed
	public float overlap;
	
	// values are received from processing xml
	public List<string> spawnDirection;

	public List<ClassMonsterRef> monstersEssentialRefs = new List<ClassMonsterRef>();
	public List<ClassMonsterRef> monstersRandomRefs = new List<ClassMonsterRef>();
	
	public WaveRef (string id) : base(id) { }
	
	/// <summary>
	/// Each target list is cleared first, so loading again does not duplicate monsters.
	/// </summary>
	public override void OnDeserialized ()
	{
		DeserializeMonsters(monstersEssentialRefs, monstersEssential);
		DeserializeMonsters(monstersRandomRefs, monstersRandom);
	}
	
	private void DeserializeMonsters(List<ClassMonsterRef> monsters, List<string> ids) {
		monsters.Clear();
		// Runs from the last id to the first, so the refs end up in reverse order of the xml list.
		// Unknown ids are skipped, and ids must not be null.
		for(var n = ids.Count-1; n >= 0; --n) {
			var monster = Reference.Find<ClassMonsterRef>(ids[n]);
			if (monster != null) {
				monsters.Add(monster);
			}
		}
	}
		
}
