// Stand-in of the Unity engine: the player loop, object registry, messages by reflection, destroys and scene loads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static int FrameCount;
		internal static double TimeNow;          // simulated seconds
		internal static float DeltaTime = 0.02f;
		internal static bool InLoop;             // inside Host.Frame
		internal static int Holding;             // > 0 while a scene builds or a clone is made: Awake waits
		static double s_FixedAccum;

		struct PendingDestroy { public Object obj; public double due; }
		static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

		internal static void Register(GameObject go) { Objects.Add(go); }

		internal static T[] Cast<T>(Component[] comps)
		{
			var arr = new T[comps.Length];
			for (int i = 0; i < comps.Length; i++) arr[i] = (T)(object)comps[i];
			return arr;
		}

		/// <summary>
		/// Awake runs only inside a frame. A component added or an object created outside
		/// Host.Frame gets Awake and OnEnable at the next frame's AwakePending. Unity calls them at
		/// once from AddComponent or Instantiate.
		/// </summary>
		static bool CanAwake(GameObject go) { return InLoop && Holding == 0 && !go.m_IsAsset; }

		// Brings OnEnable/OnDisable (and a first Awake) in line with the object's state, for the whole hierarchy.
		internal static void SyncTree(GameObject root)
		{
			foreach (Transform t in root.transform.AllTransforms())
				foreach (Component c in t.m_GameObject.m_Components.ToArray()) SyncComponent(c);
		}

		internal static void SyncComponent(Component c)
		{
			GameObject go = c.m_GameObject;
			if (go == null || c.m_Destroyed) return;
			if (!c.m_Awoken && go.activeInHierarchy && CanAwake(go))
			{
				c.m_Awoken = true;
				if (c is MonoBehaviour) Call(c, "Awake");
				if (c.m_Destroyed || go.m_Destroyed) return;
			}
			bool want = c.m_Awoken && go.activeInHierarchy && c.IsEnabledFlag;
			if (want == c.m_Enabled) return;
			c.m_Enabled = want;
			if (want)
			{
				c.EngineEnable();
				if (c is MonoBehaviour) Call(c, "OnEnable");
			}
			else
			{
				if (!go.activeInHierarchy && c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
				c.EngineDisable();
				if (c is MonoBehaviour) Call(c, "OnDisable");
			}
		}

		// Awake/OnEnable for every object that is waiting (all of them before any Start).
		internal static void AwakePending()
		{
			foreach (GameObject go in Objects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_IsAsset) SyncTree(go);
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (s_Methods.TryGetValue((type, name), out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(AnyInstance))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					if (found == null || m.GetParameters().Length < found.GetParameters().Length) found = m;
				}
				if (found != null) break;
			}
			s_Methods[(type, name)] = found;
			return found;
		}

		internal static void Call(Component c, string name) { object r; Invoke(c, name, null, false, out r); }

		// Calls a message (private too); a method without parameter is called without the argument.
		internal static bool Invoke(Component c, string name, object arg, bool passArg, out object result)
		{
			result = null;
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				object a = arg;
				Type pt = ps[0].ParameterType;
				if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
				else if (a != null && !pt.IsInstanceOfType(a) && a is IConvertible && typeof(IConvertible).IsAssignableFrom(pt) && !pt.IsEnum)
					a = Convert.ChangeType(a, pt, System.Globalization.CultureInfo.InvariantCulture);
				args = new[] { a };
			}
			try { result = m.Invoke(c, args); }
			catch (TargetInvocationException e) { ReportException(e.InnerException ?? e); }
			return true;
		}

		internal static void ReportException(Exception e)
		{
			// Names the first game method on the stack (or the engine's own when none).
			string where = "";
			foreach (StackFrame f in new StackTrace(e, false).GetFrames())
			{
				MethodBase mb = f.GetMethod();
				if (mb == null || mb.DeclaringType == null) continue;
				Type dt = mb.DeclaringType;
				string m = mb.Name;
				if (dt.Name.StartsWith("<") && dt.DeclaringType != null && dt.Name.IndexOf('>') > 1)
				{ m = dt.Name.Substring(1, dt.Name.IndexOf('>') - 1); dt = dt.DeclaringType; }   // iterator / lambda class
				bool game = dt.Assembly != typeof(Engine).Assembly;
				if (where.Length == 0 || game) where = " (at " + dt.FullName + "." + m + ")";
				if (game) break;
			}
			// Unity logs an exception with its stack trace. This stub emits one error line holding
			// only the exception type, the message and the first game method found on the stack.
			Host.Emit("error " + e.GetType().Name + ": " + e.Message + where);
		}

		internal static bool SendMessage(GameObject go, string name, object arg)
		{
			if (go == null || go.m_Destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				object r;
				received |= Invoke(c, name, arg, true, out r);
			}
			return received;
		}

		// An AnimationEvent's method gets the parameter its signature asks for (event, string, float or int), or none.
		internal static bool SendAnimationEvent(GameObject go, AnimationEvent e)
		{
			if (go == null || go.m_Destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), e.functionName);
				if (m == null) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					// Unity also lets an animation event method take an Object parameter
					// (objectReferenceParameter). This stub passes null for it, and for any other
					// reference type.
					object a = pt == typeof(AnimationEvent) ? e : pt == typeof(string) ? e.stringParameter : pt == typeof(float) ? e.floatParameter
						: pt == typeof(int) ? (object)e.intParameter : null;
					if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
					args = new[] { a };
				}
				try { m.Invoke(c, args); }
				catch (TargetInvocationException ex) { ReportException(ex.InnerException ?? ex); }
			}
			return received;
		}

		// Sends a message to every live MonoBehaviour (application pause/focus/quit).
		internal static void SendToAll(string name, object arg)
		{
			foreach (GameObject go in Objects.ToArray())
				if (!go.m_Destroyed && go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour && c.m_Enabled && !c.m_Destroyed) { object r; Invoke(c, name, arg, true, out r); }
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new PendingDestroy { obj = obj, due = TimeNow + Math.Max(0f, delay) });
		}

		internal static void ProcessDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = s_Destroys.FindAll(d => d.due <= TimeNow + 1e-6);
				if (due.Count == 0) return;
				s_Destroys.RemoveAll(d => d.due <= TimeNow + 1e-6);
				foreach (PendingDestroy d in due) if (!d.obj.m_Destroyed) DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			var go = obj as GameObject;
			var comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				KillComponent(comp, true);
				comp.m_GameObject.m_Components.Remove(comp);
				return;
			}
			if (go == null) { obj.m_Destroyed = true; return; }
			List<Transform> all = go.transform.AllTransforms();
			// OnDisable for all, then OnDestroy for all.
			foreach (Transform t in all)
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
					if (c.m_Enabled && !c.m_Destroyed)
					{
						c.m_Enabled = false;
						if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
						c.EngineDisable();
						if (c is MonoBehaviour) Call(c, "OnDisable");
					}
			foreach (Transform t in all)
				foreach (Component c in t.m_GameObject.m_Components.ToArray()) KillComponent(c, false);
			foreach (Transform t in all)
			{
				t.m_GameObject.m_Destroyed = true;
				Objects.Remove(t.m_GameObject);
			}
			Transform p = go.transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.transform);
			go.transform.m_Parent = null;
		}

		static void KillComponent(Component c, bool disable)
		{
			if (c.m_Destroyed) return;
			if (disable && c.m_Enabled)
			{
				c.m_Enabled = false;
				c.EngineDisable();
				if (c is MonoBehaviour) Call(c, "OnDisable");
			}
			if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
			if (c.m_Awoken && c is MonoBehaviour) Call(c, "OnDestroy");
			c.EngineDestroy();
			c.m_Destroyed = true;
		}

		// ---- player loop ----
		static IEnumerable<Component> Live()
		{
			foreach (GameObject go in Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && c.m_Enabled) yield return c;
			}
		}

		static void Message(string name, bool started)
		{
			foreach (Component c in Live())
				if (c is MonoBehaviour && (!started || c.m_Started) && c.m_Enabled && !c.m_Destroyed)
					if (FindMethod(c.GetType(), name) != null) Call(c, name);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 20; pass++)
			{
				bool any = false;
				foreach (Component c in Live())
				{
					if (!(c is MonoBehaviour) || c.m_Started || !c.m_Enabled || c.m_Destroyed) continue;
					c.m_Started = true;
					any = true;
					object r;
					Invoke(c, "Start", null, false, out r);
					var routine = r as System.Collections.IEnumerator;
					if (routine != null && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) Coroutines.Start((MonoBehaviour)c, routine, null);
				}
				if (!any) return;
			}
		}

		internal static void Frame()
		{
			InLoop = true;
			try
			{
				FrameCount++;
				// Time advances each frame by the fixed DeltaTime copied from Host.FrameTime.
				// Unity advances it by real elapsed time, so here the same calls give the same
				// timings every run.
				if (FrameCount > 1) TimeNow += DeltaTime;
				Scenes.ProcessPendingLoads();
				Input.BeginFrame();
				AwakePending();
				RunStarts();
				s_FixedAccum += DeltaTime;
				float fdt = Time.fixedDeltaTime;
				while (s_FixedAccum >= fdt - 1e-6)
				{
					s_FixedAccum -= fdt;
					Time.s_InFixed = true;
					Message("FixedUpdate", true);
					try { PhysicsWorld.Step(fdt); }
					catch (Exception e) { ReportException(e); }
					Time.s_InFixed = false;
				}
				Message("Update", true);
				Coroutines.Tick();
				foreach (Component c in Live())
				{
					try { c.EngineTick(DeltaTime); }
					catch (Exception e) { ReportException(e); }
				}
				Message("LateUpdate", true);
				GUI.BeginFrame();
				// OnGUI is called once per frame here. Unity calls it once per GUI event, which is
				// usually at least twice a frame (layout and repaint).
				Message("OnGUI", false);
				GUI.EndFrame();
				ProcessDestroys();
			}
			finally { InLoop = false; }
		}

		internal static void Reset()
		{
			Coroutines.Reset();
			foreach (GameObject go in Objects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
			Objects.Clear();
			s_Destroys.Clear();
			FrameCount = 0;
			TimeNow = 0;
			s_FixedAccum = 0;
		}
	}
}
