// Stand-in for the Unity engine: AudioClip and AudioSource (sound is not played; a source is playing while its clip's length runs).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;

		public float length { get { return m_Length; } }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		bool m_Loop;
		bool m_PlayOnAwake = true;
		float m_DopplerLevel = 1f;
		bool m_BypassEffects;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] bool m_Paused;
		[System.NonSerialized] float m_StartTime;
		[System.NonSerialized] float m_PausedAt;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float dopplerLevel { get { return m_DopplerLevel; } set { m_DopplerLevel = value; } }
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

		/// <summary>
		/// This stub plays no sound, unlike Unity. It only records the start time that isPlaying
		/// and time count from.
		/// </summary>
		public void Play()
		{
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.realtimeSinceStartup;
		}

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
	}
}
