// Stand-in of the Unity engine: Rigidbody2D (moved by PhysicsWorld each fixed step).
namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;       // degrees per second
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public bool fixedAngle;

		internal Vector2 m_Force;
		internal float m_Torque;

		public void AddForce(Vector2 force) { m_Force += force; }
		public void AddTorque(float torque) { m_Torque += torque; }
		public void AddForceAtPosition(Vector2 force, Vector2 position)
		{
			m_Force += force;
			Vector2 r = position - (Vector2)transform.position;
			m_Torque += r.x * force.y - r.y * force.x;
		}
	}
}
