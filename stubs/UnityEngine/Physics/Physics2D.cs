// Stand-in of the Unity engine: Physics2D settings, PhysicsMaterial2D, Collision2D.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		internal static readonly HashSet<int> s_IgnoredLayers = new HashSet<int>();

		static int Key(int a, int b) { return a < b ? a * 32 + b : b * 32 + a; }
		/// <summary>
		/// Unity's public Physics2D.IgnoreLayerCollision sets these pairs; this stub fills
		/// s_IgnoredLayers only through internal code.
		/// </summary>
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_IgnoredLayers.Contains(Key(layer1, layer2)); }

		internal static void Reset()
		{
			gravity = new Vector2(0f, -9.81f);
			s_IgnoredLayers.Clear();
		}
	}

	public sealed class PhysicsMaterial2D : Object
	{
		public float bounciness;
		public float friction = 0.4f;

		public PhysicsMaterial2D(string name) { this.name = name; }
	}

	public class Collision2D
	{
		internal Collider2D m_Collider;
		internal Rigidbody2D m_Rigidbody;
		internal Vector2 m_RelativeVelocity;

		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
	}
}
