// Stand-in of the Unity engine: GUI (records what it is asked to draw; reports "gui <what>" when a frame's set changes) and LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static List<string> s_Frame = new List<string>();
		static List<string> s_Last = new List<string>();   // what OnGUI drew last frame, one entry a call

		internal static void Reset() { s_Frame.Clear(); s_Last.Clear(); }
		internal static void BeginFrame() { s_Frame = new List<string>(); }
		internal static void EndFrame()
		{
			bool same = s_Frame.Count == s_Last.Count;
			for (int i = 0; same && i < s_Frame.Count; i++) same = s_Frame[i] == s_Last[i];
			if (!same) foreach (string what in s_Frame) Host.Emit("gui " + what);
			s_Last = s_Frame;
		}
		static void Record(string what) { s_Frame.Add(what); }

		public static void DrawTexture(Rect position, Texture image) { Record("DrawTexture"); }
		public static void Box(Rect position, string text) { Record("Box " + text); }
	}

	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		// Built-in layers keep Unity's numbers; any other name gets the next free user layer (8..31) when first asked.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = s_Names.IndexOf(layerName);
			if (i >= 0) return i;
			if (s_Names.Count >= 32) return -1;
			s_Names.Add(layerName);
			return s_Names.Count - 1;
		}
	}
}
