// Stand-in of the Unity engine: legacy Animation — clips with events, states that advance each frame, queues and cross-fades.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	/// <summary>
	/// Only StopSameLayer is defined here; Unity's PlayMode also has StopAll, which stops the
	/// states on every layer.
	/// </summary>
	public enum PlayMode { StopSameLayer = 0 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
	}

	public sealed class AnimationState
	{
		internal Animation m_Owner;
		internal bool m_Enabled;
		internal bool m_QueuedClone;
		internal string m_ReportName;
		internal float m_TargetWeight = 1f, m_FadeSpeed;   // weight per second toward the target; a state faded to 0 stops
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (!value) { m_Enabled = false; return; }
				if (weight == 0f) { weight = 1f; m_TargetWeight = 1f; m_FadeSpeed = 0f; }
				Enable();
			}
		}
		internal bool m_Fresh;          // started; events at time 0 not yet fired
		internal int m_StartFrame = -1; // the frame it started in (time starts moving the frame after)
		internal void Enable()
		{
			if (m_Enabled) return;
			m_Enabled = true;
			m_Fresh = true;
			m_StartFrame = Engine.InLoop ? Engine.FrameCount : -1;
			m_Owner.Started(this);
		}
		internal WrapMode Wrap { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode; return w == WrapMode.Default ? WrapMode.Once : w; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		class Queued { public float fade; public AnimationState state; }
		readonly List<Queued> m_Queue = new List<Queued>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
		public bool isPlaying { get { return m_States.Exists(s => s.m_Enabled); } }
		public bool IsPlaying(string name)
		{
			return m_States.Exists(s => s.m_Enabled && (s.name == name || (s.m_QueuedClone && s.m_ReportName == name)));
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState old = this[newName];
			if (old != null) m_States.Remove(old);
			m_States.Add(new AnimationState { m_Owner = this, name = newName, m_ReportName = newName, clip = clip, wrapMode = clip.wrapMode });
		}
		public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }

		AnimationState Find(string name, string caller)
		{
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + name + "' or call this function only for existing animations.");
			return s;
		}
		string DefaultName { get { if (clip == null) return null; AnimationState s = m_States.Find(x => x.clip == clip && !x.m_QueuedClone); return s == null ? clip.name : s.name; } }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { string n = DefaultName; return n != null && Play(n, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		// A state that is already playing keeps its time; others are stopped.
		public bool Play(string animation, PlayMode mode)
		{
			if (!Usable()) return false;
			AnimationState s = Find(animation, "Play");
			if (s == null) return false;
			StopOthers(s, mode, 0f);
			s.m_FadeSpeed = 0f; s.m_TargetWeight = 1f; s.weight = 1f;
			if (!s.m_Enabled) { s.time = 0f; s.Enable(); }
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			if (!Usable()) return;
			AnimationState s = Find(animation, "CrossFade");
			if (s == null) return;
			StartFaded(s, fadeLength, mode);
		}

		void StartFaded(AnimationState s, float fadeLength, PlayMode mode)
		{
			StopOthers(s, mode, fadeLength);
			if (!s.m_Enabled) { s.time = 0f; s.weight = fadeLength > 0f ? 0f : 1f; s.Enable(); }
			s.m_TargetWeight = 1f;
			s.m_FadeSpeed = fadeLength > 0f ? 1f / fadeLength : 0f;
			if (s.m_FadeSpeed == 0f) s.weight = 1f;
		}

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		/// <summary>
		/// PlayQueued and CrossFadeQueued ignore the mode argument here. A queued clip always stops
		/// only the states on its own layer when it starts, while Unity also honours StopAll.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode) { return Enqueue(animation, 0f, queue); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return Enqueue(animation, fadeLength, queue); }

		// A queued clip plays as its own clone state; CompleteOthers waits until the playing states are about to end.
		AnimationState Enqueue(string animation, float fade, QueueMode queue)
		{
			if (!Usable()) return null;
			AnimationState src = Find(animation, "PlayQueued");
			if (src == null) return null;
			var clone = new AnimationState { m_Owner = this, name = animation + " - Queued Clone", m_ReportName = src.m_ReportName, clip = src.clip, wrapMode = src.wrapMode, speed = src.speed, layer = src.layer, m_QueuedClone = true };
			m_States.Add(clone);
			var q = new Queued { fade = fade, state = clone };
			if (queue == QueueMode.PlayNow) StartQueued(q);
			else { m_Queue.Add(q); TryQueue(); }
			return clone;
		}

		void StartQueued(Queued q)
		{
			m_Queue.Remove(q);
			if (q.fade > 0f) StartFaded(q.state, q.fade, PlayMode.StopSameLayer);
			else { StopOthers(q.state, PlayMode.StopSameLayer, 0f); q.state.time = 0f; q.state.weight = 1f; q.state.Enable(); }
		}

		void TryQueue()
		{
			if (m_Queue.Count == 0) return;
			Queued q = m_Queue[0];
			foreach (AnimationState s in m_States)
			{
				if (!s.m_Enabled || s == q.state || s.m_TargetWeight == 0f) continue;
				WrapMode w = s.Wrap;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return;
				float left = s.speed != 0f ? (s.length - s.time) / Math.Abs(s.speed) : float.MaxValue;
				if (left > q.fade + 1e-5f) return;
			}
			StartQueued(q);
		}

		void StopOthers(AnimationState keep, PlayMode mode, float fade)
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (s == keep || !s.m_Enabled) continue;
				if (mode == PlayMode.StopSameLayer && s.layer != keep.layer) continue;
				if (fade > 0f) { s.m_TargetWeight = 0f; s.m_FadeSpeed = 1f / fade; }
				else StopState(s);
			}
		}

		void StopState(AnimationState s)
		{
			s.m_Enabled = false;
			s.time = 0f;
			s.weight = 0f;
			if (s.m_QueuedClone) { m_States.Remove(s); m_Queue.RemoveAll(q => q.state == s); }
		}

		public void Stop() { foreach (AnimationState s in m_States.ToArray()) StopState(s); m_Queue.Clear(); }
		public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }

		bool Usable() { return gameObject != null && gameObject.activeInHierarchy; }
		internal void Started(AnimationState s) { Host.Emit("anim " + name + " " + s.m_ReportName); }

		internal override void EngineEnable() { if (playAutomatically && clip != null && !isPlaying) Play(); }
		internal override void EngineDisable() { Stop(); }

		/// <summary>
		/// Each tick only moves time and weight and fires events. No clip is sampled and nothing on
		/// the object is animated here, unlike Unity, which applies the clips' curves by weight.
		/// </summary>
		internal override void EngineTick(float dt)
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Enabled || m_Destroyed) continue;
				// fading
				if (s.m_FadeSpeed > 0f)
				{
					s.weight = Mathf.MoveTowards(s.weight, s.m_TargetWeight, s.m_FadeSpeed * dt);
					if (s.weight == s.m_TargetWeight) s.m_FadeSpeed = 0f;
					if (s.m_TargetWeight == 0f && s.weight == 0f) { StopState(s); continue; }
				}
				Advance(s, dt);
			}
			if (!m_Destroyed) TryQueue();
		}

		// Time moves by dt * speed; events in (old time, new time] fire, those at 0 when the state starts.
		void Advance(AnimationState s, float dt)
		{
			if (s.m_Fresh)
			{
				s.m_Fresh = false;
				Fire(s, -1f, 0f);
				if (!s.m_Enabled || s.m_StartFrame == Engine.FrameCount) return;
			}
			float len = s.length;
			float from = s.time;
			float to = from + dt * s.speed;
			WrapMode w = s.Wrap;
			// With zero or negative speed, time just moves here, without firing events, wrapping
			// or stopping, whereas Unity plays a negative speed in reverse.
			if (len <= 0f || s.speed <= 0f) { s.time = to; if (len <= 0f && w == WrapMode.Once) StopState(s); return; }
			if (to < len) { s.time = to; Fire(s, from, to); return; }
			// PingPong wraps like Loop here and restarts from 0 each cycle (speed 1, length 2,
			// time 1.5 and dt 1 give time 0.5), whereas Unity plays every other cycle backward.
			if (w == WrapMode.Loop || w == WrapMode.PingPong)
			{
				Fire(s, from, len);
				float t = to - len;
				while (t >= len && s.m_Enabled) { Fire(s, -1f, len); t -= len; }
				s.time = t;
				if (s.m_Enabled) Fire(s, -1f, t);
				return;
			}
			s.time = to;
			Fire(s, from, len);
			if (w == WrapMode.Once && s.m_Enabled) StopState(s);
		}

		// Events with from < time <= to call their method by SendMessage on this object.
		void Fire(AnimationState s, float from, float to)
		{
			if (s.clip == null) return;
			foreach (AnimationEvent e in s.clip.m_Events.ToArray())
			{
				if (e.time <= from || e.time > to) continue;
				if (!Engine.SendAnimationEvent(gameObject, e))
					Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + s.name + "' has no receiver! Are you missing a component?");
				if (m_Destroyed || !s.m_Enabled) return;
			}
		}

		internal override void OnCloned(Component original, Func<object, object> remap)
		{
			foreach (AnimationState s in ((Animation)original).m_States)
				if (!s.m_QueuedClone)
					m_States.Add(new AnimationState { m_Owner = this, name = s.name, m_ReportName = s.m_ReportName, clip = s.clip, wrapMode = s.wrapMode, speed = s.speed, layer = s.layer });
		}
	}


}
