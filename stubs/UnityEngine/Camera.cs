// Stand-in for the Unity engine: Camera (projection between world, viewport and screen for perspective and orthographic cameras), Light and RenderSettings.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		float m_FieldOfView = 60f;
		float m_NearClipPlane = 0.3f;
		float m_FarClipPlane = 1000f;
		bool m_Orthographic;
		float m_OrthographicSize = 5f;
		float m_Depth;
		int m_CullingMask = -1;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		RenderTexture m_TargetTexture;
		float m_Aspect = -1f;

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float fov { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float near { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public float far { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		public Rect pixelRect
		{
			get
			{
				float w = TargetWidth, h = TargetHeight;
				return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
			}
			set
			{
				float w = TargetWidth, h = TargetHeight;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		float TargetWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
		float TargetHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				float h = pixelHeight;
				return h > 0f ? pixelWidth / h : 1f;
			}
			set { m_Aspect = value; }
		}

		public static Camera main
		{
			get
			{
				foreach (Object o in World.FindObjectsOfType(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> result = new List<Camera>();
				foreach (Object o in World.FindObjectsOfType(typeof(Camera), false))
					if (((Camera)o).enabled) result.Add((Camera)o);
				return result.ToArray();
			}
		}

		/// <summary>
		/// This stub does nothing here. Unity makes the given camera the current one for low-level
		/// rendering.
		/// </summary>
		public static void SetupCurrent(Camera cur) { }

		// --- conversions ---

		// camera space here: x right, y up, z forward (distance in front of the camera)
		Vector3 ViewportToCameraSpace(Vector3 v)
		{
			float z = v.z;
			float x = v.x * 2f - 1f, y = v.y * 2f - 1f;
			if (m_Orthographic)
				return new Vector3(x * m_OrthographicSize * aspect, y * m_OrthographicSize, z);
			float t = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(x * t * aspect * z, y * t * z, z);
		}

		Vector3 CameraSpaceToViewport(Vector3 c)
		{
			if (m_Orthographic)
			{
				float h = m_OrthographicSize, w = h * aspect;
				return new Vector3((c.x / w + 1f) * 0.5f, (c.y / h + 1f) * 0.5f, c.z);
			}
			float t = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Mathf.Abs(c.z) < 1E-06f ? 1E-06f : c.z;
			return new Vector3((c.x / (z * t * aspect) + 1f) * 0.5f, (c.y / (z * t) + 1f) * 0.5f, c.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return CameraSpaceToViewport(c);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return transform.position + transform.rotation * ViewportToCameraSpace(position);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			if (m_Orthographic) return new Ray(origin, transform.forward);
			return new Ray(origin, origin - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public sealed class Light : Behaviour
	{
		int m_CullingMask = -1;
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
	}

	public sealed class RenderSettings : Object
	{
		static Material s_Skybox;

		public static Material skybox { get { return s_Skybox; } set { s_Skybox = value; } }
	}
}
