// Stand-in for the Unity engine: AudioClip and AudioSource (sound is not played; a source is playing while its clip's length runs).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;
		int m_Samples;
		int m_Channels = 1;
		int m_Frequency = 44100;

		public float length { get { return m_Length; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public bool isReadyToPlay { get { return true; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_Samples = lengthSamples;
			c.m_Channels = channels;
			c.m_Frequency = frequency;
			c.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return c;
		}

		public bool GetData(float[] data, int offsetSamples) { return true; }
		public bool SetData(float[] data, int offsetSamples) { return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		bool m_Loop;
		bool m_Mute;
		bool m_PlayOnAwake = true;
		int m_Priority = 128;
		float m_MinDistance = 1f;
		float m_MaxDistance = 500f;
		float m_PanLevel = 1f;
		float m_Pan;
		float m_DopplerLevel = 1f;
		float m_Spread;
		bool m_IgnoreListenerVolume;
		bool m_IgnoreListenerPause;
		bool m_BypassEffects;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] bool m_Paused;
		[System.NonSerialized] float m_StartTime;
		[System.NonSerialized] float m_PausedAt;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public int priority { get { return m_Priority; } set { m_Priority = value; } }
		public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
		public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
		public float panLevel { get { return m_PanLevel; } set { m_PanLevel = value; } }
		public float pan { get { return m_Pan; } set { m_Pan = value; } }
		public float dopplerLevel { get { return m_DopplerLevel; } set { m_DopplerLevel = value; } }
		public float spread { get { return m_Spread; } set { m_Spread = value; } }
		public bool ignoreListenerVolume { get { return m_IgnoreListenerVolume; } set { m_IgnoreListenerVolume = value; } }
		public bool ignoreListenerPause { get { return m_IgnoreListenerPause; } set { m_IgnoreListenerPause = value; } }
		public bool bypassEffects { get { return m_BypassEffects; } set { m_BypassEffects = value; } }

		float Elapsed
		{
			get
			{
				float now = m_Paused ? m_PausedAt : Time.realtimeSinceStartup;
				return (now - m_StartTime) * Mathf.Abs(m_Pitch);
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || m_Clip == null) return false;
				if (m_Loop) return true;
				return Elapsed < m_Clip.length;
			}
		}

		public float time
		{
			get
			{
				if (!m_Playing || m_Clip == null || m_Clip.length <= 0f) return 0f;
				float e = Elapsed;
				return m_Loop ? Mathf.Repeat(e, m_Clip.length) : Mathf.Min(e, m_Clip.length);
			}
			set { m_StartTime = Time.realtimeSinceStartup - value / Mathf.Max(0.0001f, Mathf.Abs(m_Pitch)); }
		}

		public int timeSamples
		{
			get { return m_Clip != null ? (int)(time * m_Clip.frequency) : 0; }
			set { if (m_Clip != null && m_Clip.frequency > 0) time = (float)value / m_Clip.frequency; }
		}

		public void Play()
		{
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.realtimeSinceStartup;
		}

		public void Play(ulong delay) { Play(); }

		public void PlayDelayed(float delay)
		{
			Play();
			m_StartTime += delay;
		}

		public void PlayScheduled(double time) { Play(); }

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_Paused = true;
			m_PausedAt = Time.realtimeSinceStartup;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_StartTime += Time.realtimeSinceStartup - m_PausedAt;
			m_Paused = false;
		}

		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
}
