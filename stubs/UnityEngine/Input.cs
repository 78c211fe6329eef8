// Stand-in for the Unity engine: Input (touches, mouse, keys), fed by EngineHost's TouchBegin/TouchMove/TouchEnd/KeyPress.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position;
		internal Vector2 m_PositionDelta;
		internal float m_TimeDelta;
		internal TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_PositionDelta; } }
		public float deltaTime { get { return m_TimeDelta; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public sealed class Input
	{
		internal enum EventKind { Begin, Move, End }

		internal struct TouchEvent
		{
			public EventKind kind;
			public Vector2 position;
		}

		static readonly Queue<TouchEvent> s_TouchEvents = new Queue<TouchEvent>();
		static readonly Queue<KeyCode> s_KeyEvents = new Queue<KeyCode>();
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		static bool s_Touching;
		static float s_LastTouchTime;
		static Vector2 s_Position;
		static bool s_MultiTouchEnabled = true;

		public static bool multiTouchEnabled { get { return s_MultiTouchEnabled; } set { s_MultiTouchEnabled = value; } }

		public static int touchCount { get { return s_Touches.Count; } }

		public static Touch[] touches { get { return s_Touches.ToArray(); } }

		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static Vector3 mousePosition { get { return new Vector3(s_Position.x, s_Position.y, 0f); } }

		/// <summary>
		/// Only button 0 is ever held, and it comes from the single touch; Unity also reports
		/// buttons 1 and 2 from the mouse.
		/// </summary>
		public static bool GetMouseButton(int button)
		{
			if (button != 0 || s_Touches.Count == 0) return false;
			return s_Touches[0].m_Phase != TouchPhase.Ended && s_Touches[0].m_Phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_Touches.Count > 0 && s_Touches[0].m_Phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_Touches.Count > 0 && s_Touches[0].m_Phase == TouchPhase.Ended;
		}
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
		/// <summary>
		/// Always 0 for any name; Unity returns the axis value and fails on an axis name that is
		/// not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }

		// --- driven by EngineHost ---

		internal static void QueueTouch(EventKind kind, Vector2 position)
		{
			s_TouchEvents.Enqueue(new TouchEvent { kind = kind, position = position });
		}

		internal static void QueueKey(KeyCode key) { s_KeyEvents.Enqueue(key); }

		// one queued touch event and one queued key press become the input state of the new frame
		internal static void BeginFrame()
		{
			if (s_Touches.Count > 0 && (s_Touches[0].m_Phase == TouchPhase.Ended || s_Touches[0].m_Phase == TouchPhase.Canceled))
				s_Touches.Clear();
			if (s_TouchEvents.Count > 0)
			{
				TouchEvent e = s_TouchEvents.Dequeue();
				Touch t = s_Touches.Count > 0 ? s_Touches[0] : new Touch();
				t.m_TimeDelta = Time.realtimeSinceStartup - s_LastTouchTime;
				s_LastTouchTime = Time.realtimeSinceStartup;
				switch (e.kind)
				{
					case EventKind.Begin:
						t = new Touch { m_FingerId = 0, m_Position = e.position, m_PositionDelta = Vector2.zero, m_Phase = TouchPhase.Began };
						s_Touching = true;
						break;
					case EventKind.Move:
						if (!s_Touching) goto case EventKind.Begin;
						t.m_PositionDelta = e.position - t.m_Position;
						t.m_Position = e.position;
						t.m_Phase = TouchPhase.Moved;
						break;
					case EventKind.End:
						if (!s_Touching) break;
						t.m_PositionDelta = e.position - t.m_Position;
						t.m_Position = e.position;
						t.m_Phase = TouchPhase.Ended;
						s_Touching = false;
						break;
				}
				s_Touches.Clear();
				if (e.kind != EventKind.End || t.m_Phase == TouchPhase.Ended) s_Touches.Add(t);
				s_Position = e.position;
			}
			else if (s_Touches.Count > 0)
			{
				Touch t = s_Touches[0];
				t.m_Phase = TouchPhase.Stationary;
				t.m_PositionDelta = Vector2.zero;
				s_Touches[0] = t;
			}

			s_KeysDown.Clear();
			s_KeysUp.Clear();
			foreach (KeyCode k in s_KeysHeld) s_KeysUp.Add(k);
			s_KeysHeld.Clear();
			if (s_KeyEvents.Count > 0)
			{
				KeyCode k = s_KeyEvents.Dequeue();
				s_KeysDown.Add(k);
				s_KeysHeld.Add(k);
				s_KeysUp.Remove(k);
			}
		}

		internal static void Reset()
		{
			s_TouchEvents.Clear();
			s_KeyEvents.Clear();
			s_Touches.Clear();
			s_KeysDown.Clear();
			s_KeysHeld.Clear();
			s_KeysUp.Clear();
			s_Touching = false;
			s_LastTouchTime = 0f;
			s_Position = Vector2.zero;
			s_MultiTouchEnabled = true;
		}
	}

	public sealed class AndroidInput
	{
		/// <summary>
		/// Always false; Unity reports whether the device has a secondary touch pad.
		/// </summary>
		public static bool secondaryTouchEnabled { get { return false; } }
	}
}
