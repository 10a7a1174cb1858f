// Stand-in for the Unity engine (rendering: Camera, Renderer, Material, Shader, Texture, Mesh, Light, Font, ParticleSystem, AudioListener): written from the project's callers; draws nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main { get { var g = GameObject.FindWithTag("MainCamera"); return g == null ? null : g.GetComponent<Camera>(); } }
        public float fieldOfView = 60f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            return transform.TransformPoint(new Vector3((p.x / Screen.width * 2f - 1f) * h * aspect * p.z, (p.y / Screen.height * 2f - 1f) * h * p.z, p.z));
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 o = transform.position;
            return new Ray(o, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - o);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true, receiveShadows = true, useLightProbes;
        Material[] shared = { new Material() };
        public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; } }
        /// <summary>
        /// Unlike Unity, whose material getter hands this renderer its own copy of the shared
        /// material, this stub returns the shared material itself, so changes to it reach every
        /// renderer that shares it.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] materials { get { return shared; } set { shared = value; } }
        /// <summary>
        /// Unity sets isVisible from whether any camera renders the object; this stub reports only
        /// enabled and active in hierarchy.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Mesh sharedMesh;
    }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Bounds bounds;
        public int subMeshCount = 1;
        public int vertexCount { get { return vertices.Length; } }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
        /// <summary>
        /// Unity computes normals from the triangles; this stub only fills the array with zero
        /// vectors, one per vertex.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
        public void MarkDynamic() { }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        /// <summary>
        /// The mergeSubMeshes flag is ignored here, and only vertices and triangles are combined;
        /// normals, uv, tangents and bone data are left as they were, unlike Unity.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var vs = new List<Vector3>(); var ts = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                int b = vs.Count;
                vs.AddRange(useMatrices ? c.mesh.vertices.Select(v => c.transform.MultiplyPoint3x4(v)) : c.mesh.vertices);
                ts.AddRange(c.mesh.triangles.Select(i => i + b));
            }
            vertices = vs.ToArray(); triangles = ts.ToArray();
            RecalculateBounds();
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity gives null for a shader name it cannot find; this stub returns a new Shader for
        /// any name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public int renderQueue = 2000;
        internal Material() { }
        public Material(Shader shader) { name = shader == null ? "" : shader.name; }
        T Get<T>(string n, T d) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : d; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// Unlike Unity, this is true for every name, even one the shader lacks.
        /// </summary>
        public bool HasProperty(string n) { return true; }
        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) { return Get(n, 0f); }
        public void SetColor(string n, Color v) { props[n] = v; }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetTexture(string n, Texture v) { props[n] = v; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
        public TextureWrapMode wrapMode;
    }
    public class Texture2D : Texture
    {
        Color[] pixels;
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public Rect[] PackTextures(Texture2D[] textures, int padding) { return PackTextures(textures, padding, 2048, false); }
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            float n = Mathf.Max(1, textures.Length);
            // Unity packs the textures into this texture and resizes it; this stub changes nothing
            // and returns equal side-by-side strips, so 4 textures give widths of 0.25 starting at
            // x = 0, 0.25, 0.5 and 0.75.
            return textures.Select((t, i) => new Rect(i / n, 0, 1 / n, 1)).ToArray();
        }
    }
    public class Cubemap : Texture { }

    public class Font : Object
    {
        public bool dynamic = true;
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f, range = 10f;
        public int cullingMask = -1;
        public LightShadows shadows;
        public LightRenderMode renderMode;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        IEnumerable<ParticleSystem> All(bool children) { return children ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var p in All(withChildren)) p.playing = true; }
        public void Stop(bool withChildren) { foreach (var p in All(withChildren)) p.playing = false; }
        public void Clear(bool withChildren) { }
    }

    public class AudioListener : Behaviour
    {
    }
}
