// Stand-in of the Unity engine: Physics, Rigidbody, Collider, BoxCollider, SphereCollider, Joint, SpringJoint, Collision (3D bodies move in x, y and turn about z).
namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static void Reset() { gravity = new Vector3(0f, -9.81f, 0f); }
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;     // radians per second; only z is used
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;

		internal Vector3 m_Force;
		internal float m_Torque;

		public void AddForce(Vector3 force) { m_Force += force; }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public sealed class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;
	}

	[RequireComponent(typeof(Rigidbody))]
	public class Joint : Component
	{
		Rigidbody m_ConnectedBody;
		public Vector3 anchor;              // in this body's space
		public Vector3 connectedAnchor;     // in connectedBody's space, or world space without one
		public bool autoConfigureConnectedAnchor = true;

		// With autoConfigureConnectedAnchor the connected anchor is put where this anchor is now.
		public Rigidbody connectedBody
		{
			get { return m_ConnectedBody; }
			set
			{
				m_ConnectedBody = value;
				if (!autoConfigureConnectedAnchor) return;
				Vector3 world = transform.TransformPoint(anchor);
				connectedAnchor = value != null ? value.transform.InverseTransformPoint(world) : world;
			}
		}
	}

	// Pulls the anchors together with force spring * (stretch beyond maxDistance) and damper * closing speed.
	public sealed class SpringJoint : Joint
	{
		public float spring = 10f;
		public float damper = 0.2f;
		public float minDistance;
		public float maxDistance;
	}

	public class Collision
	{
		internal Vector3 m_RelativeVelocity;

		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
	}
}
