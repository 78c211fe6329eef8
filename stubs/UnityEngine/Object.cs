// Stand-in for the Unity engine: Object, the base of every engine object (instance ids, names, the fake null of destroyed objects, Instantiate, Destroy, Find).
using System;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] static int s_NextInstanceId = 1;
		[NonSerialized] int m_InstanceID;
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal string m_Name;

		public Object()
		{
			m_InstanceID = s_NextInstanceId++;
		}

		public virtual string name
		{
			get { return m_Name ?? ""; }
			set { m_Name = value; }
		}

		internal void ResetInstanceID() { m_InstanceID = s_NextInstanceId++; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object o)
		{
			Object other = o as Object;
			if (o != null && other == null) return false;
			return this == other;
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// --- creation ---

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

		// --- destruction ---

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			World.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		/// <summary>
		/// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
		/// it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			World.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// --- lookup ---

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type) { return World.FindObjectsOfType(type, false); }

		public static Object[] FindSceneObjectsOfType(Type type) { return World.FindObjectsOfType(type, false); }
	}
}
