// Stand-in for the Unity engine: the scene's object registry and the frame loop (Awake, OnEnable, Start, Update, coroutines, LateUpdate, Destroy at frame end, level loading).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class World
	{
		internal static bool CreatingAsset;
		internal static bool InFrame;

		static List<GameObject> s_Objects = new List<GameObject>();
		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();

		internal static List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		internal static string s_LoadedLevelName = "";
		static List<PendingLoad> s_PendingLoads = new List<PendingLoad>();

		sealed class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_PendingDestroy.Clear();
			s_Scenes.Clear();
			s_PendingLoads.Clear();
			s_LoadedLevelName = "";
			CreatingAsset = false;
			InFrame = false;
		}

		// --- registry ---

		internal static void Register(GameObject go)
		{
			go.m_InScene = true;
			s_Objects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			s_Behaviours.Add(mb);
		}

		internal static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || (!includeInactive && !go.m_Active)) continue;
				if (type.IsInstanceOfType(go)) result.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.m_Active || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if (t == null || t.m_GameObject.name != parts[i])
					{
						match = false;
						break;
					}
				}
				if (match && rooted && t.m_Parent != null) match = false;
				if (match) return go;
			}
			return null;
		}

		// --- components and callbacks ---

		internal static Component AddComponent(GameObject go, Type type, bool callbacks)
		{
			if (go == null || type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type == typeof(Transform)) return go.m_Transform;
			foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)attr;
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null && !req.IsAbstract) AddComponent(go, req, callbacks);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.m_InScene)
			{
				s_Behaviours.Add(mb);
				if (callbacks && go.m_Active)
				{
					Awake(mb);
					EnableIfNeeded(mb);
				}
			}
			return c;
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.m_Awoken) return;
			mb.m_Awoken = true;
			Messages.Callback(mb, "Awake");
		}

		internal static void EnableIfNeeded(MonoBehaviour mb)
		{
			if (mb.m_EnableCalled || mb.m_Destroyed || !mb.m_Awoken || !mb.enabled || !mb.m_GameObject.m_Active) return;
			mb.m_EnableCalled = true;
			Messages.Callback(mb, "OnEnable");
		}

		internal static void DisableIfNeeded(MonoBehaviour mb)
		{
			if (!mb.m_EnableCalled) return;
			mb.m_EnableCalled = false;
			Messages.Callback(mb, "OnDisable");
		}

		internal static void BehaviourEnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_GameObject == null || !mb.m_GameObject.m_InScene || mb.m_Destroyed) return;
			if (mb.enabled) EnableIfNeeded(mb);
			else DisableIfNeeded(mb);
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				Awake(mb);
				if (!go.m_Active) return;
				EnableIfNeeded(mb);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				DisableIfNeeded(mb);
				mb.StopAllCoroutines();
			}
		}

		// activates a freshly built hierarchy (Instantiate): Awake and OnEnable of every active object's behaviours
		internal static void ActivateHierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject go in all)
				if (!go.m_Destroyed && go.m_Active) Activate(go);
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Collect(c.m_GameObject, all);
		}

		// --- destruction ---

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				DestroyComponent(c);
				if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
				if (!(c is Transform)) DestroyComponent(c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				DestroyGameObject(child.m_GameObject);
			go.m_Transform.m_Destroyed = true;
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				DisableIfNeeded(mb);
				if (mb.m_Awoken) Messages.Callback(mb, "OnDestroy");
				foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Stop();
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		static void ProcessDestroys()
		{
			for (int guard = 0; guard < 8 && s_PendingDestroy.Count > 0; guard++)
			{
				List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
				List<KeyValuePair<Object, float>> later = new List<KeyValuePair<Object, float>>();
				foreach (KeyValuePair<Object, float> p in s_PendingDestroy)
				{
					if (p.Value <= Time.time) due.Add(p);
					else later.Add(p);
				}
				if (due.Count == 0) break;
				s_PendingDestroy = later;
				foreach (KeyValuePair<Object, float> p in due)
					if (p.Key != null) DestroyNow(p.Key);
			}
		}

		// --- levels ---

		internal static int SceneIndex(string name)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
				if (s_Scenes[i].Key == name) return i;
			return -1;
		}

		internal static void RegisterScene(string name, Action build)
		{
			int i = SceneIndex(name);
			if (i >= 0) s_Scenes[i] = new KeyValuePair<string, Action>(name, build);
			else s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static AsyncOperation RequestLoad(string name, bool additive, bool async)
		{
			PendingLoad load = new PendingLoad { name = name, additive = additive, operation = async ? new AsyncOperation() : null };
			if (!InFrame && !async)
			{
				LoadNow(name, additive);
				return null;
			}
			s_PendingLoads.Add(load);
			return load.operation;
		}

		internal static void LoadNow(string name, bool additive)
		{
			int index = SceneIndex(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
				s_PendingDestroy.RemoveAll(p => p.Key == null);
			}
			s_LoadedLevelName = name;
			Action build = s_Scenes[index].Value;
			if (build != null)
			{
				try
				{
					build();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			SendToAll("OnLevelWasLoaded", index);
		}

		static void ProcessLoads()
		{
			while (s_PendingLoads.Count > 0)
			{
				PendingLoad load = s_PendingLoads[0];
				s_PendingLoads.RemoveAt(0);
				LoadNow(load.name, load.additive);
				if (load.operation != null) load.operation.Complete();
			}
		}

		// a message to every script of the scene (OnApplicationQuit...)
		internal static void SendToAll(string methodName, object value)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_GameObject.m_Active) Messages.Call(mb, methodName, value);
		}

		// --- the frame ---

		static bool Runnable(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.m_GameObject.m_Active;
		}

		internal static void Step(float deltaTime)
		{
			InFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Input.BeginFrame();
				RunStarts();
				// Unlike Unity, this frame sends no FixedUpdate and runs no physics before Update.
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (Runnable(mb) && mb.m_Started) Messages.Callback(mb, "Update");
				RunCoroutines(false);
				foreach (Object o in FindObjectsOfType(typeof(Animation), false))
					((Animation)o).Tick(Time.deltaTime);
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (Runnable(mb) && mb.m_Started) Messages.Callback(mb, "LateUpdate");
				RunCoroutines(true);
				ProcessDestroys();
				ProcessLoads();
				ProcessDestroys();
			}
			finally
			{
				InFrame = false;
			}
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 16; guard++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (!Runnable(mb) || mb.m_Started) continue;
					mb.m_Started = true;
					any = true;
					object r = Messages.Callback(mb, "Start");
					IEnumerator routine = r as IEnumerator;
					if (routine != null) mb.StartCoroutine(routine);
				}
				if (!any) break;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || mb.m_Coroutines.Count == 0 || !mb.m_GameObject.m_Active) continue;
				foreach (Coroutine c in mb.m_Coroutines.ToArray())
				{
					if (mb.m_Destroyed || !mb.m_GameObject.m_Active) break;
					if (c.IsReady(endOfFrame)) c.Advance();
				}
			}
		}
	}
}
