// Stand-in for the Unity engine: Object.Instantiate, a deep copy of a GameObject hierarchy whose components' serialized fields are copied (references inside the copy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			// Unity throws an ArgumentException with this message for a null original. This stub
			// only logs it and returns null.
			if (original == null)
			{
				Debug.LogError("The Object you want to instantiate is null.");
				return null;
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null) go = comp.gameObject;
			if (go == null) return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CopyStructure(go, null, map, pairs);
			copy.name = go.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);

			Transform src = go.m_Transform, dst = copy.m_Transform;
			dst.localScale = src.localScale;
			dst.position = position.HasValue ? position.Value : src.position;
			dst.rotation = rotation.HasValue ? rotation.Value : src.rotation;

			World.ActivateHierarchy(copy);
			if (comp != null) return map[comp];
			return copy;
		}

		static GameObject CopyStructure(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.m_Active = src.m_Active;
			map[src] = dst;
			map[src.m_Transform] = dst.m_Transform;
			if (parent != null)
			{
				dst.m_Transform.m_Parent = parent;
				parent.m_Children.Add(dst.m_Transform);
			}
			pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, dst.m_Transform));
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = dst;
				dst.m_Components.Add(n);
				MonoBehaviour mb = n as MonoBehaviour;
				if (mb != null) World.RegisterBehaviour(mb);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.m_Transform.m_Children.ToArray())
				if (!child.m_GameObject.m_Destroyed) CopyStructure(child.m_GameObject, dst.m_Transform, map, pairs);
			return dst;
		}

		static Object CloneAsset(Object original)
		{
			// This is a shallow copy, so the copy's reference fields share their objects with the
			// original. Unity gives the clone its own copy of the serialized data.
			Object copy = (Object)CloneShallow(original);
			copy.ResetInstanceID();
			copy.m_Destroyed = false;
			copy.m_Name = original.name + "(Clone)";
			return copy;
		}

		static object CloneShallow(object o)
		{
			MethodInfo mc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			return mc.Invoke(o, null);
		}

		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> result;
			if (s_Fields.TryGetValue(type, out result)) return result;
			result = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_EngineAssembly;
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					if (!engine)
					{
						if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
						if (!IsSerializable(f.FieldType)) continue;
					}
					result.Add(f);
				}
			}
			s_Fields[type] = result;
			return result;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Assembly == s_EngineAssembly || (t.Attributes & TypeAttributes.Serializable) != 0;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
			if (t.Assembly == s_EngineAssembly) return t == typeof(AnimationCurve) || t == typeof(Keyframe);
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the clone. Unity's serializer fills a null field of a
			// serializable custom class with a new instance.
			if (value == null) return null;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			Object uo = value as Object;
			if (uo != null || value is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)value, out mapped)) return mapped;
				return value;
			}
			if (depth > 8) return value;
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (t.IsValueType && t.Assembly == s_EngineAssembly && t != typeof(Keyframe)) return value;
			object clone = CloneShallow(value);
			CopyFields(value, clone, map);
			return clone;
		}
	}
}
