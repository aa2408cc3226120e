// Stand-in of the Unity engine: Time (simulated; moves only when the host runs frames), Application and Screen.
namespace UnityEngine
{
	public static class Time
	{
		internal static bool s_InFixed;
		public static float time { get { return (float)Engine.TimeNow; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : Engine.DeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return (float)Engine.TimeNow; } }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return Host.Platform; } }
		public static string bundleIdentifier { get { return Host.BundleId; } }
		public static string persistentDataPath { get { return Host.DataPath; } }
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get { return Scenes.LoadedIndex; } }
		public static string loadedLevelName { get { return Scenes.LoadedName; } }

		// Both load on the next frame (Unity also finishes a LoadLevel at the end of the frame).
		public static void LoadLevel(string name) { Scenes.Queue(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Scenes.Queue(name); }
	}

	public static class Screen
	{
		internal static int s_Width = 1024, s_Height = 768;
		internal static float s_Dpi = 160f;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return s_Dpi; } }
	}
}
