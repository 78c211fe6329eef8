// Stand-in for the Unity engine: Animation, AnimationState, AnimationClip and AnimationEvent (clip times run with the frames, events are sent as messages; nothing moves).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum AnimationPlayMode
	{
		Queue = 1,
		Mix = 2
	}

	public sealed class AnimationEvent
	{
		float m_Time;
		string m_FunctionName = "";
		string m_StringParameter = "";
		float m_FloatParameter;
		int m_IntParameter;
		Object m_ObjectReferenceParameter;
		SendMessageOptions m_MessageOptions = SendMessageOptions.RequireReceiver;
		internal AnimationState m_State;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public string functionName { get { return m_FunctionName; } set { m_FunctionName = value; } }
		public string stringParameter { get { return m_StringParameter; } set { m_StringParameter = value; } }
		public float floatParameter { get { return m_FloatParameter; } set { m_FloatParameter = value; } }
		public int intParameter { get { return m_IntParameter; } set { m_IntParameter = value; } }
		public Object objectReferenceParameter { get { return m_ObjectReferenceParameter; } set { m_ObjectReferenceParameter = value; } }
		public SendMessageOptions messageOptions { get { return m_MessageOptions; } set { m_MessageOptions = value; } }
		public AnimationState animationState { get { return m_State; } }
	}

	public sealed class AnimationClip : Object
	{
		float m_Length;
		WrapMode m_WrapMode = WrapMode.Default;
		List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public AnimationClip() { }

		public float length { get { return m_Length; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			if (evt == null) return;
			m_Events.Add(evt);
			m_Events.Sort((a, b) => a.time.CompareTo(b.time));
		}

		// a curve makes the clip last as long as its last key
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0) m_Length = Mathf.Max(m_Length, curve[curve.length - 1].time);
		}
	}

	public sealed class AnimationState
	{
		internal Animation m_Animation;
		AnimationClip m_Clip;
		string m_Name;
		bool m_Enabled;
		float m_Weight;
		WrapMode m_WrapMode;
		float m_Time;
		float m_Speed = 1f;
		int m_Layer;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_Animation = animation;
			m_Clip = clip;
			m_Name = name;
			m_WrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public float weight { get { return m_Weight; } set { m_Weight = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		public float time { get { return m_Time; } set { m_Time = value; } }
		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public AnimationClip clip { get { return m_Clip; } }
		public string name { get { return m_Name; } set { m_Name = value; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }

		public float normalizedTime
		{
			get { return length > 0f ? m_Time / length : 0f; }
			set { m_Time = value * length; }
		}

		internal WrapMode EffectiveWrapMode
		{
			get
			{
				WrapMode w = m_WrapMode;
				if (w == WrapMode.Default && m_Animation != null) w = m_Animation.wrapMode;
				return w;
			}
		}

		internal bool Loops
		{
			get
			{
				WrapMode w = EffectiveWrapMode;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
			}
		}

		// moves the time on; sends the clip's events passed; stops a clip that played once
		internal void Advance(float dt)
		{
			if (!m_Enabled || m_Clip == null) return;
			float before = m_Time;
			m_Time += dt * m_Speed;
			float len = length;
			List<AnimationEvent> fire = new List<AnimationEvent>();
			foreach (AnimationEvent e in m_Clip.events)
			{
				if (len > 0f && Loops && EffectiveWrapMode != WrapMode.ClampForever)
				{
					float a = before, b = m_Time;
					for (float k = Mathf.Floor(a / len); k * len <= b; k += 1f)
					{
						float t = k * len + e.time;
						if (t > a && t <= b || (a == 0f && t == 0f)) fire.Add(e);
					}
				}
				else if (e.time > before && e.time <= m_Time || (before == 0f && e.time == 0f && m_Time > 0f)) fire.Add(e);
			}
			if (!Loops && m_Time >= len)
			{
				// A clip that plays once stops with its time left at the end, while Unity's
				// WrapMode.Once resets the time to the start of the clip when it stops.
				m_Time = len;
				m_Enabled = false;
			}
			GameObject go = m_Animation != null ? m_Animation.gameObject : null;
			foreach (AnimationEvent e in fire)
			{
				if (go == null) break;
				e.m_State = this;
				object arg = e.objectReferenceParameter != null ? (object)e.objectReferenceParameter
					: !string.IsNullOrEmpty(e.stringParameter) ? (object)e.stringParameter
					: e.floatParameter != 0f ? (object)e.floatParameter
					: e.intParameter != 0 ? (object)e.intParameter : e;
				if (!Messages.SendEvent(go, e.functionName, e, arg) && e.messageOptions == SendMessageOptions.RequireReceiver)
					Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;
		bool m_PlayAutomatically = true;
		WrapMode m_WrapMode = WrapMode.Default;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		public AnimationState this[string name] { get { return GetState(name); } }

		AnimationState GetState(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name) return s;
			if (m_Clip != null && m_Clip.name == name)
			{
				AnimationState s = new AnimationState(this, m_Clip, name);
				m_States.Add(s);
				return s;
			}
			return null;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.enabled && s.clip != null) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = GetState(name);
			return s != null && s.enabled && s.clip != null;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = GetState(name);
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			m_States.Add(new AnimationState(this, clip, newName));
		}

		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode) { return m_Clip != null && Play(m_Clip.name, mode); }

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = GetState(animation);
			if (state == null || state.clip == null) return false;
			foreach (AnimationState s in m_States)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) Stop(s);
			state.enabled = true;
			state.weight = 1f;
			state.time = 0f;
			return true;
		}

		public bool Play(string animation, AnimationPlayMode mode) { return Play(animation); }
		/// <summary>
		/// Plays the animation at once and ignores fadeLength, unlike Unity, which blends it in
		/// over fadeLength seconds while fading the others out.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States) Stop(s);
		}

		public void Stop(string name)
		{
			AnimationState s = GetState(name);
			if (s != null) Stop(s);
		}

		/// <summary>
		/// Does nothing in this stub, while Unity's Sample applies the current poses of the enabled
		/// states to the objects right away.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		// run by the frame loop
		internal void Tick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in m_States.ToArray()) s.Advance(dt);
		}
	}
}
