/*
 * Plays one AudioSource from a SoundRef: it picks a clip, applies that clip's volume and pitch,
 * and runs time-based volume fades. Play resumes a paused source, but otherwise chooses and loads
 * a fresh clip, so Pause then Play continues the same clip while Stop then Play picks again. The
 * public volume is a 0..1 level that is multiplied by the chosen clip's volume before it reaches
 * the source. Subclasses provide the source, the SoundRef and _isInitialized, and until then play,
 * pause and stop do nothing.
 */
using UnityEngine;

public class AudioBase
{
    #region Member variables
    protected AudioSource _src;
    protected bool _isInitialized = false;
    protected bool _isPaused;
    protected SoundRef _ref;
    protected SoundClipRef _chosenClip;
    /// <summary>
    /// Product of the chosen clip's volume and the SoundRef's volumeMultiplier, set by ChooseClip.
    /// </summary>
    private float _clipVolume = 1f;
    private float _volume = 1f; //0..1
    private float _pitch = 1f;
    #endregion

    #region Properties
    public AudioSource source
    {
        get { return _src; }
    }

    public SoundRef reference
    {
        get { return _ref; }
    }

    public string soundId
    {
        get { return (_ref != null) ? _ref.id : "Empty"; }
    }

    public int priority
    {
        get { return _ref.priority; }
    }

    public bool isPlaying
    {
        get { return _src.isPlaying; }
    }

    public bool isPaused
    {
        get { return _isPaused; }
    }

    public float leftToPlay
    {
        // Seconds left in the current clip, or 0 without a source or clip; SoundManager uses it to
        // pick which effect to evict.
        get { return (_src != null && _src.clip != null) ? (_src.clip.length - _src.time) : 0f; }
    }

    public float volume
    {
        // Example: with _clipVolume 0.4 and value 0.5, the source volume becomes 0.2.
        set { float clipVolume = _clipVolume * value; if (_src.volume != clipVolume) { _src.volume = clipVolume; _volume = value; } }
        get { return _volume;}
    }

    public bool shouldUpdate
    { 
        // True only while a fade runs, so owners can skip Update at other times.
        get { return _isInitialized && _isFading && isPlaying && !isPaused; }
    }
    #endregion

    public void PlayLooped()
    {
        if (!_isInitialized)
        {
            return;
        }
        _src.loop = true;
        Play();
    }

    public void Play()
    {
        if (!_isInitialized)
        {
            return;
        }
        if (_isPaused)
        {
            _src.Play();
            _isPaused = false; 
        }
        else
        {
            if (!ChooseClip())
            {
                return;
            }
            _src.clip = LoadClip();
            _src.pitch = _pitch;
            _src.dopplerLevel = 0;
            // Reapplies the stored level so the new clip's volume factor reaches the source.
            volume = volume;
            _src.Play();
        }
    }

    protected virtual AudioClip LoadClip()
    {
        return SoundManager.LoadClip(_chosenClip.clipName);
    }

    public void Pause()
    {
        if (!_isInitialized)
        {
            return;
        }

        _src.Pause();
        _isPaused = true;
    }

    public void Stop()
    {
        if (!_isInitialized)
        {
            return;
        }

        _src.Stop(); 
        _isPaused = false;
    }

    private bool ChooseClip()
    {
        int count = _ref.audioClips.Count;
        if (count == 0)
        {
            _chosenClip = null;
            return false;
        }
        else if (count == 1)
        {
            _chosenClip = _ref.audioClips[0];
        }
        else
        {
            int clipIndex = UnityEngine.Random.Range(0, count);

            _chosenClip = _ref.audioClips[clipIndex];
        }

        // Example: clip volume 0.8 with multiplier 0.5 gives 0.4.
        _clipVolume = _chosenClip.volume * _ref.volumeMultiplier;
        _pitch = _chosenClip.useRandomPitch ? UnityEngine.Random.Range (_chosenClip.minPitch, _chosenClip.maxPitch) : 1f;
        return true;
    }

    #region Fade
    public void Update()
    {
        if (_isInitialized && _isFading)
        {
            float workTime = (Time.realtimeSinceStartup - _fadeStartTime);
            // Real time keeps fades independent of Time.timeScale, and the clamp holds the ratio
            // at 1; a 0 to 1 fade over 2 s is at 0.5 after 1 s.
            volume = Mathf.Lerp(_startVolume, _targetVolume, Mathf.Min(workTime, _fadeTime) / _fadeTime);
            if (Mathf.Approximately(volume, _targetVolume))
            {
                _isFading = false;
                // A fade that ends in silence pauses the source, so a later Fade resumes it
                // through Play.
                if (Mathf.Approximately(volume, 0f))
                {
                    Pause();
                }
            }
        }
    }

    public void Fade(float targetVolume, float time)
    {
        Fade(volume, targetVolume, time);
    }

    public void Fade(float startVolume, float targetVolume, float time)
    {
        // A zero duration is ignored, which also keeps Update from dividing by zero.
        if (time == 0f)
        {
            return;
        }
        _fadeTime = time;
        _fadeStartTime = Time.realtimeSinceStartup;
        _targetVolume = targetVolume;
        _startVolume = startVolume;
        volume = startVolume;
        _isFading = true;
        if (_isPaused)
        {
            Play();
        }
    }
    private float _targetVolume;
    private float _startVolume;
    private float _fadeTime;
    private float _fadeStartTime;
    protected bool _isFading;
    #endregion
}
