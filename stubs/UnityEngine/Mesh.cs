// Stand-in for the Unity engine: Mesh (vertex data held; bounds, normals and tangents recalculated for real), BoneWeight.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];
        /// <summary>
        /// These are plain public arrays here, so writing one element changes the mesh directly. In
        /// Unity these are properties that return copies, so such a write is lost until the array
        /// is assigned back.
        /// </summary>
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Color[] colors = new Color[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];
        public Bounds bounds;
        internal MeshFilter owner;

        public Mesh() { }
        internal Mesh(Mesh m)
        {
            name = m.name;
            verts = (Vector3[])m.verts.Clone(); tris = (int[])m.tris.Clone(); uv = (Vector2[])m.uv.Clone();
            normals = (Vector3[])m.normals.Clone(); tangents = (Vector4[])m.tangents.Clone(); colors = (Color[])m.colors.Clone();
            boneWeights = (BoneWeight[])m.boneWeights.Clone(); bindposes = (Matrix4x4[])m.bindposes.Clone();
            bounds = m.bounds;
        }
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        /// <summary>
        /// This stub does not check indices against the vertex count. Unity rejects a triangle
        /// array whose indices point past the vertices and logs an error.
        /// </summary>
        public int[] triangles { get => (int[])tris.Clone(); set { tris = value == null ? new int[0] : (int[])value.Clone(); RecalculateBounds(); } }
        public void Clear() { boneWeights = new BoneWeight[0]; bindposes = new Matrix4x4[0]; verts = new Vector3[0]; tris = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; tangents = new Vector4[0]; colors = new Color[0]; bounds = default; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            Vector3 lo = verts[0], hi = verts[0];
            foreach (var v in verts) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], f = Vector3.Cross(verts[tris[i + 1]] - a, verts[tris[i + 2]] - a).normalized;
                n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        public void RecalculateTangents()
        {
            var tan = new Vector3[verts.Length];
            if (uv.Length == verts.Length)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    Vector3 e1 = verts[b] - verts[a], e2 = verts[c] - verts[a];
                    Vector2 d1 = uv[b] - uv[a], d2 = uv[c] - uv[a];
                    float r = d1.x * d2.y - d2.x * d1.y;
                    if (Mathf.Abs(r) < 1e-12f) continue;
                    Vector3 t = (e1 * d2.y - e2 * d1.y) / r;
                    tan[a] += t; tan[b] += t; tan[c] += t;
                }
            tangents = new Vector4[verts.Length];
            for (int i = 0; i < tan.Length; i++)
            {
                Vector3 n = i < normals.Length ? normals[i] : Vector3.up, t = (tan[i] - n * Vector3.Dot(n, tan[i])).normalized;
                // Here w is always 1. Unity's RecalculateTangents sets w to 1 or -1 to record the
                // handedness of the UV mapping.
                tangents[i] = new Vector4(t.x, t.y, t.z, 1f);
            }
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }
}
