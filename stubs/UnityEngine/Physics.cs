// Stand-in for the Unity engine: Physics ray casts against the world bounds of enabled colliders, the colliders, Rigidbody and LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// the axis-aligned box around a local box of the transform
		internal static Bounds TransformBounds(Transform t, Bounds local)
		{
			if (t == null) return local;
			Matrix4x4 m = t.localToWorldMatrix;
			Vector3 mn = local.min, mx = local.max;
			Bounds result = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z);
				result.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return result;
		}

		static List<RaycastHit> Cast(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in World.FindObjectsOfType(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			List<RaycastHit> hits = Cast(ray, distance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}
		/// <summary>
		/// Cast sorts the hits nearest first, while Unity's RaycastAll gives no guaranteed order.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return Cast(ray, distance, layerMask).ToArray(); }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// the collider's shape in its own space, as a box
		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Bounds bounds { get { return Physics.TransformBounds(transform, LocalBounds); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (gameObject == null) return false;
			float d;
			Bounds b = bounds;
			if (!b.IntersectRay(ray, out d) || d > distance) return false;
			Vector3 p = ray.GetPoint(d);
			hitInfo.point = p;
			hitInfo.distance = d;
			hitInfo.collider = this;
			// The normal is the face of the bounding box, not the collider's true surface as in
			// Unity, so a capsule hit gets an axis-aligned normal.
			hitInfo.normal = NormalAt(b, p);
			return true;
		}

		static Vector3 NormalAt(Bounds b, Vector3 p)
		{
			Vector3 local = p - b.center;
			Vector3 e = b.extents;
			float best = -1f;
			Vector3 n = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				float r = e[i] > 0f ? Mathf.Abs(local[i]) / e[i] : 0f;
				if (r > best)
				{
					best = r;
					n = Vector3.zero;
					n[i] = local[i] >= 0f ? 1f : -1f;
				}
			}
			return n;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Bounds LocalBounds { get { return new Bounds(m_Center, m_Size); } }
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;
		float m_Height = 2f;
		int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Bounds LocalBounds
		{
			get
			{
				Vector3 size = Vector3.one * (m_Radius * 2f);
				size[Mathf.Clamp(m_Direction, 0, 2)] = Mathf.Max(m_Height, m_Radius * 2f);
				return new Bounds(m_Center, size);
			}
		}
	}

	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "" };

		// the project's layers beyond Unity's built-in ones are unknown here: a name that isn't built in gets the first free user layer number
		static readonly System.Collections.Generic.Dictionary<string, int> s_UserLayers = new System.Collections.Generic.Dictionary<string, int>();

		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i].Length > 0 && s_Names[i] == layerName) return i;
			int layer;
			if (!s_UserLayers.TryGetValue(layerName, out layer))
			{
				// After 24 names have filled layers 8 to 31, any further unknown name gets -1, the
				// value Unity returns for every name the project doesn't define.
				if (s_UserLayers.Count >= 24) return -1;
				layer = 8 + s_UserLayers.Count;
				s_UserLayers[layerName] = layer;
			}
			return layer;
		}
	}
}
