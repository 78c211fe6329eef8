/*
 * One-shot effect with a numeric id; it stays inert until Init attaches a non-null source,
 * resetting loop and playOnAwake because sources are reused from a pool.
 */
using UnityEngine;

public class Sound : AudioBase
{
    public Sound(SoundRef reference, int id)
    {
        _ref = reference;
        _id = id;
    }

    public int id
    {
        get { return _id; }
    }

    public void Init (AudioSource src)
    {
        if (src == null ||_isInitialized)
        {
            return;
        }
        _isInitialized = true;
        _src = src;
        _src.bypassEffects = true;
        _src.playOnAwake = false;
        _src.loop = false;
    }

    protected int _id;
}
