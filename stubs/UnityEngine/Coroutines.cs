// Stand-in of the Unity engine: coroutines and yield instructions (null, WaitForSeconds, AsyncOperation, Coroutine, WWW, IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>
	/// Only isDone is stubbed. Unity's AsyncOperation also offers progress and
	/// allowSceneActivation.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal bool m_Nested;           // runs an IEnumerator the parent yielded
		internal bool m_Done;
		internal object m_Wait;            // what the routine yielded last
		internal double m_ResumeAt;
		internal int m_LastFrame;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal static void Reset() { foreach (Coroutine c in s_All) c.m_Done = true; s_All.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
			s_All.Add(c);
			Step(c);
			return c;
		}

		// Runs the routine up to its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				bool more;
				try { more = c.m_Routine.MoveNext(); }
				catch (Exception e) { Engine.ReportException(e); more = false; }
				if (c.m_Done) return;   // stopped from inside
				if (!more) { Finish(c); return; }
				object y = c.m_Routine.Current;
				c.m_LastFrame = Engine.FrameCount;
				c.m_Wait = y;
				var ws = y as WaitForSeconds;
				if (ws != null) { c.m_ResumeAt = Engine.TimeNow + ws.m_Seconds; return; }
				var e2 = y as IEnumerator;
				if (e2 != null)
				{
					var child = new Coroutine { m_Owner = c.m_Owner, m_Routine = e2, m_Nested = true };
					s_All.Add(child);
					c.m_Wait = child;
					child.m_Waiters.Add(c);
					Step(child);
					return;
				}
				var co = y as Coroutine;
				if (co != null)
				{
					if (co.m_Done) continue;
					co.m_Waiters.Add(c);
				}
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_All.Remove(c);
			foreach (Coroutine w in c.m_Waiters.ToArray())
				if (!w.m_Done && w.m_Wait == c) Step(w);
		}

		static bool Ready(Coroutine c)
		{
			object y = c.m_Wait;
			if (y is Coroutine) return false;       // resumed when it finishes
			if (c.m_LastFrame >= Engine.FrameCount) return false;
			if (y is WaitForSeconds) return Engine.TimeNow >= c.m_ResumeAt - 1e-6;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			if (y is WWW) return ((WWW)y).Poll();
			// Any other yielded value resumes on the next frame after Update, the same as a plain
			// null. This includes yield instructions with no case above. Unity instead resumes
			// WaitForFixedUpdate after physics and WaitForEndOfFrame at the end of the frame.
			return true;
		}

		internal static void Tick()
		{
			foreach (Coroutine c in s_All.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { Stop(c); continue; }
				if (Ready(c)) Step(c);
			}
		}

		internal static void Stop(Coroutine c)
		{
			if (c == null || c.m_Done) return;
			c.m_Done = true;
			s_All.Remove(c);
		}
		internal static void Stop(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in s_All.ToArray())
				if (c.m_Owner == (object)owner && c.m_Name == name) StopChain(c);
		}
		// Stopping a coroutine also stops the nested IEnumerator it is running.
		static void StopChain(Coroutine c)
		{
			Stop(c);
			var child = c.m_Wait as Coroutine;
			if (child != null && child.m_Nested) StopChain(child);
		}
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_All.ToArray())
				if (c.m_Owner == (object)owner) Stop(c);
		}
	}
}
