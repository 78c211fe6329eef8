// Stand-in for the Unity engine: Shader and Material (properties kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static int s_GlobalMaximumLOD = int.MaxValue;
		static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
		int m_MaximumLOD = int.MaxValue;

		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}

		public bool isSupported { get { return true; } }
		public int maximumLOD { get { return m_MaximumLOD; } set { m_MaximumLOD = value; } }
		public int renderQueue { get { return 2000; } }
		public static int globalMaximumLOD { get { return s_GlobalMaximumLOD; } set { s_GlobalMaximumLOD = value; } }

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_PropertyIds.TryGetValue(name, out id))
			{
				id = s_PropertyIds.Count + 1;
				s_PropertyIds[name] = id;
			}
			return id;
		}

		public static void SetGlobalColor(string propertyName, Color color) { }
		public static void SetGlobalFloat(string propertyName, float value) { }
		public static void SetGlobalTexture(string propertyName, Texture tex) { }
		public static void SetGlobalVector(string propertyName, Vector4 vec) { }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		int m_RenderQueue = -1;

		public Material(Shader shader)
		{
			m_Shader = shader;
			m_Colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			CopyPropertiesFromMaterial(source);
			name = source.name;
		}

		public Material(string contents)
		{
			m_Shader = Shader.Find("Diffuse");
			m_Colors["_Color"] = Color.white;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public int renderQueue { get { return m_RenderQueue; } set { m_RenderQueue = value; } }
		public int passCount { get { return 1; } }
		public string[] shaderKeywords { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public bool HasProperty(string propertyName)
		{
			return m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName) || propertyName == "_MainTex" || propertyName == "_Color";
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.clear;
		}
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}
		public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return m_Vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
		public void SetPass(int pass) { }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			m_Shader = mat.m_Shader;
			m_Colors = new Dictionary<string, Color>(mat.m_Colors);
			m_Floats = new Dictionary<string, float>(mat.m_Floats);
			m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(mat.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(mat.m_Scales);
			m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
			m_RenderQueue = mat.m_RenderQueue;
		}

		internal Material CloneMaterial()
		{
			Material m = new Material(this);
			m.name = name + " (Instance)";
			return m;
		}
	}
}
