// Stand-in of the Unity engine: renderers, Material, Shader (with readable globals), Texture, Mesh, MeshFilter — value holders, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Shared = new Material[0];
		bool m_Instanced;
		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
			set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; m_Instanced = false; }
		}
		// The first access gives this renderer its own copies of the shared materials, as in Unity.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = true; }
		}
		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Shared.Length; i++)
				if (m_Shared[i] != null) { m_Shared[i] = new Material(m_Shared[i]); m_Shared[i].name += " (Instance)"; }
		}
		public Bounds bounds
		{
			get
			{
				var mf = GetComponent<MeshFilter>();
				Vector3 size = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds.size : Vector3.one;
				// Centred on the transform's position and sized by lossyScale, this ignores
				// rotation and the mesh's own centre offset. Unity's bounds enclose the rotated
				// mesh in world space.
				return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
			}
		}
		internal override void OnCloned(Component original, System.Func<object, object> remap)
		{
			var o = (Renderer)original;
			m_Shared = (Material[])o.m_Shared.Clone();
			m_Instanced = false;
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color c) { m_Colors[propertyName] = c; }
		public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
	}

	public sealed class Shader : Object
	{
		static readonly List<string> s_Ids = new List<string>();
		static readonly Dictionary<string, Color> s_Colors = new Dictionary<string, Color>();
		static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();

		internal static void Reset() { s_Colors.Clear(); s_Floats.Clear(); }
		internal static string NameOf(int id) { return id >= 0 && id < s_Ids.Count ? s_Ids[id] : "#" + id; }

		/// <summary>
		/// Any name gives a new Shader here. Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name)
		{
			int i = s_Ids.IndexOf(name);
			if (i < 0) { s_Ids.Add(name); i = s_Ids.Count - 1; }
			return i;
		}
		public static void SetGlobalColor(string propertyName, Color color) { s_Colors[propertyName] = color; }
		public static void SetGlobalColor(int nameID, Color color) { SetGlobalColor(NameOf(nameID), color); }
		public static void SetGlobalFloat(string propertyName, float value) { s_Floats[propertyName] = value; }
		public static void SetGlobalFloat(int nameID, float value) { SetGlobalFloat(NameOf(nameID), value); }
		public static Color GetGlobalColor(string propertyName) { Color c; return s_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
	}


	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Width and height are dropped, and this texture has no size or pixels, unlike Unity's
		/// Texture2D.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public sealed class Mesh : Object
	{
		/// <summary>
		/// These hand out and keep the stored arrays, so editing a returned array changes the mesh.
		/// Unity copies vertices and triangles in and out.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		// Copies in and out, as Unity's: a change shows only once set back, and copies never share it.
		Color[] m_Colors = new Color[0];
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
		public int vertexCount { get { return vertices.Length; } }
		Bounds m_Bounds;
		bool m_BoundsSet;
		public Bounds bounds
		{
			get
			{
				if (m_BoundsSet || vertices.Length == 0) return m_Bounds;
				var b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
			set { m_Bounds = value; m_BoundsSet = true; }
		}
		public int blendShapeCount { get; set; }
		// Joins the meshes' vertices (moved by each transform) and triangles into this one.
		public void CombineMeshes(CombineInstance[] combine)
		{
			// Only positions and triangles are combined here; vertex colors and other vertex data
			// of the inputs are not carried over as Unity does.
			var verts = new List<Vector3>();
			var tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int start = verts.Count;
				foreach (Vector3 v in ci.mesh.vertices) verts.Add(ci.transform.MultiplyPoint3x4(v));
				foreach (int i in ci.mesh.triangles) tris.Add(start + i);
			}
			vertices = verts.ToArray();
			triangles = tris.ToArray();
			m_BoundsSet = false;
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		bool m_Instanced;
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced && sharedMesh != null) { sharedMesh = Instantiate(sharedMesh); m_Instanced = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; m_Instanced = true; }
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(System.Type type) { return (ScriptableObject)System.Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
