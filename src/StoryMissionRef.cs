using System;
using System.Linq;
using System.Collections.Generic;

public class StoryMissionRef: ReferenceItem {

	// SHORT data container for a mission, it has a list of lists of waves in it, 
	// because battles can have multiple scenes and so the mission can have multiple starting waves for each scene
	public List<List<StoryWaveRef>> storeWaves = new List<List<StoryWaveRef>>();
	
	public StoryMissionRef(string id) : base(id) {}

	/// <summary>
	/// Clears storeWaves before filling, so loading again replaces the scene lists instead of
	/// appending to them.
	/// </summary>
	public override void OnDeserialized ()
	{
		// clear the data from previous loads
		storeWaves.Clear();
		// assign mission id to compare with
		var refId_ = id;
		
		// get all data for mission and sort it according to the scene and wave indexes
		var missionWaves = Reference.GetList<StoryWaveRef>().Where(x => x.missionId == refId_).OrderBy(x => 1000*x.sceneNumber+x.waveNumber).ToList();
		
		// Sorting by 1000*scene+wave puts scenes first while waveNumber stays below 1000, e.g.
		// scene 2 wave 3 gives 2003, before scene 3 wave 1 at 3001. Only one new list is added per
		// step, so scene numbers must start at 1 with no gaps.
		foreach(var missionWave in missionWaves) { 
			// if we moved on to the next scene
			if (storeWaves.Count <= missionWave.sceneNumber-1) {
				// fill list of lists with waves
				storeWaves.Add(new List<StoryWaveRef>());
			}
			// fill current scene list with waves
			storeWaves[missionWave.sceneNumber-1].Add(missionWave);
		}
	}
}
