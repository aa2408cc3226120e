// Stand-in of the Unity engine: Input (touches set by the host each frame), Touch, TouchPhase.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	/// <summary>
	/// Unity's Touch also has deltaTime, tapCount, pressure and radius; this stub carries only the
	/// four members declared here.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Unity's Input also offers GetTouch, GetKey and mouse members; this stub exposes only touches
	/// and touchCount.
	/// </summary>
	public static class Input
	{
		class Finger { public int id; public Vector2 pos, lastPos; public bool began, up; }
		static readonly List<Finger> s_Fingers = new List<Finger>();
		static Touch[] s_Touches = new Touch[0];

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static int touchCount { get { return s_Touches.Length; } }

		internal static void Reset() { s_Fingers.Clear(); s_Touches = new Touch[0]; }

		static Finger Get(int id) { return s_Fingers.Find(f => f.id == id && !f.up); }

		internal static void HostDown(int finger, float x, float y)
		{
			Finger f = Get(finger);
			if (f != null) { f.pos = new Vector2(x, y); return; }
			s_Fingers.Add(new Finger { id = finger, pos = new Vector2(x, y), lastPos = new Vector2(x, y) });
		}
		internal static void HostMove(int finger, float x, float y) { Finger f = Get(finger); if (f != null) f.pos = new Vector2(x, y); }
		internal static void HostUp(int finger) { Finger f = Get(finger); if (f != null) f.up = true; }

		// First frame after TouchDown -> Began; a new position -> Moved; otherwise Stationary; after TouchUp -> Ended, then gone.
		internal static void BeginFrame()
		{
			var list = new List<Touch>();
			foreach (Finger f in s_Fingers.ToArray())
			{
				var t = new Touch { fingerId = f.id };
				if (!f.began)
				{
					f.began = true;
					t.phase = TouchPhase.Began;
					t.position = f.pos;
					f.lastPos = f.pos;
				}
				else if (f.up)
				{
					t.phase = TouchPhase.Ended;
					t.position = f.pos;
					t.deltaPosition = f.pos - f.lastPos;
					s_Fingers.Remove(f);
				}
				else if (f.pos != f.lastPos)
				{
					t.phase = TouchPhase.Moved;
					t.position = f.pos;
					t.deltaPosition = f.pos - f.lastPos;
					f.lastPos = f.pos;
				}
				else
				{
					t.phase = TouchPhase.Stationary;
					t.position = f.pos;
				}
				list.Add(t);
			}
			s_Touches = list.ToArray();
		}
	}
}
