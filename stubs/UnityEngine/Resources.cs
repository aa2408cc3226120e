// Stand-in of the Unity engine: Resources (assets the host registers; text files under <app>/Resources) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string m_Text = "";
		public TextAsset() { }
		public TextAsset(string text) { m_Text = text ?? ""; }
		public string text { get { return m_Text; } }
		public override string ToString() { return m_Text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		static readonly string[] s_Extensions = { ".json", ".txt", ".bytes" };

		internal static void Reset() { s_Assets.Clear(); }

		internal static void Register(string path, Object asset)
		{
			s_Assets[path] = asset;
			var go = asset as GameObject;
			if (go != null)
			{
				if (go.transform.parent != null) go.transform.parent = null;
				foreach (Transform t in go.transform.AllTransforms())
				{
					t.gameObject.m_IsAsset = true;
					Engine.Objects.Remove(t.gameObject);
				}
			}
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (s_Assets.TryGetValue(path, out asset) || s_Assets.TryGetValue(path + "\u0000file", out asset))
				return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in s_Extensions)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (!File.Exists(file)) continue;
				byte[] bytes = File.ReadAllBytes(file);
				var ta = new TextAsset { m_Text = System.Text.Encoding.UTF8.GetString(bytes), name = Path.GetFileName(path) };
				s_Assets[path + "\u0000file"] = ta;
				return ta;
			}
			return null;
		}
		/// <summary>
		/// Finishes at once without unloading anything. In Unity the operation runs over later
		/// frames and frees unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
	}
}
