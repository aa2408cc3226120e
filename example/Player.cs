using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
	/// <summary>The player's side: touches, waiting and the platform's calls, each driving the stand-in's host.</summary>
	public static class Player
	{
		/// <summary>Loads a scene by name or build index (null: scene 0) and runs its first frame.</summary>
		public static void Load(string scene = null)
		{
			int index;
			if (scene == null) scene = "_Intro";
			else if (int.TryParse(scene, out index)) scene = Scenes.Names[index];
			Host.LoadScene(scene);
		}

		public static void Wait(float seconds)
		{
			Host.Step(seconds);
		}

		/// <summary>Finger 0 down, two frames, up, two frames.</summary>
		public static void Tap(float x, float y)
		{
			Host.TouchDown(0, x, y);
			Frames(2);
			Host.TouchUp(0);
			Frames(2);
		}

		public static void Down(int finger, float x, float y)
		{
			Host.TouchDown(finger, x, y);
			Host.Frame();
		}

		public static void Move(int finger, float x, float y)
		{
			Host.TouchMove(finger, x, y);
			Host.Frame();
		}

		public static void Up(int finger)
		{
			Host.TouchUp(finger);
			Host.Frame();
		}

		/// <summary>Finger 0 down at (x1, y1), moved in a straight line to (x2, y2) over `seconds`, then lifted.</summary>
		public static void Drag(float x1, float y1, float x2, float y2, float seconds)
		{
			Host.TouchDown(0, x1, y1);
			Frames(2);
			int steps = Mathf.Max(1, Mathf.RoundToInt(seconds / Host.FrameTime));
			for (int i = 1; i <= steps; i++)
			{
				float t = (float)i / steps;
				Host.TouchMove(0, Mathf.Lerp(x1, x2, t), Mathf.Lerp(y1, y2, t));
				Host.Frame();
			}
			Frames(2);
			Host.TouchUp(0);
			Frames(2);
		}

		/// <summary>
		/// The screen position (pixels, origin bottom-left) of the active object named `name`, through the camera that
		/// shows it: the GUI camera for the GUI_Controller's pieces and GUI elements (buttons), otherwise the main camera.
		/// </summary>
		public static Vector3 Where(string name)
		{
			var go = GameObject.Find(name);
			if (go == null)
				throw new ArgumentException("no active object named " + name);
			var cam = CameraShowing(go.transform);
			if (cam == null)
				throw new InvalidOperationException("no camera shows " + name);
			var p = cam.WorldToScreenPoint(go.transform.position);
			p.z = 0;
			return p;
		}

		static Camera CameraShowing(Transform t)
		{
			for (var p = t; p != null; p = p.parent)
				if (p.GetComponent<GUI_Controller>() != null || p.GetComponent<GUI_Element>() != null)
					return GUI_Controller.GUICamera;
			return Camera.main;
		}

		/// <summary>The platform calling into the game, as UnitySendMessage does; then one frame runs.</summary>
		public static void Send(string objectName, string method, string arg = null)
		{
			var go = GameObject.Find(objectName);
			if (go == null)
				throw new ArgumentException("no active object named " + objectName);
			if (arg == null) go.SendMessage(method);
			else go.SendMessage(method, arg);
			Host.Frame();
		}

		/// <summary>The settings page writing a preference: whole numbers as ints, other numbers as floats, else strings.</summary>
		public static void Pref(string key, string value)
		{
			int i;
			float f;
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) PlayerPrefs.SetInt(key, i);
			else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) PlayerPrefs.SetFloat(key, f);
			else PlayerPrefs.SetString(key, value);
			PlayerPrefs.Save();
		}

		/// <summary>The app goes to the background; no frames run until Resume.</summary>
		public static void Pause()
		{
			Host.Pause(true);
		}

		public static void Resume()
		{
			Host.Pause(false);
			Host.Frame();
		}

		public static void Quit()
		{
			Host.Quit();
		}

		static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Host.Frame();
		}
	}
}
