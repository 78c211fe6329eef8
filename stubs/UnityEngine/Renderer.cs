// Stand-in for the Unity engine: Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, TrailRenderer, LineRenderer, ParticleSystemRenderer); they keep their state, nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		bool m_CastShadows = true;
		bool m_ReceiveShadows = true;
		int m_LightmapIndex = -1;
		int m_SortingOrder;
		string m_SortingLayerName = "Default";
		[System.NonSerialized] bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool castShadows { get { return m_CastShadows; } set { m_CastShadows = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
		public int lightmapIndex { get { return m_LightmapIndex; } set { m_LightmapIndex = value; } }
		public Vector4 lightmapTilingOffset { get; set; }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		public bool useLightProbes { get; set; }
		public Transform lightProbeAnchor { get; set; }

		public bool isVisible { get { return m_Enabled && gameObject != null && gameObject.active; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// the renderer's own copy of its materials, made on first use
		public Material material
		{
			get
			{
				Instance();
				return m_Materials.Length > 0 ? m_Materials[0] : null;
			}
			set
			{
				sharedMaterial = value;
				m_Instanced = false;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			if (m_Materials.Length == 0) m_Materials = new Material[] { new Material(Shader.Find("Diffuse")) };
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = m_Materials[i].CloneMaterial();
		}

		public virtual Bounds bounds
		{
			get
			{
				MeshFilter mf = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
				Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
				return Physics.TransformBounds(transform, local);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Mesh m_SharedMesh;
		Transform[] m_Bones = new Transform[0];
		bool m_UpdateWhenOffscreen;
		Bounds m_LocalBounds;
		Transform m_RootBone;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
		public Transform[] bones { get { return m_Bones; } set { m_Bones = value ?? new Transform[0]; } }
		public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }
		public bool updateWhenOffscreen { get { return m_UpdateWhenOffscreen; } set { m_UpdateWhenOffscreen = value; } }
		public Bounds localBounds { get { return m_LocalBounds; } set { m_LocalBounds = value; } }

		public override Bounds bounds
		{
			get
			{
				Bounds local = m_SharedMesh != null ? m_SharedMesh.bounds : m_LocalBounds;
				return Physics.TransformBounds(transform, local);
			}
		}

		public void BakeMesh(Mesh mesh)
		{
			if (mesh == null || m_SharedMesh == null) return;
			mesh.vertices = m_SharedMesh.vertices;
			mesh.triangles = m_SharedMesh.triangles;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		float m_Time = 5f;
		float m_StartWidth = 1f;
		float m_EndWidth = 1f;
		bool m_Autodestruct;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
		public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
		public bool autodestruct { get { return m_Autodestruct; } set { m_Autodestruct = value; } }
		public float minVertexDistance { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		bool m_UseWorldSpace = true;

		public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }

		public void SetVertexCount(int count)
		{
			Vector3[] p = new Vector3[count];
			System.Array.Copy(m_Positions, p, System.Math.Min(count, m_Positions.Length));
			m_Positions = p;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
		}

		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		float m_LengthScale = 2f;
		float m_VelocityScale;
		float m_CameraVelocityScale;
		float m_MaxParticleSize = 0.5f;
		Mesh m_Mesh;

		public float lengthScale { get { return m_LengthScale; } set { m_LengthScale = value; } }
		public float velocityScale { get { return m_VelocityScale; } set { m_VelocityScale = value; } }
		public float cameraVelocityScale { get { return m_CameraVelocityScale; } set { m_CameraVelocityScale = value; } }
		public float maxParticleSize { get { return m_MaxParticleSize; } set { m_MaxParticleSize = value; } }
		public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}
}
