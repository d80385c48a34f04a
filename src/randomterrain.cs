/*
 * Builds a grid of square mesh tiles whose heights come from summed Perlin noise, optionally
 * pulled toward recorded road points. StoreStuff queues tile centres from GridCalc and adds road
 * vertices. Generate sets a flag, and Update then builds one queued tile per frame through
 * GenerateOne. DestroyAll, run from Start, clears tiles and queues and computes the spacing values
 * GenerateOne depends on, so it must run before generation.
 */
using System.Collections.Generic;
using UnityEngine;


public class randomterrain : MonoBehaviour
{
    public bool followRoad;
    public bool random;
    public float randomRange;
    public float defY;
    public GameObject prefab;
    public float size;
    public int width;

    public float nearRoadDist;

    public float farRoadDist;

    public float roadHeight;

    [System.Serializable]
    
    public class cnoise{
        public float x;
        public float y;
        public float a;
        public float f;
    }


    public List<cnoise> noises;

    public int resolution;
    public Vector3[] v;
    public int[] t;
    public Vector2[] uv;
    public Mesh m;


    private float edge;
    private float hsize;
    private float Rresolution;

    public float Randomize(Vector3 pv) {
        Debug.Log("Randomize");
        float r = pv.y ;
        foreach (cnoise n in noises)
        {
            if (random)
            {
                // When random is set, every layer is overwritten with the same offsets.
                n.x = randomX;
                n.y = randomY;
            }
            // Position is divided by 1000 and multiplied by frequency f, offset by x and y,
            // centred on zero and scaled by amplitude a.
            r += (Mathf.PerlinNoise(n.x + pv.x / 1000 * n.f, n.y + pv.z / 1000 * n.f) - 0.5f) * n.a;
        }
        if (followRoad)
        foreach (Vector3 vr in roadV)
        {
                // Only horizontal distance counts, because the difference is projected onto the
                // ground plane.
                float rdist = Vector3.ProjectOnPlane(transform.TransformDirection(pv) - vr, Vector3.up).magnitude;
                if (rdist < farRoadDist)
                {
     
                    // Height is fully road height minus roadHeight at nearRoadDist or closer, and
                    // untouched at farRoadDist. Each road point is blended in turn.
                    r = Mathf.Lerp(r, vr.y - roadHeight, Mathf.InverseLerp(farRoadDist, nearRoadDist, rdist));
                }
            }

        return r;
    }
    public int dwidth;


    public List<GameObject> terrains;

    public List<Vector2> terrainsPos;


    public Transform terrainParent;
    public List<Vector3> roadV;

    public List<Vector3> GridCalc(Vector3 pos)
    {
        Debug.Log("GridCalc");
        List<Vector3> v = new List<Vector3>();

        for (int n = 1; n <= dwidth; n++)
            for (int l = 1; l <= dwidth; l++)
            {
                // Snaps pos to the size grid and offsets it by (width - l)*size for l from 1 to
                // dwidth. With width 2 and size 100, the offsets are 100, 0, -100 and -200 on each
                // axis.
                Vector3 up = new Vector3((Mathf.RoundToInt(pos.x / size) * size) + (width * size - l * size), defY,
                    (Mathf.RoundToInt(pos.z / size) * size) + (width * size - n * size));
                // Skips cells that are already queued, so repeated StoreStuff calls add no
                // duplicates.
                if (!terrainsPos.Contains(new Vector2(up.x, up.z)))
                { 
                v.Add(up);
                }
            }
        return v;
    }


    public float randomX;

    public float randomY;

    public void GenerateOne(Vector3 pos)
    {
        Debug.Log("GenerateOne");
        m = new Mesh();
        v = new Vector3[resolution * resolution];
        uv = new Vector2[v.Length];
        // (resolution-1)^2 quads, each made of two triangles with three indices.
        t = new int[(resolution - 1) * (resolution - 1) * 6];


      


        GameObject go = Instantiate(prefab, new Vector3(pos.x, pos.y, pos.z), Quaternion.Euler(0, 0, 0), terrainParent);
        terrains.Add(go);

        int vi = 0; int ti = 0;
        for (int x = 0; x < resolution; x++)
            for (int y = 0; y < resolution; y++)
            {
                // edge is size/(resolution-1), so local x and z run from -size/2 to +size/2 around
                // the tile centre.
                v[vi] = new Vector3((x * edge - hsize), 0, (y * edge - hsize));

                uv[vi] = new Vector2(y * Rresolution, x * Rresolution);

                // Height is sampled at the world position, so shared edges of neighbouring tiles
                // line up.
                v[vi] = new Vector3(v[vi].x, Randomize(pos + v[vi]), v[vi].z);
                if (y < resolution - 1 && x < resolution - 1)
                {
                    // Each quad uses the next vertex along y (+1) and the matching vertex in the
                    // next x row (+resolution).
                    t[ti] = vi;
                    t[ti + 1] = vi + 1;
                    t[ti + 2] = vi + resolution;
                    t[ti + 3] = vi + 1;
                    t[ti + 4] = vi + 1 + resolution;
                    t[ti + 5] = vi + resolution;
                    ti += 6;
                }
                vi++;
            }




        m.vertices = v;
        m.triangles = t;
        m.uv = uv;
        m.RecalculateBounds();
        m.RecalculateNormals();
        m.RecalculateTangents();
        go.GetComponent<MeshFilter>().mesh = m;
        go.GetComponent<MeshCollider>().sharedMesh = m;
    }

    public void StoreStuff(Vector3 pos, List<Vector3> roadVert)
    {
        foreach (Vector3 p in GridCalc(pos))
        {
            terrainsPos.Add(new Vector2(p.x, p.z));
        
        }

        if (followRoad)
            foreach (Vector3 p in roadVert)
            {
                roadV.Add(p);
            }

    }
    public bool generate;
    public void Generate() {
        generate = true;
    }

    public int I;

    private void Update()
    {
        if (generate)
        {
            if (I < terrainsPos.Count)
            {
                GenerateOne(new Vector3(terrainsPos[I].x, 0, terrainsPos[I].y));
                I++;
            }
            else generate = false;
        }
    }

    public void AddVroad(Vector3 pv)
    {
        roadV.Add(pv);

    }

    private void Start()
    {
        DestroyAll();
    }

    public void DestroyAll()
    {
        foreach (GameObject t in terrains)
        {
            Destroy(t);
        }
        terrains.Clear();
        terrainsPos.Clear();
        roadV.Clear();
        I = 0;
        // GenerateOne relies on these derived values; resolution must be above 1 for edge to be
        // finite.
        edge = size / (resolution - 1);
        hsize = size * 0.5f;
        Rresolution = 1f / resolution;
        dwidth = width * 2;

        if (random)
        {
            randomX = Random.Range(0, randomRange);
            randomY = Random.Range(0, randomRange);
        }
    }



}
