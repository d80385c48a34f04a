using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

/// <summary>
/// Builds the terrain tiles of the three tiers around the important objects with one
/// TerrainGenerationJob a tile, and answers height, colour and biome queries with the job's own
/// functions, so a height asked for equals the tile's height there. Coordinates called local are
/// relative to the world origin (mainscript.M.mainWorld.coord).
/// </summary>
public class TerrainGenerator : MonoBehaviour
{
    public static TerrainGenerator TG;
    public TerrainGenerationSettings settings;
    public TerrainManager manager;
    public List<roadGenScript> roads = new List<roadGenScript>();
    public List<tile> allterrains = new List<tile>();
    public List<terrainHeightAlignToBuildingScript> buildings = new List<terrainHeightAlignToBuildingScript>();
    public int perFrame = 4;
    public bool started;

    public class tile
    {
        public GameObject g;
        public Mesh mesh;
        public MeshCollider col;
        public Vector2 pos;
        public int d, size, res;
    }

    Dictionary<(int, int), tile>[] tiles = { new Dictionary<(int, int), tile>(), new Dictionary<(int, int), tile>(), new Dictionary<(int, int), tile>() };
    HashSet<ImportantObj>[] known = { new HashSet<ImportantObj>(), new HashSet<ImportantObj>(), new HashSet<ImportantObj>() };
    (int, int, int, bool)[] last = new (int, int, int, bool)[3];
    List<tile> dirty = new List<tile>();
    TerrainGenerationJob q;
    bool kept;

    void Awake()
    {
        TG = this;
    }

    public void FStart()
    {
        TG = this;
        started = true;
        kept = false;
        manager.wait = true;
    }

    ref TerrainSetting Tier(int d)
    {
        if (d == 0) return ref settings.Terrain;
        if (d == 1) return ref settings.DistantTerrain;
        return ref settings.DistantTerrain2;
    }

    static ref int ToGen(ImportantObj o, int d)
    {
        if (d == 0) return ref o.ToGenerate;
        if (d == 1) return ref o.ToGenerateDistant;
        return ref o.ToGenerateDistant2;
    }

