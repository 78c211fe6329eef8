/*
 * Background music over a fixed AudioSource with effects bypassed; it plays only after a non-null
 * SoundRef is set and loads its clips through Resources.
 */
using UnityEngine;

public class Music : AudioBase
{
    public Music(AudioSource src)
    {
        _src = src;
        _src.bypassEffects = true;
    }

    public void SetMusicToPlay(SoundRef musicRef)
    {
        _ref = musicRef;

        _isInitialized = (_ref != null);
    }

    protected override AudioClip LoadClip()
    {
        return SoundManager.LoadMusicClip(_chosenClip.clipName);
    }
}
