// Stand-in for the Unity engine: coroutines and what they may yield (YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, Coroutine, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }

		internal void Complete()
		{
			m_Progress = 1f;
			m_IsDone = true;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_YieldFrame;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Stack.Clear();
			if (m_Owner != null) m_Owner.m_Coroutines.Remove(this);
		}

		// true when what the coroutine waits for has come (in the normal coroutine phase of the frame)
		internal bool IsReady(bool endOfFrame)
		{
			if (m_Done) return false;
			object w = m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (m_YieldFrame >= Time.frameCount) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= m_WaitUntil;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		// runs the routine until its next yield
		internal void Advance()
		{
			while (!m_Done)
			{
				if (m_Stack.Count == 0)
				{
					Finish();
					return;
				}
				IEnumerator top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (!more)
				{
					m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					m_Stack.Push((IEnumerator)current);
					continue;
				}
				m_Wait = current;
				m_YieldFrame = Time.frameCount;
				if (current is WaitForSeconds) m_WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
				return;
			}
		}

		void Finish()
		{
			m_Done = true;
			if (m_Owner != null) m_Owner.m_Coroutines.Remove(this);
		}
	}
}
