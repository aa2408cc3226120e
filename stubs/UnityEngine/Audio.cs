// Stand-in of the Unity engine: AudioClip, AudioSource (plays for the clip's length on the simulated clock), AudioListener, AudioSettings.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		/// <summary>
		/// channels, _3D and stream are ignored and no sample data is kept, unlike Unity; 44100
		/// samples at 22050 Hz give length 2.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	public static class AudioSettings
	{
		public static double dspTime { get { return Engine.TimeNow; } }
	}


	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		bool m_Playing;
		double m_StartAt;        // dsp time the clip starts (later than now when delayed or scheduled)
		bool m_Announced;
		double m_Playhead;       // seconds into the clip
		double m_OneShotEnd;
		int m_StartFrame = -1;   // the frame it started in (the playhead moves from the next one)

		public bool isPlaying { get { return m_Playing || Engine.TimeNow < m_OneShotEnd; } }

		public void Play() { Schedule(Engine.TimeNow); }
		public void PlayDelayed(float delay) { Schedule(Engine.TimeNow + Math.Max(0f, delay)); }
		public void PlayScheduled(double time) { Schedule(Math.Max(time, Engine.TimeNow)); }
		public void Stop() { m_Playing = false; m_Playhead = 0; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// volumeScale is ignored and nothing is heard here; only the one-shot's end time is kept,
		/// unlike Unity, which scales the volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			Host.Emit("sound " + clip.name);
			m_OneShotEnd = Math.Max(m_OneShotEnd, Engine.TimeNow + clip.length);
		}

		void Schedule(double at)
		{
			if (clip == null) return;
			if (!gameObject.activeInHierarchy || !enabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			m_Playing = true;
			m_Playhead = 0;
			m_StartAt = at;
			m_Announced = false;
			if (at <= Engine.TimeNow) Announce();
		}
		void Announce()
		{
			m_Announced = true;
			m_StartFrame = Engine.InLoop ? Engine.FrameCount : -1;
			Host.Emit("sound " + clip.name);
		}

		internal override void EngineEnable() { if (playOnAwake && clip != null && !m_Playing) Play(); }
		internal override void EngineDisable() { Stop(); m_OneShotEnd = 0; }

		internal override void EngineTick(float dt)
		{
			if (!m_Playing || AudioListener.pause) return;
			if (!m_Announced)
			{
				if (Engine.TimeNow < m_StartAt - 1e-6) return;
				Announce();
			}
			if (m_StartFrame == Engine.FrameCount) return;
			m_Playhead += dt * Math.Abs(pitch);
			float len = clip == null ? 0f : clip.length;
			if (m_Playhead >= len - 1e-6)
			{
				if (loop && len > 0f) m_Playhead %= len;
				else { m_Playing = false; m_Playhead = 0; }
			}
		}

		internal override void OnCloned(Component original, Func<object, object> remap)
		{
			m_Playing = false; m_Playhead = 0; m_OneShotEnd = 0; m_Announced = false;
		}
	}
}
