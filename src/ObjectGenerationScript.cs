using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scatters prefabs (mountains, objects, desert towers and buildings) on a grid of cellSize cells:
/// each cell's seed decides whether it holds one, which, and where. Cells within the generation
/// distance of an important object are placed (perFrame a frame, nearest first), those beyond the
/// removal distance of all of them removed.
/// </summary>
public class ObjectGenerationScript : MonoBehaviour
{
    public TerrainGenerationSettings settings;
    public GameObject[] prefabs;
    public Transform parent;
    public bool generate;
    public float cellSize;
    public float chance;
    public int seedOffset;
    public float minScale = 1f, maxScale = 1f;
    public float yOffset;
    public float roadFreeDist;
    public int perFrame = 4;
    public int objCount;
    public float tempTime;
    public bool started;

    Vector2[] preComputed = new Vector2[0];
    float removeDistSqr;
    Dictionary<(int, int), GameObject> placed = new Dictionary<(int, int), GameObject>();
    Dictionary<ImportantObj, (int, int)> centers = new Dictionary<ImportantObj, (int, int)>();
    Dictionary<ImportantObj, int> scan = new Dictionary<ImportantObj, int>();

    public void FStart()
    {
        started = true;
        UpdLocalImportantObjs(true);
    }

    /// <summary>
    /// The cell offsets within genDist, nearest first, and the squared removal distance.
    /// </summary>
    public void UpdPreComputed(float genDist, float removeDist)
    {
        removeDistSqr = removeDist * removeDist;
        List<Vector2> l = new List<Vector2>();
        int n = Mathf.CeilToInt(genDist / cellSize);
        for (int x = -n; x <= n; x++)
        {
            for (int z = -n; z <= n; z++)
            {
                if ((x * x + z * z) * cellSize * cellSize <= genDist * genDist)
                    l.Add(new Vector2(x, z));
            }
        }
        l.Sort((a, b) => a.sqrMagnitude.CompareTo(b.sqrMagnitude));
        preComputed = l.ToArray();
    }

    /// <summary>
    /// Takes the important objects' cells; a moved one (or every one, with _force) is scanned
    /// again from its own cell.
    /// </summary>
    public void UpdLocalImportantObjs(bool _force)
    {
        settings.CheckImportantObjsNull();
        foreach (ImportantObj o in settings.importantObjs)
        {
            (int, int) c = (Mathf.RoundToInt(o.noSnapPos.x / cellSize), Mathf.RoundToInt(o.noSnapPos.y / cellSize));
            if (_force || !centers.TryGetValue(o, out (int, int) old) || old != c)
            {
                centers[o] = c;
                scan[o] = 0;
            }
        }
    }

    void Update()
    {
        if (!started)
            return;
        tempTime = Time.realtimeSinceStartup;
        if (generate)
        {
            UpdLocalImportantObjs(false);
            int budget = perFrame;
            foreach (ImportantObj o in settings.importantObjs)
            {
                (int x, int z) c = centers[o];
                int i = scan[o];
                for (; i < preComputed.Length && budget > 0; i++)
                {
                    (int, int) k = (c.x + (int)preComputed[i].x, c.z + (int)preComputed[i].y);
                    if (!placed.ContainsKey(k) && Place(k))
                        budget--;
                }
                scan[o] = i;
            }
        }
        List<(int, int)> gone = new List<(int, int)>();
        foreach (KeyValuePair<(int, int), GameObject> kv in placed)
        {
            if (!generate || Far(kv.Key))
                gone.Add(kv.Key);
        }
        foreach ((int, int) k in gone)
        {
            if (placed[k] != null)
                Destroy(placed[k]);
            placed.Remove(k);
        }
        objCount = 0;
        foreach (GameObject g in placed.Values)
        {
            if (g != null)
                objCount++;
        }
        tempTime = (Time.realtimeSinceStartup - tempTime) * 1000f;
    }

    bool Far((int x, int z) k)
    {
        Vector2 p = new Vector2(k.x * cellSize, k.z * cellSize);
        foreach (ImportantObj o in settings.importantObjs)
        {
            if ((o.noSnapPos - p).sqrMagnitude <= removeDistSqr)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Decides cell k from the seed alone and places its object on the ground; remembers empty
    /// cells too. Returns whether an object was placed.
    /// </summary>
    bool Place((int x, int z) k)
    {
        System.Random r = new System.Random(unchecked(settings.seed * 31 + seedOffset) ^ unchecked(k.x * 73856093) ^ unchecked(k.z * 19349663));
        GameObject go = null;
        if (prefabs.Length > 0 && r.NextDouble() < chance)
        {
            GameObject prefab = prefabs[r.Next(prefabs.Length)];
            Vector2 l = new Vector2((k.x + (float)r.NextDouble() - 0.5f) * cellSize, (k.z + (float)r.NextDouble() - 0.5f) * cellSize);
            float ry = (float)r.NextDouble() * 360f;
            float sc = Mathf.Lerp(minScale, maxScale, (float)r.NextDouble());
            if (!NearRoad(l))
            {
                float y = TerrainGenerator.TG.GetTerrainHeight(l, true, true, true) + yOffset;
                go = Instantiate(prefab, settings.world.TransformPoint(new Vector3(l.x, y, l.y)), Quaternion.Euler(0, ry, 0), parent);
                go.transform.localScale *= sc;
                if (go.GetComponent<terrainHeightAlignToBuildingScript>() != null)
                    go.GetComponent<terrainHeightAlignToBuildingScript>().FStart(false);
                if (go.GetComponent<buildingscript>() != null)
                    go.GetComponent<buildingscript>().FStart(1);
            }
        }
        placed[k] = go;
        return go != null;
    }

    bool NearRoad(Vector2 l)
    {
        if (roadFreeDist <= 0)
            return false;
        for (int i = 0; i < TerrainGenerator.TG.roads.Count; i++)
        {
            if (TerrainGenerator.TG.GetNearRoads(l, roadFreeDist * roadFreeDist, i).Count > 0)
                return true;
        }
        return false;
    }
}
