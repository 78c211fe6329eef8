// Stand-in for the Unity engine: Shader and Material (properties kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static int s_GlobalMaximumLOD = int.MaxValue;

		/// <summary>
		/// Any name yields a shader, made on first request and kept; Unity returns null for a name
		/// no shader has.
		/// </summary>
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
		public static int globalMaximumLOD { get { return s_GlobalMaximumLOD; } set { s_GlobalMaximumLOD = value; } }
	}

	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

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

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string propertyName)
		{
			// True for _MainTex and _Color on any shader, and for any name set before; Unity asks
			// the shader.
			return m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName) || propertyName == "_MainTex" || propertyName == "_Color";
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.clear;
		}
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			m_Shader = mat.m_Shader;
			m_Colors = new Dictionary<string, Color>(mat.m_Colors);
			m_Floats = new Dictionary<string, float>(mat.m_Floats);
			m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
		}

		internal Material CloneMaterial()
		{
			Material m = new Material(this);
			m.name = name + " (Instance)";
			return m;
		}
	}
}
