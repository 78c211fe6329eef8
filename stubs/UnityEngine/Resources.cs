// Stand-in for the Unity engine: Resources, loading assets from files under EngineHost.AssetsRoot/Assets (missing art comes back as a blank placeholder named after the file, a missing TextAsset as null).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".yml", ".fnt", ".cfg", ".ini", ".dat" };
		static readonly string[] TextureExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff", ".exr", ".dds" };
		static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff", ".mod", ".it", ".xm" };

		internal static void Reset()
		{
			s_Cache.Clear();
			s_Placeholders.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			string folder = Path.Combine(EngineHost.AssetsRoot, "Assets", "Resources");
			string file = FindFile(folder, path.Replace('\\', '/'), systemTypeInstance);
			return LoadFileOrPlaceholder(file, path, systemTypeInstance);
		}

		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			if (assetPath == null) return null;
			string full = Path.Combine(EngineHost.AssetsRoot, assetPath.Replace('\\', '/'));
			return LoadFileOrPlaceholder(File.Exists(full) ? full : null, assetPath, type);
		}

		/// <summary>
		/// Returns an operation that is already complete and unloads nothing, unlike Unity, which
		/// frees the assets no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		/// <summary>
		/// Empty here; Unity releases the given asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		// --- files ---

		static string FindFile(string folder, string path, Type type)
		{
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			List<string> candidates = new List<string>();
			foreach (string f in Directory.GetFiles(dir))
			{
				if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				if (Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name) candidates.Add(f);
			}
			candidates.Sort(StringComparer.Ordinal);
			foreach (string f in candidates)
				if (type == typeof(Object) || type.IsAssignableFrom(KindOf(f))) return f;
			return candidates.Count > 0 && type == typeof(Object) ? candidates[0] : null;
		}

		static bool Has(string[] list, string ext)
		{
			foreach (string e in list) if (e == ext) return true;
			return false;
		}

		static Type KindOf(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (Has(TextExtensions, ext)) return typeof(TextAsset);
			if (Has(TextureExtensions, ext)) return typeof(Texture2D);
			if (Has(AudioExtensions, ext)) return typeof(AudioClip);
			if (ext == ".mat") return typeof(Material);
			if (ext == ".shader") return typeof(Shader);
			if (ext == ".anim") return typeof(AnimationClip);
			if (ext == ".asset" || ext == ".physicmaterial") return typeof(ScriptableObject);
			return typeof(GameObject);
		}

		static Object LoadFileOrPlaceholder(string file, string path, Type type)
		{
			if (type == null) type = typeof(Object);
			if (file != null)
			{
				Object o = LoadFile(file, type);
				if (o != null && type.IsInstanceOfType(o)) return o;
			}
			if (typeof(TextAsset).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
			// a missing picture asked for as any asset is a blank texture, as its extension says
			if (type == typeof(Object) && KindOf(path) == typeof(Texture2D)) type = typeof(Texture2D);
			// Unity's Resources.Load gives null for a path it can't find, but here most types
			// still come back as a blank object.
			return Placeholder(path, type);
		}

		static Object LoadFile(string file, Type type)
		{
			string key = file + "|" + (type == typeof(Object) ? "" : type.FullName);
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
			Type kind = KindOf(file);
			string name = Path.GetFileNameWithoutExtension(file);
			Object result = null;
			if (kind == typeof(TextAsset) || (typeof(TextAsset).IsAssignableFrom(type) && type != typeof(Object)))
			{
				result = new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			else if (kind == typeof(Texture2D))
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(File.ReadAllBytes(file));
				t.name = name;
				result = t;
			}
			else
			{
				// Audio, materials, prefabs and other kinds come back as blank placeholders named
				// after the file, unlike Unity, which loads the file's real content.
				result = Placeholder(name, kind);
			}
			s_Cache[key] = result;
			return result;
		}

		static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

		// a blank asset of the asked type named after the file
		internal static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			if (type == typeof(Object) || type == typeof(GameObject) || type.IsAbstract && !typeof(Texture).IsAssignableFrom(type)) type = typeof(GameObject);
			if (type == typeof(Texture)) type = typeof(Texture2D);
			string key = path + "|" + type.FullName;
			Object o;
			if (s_Placeholders.TryGetValue(key, out o) && o) return o;
			if (type == typeof(GameObject))
			{
				World.CreatingAsset = true;
				try
				{
					o = new GameObject(name);
				}
				finally
				{
					World.CreatingAsset = false;
				}
			}
			else if (type == typeof(Texture2D)) o = new Texture2D(2, 2);
			else if (type == typeof(Material)) o = new Material(Shader.Find("Diffuse"));
			else
			{
				try
				{
					o = (Object)Activator.CreateInstance(type, true);
				}
				catch (Exception)
				{
					return null;
				}
			}
			o.name = name;
			s_Placeholders[key] = o;
			return o;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;
		string m_Text;

		public TextAsset()
		{
			m_Bytes = new byte[0];
			m_Text = "";
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
			m_Text = null;
		}

		public string text
		{
			get
			{
				if (m_Text == null)
				{
					m_Text = System.Text.Encoding.UTF8.GetString(m_Bytes);
					if (m_Text.Length > 0 && m_Text[0] == '\uFEFF') m_Text = m_Text.Substring(1);
				}
				return m_Text;
			}
		}

		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
	}
}
