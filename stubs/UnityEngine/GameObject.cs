// Stand-in for the Unity engine: GameObject, a named node holding a Transform and components (Unity 3.x active flags).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_Active = true;
		[NonSerialized] internal bool m_IsAsset;
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		[NonSerialized] internal bool m_InScene;
		[NonSerialized] string m_Tag = "Untagged";
		[NonSerialized] int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, World.CreatingAsset) { }

		internal GameObject(string name, bool asset)
		{
			m_Name = name;
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset) World.Register(this);
		}

		public override string name { get { return m_Name ?? ""; } set { m_Name = value; } }

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is stored as the layer; Unity accepts only layers 0 to 31 and logs an error for
		/// anything else.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is taken as a tag, and null becomes Untagged; Unity throws on a tag that
			// is not defined in the tag manager.
			set { m_Tag = value ?? "Untagged"; }
		}

		// Unity 3.x: every object has its own active flag; a parent's flag does not switch its children.
		public bool active
		{
			get { return m_Active; }
			set { SetActiveSelf(value); }
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveSelf(state);
			Transform[] children = m_Transform.m_Children.ToArray();
			foreach (Transform c in children)
				if (c != null) c.m_GameObject.SetActiveRecursively(state);
		}

		void SetActiveSelf(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			if (m_Destroyed || m_IsAsset) return;
			if (value) World.Activate(this);
			else World.Deactivate(this);
		}

		// --- components ---

		public Component AddComponent(Type componentType) { return World.AddComponent(this, componentType, true); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) result.Add((T)(object)c);
			return result.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			if (m_Active)
			{
				Component c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				Component c = child.m_GameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (includeInactive || m_Active)
			{
				foreach (Component c in m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.CollectInChildren(type, includeInactive, result);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++) result[i] = (T)(object)found[i];
			return result;
		}

		// --- shortcuts (Unity 3.x/4.x) ---

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// --- messages ---

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// --- lookup ---

		public static GameObject Find(string name) { return World.FindGameObject(name); }
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
