// Stand-in for Unity's rendering data (UnityEngine, UnityEngine.Rendering): meshes, renderers,
// materials, shaders, textures, text assets, line renderers, colliders and canvases.
// Not a renderer: it holds the data that would be drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering {
    /// <summary>
    /// Holds mesh, material and texture data without drawing it: array getters hand out copies,
    /// MeshFilter.mesh and Renderer.material copy the shared asset on first access, and Shader.Find
    /// gives one cached instance per name.
    /// </summary>
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine {
    public enum MeshTopology { Triangles, Quads, Lines, LineStrip, Points }

    public class Mesh : Object {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Color[] m_Colors = new Color[0];
        int[] m_Indices = new int[0];
        public MeshTopology topology { get; private set; } = MeshTopology.Triangles;
        public Bounds bounds { get; set; }

        public Mesh() { name = "Mesh"; }
        internal Mesh(Mesh other) {
            name = other.name + " Instance";
            m_Vertices = (Vector3[])other.m_Vertices.Clone();
            m_Normals = (Vector3[])other.m_Normals.Clone();
            m_Colors = (Color[])other.m_Colors.Clone();
            m_Indices = (int[])other.m_Indices.Clone();
            topology = other.topology;
            bounds = other.bounds;
        }

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { if (!TooLarge(value.Length)) m_Vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        /// <summary>
        /// The setter accepts any indices; Unity refuses an index count that is not a multiple of
        /// three, as well as indices that point past the vertex array.
        /// </summary>
        public int[] triangles {
            get => topology == MeshTopology.Triangles ? (int[])m_Indices.Clone() : new int[0];
            set { m_Indices = (int[])value.Clone(); topology = MeshTopology.Triangles; }
        }
        public int vertexCount => m_Vertices.Length;
        /// <summary>
        /// The submesh argument is ignored because this stub keeps a single index list, whereas
        /// Unity keeps one per submesh.
        /// </summary>
        public int[] GetIndices(int submesh) { return (int[])m_Indices.Clone(); }

        public void SetVertices(List<Vector3> inVertices) { if (!TooLarge(inVertices.Count)) m_Vertices = inVertices.ToArray(); }
        /// <summary>The default 16-bit index format holds at most 65535 vertices; more are refused.</summary>
        bool TooLarge(int count) {
            if (count <= 65535) return false;
            Debug.LogError("Mesh " + name + ": " + count + " vertices are more than a 16-bit index format holds");
            return true;
        }
        public void SetNormals(List<Vector3> inNormals) { m_Normals = inNormals.ToArray(); }
        public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) {
            m_Indices = (int[])indices.Clone();
            this.topology = topology;
        }

        /// <summary>The box around the vertices; NaN vertices (line separators) are left out.</summary>
        public void RecalculateBounds() {
            Vector3[] real = m_Vertices.Where(v => !float.IsNaN(v.x) && !float.IsNaN(v.y) && !float.IsNaN(v.z)).ToArray();
            if (real.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(real[0], Vector3.zero);
            foreach (Vector3 v in real) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component {
        [SerializeField] Mesh m_Mesh;
        bool instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }
        /// <summary>Gives this object its own copy of the shared mesh the first time.</summary>
        public Mesh mesh {
            get {
                if (!instanced) { m_Mesh = m_Mesh ? new Mesh(m_Mesh) : new Mesh(); instanced = true; }
                return m_Mesh;
            }
        }
    }

    public class Renderer : Component {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public Material sharedMaterial { get => m_Material; set { m_Material = value; instanced = false; } }
        /// <summary>Gives this renderer its own copy of the shared material the first time.</summary>
        public Material material {
            get {
                if (!instanced) { m_Material = m_Material ? new Material(m_Material) : new Material(Shader.Find("Standard")); instanced = true; }
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer {
        Vector3[] points = new Vector3[0];
        public float widthMultiplier = 1f;
        public int positionCount {
            get => points.Length;
            set => System.Array.Resize(ref points, value);
        }
        public void SetPositions(Vector3[] positions) {
            for (int i = 0; i < points.Length && i < positions.Length; i++) points[i] = positions[i];
        }
        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class Collider : Component {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component {
        public float alpha = 1f;
    }

    public class Shader : Object {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader(string name) { this.name = name; }
        /// <summary>Every shader name stands for one shader asset.</summary>
        public static Shader Find(string name) {
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object {
        public Shader shader;
        public Color color = Color.white;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : "Material"; }
        public Material(Material source) {
            shader = source.shader;
            color = source.color;
            name = source.name + " (Instance)";
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float v) ? v : 0f; }
        public IEnumerable<KeyValuePair<string, float>> Floats => floats;
    }

    public class Texture2D : Object {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here. Unity follows the
        /// texture's wrap mode, which is Repeat for a new texture, so (width, 0) reads (0, 0) in
        /// Unity but (width - 1, 0) here.
        /// </summary>
        public Color GetPixel(int x, int y) {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
}
