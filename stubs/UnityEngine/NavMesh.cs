// Stand-in for the Unity engine: NavMesh (a straight path from start to end; SamplePosition answers the point itself), NavMeshPath and NavMeshHit.
namespace UnityEngine
{
	public sealed class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];

		public NavMeshPath() { }

		public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
	}

	public struct NavMeshHit
	{
		Vector3 m_Position;
		Vector3 m_Normal;
		float m_Distance;
		int m_Mask;
		bool m_Hit;

		public Vector3 position { get { return m_Position; } set { m_Position = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public int mask { get { return m_Mask; } set { m_Mask = value; } }
		public bool hit { get { return m_Hit; } set { m_Hit = value; } }
	}

	public sealed class NavMesh
	{
		/// <summary>
		/// passableMask is ignored here, while Unity limits the path to the areas in that mask.
		/// </summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			if (path == null) return false;
			path.m_Corners = new Vector3[] { sourcePosition, targetPosition };
			return true;
		}

		/// <summary>
		/// hit.mask only echoes allowedMask, while Unity reports the area mask of the point it
		/// found.
		/// </summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.normal = Vector3.up;
			hit.distance = 0f;
			hit.mask = allowedMask;
			hit.hit = true;
			return true;
		}
	}
}
