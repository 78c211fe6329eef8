// Stand-in for the Unity engine: AnimationCurve and Keyframe (Hermite evaluation with the keys' tangents) and WrapMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8
	}

	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();
		WrapMode m_PreWrapMode = WrapMode.ClampForever;
		WrapMode m_PostWrapMode = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys)
		{
			if (keys != null) m_Keys.AddRange(keys);
			Sort();
		}

		public AnimationCurve() { }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				Sort();
			}
		}

		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int length { get { return m_Keys.Count; } }

		void Sort() { m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }

		public int AddKey(Keyframe key)
		{
			foreach (Keyframe k in m_Keys)
				if (k.time == key.time) return -1;
			m_Keys.Add(key);
			Sort();
			return m_Keys.IndexOf(key);
		}

		public int MoveKey(int index, Keyframe key)
		{
			m_Keys.RemoveAt(index);
			m_Keys.Add(key);
			Sort();
			return m_Keys.IndexOf(key);
		}

		/// <summary>
		/// SmoothTangents does nothing in this stub, so the key's tangents stay as they are.
		/// Unity's SmoothTangents sets the key's in and out tangents so the curve passes smoothly
		/// through it, using the weight.
		/// </summary>
		public void SmoothTangents(int index, float weight) { }

		static float WrapTime(float t, float start, float end, WrapMode mode)
		{
			float len = end - start;
			if (len <= 0f) return start;
			if (mode == WrapMode.Loop) return start + Mathf.Repeat(t - start, len);
			if (mode == WrapMode.PingPong) return start + Mathf.PingPong(t - start, len);
			return Mathf.Clamp(t, start, end);
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_Keys[0].value;
			float start = m_Keys[0].time, end = m_Keys[n - 1].time;
			if (time < start) time = WrapTime(time, start, end, m_PreWrapMode);
			else if (time > end) time = WrapTime(time, start, end, m_PostWrapMode);
			if (time <= start) return m_Keys[0].value;
			if (time >= end) return m_Keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
			Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
