// Stand-in of the Unity engine: scenes built by host-registered builders; LoadLevel and LoadLevelAsync.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Scenes
	{
		internal static readonly List<KeyValuePair<string, Action>> Registered = new List<KeyValuePair<string, Action>>();
		internal static int LoadedIndex = -1;
		internal static string LoadedName = "";
		static readonly List<KeyValuePair<string, AsyncOperation>> s_Pending = new List<KeyValuePair<string, AsyncOperation>>();

		internal static void Reset() { Registered.Clear(); s_Pending.Clear(); LoadedIndex = -1; LoadedName = ""; }

		internal static int IndexOf(string name) { return Registered.FindIndex(p => p.Key == name); }

		internal static AsyncOperation Queue(string name)
		{
			var op = new AsyncOperation();
			if (IndexOf(name) < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			s_Pending.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		// Loads happen at the start of the frame after they were asked for.
		internal static void ProcessPendingLoads()
		{
			while (s_Pending.Count > 0)
			{
				var p = s_Pending[0];
				s_Pending.RemoveAt(0);
				Load(p.Key);
				// Marked done in the same step as the load, so a queued async load finishes in one
				// frame. Unity's LoadLevelAsync can take several frames.
				p.Value.m_Done = true;
			}
		}

		internal static void Load(string name)
		{
			int index = IndexOf(name);
			// Everything but DontDestroyOnLoad objects goes.
			foreach (GameObject go in Engine.Objects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroy) Engine.DestroyNow(go);
			LoadedIndex = index;
			LoadedName = name;
			Engine.Holding++;
			try { Registered[index].Value(); }
			catch (Exception e) { Engine.ReportException(e); }
			finally { Engine.Holding--; }
			if (Engine.InLoop)
			{
				Engine.AwakePending();
				Engine.ProcessDestroys();
			}
			Host.Emit("scene " + name);
		}
	}
}
