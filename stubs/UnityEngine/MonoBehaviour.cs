// Stand-in for the Unity engine: MonoBehaviour, the scripted component (coroutines, the Awake/Start/Update callbacks run by the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_EnableCalled;
		[NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		internal override void OnEnabledChanged() { World.BehaviourEnabledChanged(this); }

		// --- coroutines ---

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine_Auto(routine); }

		/// <summary>
		/// Neither start checks that the game object is active; Unity refuses to start a coroutine
		/// on an inactive object and logs an error.
		/// </summary>
		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			if (routine == null) return null;
			Coroutine c = new Coroutine(this, routine, null);
			m_Coroutines.Add(c);
			c.Advance();
			return c;
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = Messages.Call(this, methodName, value);
			IEnumerator routine = result as IEnumerator;
			if (routine == null)
			{
				if (!Messages.Has(this, methodName)) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			m_Coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Coroutines.ToArray())
				if (c.m_MethodName == methodName) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
		}
	}
}
