// Stand-in of the Unity engine: Camera (orthographic, from its transform; Camera.main is the enabled camera tagged MainCamera).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects.ToArray())
					if (!go.m_Destroyed && go.activeInHierarchy && go.CompareTag("MainCamera"))
						foreach (Component c in go.m_Components)
							if (c is Camera && !c.m_Destroyed && ((Camera)c).enabled) return (Camera)c;
				return null;
			}
		}

		// Viewport (0..1) to world: the view is 2*orthographicSize high; z is the distance along the camera's forward.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographicSize, w = h * aspect;
			Transform t = transform;
			return t.position + t.rotation * new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (p - t.position);
			return new Vector3((local.x / w + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}
}
