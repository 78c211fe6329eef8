/*
 * Holds sound clip settings and sound definitions as reference data; each SoundRef resolves its
 * clip ids into SoundClipRef objects during deserialization.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class SoundClipRef : ReferenceItem {
	public string clipName;
	public float volume;
	public bool useRandomPitch;
	public float minPitch;
	public float maxPitch;
	public SoundClipRef(string id) : base(id) { }
}

public class SoundRef : ReferenceItem {
	public int priority;
	public float volumeMultiplier;

	public List<string> audioClipsIds;
	public List<SoundClipRef> audioClips;
	

	public override void OnDeserialized ()
	{
		base.OnDeserialized();
		
		audioClips = new List<SoundClipRef>(audioClipsIds.Count);
		for(int i = 0; i < audioClipsIds.Count; ++i)
		{
			// Empty ids and ids with no matching SoundClipRef are skipped, so audioClips can be
			// shorter than audioClipsIds but keeps their order.
			if (audioClipsIds[i] == string.Empty)
			{
				continue;
			}
			
			SoundClipRef soundClip = Reference.Find<SoundClipRef>(audioClipsIds[i]);
			if (soundClip == null) 
			{
				continue;
			}
			audioClips.Add(soundClip);
		}
		
	}
	
	public SoundRef(string id) : base(id) { }
}
