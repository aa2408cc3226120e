// Stand-in of the Unity engine: Joint2D, AnchoredJoint2D, SpringJoint2D.
namespace UnityEngine
{
	[RequireComponent(typeof(Rigidbody2D))]
	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public bool collideConnected;
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor;            // in this body's space
		public Vector2 connectedAnchor;   // in connectedBody's space, or world space without one
	}

	// Pulls the two anchors to `distance` apart as a damped spring of `frequency` Hz.
	public sealed class SpringJoint2D : AnchoredJoint2D
	{
		public float distance = 1f;
		public float dampingRatio;
		public float frequency = 10f;
	}
}
