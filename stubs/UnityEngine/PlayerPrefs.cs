// Stand-in of the Unity engine: PlayerPrefs, kept in PlayerPrefs.json in Host.DataPath (written on every change).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> "i:<int>" / "f:<float>" / "s:<string>"
		static Dictionary<string, string> s_Values = new Dictionary<string, string>();

		/// <summary>
		/// Without Host.DataPath nothing reaches disk and prefs last only for the session, whereas
		/// Unity always stores them per platform.
		/// </summary>
		static string FilePath { get { return string.IsNullOrEmpty(Host.DataPath) ? null : Path.Combine(Host.DataPath, "PlayerPrefs.json"); } }

		internal static void Reload()
		{
			s_Values = new Dictionary<string, string>();
			string path = FilePath;
			if (path == null || !File.Exists(path)) return;
			try { s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>(); }
			catch (Exception e) { Debug.LogError("PlayerPrefs file unreadable: " + e.Message); }
		}

		public static void Save()
		{
			string path = FilePath;
			if (path == null) return;
			Directory.CreateDirectory(Host.DataPath);
			File.WriteAllText(path, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
		}

		static void Set(string key, string value) { s_Values[key] = value; Save(); }
		static string Get(string key, char kind)
		{
			string v;
			return s_Values.TryGetValue(key, out v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
		}

		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
	}
}
