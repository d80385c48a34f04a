// Stand-in for the Unity engine: renderers, mesh filter, materials, shaders, lights, LOD groups, reflection probes, RenderSettings and Graphics, held as data (no renderer).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce, IndividualFaces, NoTimeSlicing }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// This always gives a new shader, even for an unknown name, where Unity returns null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        internal Renderer owner;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> cols = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> texs = new Dictionary<string, Texture>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            floats = new Dictionary<string, float>(source.floats); cols = new Dictionary<string, Color>(source.cols); texs = new Dictionary<string, Texture>(source.texs);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetColor(string name, Color value) => cols[name] = value;
        public Color GetColor(string name) => cols.TryGetValue(name, out var v) ? v : Color.white;
        public void SetTexture(string name, Texture value) => texs[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material[] mats = new Material[0];
        /// <summary>
        /// This only checks the enabled flag and whether the object is active, where Unity reports
        /// whether any camera sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = value == null ? new Material[0] : (Material[])value.Clone(); } }
        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { var m = sharedMaterials; if (m.Length == 0) m = new Material[1]; m[0] = value; mats = m; }
        }
        // Reading material(s) gives this renderer its own copies, as the engine does.
        public Material[] materials
        {
            get
            {
                var m = (Material[])mats.Clone();
                for (int i = 0; i < m.Length; i++)
                    if (m[i] != null && m[i].owner != this) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)", owner = this };
                mats = m;
                return (Material[])m.Clone();
            }
        }
        public Material material
        {
            get { if (mats.Length == 0) return null; return materials[0]; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        // The vertices (and normals) in this renderer's space, each moved by its bones' localToWorld * bindpose, weighted.
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh == null) { mesh.Clear(); return; }
            var c = new Mesh(sharedMesh);
            Vector3[] v = c.vertices;
            if (c.boneWeights.Length == v.Length && bones.Length > 0)
                for (int i = 0; i < v.Length; i++)
                {
                    BoneWeight w = c.boneWeights[i];
                    Vector3 p = Vector3.zero, n = Vector3.zero;
                    foreach (var (b, k) in new[] { (w.boneIndex0, w.weight0), (w.boneIndex1, w.weight1), (w.boneIndex2, w.weight2), (w.boneIndex3, w.weight3) })
                        if (k != 0f)
                        {
                            p += bones[b].TransformPoint(c.bindposes[b].MultiplyPoint(v[i])) * k;
                            if (i < c.normals.Length) n += bones[b].TransformDirection(c.bindposes[b].MultiplyVector(c.normals[i])) * k;
                        }
                    v[i] = transform.InverseTransformPoint(p);
                    if (i < c.normals.Length) c.normals[i] = transform.InverseTransformDirection(n).normalized;
                }
            mesh.vertices = v; mesh.triangles = c.triangles; mesh.uv = c.uv; mesh.normals = c.normals; mesh.tangents = c.tangents; mesh.colors = c.colors;
            mesh.RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
                else if (sharedMesh.owner != this) sharedMesh = new Mesh(sharedMesh) { name = sharedMesh.name + " Instance", owner = this };
                return sharedMesh;
            }
            set { sharedMesh = value; if (value != null) value.owner = this; }
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f, range = 10f;
        public Texture cookie;
    }

    public class LensFlare : Behaviour
    {
        public float brightness = 1f;
    }

    public class LODGroup : Component
    {
        internal int forcedLod = -1;
        public void ForceLOD(int index) => forcedLod = index;
    }

    public class ReflectionProbe : Behaviour
    {
        public ReflectionProbeTimeSlicingMode timeSlicingMode;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray, ambientLight = Color.gray;
        public static float fogDensity = 0.01f, reflectionIntensity = 1f;
        static Material sky;
        internal static void Reset() { fog = false; fogColor = ambientLight = Color.gray; fogDensity = 0.01f; reflectionIntensity = 1f; sky = null; }
        public static Material skybox { get { if (sky == null) sky = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" }; return sky; } set => sky = value; }
    }

    public static class Graphics
    {
        /// <summary>
        /// This draws nothing and leaves dest unchanged, where Unity renders source through the
        /// material into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
