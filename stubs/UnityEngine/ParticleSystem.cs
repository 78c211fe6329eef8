// Stand-in for the Unity engine: ParticleSystem (play state and settings kept; a non-looping system is alive for its duration plus the particles' lifetime).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		float m_Duration = 5f;
		bool m_Loop = true;
		float m_StartLifetime = 5f;
		float m_StartSize = 1f;
		float m_PlaybackSpeed = 1f;
		bool m_EnableEmission = true;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] bool m_Paused;
		[System.NonSerialized] bool m_Stopped = true;
		[System.NonSerialized] float m_StartTime;
		[System.NonSerialized] float m_StopTime;
		[System.NonSerialized] float m_PausedAt;
		[System.NonSerialized] int m_Emitted;
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }

		float Now { get { return m_Paused ? m_PausedAt : Time.time; } }

		/// <summary>
		/// For a looping system this keeps growing past the duration, while Unity's playback
		/// position wraps back to zero on each loop.
		/// </summary>
		public float time
		{
			get { return m_Stopped && !m_Playing ? 0f : (Now - m_StartTime) * m_PlaybackSpeed; }
			set { m_StartTime = Now - value / Mathf.Max(0.0001f, m_PlaybackSpeed); }
		}

		bool Emitting
		{
			get
			{
				if (!m_Playing) return false;
				return m_Loop || time < m_Duration;
			}
		}

		public bool isPlaying { get { return !m_Paused && (Emitting || IsAlive(false)); } }

		/// <summary>
		/// Gives at least one particle whenever the system is alive, not a real count as in Unity;
		/// nothing here raises m_Emitted, which Clear sets to 0.
		/// </summary>
		public int particleCount { get { return IsAlive(false) ? Mathf.Max(m_Emitted, 1) : 0; } }

		ParticleSystem[] Family(bool withChildren)
		{
			if (!withChildren || gameObject == null) return new ParticleSystem[] { this };
			return gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.m_Paused)
				{
					p.m_StartTime += Time.time - p.m_PausedAt;
					p.m_Paused = false;
					continue;
				}
				if (p.m_Playing && p.Emitting) continue;
				p.m_Playing = true;
				p.m_Stopped = false;
				p.m_StartTime = Time.time;
			}
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (!p.m_Playing) continue;
				p.m_Playing = false;
				p.m_Paused = false;
				p.m_StopTime = Time.time;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.m_Paused) continue;
				p.m_Paused = true;
				p.m_PausedAt = Time.time;
			}
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p.m_Emitted = 0;
				p.m_StopTime = float.NegativeInfinity;
				if (!p.m_Playing) p.m_Stopped = true;
			}
		}

		// particles live on for their lifetime after the emission has ended
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.Emitting) return true;
				float end = p.m_Playing ? p.m_StartTime + p.m_Duration / Mathf.Max(0.0001f, p.m_PlaybackSpeed) : p.m_StopTime;
				if (!p.m_Stopped && Time.time < end + p.m_StartLifetime) return true;
			}
			return false;
		}
	}
}