    static (int, int) Key(Vector2 p)
    {
        return (Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));
    }

    /// <summary>
    /// One frame of generation: new tiles nearest first (perFrame a tier), far tiles removed, and
    /// tiles whose buildings changed rebuilt. Returns true while near tiles are still missing.
    /// </summary>
    public bool Upd()
    {
        settings.CheckImportantObjsNull();
        bool wait = false;
        for (int d = 0; d < 3; d++)
        {
            ref TerrainSetting T = ref Tier(d);
            bool on = d == 0 ? settings.GenerateTerrain : d == 1 ? settings.GenerateDistantTerrain : settings.GenerateDistantTerrain2;
            // New distances, tile sizes or a tier switched on: every object fills its tiles again.
            bool reset = last[d] != (T.terrainNeeded, T.tileSize, T.resolution, on);
            last[d] = (T.terrainNeeded, T.tileSize, T.resolution, on);
            int budget = perFrame;
            foreach (ImportantObj o in settings.importantObjs)
            {
                o.UpdCoords(T, settings.world, d);
                if (known[d].Add(o) || reset)
                    ToGen(o, d) = T.terrainNeeded - 1;
                if (!on || T.PreComputedCoords == null)
                    continue;
                Vector2 c = d == 0 ? o.pos : d == 1 ? o.distantPos : o.distantPos2;
                int n = Mathf.Min(ToGen(o, d), T.PreComputedCoords.Length - 1);
                for (; n >= 0 && budget > 0; n--)
                {
                    Vector2 p = c + T.PreComputedCoords[n];
                    if (!tiles[d].ContainsKey(Key(p)) && InWorld(p))
                    {
                        Make(d, p, T);
                        budget--;
                    }
                }
                ToGen(o, d) = n;
                if (d == 0 && n >= 0)
                    wait = true;
            }
            for (int i = allterrains.Count - 1; i >= 0; i--)
            {
                tile t = allterrains[i];
                if (t.d == d && (!on || t.size != T.tileSize || t.res != T.resolution || Far(t.pos, T.removeDist)))
                    Remove(t);
            }
            T.terrainNum = tiles[d].Count;
        }
        for (int i = 0; i < perFrame && dirty.Count > 0; i++)
        {
            if (dirty[0].g != null)
                Build(dirty[0]);
            dirty.RemoveAt(0);
        }
        return wait;
    }

    bool InWorld(Vector2 p)
    {
        float e = settings.edgeOfWorldGenerationDist;
        return e <= 0 || (Mathf.Abs(p.x) <= e && Mathf.Abs(p.y) <= e);
    }

    bool Far(Vector2 p, float sqrDist)
    {
        foreach (ImportantObj o in settings.importantObjs)
        {
            if ((o.noSnapPos - p).sqrMagnitude <= sqrDist)
                return false;
        }
        return true;
    }

    void Make(int d, Vector2 p, TerrainSetting T)
    {
        tile t = new tile { pos = p, d = d, size = T.tileSize, res = T.resolution, mesh = new Mesh() };
        t.g = new GameObject("Terrain" + d);
        t.g.transform.position = settings.world.TransformPoint(new Vector3(p.x, T.YCoord, p.y));
        t.g.transform.parent = settings.terrainParent != null ? settings.terrainParent : settings.world;
        t.g.AddComponent<MeshFilter>().sharedMesh = t.mesh;
        t.g.AddComponent<MeshRenderer>().sharedMaterial = d == 0 ? settings.MaterialTerrain : d == 1 ? settings.MaterialDistantTerrain : settings.MaterialDistant2Terrain;
        if (d == 0)
            t.col = t.g.AddComponent<MeshCollider>();
        t.g.layer = mainscript.sandLayer; // the ground the code reads as sand (dirt under the wheels, what creatures walk on)
        Build(t);
        tiles[d].Add(Key(p), t);
        allterrains.Add(t);
    }

    void Remove(tile t)
    {
        Destroy(t.g);
        tiles[t.d].Remove(Key(t.pos));
        allterrains.Remove(t);
        dirty.Remove(t);
    }

    /// <summary>
    /// Fills and runs the tile's job and turns its output into the tile's mesh; triangles the job
    /// cut out for holes (-1) are dropped.
    /// </summary>
    void Build(tile t)
    {
        TerrainGenerationJob j = Job(t.d != 0);
        j.resolution = t.res;
        j.tileSize = t.size;
        j.drawDistance = Tier(t.d).drawDistance;
        j.pos = t.pos;
        Inputs(ref j, t.pos, t.size * 0.5f, true, true, t.d == 0);
        int vn = t.res * t.res;
        j.verts = new NativeArray<Vector3>(vn, Allocator.TempJob);
        j.uv = new NativeArray<Vector2>(vn, Allocator.TempJob);
        j.normals = new NativeArray<Vector3>(vn, Allocator.TempJob);
        j.colors = new NativeArray<Color>(vn, Allocator.TempJob);
        j.tris = new NativeArray<int>((t.res - 1) * (t.res - 1) * 6, Allocator.TempJob);
        JobHandle h = j.Schedule();
        h.Complete();
        List<int> tris = new List<int>(j.tris.Length);
        for (int i = 0; i < j.tris.Length; i++)
        {
            if (j.tris[i] != -1)
                tris.Add(j.tris[i]);
        }
        Color[] cols = j.colors.ToArray();
        for (int i = 0; i < cols.Length; i++)
            cols[i] = Biome(cols[i]);
        t.mesh.Clear();
        t.mesh.vertices = j.verts.ToArray();
        t.mesh.triangles = tris.ToArray();
        t.mesh.uv = j.uv.ToArray();
        t.mesh.normals = j.normals.ToArray();
        t.mesh.colors = cols;
        t.mesh.RecalculateBounds();
        if (t.col != null)
            t.col.sharedMesh = t.mesh;
        Dispose(ref j);
        j.verts.Dispose();
        j.uv.Dispose();
        j.normals.Dispose();
        j.colors.Dispose();
        j.tris.Dispose();
    }

    TerrainGenerationJob Job(bool distant)
    {
        return new TerrainGenerationJob
        {
            seed = settings.seed,
            distant = distant,
            edgeOfWorld = settings.edgeOfWorld,
            edgeOfWorldGradient = settings.edgeOfWorldGradient,
        };
    }

    /// <summary>
    /// Gives the job the road points, buildings and (near tiles) building base holes that can
    /// reach the square of half size half around c (local).
    /// </summary>
    void Inputs(ref TerrainGenerationJob j, Vector2 c, float half, bool road, bool building, bool holes)
    {
        doublecoord w = mainscript.M.mainWorld.coord;
        float r0 = half * 1.415f;
        j.roadRange = new NativeArray<float>(roads.Count, Allocator.Persistent);
        j.roadCoordLengths = new NativeArray<int>(roads.Count, Allocator.Persistent);
        j.roadCoords = new NativeList<Vector3>(Allocator.Persistent);
        for (int r = 0; r < roads.Count; r++)
        {
            roadGenScript R = roads[r];
            j.roadRange[r] = R.defPointRange;
            if (!road || R.roads == null)
                continue;
            float lim = r0 + R.defPointRange + R.roadBoneLength;
            int n = 0;
            for (int k = 0; k < R.calcNum; k++)
            {
                if (!Near(R, k, c, lim * lim))
                    continue;
                roadclass s = R.roads[k];
                foreach (coord p in s.coords)
                    j.roadCoords.Add(new Vector3((float)(R.world2.coord.x + s.posX + p.x - w.x), (float)(R.world2.coord.y + s.posY + p.y - w.y), (float)(R.world2.coord.z + s.posZ + p.z - w.z)));
                n += s.coords.Length;
            }
            j.roadCoordLengths[r] = n;
        }
        j.buildingCoords = new NativeList<Vector3>(Allocator.Persistent);
        j.buildingRanges = new NativeList<Vector2>(Allocator.Persistent);
        foreach (terrainHeightAlignToBuildingScript b in buildings)
        {
            if (building && (new Vector2(b.coord.x, b.coord.z) - c).magnitude < r0 + b.blendRange)
            {
                j.buildingCoords.Add(b.coord);
                j.buildingRanges.Add(new Vector2(b.flatRange * b.flatRange, b.blendRange * b.blendRange));
            }
        }
        List<Vector3> hc = new List<Vector3>();
        if (holes)
        {
            float m = half + j.tileSize / (float)(j.resolution - 1);
            foreach (digholescript2 d in mainscript.M.holes)
            {
                if (d == null)
                    continue;
                // Corner order the job expects: far row left, right, then near row left, right.
                doublecoord[] v = { d.bal1, d.jobb1, d.bal2, d.jobb2 };
                bool inside = false;
                foreach (doublecoord e in v)
                    inside |= System.Math.Abs(e.x - c.x) <= m && System.Math.Abs(e.z - c.y) <= m;
                if (inside)
                    foreach (doublecoord e in v)
                        hc.Add(new Vector3((float)(e.x - c.x), (float)e.y, (float)(e.z - c.y)));
            }
        }
        j.holeCoords = new NativeArray<Vector3>(hc.ToArray(), Allocator.Persistent);
    }

    static void Dispose(ref TerrainGenerationJob j)
    {
        if (j.roadRange.IsCreated) j.roadRange.Dispose();
        if (j.roadCoordLengths.IsCreated) j.roadCoordLengths.Dispose();
        if (j.roadCoords.IsCreated) j.roadCoords.Dispose();
        if (j.buildingCoords.IsCreated) j.buildingCoords.Dispose();
        if (j.buildingRanges.IsCreated) j.buildingRanges.Dispose();
        if (j.holeCoords.IsCreated) j.holeCoords.Dispose();
    }

    bool Near(roadGenScript R, int k, Vector2 local, float sqrDist)
    {
        roadclass s = R.roads[k];
        double ox = R.world2.coord.x + s.posX - mainscript.M.mainWorld.coord.x - local.x;
        double oz = R.world2.coord.z + s.posZ - mainscript.M.mainWorld.coord.z - local.y;
        if (ox * ox + oz * oz < sqrDist)
            return true;
        foreach (coord p in s.coords)
        {
            if ((ox + p.x) * (ox + p.x) + (oz + p.z) * (oz + p.z) < sqrDist)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Indices of the calculated segments of roads[road] with a point within sqrDist of pos
    /// (local).
    /// </summary>
    public List<int> GetNearRoads(Vector2 pos, float sqrDist, int road)
    {
        List<int> near = new List<int>();
        roadGenScript R = roads[road];
        for (int k = 0; R.roads != null && k < R.calcNum; k++)
        {
            if (Near(R, k, pos, sqrDist))
                near.Add(k);
        }
        return near;
    }

    Vector2 Local(float x, float z)
    {
        return new Vector2((float)(x - mainscript.M.mainWorld.coord.x), (float)(z - mainscript.M.mainWorld.coord.z));
    }

    /// <summary>
    /// The near tile that holds local point l; the job is run relative to it as the tile's is.
    /// </summary>
    Vector2 Snap(Vector2 l)
    {
        float ts = settings.Terrain.tileSize;
        if (ts <= 0)
            return Vector2.zero;
        return new Vector2(Mathf.Round(l.x / ts) * ts, Mathf.Round(l.y / ts) * ts);
    }

    public float GetTerrainHeightWorld(Vector2 pos, bool edge, bool road, bool building)
    {
        return GetTerrainHeight(Local(pos.x, pos.y), edge, road, building);
    }

    /// <summary>
    /// keep leaves the road and building inputs gathered for this point (and a tile around it) for
    /// the next call; reuse takes the kept ones instead of gathering them again.
    /// </summary>
    public float GetTerrainHeightWorld(Vector2 pos, bool edge, bool road, bool building, bool keep, bool reuse)
    {
        return Height(Local(pos.x, pos.y), edge, road, building, keep, reuse);
    }

    public float GetTerrainHeight(Vector2 pos, bool edge, bool road, bool building)
    {
        return Height(pos, edge, road, building, false, false);
    }

    float Height(Vector2 l, bool edge, bool road, bool building, bool keep, bool reuse)
    {
        if (!(reuse && kept))
        {
            Dispose(ref q);
            q = Job(false);
            q.resolution = settings.Terrain.resolution;
            q.tileSize = settings.Terrain.tileSize;
            Inputs(ref q, l, keep ? settings.Terrain.tileSize : 0, road, building, false);
        }
        kept = keep;
        Vector2 p = Snap(l);
        q.pos = p;
        return q.randomize(l - p, edge, road, building);
    }

    public Color GetTerrainColor(Vector3 pos, bool world)
    {
        Vector2 l = world ? Local(pos.x, pos.z) : new Vector2(pos.x, pos.z);
        float h = Height(l, true, true, true, false, false);
        Vector2 p = Snap(l);
        q.pos = p;
        return Biome(q.VertexColor(l - p, h));
    }

    /// <summary>
    /// 0 desert (red), 1 winter (blue, height), 2 grass (neither): the one with the largest share
    /// in the blend napszakvaltakozas.LerpColor makes of the terrain colour.
    /// </summary>
    public int GetBiome(Vector3 pos, bool world)
    {
        Color c = GetTerrainColor(pos, world);
        float desert = c.r * (1f - c.b), grass = (1f - c.r) * (1f - c.b);
        if (c.b >= desert && c.b >= grass)
            return 1;
        return desert >= grass ? 0 : 2;
    }

    /// <summary>
    /// The game mode's default biome (0 mixed, 1 desert, 2 winter, 3 grass) fixes the biome
    /// channels.
    /// </summary>
    Color Biome(Color c)
    {
        switch (mainscript.M.GSettings.biome)
        {
            case 1: c.r = 1f; c.b = 0f; break;
            case 2: c.b = 1f; break;
            case 3: c.r = 0f; c.b = 0f; break;
        }
        return c;
    }

    /// <summary>
    /// Rebuilds the tiles within radius of local point c (a building's flat base changed).
    /// </summary>
    public void Refresh(Vector2 c, float radius)
    {
        kept = false;
        foreach (tile t in allterrains)
        {
            float h = t.size * 0.5f + radius;
            if (Mathf.Abs(t.pos.x - c.x) <= h && Mathf.Abs(t.pos.y - c.y) <= h && !dirty.Contains(t))
                dirty.Add(t);
        }
    }
}
