// Stand-in for the Unity engine: calling script methods by name (engine callbacks, SendMessage, Invoke, StartCoroutine(string)).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo result;
			if (s_Cache.TryGetValue(key, out result)) return result;
			result = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && result == null; t = t.BaseType)
			{
				MethodInfo zero = null;
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 1)
					{
						result = m;
						break;
					}
					if (n == 0 && zero == null) zero = m;
				}
				if (result == null) result = zero;
			}
			s_Cache[key] = result;
			return result;
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

		static object Invoke(Component c, MethodInfo m, object value)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) return m.Invoke(c, null);
				object arg = value;
				if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
				return m.Invoke(c, new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// calls the named method of the script if it has one; returns what it returns
		internal static object Call(Component c, string name, object value)
		{
			if (c == null) return null;
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return null;
			return Invoke(c, m, value);
		}

		// an engine callback without argument (Awake, Start, Update...)
		internal static object Callback(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null || m.GetParameters().Length != 0) return null;
			return Invoke(mb, m, null);
		}

		// an animation event: the method gets the event itself, or its parameter, or nothing
		internal static bool SendEvent(GameObject go, string name, AnimationEvent evt, object arg)
		{
			return Send(go, name, m => EventArgument(m, evt, arg));
		}

		static object EventArgument(MethodInfo m, AnimationEvent evt, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length != 1) return null;
			Type pt = ps[0].ParameterType;
			if (pt.IsInstanceOfType(evt)) return evt;
			if (pt == typeof(string)) return evt.stringParameter;
			if (pt == typeof(float)) return evt.floatParameter;
			if (pt == typeof(int)) return evt.intParameter;
			if (pt.IsInstanceOfType(evt.objectReferenceParameter)) return evt.objectReferenceParameter;
			if (pt.IsInstanceOfType(arg)) return arg;
			return null;
		}

		// SendMessage: every script of the object that has the method gets the call
		internal static bool Send(GameObject go, string name, object value)
		{
			return Send(go, name, m => value);
		}

		static bool Send(GameObject go, string name, Func<MethodInfo, object> valueFor)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo m = Find(mb.GetType(), name);
				if (m == null) continue;
				received = true;
				Invoke(mb, m, valueFor(m));
			}
			return received;
		}
	}
}
