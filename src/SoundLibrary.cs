/*
 * Looks up SoundRefs by id and picks one of their clips, falling back to a placeholder clip with
 * volume 1 for unknown ids or for SoundRefs without clips.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundLibrary
{
    public SoundLibrary()
    {
        _sounds = Reference.GetDictionary<SoundRef>();
        _defaultClip = new SoundClipRef("Empty") { volume = 1f };
    }

    private SoundClipRef GetRandomClip(SoundRef sref)
    {
        if (sref.audioClips.Count == 0)
        {
            return _defaultClip;
        }
        else if (sref.audioClips.Count == 1)
        {
            return sref.audioClips[0];
        }
        else
        {
            return sref.audioClips[UnityEngine.Random.Range(0, sref.audioClips.Count)];
        }
    }

    public float GetClip (string soundId, out SoundClipRef clipRef)
    {
        SoundRef sref = null;
        float volMult = 1f;

        if (!_sounds.TryGetValue(soundId, out sref))
        {
            clipRef = _defaultClip;
        }
        else
        {
            clipRef = GetRandomClip(sref);
            volMult = sref.volumeMultiplier;
        }

        // Returns the SoundRef's volumeMultiplier, or 1 for an unknown id, times the placeholder
        // volume of 1; a multiplier of 0.6 returns 0.6.
        return volMult * _defaultClip.volume;
    }

    private Dictionary<string, SoundRef> _sounds;
    private SoundClipRef _defaultClip;
}
