/*
 * MonoBehaviour that owns a pool of AudioSource components on a child object and lends them to
 * short Sound effects and to two alternating Music slots. PrepareScene must run before playback:
 * it clears old sources, creates MaxSounds + 2 new ones and gives two of them to the music slots.
 * PlaySoundByID takes a pooled source, evicting a playing effect when none is free, and registers
 * the Sound under a fresh int id; Update hands the source back once the effect ends. A music
 * change crossfades between the two slots, with _currentMusic naming the active one, and the
 * enabled and Muted flags gate both paths.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    #region Constants
    private const string SOUND_CACHE_GO_NAME = "SoundCache";
    private const float DEFAULT_CROSSFADE_TIME = 1f;
    #endregion

    #region Constructors
    public SoundManager() { }
    #endregion

    #region Properties
    /// <summary>
    /// Number of sources left for effects once the two music slots have taken theirs.
    /// </summary>
    public int MaxSounds = 1;
    /// <summary>
    /// Minimum Time.time gap between effect bookkeeping passes in Update; 0 runs a pass whenever
    /// time has advanced.
    /// </summary>
    public float UpdatePeriod = 0f;

    public bool MusicEnabled
    {
        get
        {
            return _musicEnabled;
        }
        set 
        {
            _musicEnabled = value;
            if (!_musicEnabled)
            {
                StopMusicSoft();
            }
            else if (!_muted)
            {
                // Restarts whatever SoundRef the active slot holds; a slot with none reports
                // "Empty", which PlayMusicByID ignores.
                PlayMusicByID(_musics[_currentMusic].soundId);
            }
        }
    }

    public bool SoundsEnabled
    {
        get
        {
            return _soundsEnabled;
        }
        set
        {
            _soundsEnabled = value;
            if (!_soundsEnabled)
            {
                StopSounds();
            }
        }
    }

    public bool Muted
    {
        get
        {
            return _muted;
        }
        set
        {
            if (_muted != value)
            {
                _muted = value;
                // Muting stops at once rather than fading. Unmuting restarts only the active
                // music, which picks its clip again, while stopped effects stay stopped.
                if (_muted)
                {
                    if (_musicEnabled)
                    {
                        StopMusic();
                    }
                    if (_soundsEnabled)
                    {
                        StopSounds();
                    }
                }
                else
                { 
                    if (_musicEnabled)
                    {
                        _musics[_currentMusic].PlayLooped();
                    }
                }
            }
        }
    }
    #endregion

    #region Unity lifecity
    void Start()
    {
        // Both flags are set to true here, overriding the values passed to Init if Init ran first.
        _musicEnabled = true;
        _soundsEnabled = true;
        PrepareScene();
    }
    #endregion

    #region Initialisation 
    public void Init(App app, bool musicEnabled, bool soundsEnabled)
    {
        _musicEnabled = musicEnabled;
        _soundsEnabled = soundsEnabled;
        _sounds = Reference.GetDictionary<SoundRef>();
    }

    public static AudioClip LoadClip(string clipName)
    {
        return DungeonUtils.LoadAudioClip(clipName + ".wav");
    }

    public static AudioClip LoadMusicClip(string clipName)
    {
        return Resources.Load(clipName) as AudioClip;
    }

    public void PrepareScene()
    {
        // Reuses the cache child when it exists, so repeated calls don't stack objects.
        _go = UnityUtils.FindChild(gameObject, SOUND_CACHE_GO_NAME);
        if (_go == null)
        {
            _go = UnityUtils.CreateEmptyChild(gameObject, SOUND_CACHE_GO_NAME);
        }

        // Effects are stopped and existing sources discarded before new ones are made, so the pool
        // holds only the new components.
        StopSounds();
        _freeSources.Clear();
        AudioSource[] oldSources = _go.GetComponents<AudioSource>();
        if (oldSources.Length > 0)
        {
            foreach (var oldSource in oldSources)
            {
                Destroy(oldSource);
            }
        }

        // Example: MaxSounds 1 creates 3 sources; the music slots pop 2, leaving 1 for effects.
        PreCache(MaxSounds + 2);
        _musics[0] = new Music(GetFreeSource());
        _musics[1] = new Music(GetFreeSource());
    }

    /// <summary>
    /// Returns null when the pool is empty; PlaySoundByID handles that by evicting.
    /// </summary>
    private AudioSource GetFreeSource ()
    {
        if (_freeSources.Count > 0)
        {
            return _freeSources.Pop();
        }
        return null;
    }

    private void ReturnFreeSource (AudioSource src)
    {
        _freeSources.Push(src);
    }

    private void PreCache (int audioSourceNumber)
    {
        for (int i = 0; i < audioSourceNumber; ++i)
        {
            ReturnFreeSource(_go.AddComponent<AudioSource>());
        }
    }

    #endregion

    #region Sound functions
    public static int PlaySound(string soundId)
    {
        SoundManager mgr = App.Instance().soundManager;
        return mgr.PlaySoundByID(soundId);
    }

    public static int PlayMusic(string soundId)
    {
        SoundManager mgr = App.Instance().soundManager;
        return mgr.PlayMusicByID(soundId);
    }

    public int PlayMusicByID(string soundId)
    {
        // Only the "Empty" id returns -1; unknown ids and successful changes both return 0.
        if (soundId == "Empty")
        {
            return -1;
        }
        Music music = _musics[_currentMusic];
        Music prevMusic = _musics[(_currentMusic + 1) % 2];
        // For the track already in the active slot, a stopped one is restarted with a 1 s fade-in
        // when allowed, and a playing one is left alone.
        if (music.soundId == soundId)
        {
            if (!music.isPlaying && _musicEnabled && !_muted)
            {
                music.PlayLooped();
                music.Fade(0f, 1f, DEFAULT_CROSSFADE_TIME);
            }
        }
        else
        {
            SoundRef newSound = null;
            if (_sounds.TryGetValue(soundId, out newSound))
            {
                // Example: slot 0 plays A and B is requested. Slot 0 becomes prevMusic and fades
                // to 0 over 1 s, ending paused, while slot 1 loads B and fades in, and
                // _currentMusic becomes 1.
                if (music.isPlaying || music.isPaused)
                {
                    // An old sound should act as a prev music
                    Music temp = prevMusic;
                    prevMusic = music;
                    music = temp;
                    _currentMusic = (_currentMusic + 1) % 2;
                    // A paused previous track is already silent, so it is not faded.
                    if (!prevMusic.isPaused)
                    {
                        prevMusic.Fade(0f, 1f); // Default crossfade time
                    }
                }
                // The track is assigned even while music is disabled or muted, so enabling music
                // or unmuting can start it later.
                music.SetMusicToPlay(newSound);
                if (_musicEnabled && !_muted)
                {
                    music.PlayLooped();
                    music.Fade(0f, 1f, DEFAULT_CROSSFADE_TIME);
                }
            }
        }
        return 0;
    }

    public int PlaySoundByID(string soundId)
    {
        if (!_soundsEnabled || _muted || soundId == "Empty")
            return -1; // sound is disabled

        if (!_sounds.ContainsKey(soundId))
            return -1;

        AudioSource src = GetFreeSource();
        if (src == null)
        {
            // Remove not critical sound, Free AudioSource here
            src = FreeAudioSourceForced();
            if (src == null)
            {
                return -1; // all sources are busy, sound can't be played
            }
        }
        // The Sound goes into the list that Update scans and into the id table that callers query;
        // StopSound removes it from both.
        int id = GetFreeIndex();
        // The id was checked against _sounds above.
        Sound newSound = new Sound(_sounds[soundId], id);
        newSound.Init(src);
        _playingSounds.Add(newSound);
        _soundIdTable.Add(id, newSound);
        newSound.Play();
        return id;
    }

    /// <summary>
    /// Picks the playing effect with the lowest priority number, breaking ties by least time left.
    /// Example: (3, 2 s), (1, 5 s), (1, 0.5 s) selects the last one.
    /// </summary>
    private AudioSource FreeAudioSourceForced ()
    {        
        int currentPriority = Int32.MaxValue;
        float currentTimeLeft = Single.MaxValue;
        Sound soundToRemove = null;
        foreach (Sound s in _playingSounds)
        {
            if (s.priority > currentPriority ||
                (s.priority == currentPriority && s.leftToPlay > currentTimeLeft))
            {
                continue;
            }
            currentPriority = s.priority;
            currentTimeLeft = s.leftToPlay;
            soundToRemove = s;
        }

        StopSound(soundToRemove);
        // StopSound pushed the evicted sound's source back, so this pop returns it.
        return GetFreeSource();
    }

    public void TryStopSound(int id)
    {
        // While effects are disabled, the id-based calls do nothing or report false.
        if (!_soundsEnabled)
        {
            return;
        }

        Sound soundToStop = null;
        if (!_soundIdTable.TryGetValue(id, out soundToStop))
        {
            return;
        }

        StopSound(soundToStop);
    }

    private void StopSound(Sound sound)
    {
        sound.Stop();
        // After this the source can be handed to another Sound by PlaySoundByID.
        ReturnFreeSource(sound.source);
        _playingSounds.Remove(sound);
        _soundIdTable.Remove(sound.id);
    }

    public bool IsPlaying(int id)
    {
        if (!_soundsEnabled)
        {
            return false;
        }

        Sound soundToCheck = null;
        if (!_soundIdTable.TryGetValue(id, out soundToCheck))
        {
            return false;
        }
        return soundToCheck.isPlaying;
    }

    public void PauseSound(int id)
    {
        if (!_soundsEnabled)
        {
            return;
        }

        Sound soundToCheck = null;
        if (!_soundIdTable.TryGetValue(id, out soundToCheck))
        {
            return;
        }
        soundToCheck.Pause();
    }

    public void StopMusic()
    {
        _musics[0].Stop();
        _musics[1].Stop();
    }

    public void StopMusicSoft()
    {
        StopMusicSoft(1); // Default crossfade time
    }

    public void StopMusicSoft(float fadeOutTime)
    {
        // Fades both slots to 0; each pauses on reaching silence as Update drives its fade.
        _musics[0].Fade(0f, fadeOutTime);
        _musics[1].Fade(0f, fadeOutTime);
    }

    private void StopSounds()
    {
        // Always stops the first entry, since StopSound removes it from the list.
        while (_playingSounds.Count > 0)
        {
            StopSound(_playingSounds[0]);
        }
    }

    void Update()
    {
        // Music fades advance every frame, but not while muted.
        if (!_muted)
        {
            if (_musics[0].shouldUpdate)
            {
                _musics[0].Update();
            }
            if (_musics[1].shouldUpdate)
            {
                _musics[1].Update();
            }
        }
        // Effect bookkeeping is throttled by UpdatePeriod and uses scaled Time.time.
        if(Time.time - _lastUpdate <= UpdatePeriod)
            return;
        _lastUpdate = Time.time;

        if (!_soundsEnabled)
        {
            return;
        }

        for (int i = 0; i < _playingSounds.Count; ++i)
        {
            Sound sound = _playingSounds[i];
            // A paused effect keeps its source and id until it is stopped.
            if (!sound.isPlaying && !sound.isPaused)
            {
                // A finished effect is released here; this is how sources return to the pool
                // without an explicit stop.
                StopSound(sound);
                i--; // to support deferred removing
            }
            else if (sound.shouldUpdate)
            {
                sound.Update();
            }
        }
    }
    #endregion 

    #region Helpers

    /// <summary>
    /// Advances _lastSoundIndex, wrapping to 0 at Int32.MaxValue, and skips ids still in the table,
    /// probing at most once per registered sound. Example: last index 4 with 5 and 6 in use returns
    /// 7.
    /// </summary>
    private int GetFreeIndex()
    {
        if (++_lastSoundIndex == Int32.MaxValue)
        {
            _lastSoundIndex = 0;
        }

        Sound tempSound = null;
        if (_soundIdTable.TryGetValue(_lastSoundIndex, out tempSound))
        {
            for (int i = 0; i < _soundIdTable.Count; ++i)
            {
                if (_soundIdTable.TryGetValue(++_lastSoundIndex, out tempSound))
                    continue;
                else
                    break;
            }
        }
        return _lastSoundIndex;
    }

    #endregion

    #region Member variables
    private int _lastSoundIndex = 0;
    private int _currentMusic = 0;
    private float _lastUpdate;

    private GameObject _go;
    private Stack<AudioSource> _freeSources = new Stack<AudioSource>();
    private List<AudioSource> _activeSources = new List<AudioSource>();
    private bool _soundsEnabled = true;
    private bool _musicEnabled = true;
    private bool _muted;
    /// <summary>
    /// Two slots that alternate: _currentMusic indexes the active one, and the other holds the
    /// outgoing track.
    /// </summary>
    private Music [] _musics = new Music[2];
    private List<Sound> _playingSounds = new List<Sound>();
    /// <summary>
    /// Maps ids returned by PlaySoundByID to live sounds; an id is removed when its sound stops.
    /// </summary>
    private Dictionary<int, Sound> _soundIdTable = new Dictionary<int, Sound>();
    /// <summary>
    /// Filled by Init; both PlayMusicByID and PlaySoundByID read it.
    /// </summary>
    private Dictionary<string, SoundRef> _sounds;
    #endregion
}
