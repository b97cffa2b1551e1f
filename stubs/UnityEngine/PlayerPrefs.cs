// Stand-in for Unity's UnityEngine.PlayerPrefs (the engine is not on this machine): kept in a JSON file at Host.playerPrefsPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	// read at first use; Save writes the file. Without a path the values live in memory only.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> cache;

		class Stored
		{
			/// <summary>
			/// Unlike Unity, no floats are kept, and a floats section in the file is skipped on
			/// read.
			/// </summary>
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (cache != null) return cache;
				cache = new Dictionary<string, object>();
				string path = Host.playerPrefsPath;
				if (string.IsNullOrEmpty(path) || !File.Exists(path)) return cache;
				Stored f = JsonSerializer.Deserialize<Stored>(File.ReadAllText(path));
				foreach (var p in f.ints) cache[p.Key] = p.Value;
				foreach (var p in f.strings) cache[p.Key] = p.Value;
				return cache;
			}
		}

		static T Get<T>(string key, T defaultValue) { return Prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); }

		/// <summary>
		/// Only this call writes the file. Unity's PlayerPrefs also writes on its own when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			string path = Host.playerPrefsPath;
			if (string.IsNullOrEmpty(path)) return;
			var f = new Stored();
			foreach (var p in Prefs)
			{
				if (p.Value is int i) f.ints[p.Key] = i;
				else f.strings[p.Key] = (string)p.Value;
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path, JsonSerializer.Serialize(f, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
