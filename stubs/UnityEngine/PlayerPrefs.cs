// Stand-in for the Unity engine: PlayerPrefs, kept in a file (playerprefs.json) under EngineHost.PersistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		const string FileName = "playerprefs.json";
		static Dictionary<string, string> s_Values;
		static Dictionary<string, string> s_Kinds;

		static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, FileName); } }

		sealed class Entry
		{
			public string Kind { get; set; }
			public string Value { get; set; }
		}

		static void Load()
		{
			if (s_Values != null) return;
			s_Values = new Dictionary<string, string>();
			s_Kinds = new Dictionary<string, string>();
			string path = FilePath;
			if (!File.Exists(path)) return;
			try
			{
				Dictionary<string, Entry> data = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
				if (data == null) return;
				foreach (KeyValuePair<string, Entry> p in data)
				{
					s_Values[p.Key] = p.Value.Value;
					s_Kinds[p.Key] = p.Value.Kind;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: can't read " + path + ": " + e.Message);
			}
		}

		static void Set(string key, string kind, string value)
		{
			Load();
			s_Values[key] = value;
			s_Kinds[key] = kind;
			// Each set writes the whole file at once, while Unity keeps changes in memory until
			// Save or quitting.
			Save();
		}

		static string Get(string key, string kind)
		{
			Load();
			string v, k;
			if (!s_Values.TryGetValue(key, out v)) return null;
			if (s_Kinds.TryGetValue(key, out k) && k != kind) return null;
			return v;
		}

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }

		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key, "string");
			return v ?? defaultValue;
		}

		public static void Save()
		{
			Load();
			Dictionary<string, Entry> data = new Dictionary<string, Entry>();
			foreach (KeyValuePair<string, string> p in s_Values)
				data[p.Key] = new Entry { Kind = s_Kinds[p.Key], Value = p.Value };
			File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
		}

		// the next access reads the file again (EngineHost.Reset, a new PersistentDataPath)
		internal static void Forget()
		{
			s_Values = null;
			s_Kinds = null;
		}
	}
}
