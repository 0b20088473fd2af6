// Stand-in for the game engine: textures, meshes, materials, renderers, lights and render settings.
// There is no renderer here. Textures really store their pixels, meshes their arrays, and materials,
// renderers, lights and settings hold the values the game sets; nothing is ever drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the engine's rendering types as plain data: pixel arrays indexed through the wrap
    /// mode, mesh arrays with per-submesh triangle lists, and material properties in dictionaries,
    /// with each filter or renderer taking its own copy of a shared mesh or material.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    }

    /// <summary>A texture whose pixels are kept in memory, row by row from the bottom left.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// The mipmap argument is ignored. The texture keeps a single array of width times height
        /// pixels and has no mip levels, unlike the engine's texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color[width * height];
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return y * width + x;
        }

        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }
        public void Apply() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Vector4[] tangents = new Vector4[0];
        public Bounds bounds;
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        internal MeshFilter owner;

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                if (subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        /// <summary>All triangles of every submesh; setting it leaves one submesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in subMeshes) all.AddRange(s);
                return all.ToArray();
            }
            // Indices are stored without any check against vertices.Length, unlike the engine,
            // which refuses triangles that reference vertices out of range.
            set { subMeshes = new List<int[]> { (int[])value.Clone() }; }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh >= subMeshes.Count) subMeshCount = submesh + 1;
            subMeshes[submesh] = (int[])triangles.Clone();
        }

        public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }

        public void Clear()
        {
            vertices = new Vector3[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            tangents = new Vector4[0];
            subMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        /// <summary>Vertex normals as the normalised sum of the normals of the triangles that use them.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]);
                n[t[i]] += face;
                n[t[i + 1]] += face;
                n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name + " Instance";
            m.vertices = (Vector3[])vertices.Clone();
            m.normals = (Vector3[])normals.Clone();
            m.uv = (Vector2[])uv.Clone();
            m.colors = (Color[])colors.Clone();
            m.tangents = (Vector4[])tangents.Clone();
            m.bounds = bounds;
            m.subMeshes = new List<int[]>(subMeshes);
            return m;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>As in the engine, reading mesh first gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh.owner != this)
                {
                    sharedMesh = sharedMesh.Copy();
                    sharedMesh.owner = this;
                }
                // With no shared mesh this returns null, whereas the engine creates a new empty
                // mesh and assigns it.
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name, so this never returns null, unlike the
        /// engine, which returns null for a shader it cannot find; each call also returns a
        /// distinct object.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Color> colorValues = new Dictionary<string, Color>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        internal Renderer owner;

        /// <summary>A material from shader source text; the text is kept as the shader's name.</summary>
        public Material(string contents) { shader = new Shader { name = contents }; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            textures = new Dictionary<string, Texture>(source.textures);
            colorValues = new Dictionary<string, Color>(source.colorValues);
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; textures.TryGetValue(propertyName, out t); return t; }
        public void SetColor(string propertyName, Color color) { colorValues[propertyName] = color; }
        public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

        /// <summary>Nothing is drawn; reports success.</summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>As in the engine, reading material first gives this renderer its own copy.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial.owner = this;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public float range = 10f;
        public LightShadows shadows = LightShadows.None;
        public float shadowStrength = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
        public static Color fogColor;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    /// <summary>Immediate-mode drawing calls; with no renderer they have no effect.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadIdentity() { }
        public static void LoadProjectionMatrix(Matrix4x4 mat) { }
        public static void MultMatrix(Matrix4x4 mat) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    /// <summary>A particle system that only keeps whether it was started or stopped.</summary>
    public class ParticleSystem : Component
    {
        /// <summary>
        /// This stays true until Stop is called, whereas a non-looping engine system stops playing
        /// by itself once it finishes.
        /// </summary>
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>Profiler samples; nothing is measured.</summary>
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
