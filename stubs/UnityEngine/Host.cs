// Stand-in of the Unity engine: the host's side (not Unity's API) — screen, scenes, resources, time, touches, reports.
using System;

namespace UnityEngine
{
	public static class Host
	{
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static string BundleId = "";
		public static string DataPath = "";
		public static float FrameTime = 0.02f;
		public static event Action<string> Report;

		internal static void Emit(string line)
		{
			Action<string> r = Report;
			if (r != null) r(line);
		}

		// Destroys every object (DontDestroyOnLoad ones too), clears scenes, resources, touches and coroutines,
		// puts time back to 0, reloads PlayerPrefs from the data folder and reseeds Random with 0.
		public static void Reset()
		{
			Engine.Reset();
			Scenes.Reset();
			Resources.Reset();
			Input.Reset();
			Shader.Reset();
			GUI.Reset();
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			Application.targetFrameRate = -1;
			Time.fixedDeltaTime = 0.02f;
			PlayerPrefs.Reload();
			Random.ResetSeed(0);
			PhysicsWorld.Reset();
		}

		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
			Screen.s_Dpi = dpi;
		}

		public static void RegisterScene(string name, Action build) { Scenes.Registered.Add(new System.Collections.Generic.KeyValuePair<string, Action>(name, build)); }

		// Resources.Load(path) returns the asset; a GameObject given here becomes a prefab: out of the scene, never
		// awake, kept across loads, and Instantiate clones it into the scene.
		public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			Frame();
		}

		public static void Frame()
		{
			Engine.DeltaTime = FrameTime;
			Engine.Frame();
		}

		public static void Step(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			if (frames < 1 && seconds > 0f) frames = 1;
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void TouchDown(int finger, float x, float y) { Input.HostDown(finger, x, y); }
		public static void TouchMove(int finger, float x, float y) { Input.HostMove(finger, x, y); }
		public static void TouchUp(int finger) { Input.HostUp(finger); }

		public static void Pause(bool paused)
		{
			Outside(() =>
			{
				Engine.SendToAll("OnApplicationPause", paused);
				Engine.SendToAll("OnApplicationFocus", !paused);
			});
		}

		public static void Quit() { Outside(() => Engine.SendToAll("OnApplicationQuit", null)); }

		// Calls from the host into the game behave like calls during a frame.
		static void Outside(Action a)
		{
			bool was = Engine.InLoop;
			Engine.InLoop = true;
			try { a(); }
			finally { Engine.InLoop = was; }
		}
	}
}
