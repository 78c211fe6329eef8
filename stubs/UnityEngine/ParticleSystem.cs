// Stand-in for the Unity engine: ParticleSystem (play state and settings kept; a non-looping system is alive for its duration plus the particles' lifetime).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		float m_Duration = 5f;
		bool m_Loop = true;
		bool m_PlayOnAwake = true;
		float m_StartDelay;
		float m_StartLifetime = 5f;
		float m_StartSpeed = 5f;
		float m_StartSize = 1f;
		float m_StartRotation;
		Color m_StartColor = Color.white;
		float m_GravityModifier;
		float m_PlaybackSpeed = 1f;
		float m_EmissionRate = 10f;
		bool m_EnableEmission = true;
		int m_MaxParticles = 1000;
		uint m_RandomSeed;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] bool m_Paused;
		[System.NonSerialized] bool m_Stopped = true;
		[System.NonSerialized] float m_StartTime;
		[System.NonSerialized] float m_StopTime;
		[System.NonSerialized] float m_PausedAt;
		[System.NonSerialized] int m_Emitted;

		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float startDelay { get { return m_StartDelay; } set { m_StartDelay = value; } }
		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public float startRotation { get { return m_StartRotation; } set { m_StartRotation = value; } }
		public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
		public float gravityModifier { get { return m_GravityModifier; } set { m_GravityModifier = value; } }
		public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }
		public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }
		public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
		public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }
		public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }
		public int safeCollisionEventSize { get { return 0; } }

		float Now { get { return m_Paused ? m_PausedAt : Time.time; } }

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
				return m_Loop || time < m_StartDelay + m_Duration;
			}
		}

		public bool isPlaying { get { return !m_Paused && (Emitting || IsAlive(false)); } }
		public bool isStopped { get { return !m_Paused && !Emitting && !IsAlive(false); } }
		public bool isPaused { get { return m_Paused; } }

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

		public void Stop() { Stop(true); }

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

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p.m_Emitted = 0;
				p.m_StopTime = float.NegativeInfinity;
				if (!p.m_Playing) p.m_Stopped = true;
			}
		}

		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p.m_Playing = true;
				p.m_Stopped = false;
				p.m_StartTime = Time.time - t;
				p.Pause(false);
			}
		}

		public void Emit(int count)
		{
			m_Emitted += count;
			m_StopTime = Time.time;
			m_Stopped = false;
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { Emit(1); }

		public bool IsAlive() { return IsAlive(true); }

		// particles live on for their lifetime after the emission has ended
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.Emitting) return true;
				float end = p.m_Playing ? p.m_StartTime + (p.m_StartDelay + p.m_Duration) / Mathf.Max(0.0001f, p.m_PlaybackSpeed) : p.m_StopTime;
				if (!p.m_Stopped && Time.time < end + p.m_StartLifetime) return true;
			}
			return false;
		}
	}
}
