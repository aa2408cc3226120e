// Stand-in of the Unity engine: Debug (reported as "log", "warning", "error" lines).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { Host.Emit("log " + Text(message)); }
		public static void LogWarning(object message) { Host.Emit("warning " + Text(message)); }
		public static void LogError(object message) { Host.Emit("error " + Text(message)); }
	}
}
