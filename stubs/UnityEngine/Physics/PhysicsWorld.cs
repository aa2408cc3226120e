// Stand-in of the Unity engine: the plain physics step for 2D and 3D bodies (motion in x, y; turning about z).
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		const float Slop = 0.005f;          // allowed overlap, keeps resting contacts touching
		const float BounceThreshold = 1f;   // slower hits do not bounce
		const float CornerReach = 0.02f;    // corners this near the other box count as contact points

		// One body in the step: a Rigidbody2D or Rigidbody, or a static collider's stand-in (comp null).
		class Body
		{
			public Component comp;
			public Transform t;
			public bool dynamic;
			public float invMass, invInertia;
			public Vector2 v;
			public float w;                 // radians per second about z
		}

		class Shape
		{
			public Component col;
			public Body body;               // null when static
			public bool trigger, circle;
			public Vector2 c, ux, uy, half;   // box: centre, unit axes, half extents
			public float r, bounce, friction;
			public int layer;
		}

		class Message { public Component target; public string name; public object arg; }

		// A touching non-trigger pair: normal n from a to b, contact points and their accumulated impulses.
		class Contact
		{
			public Body a, b;
			public Vector2 n;
			public float depth, bounce, friction;
			public Vector2[] pts, rA, rB;
			public float[] pen, target, jn, jt;   // pen: how deep each point reaches past the other's face
		}

		// Bodies joined by a joint do not collide (SpringJoint2D unless collideConnected).
		static readonly HashSet<long> s_Connected = new HashSet<long>();

		static readonly Body Static = new Body();
		static float s_Dt = 0.02f;
		static readonly HashSet<long> s_Touching2D = new HashSet<long>(), s_Touching3D = new HashSet<long>();
		static readonly Dictionary<long, Component[]> s_Triggers2D = new Dictionary<long, Component[]>(), s_Triggers3D = new Dictionary<long, Component[]>();

		internal static void Reset()
		{
			s_Touching2D.Clear(); s_Touching3D.Clear(); s_Triggers2D.Clear(); s_Triggers3D.Clear();
			Physics2D.Reset();
			Physics.Reset();
		}

		internal static void Step(float dt)
		{
			if (dt <= 0f) return;
			s_Dt = dt;
			Step2D(dt);
			Step3D(dt);
		}

		// ---- 2D ----
		static void Step2D(float h)
		{
			// Every body is stepped on each call; Unity lets resting bodies sleep, which this stub
			// does not model.
			var bodies = new Dictionary<Rigidbody2D, Body>();
			foreach (Rigidbody2D rb in Object.FindObjectsOfType(typeof(Rigidbody2D)))
			{
				var b = new Body { comp = rb, t = rb.transform, dynamic = !rb.isKinematic, v = rb.velocity, w = rb.angularVelocity * Mathf.Deg2Rad };
				bodies[rb] = b;
				if (b.dynamic)
				{
					b.invMass = rb.mass > 0f ? 1f / rb.mass : 0f;
					b.invInertia = rb.fixedAngle ? 0f : InvInertia2D(rb);
					b.v += (Physics2D.gravity * rb.gravityScale + rb.m_Force * b.invMass) * h;
					b.w += rb.m_Torque * b.invInertia * h;
					b.v *= 1f / (1f + h * rb.drag);
					b.w *= 1f / (1f + h * rb.angularDrag);
					if (rb.fixedAngle) b.w = 0f;
				}
				rb.m_Force = Vector2.zero;
				rb.m_Torque = 0f;
			}

			s_Connected.Clear();
			foreach (SpringJoint2D j in Object.FindObjectsOfType(typeof(SpringJoint2D)))
			{
				Rigidbody2D own = j.GetComponent<Rigidbody2D>();
				Body a, b;
				if (!j.enabled || own == null || !bodies.TryGetValue(own, out a)) continue;
				if (j.connectedBody != null && !j.collideConnected) s_Connected.Add(PairKey(own, j.connectedBody));
				Vector2 pB;
				if (j.connectedBody != null)
				{
					if (!bodies.TryGetValue(j.connectedBody, out b)) continue;
					pB = b.t.TransformPoint(j.connectedAnchor);
				}
				else { b = Static; pB = j.connectedAnchor; }
				Vector2 pA = a.t.TransformPoint(j.anchor);
				float omega = 2f * Mathf.PI * j.frequency;
				Spring(a, pA, b, pB, j.distance, omega, j.dampingRatio, 0f, 0f, h);
			}

			Integrate(bodies.Values, h);

			var shapes = new List<Shape>();
			foreach (Collider2D col in Object.FindObjectsOfType(typeof(Collider2D)))
			{
				if (!col.enabled) continue;
				Rigidbody2D rb = col.attachedRigidbody;
				Body body = null;
				if (rb != null && !bodies.TryGetValue(rb, out body)) continue;
				PhysicsMaterial2D m = col.sharedMaterial;
				var s = new Shape { col = col, body = body, trigger = col.isTrigger, layer = col.gameObject.layer,
					bounce = m != null ? m.bounciness : 0f, friction = m != null ? m.friction : 0.4f };
				Transform t = col.transform;
				Vector3 ls = t.lossyScale;
				// Only box and circle colliders take part, and any other collider type drops out
				// of the step here, whereas Unity also simulates its other 2D colliders, such as
				// PolygonCollider2D and EdgeCollider2D.
				var box = col as BoxCollider2D;
				var circle = col as CircleCollider2D;
				if (box != null) SetBox(s, t, box.center, new Vector2(box.size.x * Mathf.Abs(ls.x), box.size.y * Mathf.Abs(ls.y)) * 0.5f);
				else if (circle != null) SetCircle(s, t, circle.center, circle.radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Abs(ls.y)));
				else continue;
				shapes.Add(s);
			}

			var messages = new List<Message>();
			Contacts(shapes, true, s_Touching2D, s_Triggers2D, messages);
			WriteBack(bodies.Values);
			Dispatch(messages);
		}

		/// <summary>
		/// Unity works out rotational inertia from every attached collider with its offset and
		/// density; this uses only the first box or circle found, about that shape's own centre,
		/// and mass * 0.125 when that gives no positive value.
		/// </summary>
		static float InvInertia2D(Rigidbody2D rb)
		{
			float i = 0f;
			foreach (Collider2D col in rb.GetComponentsInChildren<Collider2D>())
			{
				Vector3 ls = col.transform.lossyScale;
				var box = col as BoxCollider2D;
				var circle = col as CircleCollider2D;
				if (box != null) { float x = box.size.x * ls.x, y = box.size.y * ls.y; i = rb.mass * (x * x + y * y) / 12f; break; }
				if (circle != null) { float r = circle.radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Abs(ls.y)); i = rb.mass * r * r * 0.5f; break; }
			}
			if (i <= 0f) i = rb.mass * 0.125f;
			return 1f / i;
		}

		// ---- 3D (planar) ----
		static void Step3D(float h)
		{
			var bodies = new Dictionary<Rigidbody, Body>();
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				var b = new Body { comp = rb, t = rb.transform, dynamic = !rb.isKinematic, v = rb.velocity, w = rb.angularVelocity.z };
				bodies[rb] = b;
				if (b.dynamic)
				{
					b.invMass = rb.mass > 0f ? 1f / rb.mass : 0f;
					b.invInertia = InvInertia3D(rb);
					Vector2 g = rb.useGravity ? (Vector2)Physics.gravity : Vector2.zero;
					b.v += (g + (Vector2)rb.m_Force * b.invMass) * h;
					b.w += rb.m_Torque * b.invInertia * h;
					b.v *= Mathf.Max(0f, 1f - h * rb.drag);
					b.w *= Mathf.Max(0f, 1f - h * rb.angularDrag);
				}
				rb.m_Force = Vector3.zero;
				rb.m_Torque = 0f;
			}

			s_Connected.Clear();
			foreach (SpringJoint j in Object.FindObjectsOfType(typeof(SpringJoint)))
			{
				Rigidbody own = j.GetComponent<Rigidbody>();
				Body a, b;
				if (own == null || !bodies.TryGetValue(own, out a)) continue;
				if (j.connectedBody != null) s_Connected.Add(PairKey(own, j.connectedBody));
				Vector2 pB;
				if (j.connectedBody != null)
				{
					if (!bodies.TryGetValue(j.connectedBody, out b)) continue;
					pB = b.t.TransformPoint(j.connectedAnchor);
				}
				else { b = Static; pB = j.connectedAnchor; }
				Vector2 pA = a.t.TransformPoint(j.anchor);
				float dist = (pB - pA).magnitude;
				float target = dist > j.maxDistance ? j.maxDistance : (dist < j.minDistance ? j.minDistance : dist);
				Spring(a, pA, b, pB, target, 0f, 0f, j.spring, j.damper, h);
			}

			Integrate(bodies.Values, h);

			var shapes = new List<Shape>();
			foreach (Collider col in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!col.enabled) continue;
				Rigidbody rb = col.attachedRigidbody;
				Body body = null;
				if (rb != null && !bodies.TryGetValue(rb, out body)) continue;
				var s = new Shape { col = col, body = body, trigger = col.isTrigger, layer = col.gameObject.layer, bounce = 0f, friction = 0.6f };
				Transform t = col.transform;
				Vector3 ls = t.lossyScale;
				var box = col as BoxCollider;
				var sphere = col as SphereCollider;
				if (box != null) SetBox(s, t, box.center, new Vector2(box.size.x * Mathf.Abs(ls.x), box.size.y * Mathf.Abs(ls.y)) * 0.5f);
				else if (sphere != null) SetCircle(s, t, sphere.center, sphere.radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Abs(ls.y), Mathf.Abs(ls.z)));
				else continue;
				shapes.Add(s);
			}

			var messages = new List<Message>();
			Contacts(shapes, false, s_Touching3D, s_Triggers3D, messages);
			WriteBack(bodies.Values);
			Dispatch(messages);
		}

		/// <summary>
		/// As in InvInertia2D, only the first non-trigger box or sphere counts, unlike Unity, which
		/// builds the inertia from all attached colliders.
		/// </summary>
		static float InvInertia3D(Rigidbody rb)
		{
			float i = 0f;
			foreach (Collider col in rb.GetComponentsInChildren<Collider>())
			{
				if (col.isTrigger) continue;
				Vector3 ls = col.transform.lossyScale;
				var box = col as BoxCollider;
				var sphere = col as SphereCollider;
				if (box != null) { float x = box.size.x * ls.x, y = box.size.y * ls.y; i = rb.mass * (x * x + y * y) / 12f; break; }
				if (sphere != null) { float r = sphere.radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Abs(ls.y)); i = rb.mass * r * r * 0.4f; break; }
			}
			if (i <= 0f) i = rb.mass * 0.1f;
			return 1f / i;
		}

		// ---- shared ----
		static void SetBox(Shape s, Transform t, Vector3 center, Vector2 half)
		{
			// The box turned about z; its axes are the transform's right and up seen in the xy plane.
			s.c = t.TransformPoint(center);
			s.half = half;
			Vector2 right = t.rotation * Vector3.right, up = t.rotation * Vector3.up;
			s.ux = right.sqrMagnitude > 1e-6f ? right.normalized : Vector2.right;
			s.uy = up.sqrMagnitude > 1e-6f ? up.normalized : Perp(s.ux);
		}

		static void SetCircle(Shape s, Transform t, Vector3 center, float r)
		{
			s.circle = true;
			s.c = t.TransformPoint(center);
			s.r = r;
		}

		static Vector2 Perp(Vector2 r) { return new Vector2(-r.y, r.x); }
		static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
		static Vector2 Center(Body b) { return b.t != null ? (Vector2)b.t.position : Vector2.zero; }
		static Vector2 PointVelocity(Body b, Vector2 r) { return b.v + Perp(r) * b.w; }

		static void ApplyImpulse(Body a, Vector2 rA, Body b, Vector2 rB, Vector2 p)
		{
			a.v -= p * a.invMass; a.w -= Cross(rA, p) * a.invInertia;
			b.v += p * b.invMass; b.w += Cross(rB, p) * b.invInertia;
		}

		// Soft spring between world points pA (on a) and pB (on b), solved implicitly so stiff springs stay stable.
		// Either omega/zeta (per effective mass, as SpringJoint2D) or stiffness/damper (as SpringJoint) are given.
		static void Spring(Body a, Vector2 pA, Body b, Vector2 pB, float distance, float omega, float zeta, float stiffness, float damper, float h)
		{
			if (a.invMass + b.invMass == 0f) return;
			Vector2 rA = pA - Center(a), rB = pB - Center(b);
			Vector2 d = pB - pA;
			Vector2 vrel = PointVelocity(b, rB) - PointVelocity(a, rA);
			float len = d.magnitude;
			if (distance > 1e-4f && len > 1e-6f)
			{
				Vector2 n = d / len;
				float crA = Cross(rA, n), crB = Cross(rB, n);
				float kn = a.invMass + b.invMass + a.invInertia * crA * crA + b.invInertia * crB * crB;
				float k, c;
				Stiffness(1f / kn, omega, zeta, stiffness, damper, out k, out c);
				float gamma = h * (c + h * k);
				gamma = gamma > 0f ? 1f / gamma : 0f;
				float bias = (len - distance) * h * k * gamma;
				float impulse = -(Vector2.Dot(vrel, n) + bias) / (kn + gamma);
				ApplyImpulse(a, rA, b, rB, n * impulse);
			}
			else
			{
				float k, c;
				Stiffness(1f / (a.invMass + b.invMass), omega, zeta, stiffness, damper, out k, out c);
				float gamma = h * (c + h * k);
				gamma = gamma > 0f ? 1f / gamma : 0f;
				// K = (1/mA + 1/mB) I + iA rA' rA'^T + iB rB' rB'^T with r' = Perp(r).
				Vector2 qa = Perp(rA), qb = Perp(rB);
				float m = a.invMass + b.invMass + gamma;
				float k11 = m + a.invInertia * qa.x * qa.x + b.invInertia * qb.x * qb.x;
				float k12 = a.invInertia * qa.x * qa.y + b.invInertia * qb.x * qb.y;
				float k22 = m + a.invInertia * qa.y * qa.y + b.invInertia * qb.y * qb.y;
				float det = k11 * k22 - k12 * k12;
				if (det == 0f) return;
				Vector2 rhs = -(vrel + d * (h * k * gamma));
				Vector2 p = new Vector2((k22 * rhs.x - k12 * rhs.y) / det, (k11 * rhs.y - k12 * rhs.x) / det);
				ApplyImpulse(a, rA, b, rB, p);
			}
		}

		static void Stiffness(float mass, float omega, float zeta, float stiffness, float damper, out float k, out float c)
		{
			if (omega > 0f) { k = mass * omega * omega; c = 2f * mass * zeta * omega; }
			else { k = stiffness; c = damper; }
		}

		static void Integrate(IEnumerable<Body> bodies, float h)
		{
			foreach (Body b in bodies)
			{
				if (!b.dynamic) continue;
				Vector3 p = b.t.position;
				b.t.position = new Vector3(p.x + b.v.x * h, p.y + b.v.y * h, p.z);
				if (b.w != 0f) b.t.rotation = Quaternion.AngleAxis(b.w * h * Mathf.Rad2Deg, Vector3.forward) * b.t.rotation;
			}
		}

		static void WriteBack(IEnumerable<Body> bodies)
		{
			foreach (Body b in bodies)
			{
				if (!b.dynamic) continue;
				var rb2 = b.comp as Rigidbody2D;
				if (rb2 != null) { rb2.velocity = b.v; rb2.angularVelocity = b.w * Mathf.Rad2Deg; continue; }
				var rb = (Rigidbody)b.comp;
				rb.velocity = new Vector3(b.v.x, b.v.y, 0f);
				rb.angularVelocity = new Vector3(0f, 0f, b.w);
			}
		}

		// Overlap of two shapes: normal n from a to b, depth (negative when apart), contact points.
		static bool Overlap(Shape a, Shape b, out Vector2 n, out float depth, out Vector2[] points, out float[] pen)
		{
			if (!a.circle && !b.circle) return BoxBox(a, b, out n, out depth, out points, out pen);
			Vector2 p;
			bool hit = Round(a, b, out n, out depth, out p);
			points = new[] { p };
			pen = new[] { depth };
			return hit;
		}

		static bool Round(Shape a, Shape b, out Vector2 n, out float depth, out Vector2 p)
		{
			if (a.circle && b.circle)
			{
				Vector2 d = b.c - a.c;
				float dist = d.magnitude;
				n = dist > 1e-6f ? d / dist : Vector2.up;
				depth = a.r + b.r - dist;
				p = a.c + n * (a.r - depth * 0.5f);
				return depth > -Slop;
			}
			if (a.circle)
			{
				bool hit = Round(b, a, out n, out depth, out p);
				n = -n;
				return hit;
			}
			// a box, b circle: work in the box's frame.
			Vector2 rel = b.c - a.c;
			Vector2 l = new Vector2(Vector2.Dot(rel, a.ux), Vector2.Dot(rel, a.uy));
			Vector2 q = new Vector2(Mathf.Clamp(l.x, -a.half.x, a.half.x), Mathf.Clamp(l.y, -a.half.y, a.half.y));
			Vector2 ln;
			if (q == l)
			{
				// Centre inside the box: out through the nearest face.
				float gx = a.half.x - Mathf.Abs(l.x), gy = a.half.y - Mathf.Abs(l.y);
				if (gx < gy) { ln = new Vector2(l.x < 0f ? -1f : 1f, 0f); depth = b.r + gx; q.x = ln.x * a.half.x; }
				else { ln = new Vector2(0f, l.y < 0f ? -1f : 1f); depth = b.r + gy; q.y = ln.y * a.half.y; }
			}
			else
			{
				Vector2 dq = l - q;
				float dl = dq.magnitude;
				ln = dq / dl;
				depth = b.r - dl;
			}
			n = a.ux * ln.x + a.uy * ln.y;
			p = a.c + a.ux * q.x + a.uy * q.y;
			return depth > -Slop;
		}

		// Separating axes of two turned boxes; the contact points are the corners in (or near) the other box.
		static bool BoxBox(Shape a, Shape b, out Vector2 n, out float depth, out Vector2[] p, out float[] pen)
		{
			Vector2 d = b.c - a.c;
			n = Vector2.up;
			depth = float.MaxValue;
			foreach (Vector2 axis in new[] { a.ux, a.uy, b.ux, b.uy })
			{
				float ra = Radius(a, axis), rb = Radius(b, axis), dist = Vector2.Dot(d, axis);
				float o = ra + rb - Mathf.Abs(dist);
				if (o < depth) { depth = o; n = dist < 0f ? -axis : axis; }
			}
			var pts = new List<Vector2>();
			var pens = new List<float>();
			Corners(b, a, -n, pts, pens);
			Corners(a, b, n, pts, pens);
			if (pts.Count == 0) { pts.Add((a.c + b.c) * 0.5f); pens.Add(depth); }
			p = pts.ToArray();
			pen = pens.ToArray();
			return depth > -Slop;
		}

		static float Radius(Shape s, Vector2 axis)
		{
			return s.half.x * Mathf.Abs(Vector2.Dot(s.ux, axis)) + s.half.y * Mathf.Abs(Vector2.Dot(s.uy, axis));
		}

		// Corners of s in or near `inside`, with their depth along `into` (from s into inside).
		static void Corners(Shape s, Shape inside, Vector2 into, List<Vector2> pts, List<float> pens)
		{
			float face = Vector2.Dot(inside.c, into) - Radius(inside, into);
			for (int i = 0; i < 4; i++)
			{
				Vector2 c = s.c + s.ux * (i % 2 == 0 ? s.half.x : -s.half.x) + s.uy * (i < 2 ? s.half.y : -s.half.y);
				Vector2 rel = c - inside.c;
				if (Mathf.Abs(Vector2.Dot(rel, inside.ux)) <= inside.half.x + CornerReach && Mathf.Abs(Vector2.Dot(rel, inside.uy)) <= inside.half.y + CornerReach)
				{
					pts.Add(c);
					pens.Add(Vector2.Dot(c, into) - face);
				}
			}
		}

		static long PairKey(Component a, Component b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) ^ (y & 0xffffffffL) : (y << 32) ^ (x & 0xffffffffL);
		}

		static void Contacts(List<Shape> shapes, bool is2D, HashSet<long> touching, Dictionary<long, Component[]> triggers, List<Message> messages)
		{
			var nowTouching = new HashSet<long>();
			var contacts = new List<Contact>();
			var nowTriggers = new Dictionary<long, Component[]>();
			string suffix = is2D ? "2D" : "";
			for (int i = 0; i < shapes.Count; i++)
			{
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape a = shapes[i], b = shapes[j];
					if (a.body == b.body) continue;
					// Pairs with no dynamic body are dropped before the trigger check, so a
					// kinematic body never gets trigger messages with static or kinematic
					// colliders, whereas Unity sends them when either collider of such a pair is a
					// trigger.
					if ((a.body == null || !a.body.dynamic) && (b.body == null || !b.body.dynamic)) continue;
					// Only 2D pairs consult the layer matrix; Unity's 3D physics also skips layer
					// pairs set with Physics.IgnoreLayerCollision, which the 3D step here never
					// checks.
					if (is2D && Physics2D.GetIgnoreLayerCollision(a.layer, b.layer)) continue;
					if (a.body != null && b.body != null && s_Connected.Contains(PairKey(a.body.comp, b.body.comp))) continue;
					Vector2 n;
					Vector2[] pts;
					float[] pen;
					float depth;
					if (!Overlap(a, b, out n, out depth, out pts, out pen)) continue;
					long key = PairKey(a.col, b.col);
					if (a.trigger || b.trigger)
					{
						if (depth <= 0f) continue;
						nowTriggers[key] = new[] { a.col, b.col, a.body == null ? null : a.body.comp, b.body == null ? null : b.body.comp };
						string name = triggers.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter";
						Send(messages, a, name + suffix, b.col);
						Send(messages, b, name + suffix, a.col);
						continue;
					}
					nowTouching.Add(key);
					Body ba = a.body ?? Static, bb = b.body ?? Static;
					Vector2 rel = PointVelocity(bb, pts[0] - Center(bb)) - PointVelocity(ba, pts[0] - Center(ba));
					if (depth > 0f && ba.invMass + bb.invMass > 0f)
						contacts.Add(new Contact { a = ba, b = bb, n = n, depth = depth, pts = pts, pen = pen, bounce = Mathf.Max(a.bounce, b.bounce), friction = Mathf.Sqrt(a.friction * b.friction) });
					// Collisions only ever produce Enter messages here; Unity also sends
					// OnCollisionStay while touching and OnCollisionExit on parting, which this
					// stub never sends.
					if (touching.Contains(key)) continue;
					if (is2D)
					{
						Send(messages, a, "OnCollisionEnter2D", new Collision2D { m_Collider = (Collider2D)b.col, m_Rigidbody = b.body == null ? null : (Rigidbody2D)b.body.comp, m_RelativeVelocity = rel });
						Send(messages, b, "OnCollisionEnter2D", new Collision2D { m_Collider = (Collider2D)a.col, m_Rigidbody = a.body == null ? null : (Rigidbody2D)a.body.comp, m_RelativeVelocity = -rel });
					}
					else
					{
						Send(messages, a, "OnCollisionEnter", new Collision { m_RelativeVelocity = rel });
						Send(messages, b, "OnCollisionEnter", new Collision { m_RelativeVelocity = -rel });
					}
				}
			}
			Resolve(contacts);
			// Triggers left this step get Exit, unless one side is gone or switched off.
			foreach (var kv in triggers)
			{
				if (nowTriggers.ContainsKey(kv.Key)) continue;
				Component a = kv.Value[0], b = kv.Value[1];
				if (!Alive(a) || !Alive(b)) continue;
				Send(messages, a, kv.Value[2], "OnTriggerExit" + suffix, b);
				Send(messages, b, kv.Value[3], "OnTriggerExit" + suffix, a);
			}
			triggers.Clear();
			foreach (var kv in nowTriggers) triggers[kv.Key] = kv.Value;
			touching.Clear();
			touching.UnionWith(nowTouching);
		}

		static bool Alive(Component c)
		{
			if (c == null || !c.gameObject.activeInHierarchy) return false;
			var b = c as Behaviour;
			if (b != null) return b.enabled;
			var col = c as Collider;
			return col == null || col.enabled;
		}

		// Push-out along n by inverse mass, then bounce and friction impulses at the contact points,
		// accumulated over a few rounds of all contacts. A point still apart may close its gap this step,
		// a point too deep is pushed out, so a tilted box settles flat and piles stay still.
		static void Resolve(List<Contact> contacts)
		{
			foreach (Contact c in contacts)
			{
				float fix = Mathf.Max(0f, c.depth - Slop) / (c.a.invMass + c.b.invMass);
				for (int i = 0; i < c.pen.Length; i++) c.pen[i] -= Mathf.Max(0f, c.depth - Slop);
				if (fix <= 0f) continue;
				if (c.a.invMass > 0f) Move(c.a, -c.n * fix * c.a.invMass);
				if (c.b.invMass > 0f) Move(c.b, c.n * fix * c.b.invMass);
			}
			foreach (Contact c in contacts)
			{
				int count = c.pts.Length;
				float h = s_Dt;
				c.rA = new Vector2[count]; c.rB = new Vector2[count];
				c.target = new float[count]; c.jn = new float[count]; c.jt = new float[count];
				for (int i = 0; i < count; i++)
				{
					c.rA[i] = c.pts[i] - Center(c.a); c.rB[i] = c.pts[i] - Center(c.b);
					float vn = Vector2.Dot(PointVelocity(c.b, c.rB[i]) - PointVelocity(c.a, c.rA[i]), c.n);
					if (c.pen[i] < 0f) c.target[i] = c.pen[i] / h;
					else c.target[i] = Mathf.Max(0.2f * Mathf.Max(0f, c.pen[i] - Slop) / h, -vn > BounceThreshold ? -c.bounce * vn : 0f);
				}
			}
			for (int round = 0; round < 10; round++)
			{
				foreach (Contact c in contacts)
				{
					Body a = c.a, b = c.b;
					float im = a.invMass + b.invMass;
					Vector2 n = c.n, t = Perp(n);
					for (int i = 0; i < c.pts.Length; i++)
					{
						Vector2 rA = c.rA[i], rB = c.rB[i];
						Vector2 rel = PointVelocity(b, rB) - PointVelocity(a, rA);
						float crA = Cross(rA, n), crB = Cross(rB, n);
						float kn = im + a.invInertia * crA * crA + b.invInertia * crB * crB;
						float total = Mathf.Max(0f, c.jn[i] + (c.target[i] - Vector2.Dot(rel, n)) / kn);
						ApplyImpulse(a, rA, b, rB, n * (total - c.jn[i]));
						c.jn[i] = total;

						rel = PointVelocity(b, rB) - PointVelocity(a, rA);
						float ctA = Cross(rA, t), ctB = Cross(rB, t);
						float kt = im + a.invInertia * ctA * ctA + b.invInertia * ctB * ctB;
						float ft = Mathf.Clamp(c.jt[i] - Vector2.Dot(rel, t) / kt, -c.friction * c.jn[i], c.friction * c.jn[i]);
						ApplyImpulse(a, rA, b, rB, t * (ft - c.jt[i]));
						c.jt[i] = ft;
					}
				}
			}
		}

		static void Move(Body b, Vector2 d)
		{
			Vector3 p = b.t.position;
			b.t.position = new Vector3(p.x + d.x, p.y + d.y, p.z);
		}

		// The message goes to the collider's object and, when different, to its body's object.
		static void Send(List<Message> messages, Shape s, string name, object arg)
		{
			messages.Add(new Message { target = s.col, name = name, arg = arg });
			if (s.body != null && s.body.comp.gameObject != s.col.gameObject) messages.Add(new Message { target = s.body.comp, name = name, arg = arg });
		}

		static void Send(List<Message> messages, Component col, Component body, string name, object arg)
		{
			messages.Add(new Message { target = col, name = name, arg = arg });
			if (body != null && body.gameObject != col.gameObject) messages.Add(new Message { target = body, name = name, arg = arg });
		}

		static void Dispatch(List<Message> messages)
		{
			foreach (Message m in messages)
				if (m.target != null && m.target.gameObject != null)
					m.target.gameObject.SendMessage(m.name, m.arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
