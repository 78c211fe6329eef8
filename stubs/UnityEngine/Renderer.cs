// Stand-in for the Unity engine: Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, TrailRenderer, LineRenderer, ParticleSystemRenderer); they keep their state, nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		bool m_CastShadows = true;
		bool m_ReceiveShadows = true;
		[System.NonSerialized] bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool castShadows { get { return m_CastShadows; } set { m_CastShadows = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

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
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class TrailRenderer : Renderer
	{
		float m_Time = 5f;
		float m_StartWidth = 1f;
		float m_EndWidth = 1f;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
		public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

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
		/// <summary>
		/// Colours are dropped here, unlike Unity, where SetColors sets the line's start and end
		/// colour.
		/// </summary>
		public void SetColors(Color start, Color end) { }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
