// Stand-in of the Unity engine: ParticleSystem — value holders with a play timer; Play reports "particles <object>".
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's ParticleSystem also has Stop, Clear, isPlaying and IsAlive; this stub lacks them,
	/// and its particles are only a count, not simulated particles.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float time { get; set; }
		public int particleCount { get; private set; }

		bool m_Playing, m_Paused;
		double m_Emitted;

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.m_Playing && !ps.m_Paused) continue;
				if (!ps.m_Paused) ps.time = 0f;
				ps.m_Playing = true;
				ps.m_Paused = false;
				Host.Emit("particles " + ps.name);
			}
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) if (ps.m_Playing) ps.m_Paused = true; }
		public void Emit(int count) { particleCount += Math.Max(0, count); }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		internal override void EngineEnable() { if (playOnAwake) Play(false); }
		internal override void EngineDisable() { m_Playing = false; m_Paused = false; particleCount = 0; }

		// Emission runs for duration after startDelay (again and again when looping); particles live startLifetime.
		internal override void EngineTick(float dt)
		{
			if (m_Paused) return;
			if (m_Playing)
			{
				time += dt;
				if (enableEmission && time > startDelay) { m_Emitted += emissionRate * dt; int n = (int)m_Emitted; m_Emitted -= n; Emit(n); }
				if (time >= startDelay + duration) { if (loop) time -= duration; else m_Playing = false; }
			}
			if (particleCount > 0 && startLifetime > 0f)
				particleCount = Math.Max(0, particleCount - (int)Math.Ceiling(particleCount * dt / startLifetime));
		}

		internal override void OnCloned(Component original, Func<object, object> remap) { m_Playing = false; m_Paused = false; particleCount = 0; time = 0f; }
	}
}
