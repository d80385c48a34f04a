/*
 * Lays out roadside buildings ahead of time, then streams them in and out near
 * settings.importantObjs. FStart seeds a System.Random from the game seed, fills in default side
 * ranges and calls GenAll. GenAll walks the road from a random start distance up to 5,000,000 and
 * records one buildinginmemory per step, each with a random type, side offset and spacing. The
 * buildingGroup entries take turns in a cycle, and each draws its types without repeats. Each
 * Update then instantiates at most one recorded building within placeDist and destroys at most one
 * placed building that is out of range.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class roadBuildingScript : MonoBehaviour
{
    [Serializable] public class bigstop
    {
        public float minDist, maxDist;
        public itemdatabase.b btype;
    } public bigstop[] bigstops;
    float[] bigstopDists;
    bool[] bigStopsDone;
    [Serializable] public class randomside
    {
        public float minXpos, maxXpos, minYAngle, maxYAngle;
    }
    [Serializable] public class buildingType
    {
        public itemdatabase.b type;
        public float minDist, maxDist;
        public bool dontUseDefault, useModifier;
        public float xDistModifier;
        public randomside[] sides;
    }

    [Serializable]
    public class buildingGroup
    {
        public buildingType[] types;
        public int minCount, maxCount;
        [HideInInspector] public int currentMaxCount;
        [HideInInspector] public int currentCount;
        /// <summary>
        /// Type indices not yet moved into currentAvailable; InitCount does not clear this list, so
        /// leftovers carry into the group's next turn.
        /// </summary>
        [HideInInspector] public List<int> available = new List<int>();
        [HideInInspector] public List<int> currentAvailable = new List<int>();

        public void InitCount(roadBuildingScript _r)
        {
            currentCount = 0;
            // The int RND excludes its upper bound, so the count lies in [minCount, maxCount).
            currentMaxCount = _r.RND(minCount, maxCount);
        }
        public bool Done()
        {
            return currentCount >= currentMaxCount;
        }
        public int GetRandom(roadBuildingScript _r)
        {
            currentCount++;
            // Refill once the current batch is used up; a batch holds at most currentMaxCount
            // distinct indices.
            if(currentAvailable.Count < 1)ResetCurrent(currentMaxCount, _r);
            int i = _r.RND(0, currentAvailable.Count);
            int val = currentAvailable[i];
            currentAvailable.RemoveAt(i);
            return val;
        }
        void ResetAvailable()
        {
            available.Clear();
            for (int i = 0; i < types.Length; i++)available.Add(i);
        }
        void ResetCurrent(int _count, roadBuildingScript _r)
        {
            currentAvailable.Clear();
            // With 4 types and a count of 3, the first batch takes 3 indices and the next takes
            // the single one left, then hits the break. Only the batch after that refills
            // available with all 4.
            if(available.Count < 1)ResetAvailable();
            for (int i = 0; i < _count; i++)
            {
                if (available.Count < 1)break;
                int p = _r.RND(0, available.Count);
                currentAvailable.Add(available[p]);
                available.RemoveAt(p);
            }
        }
    }
    [Serializable]public class buildinginmemory
    {
        /// <summary>
        /// Coordinates are recorded with the world origin zeroed (see GenAll); cat is the group
        /// index and tipus the itemdatabase.b value.
        /// </summary>
        public double px, py, pz;
        public float ry;
        public int tipus, cat;
        public buildinginmemory(double ppx, double ppy, double ppz, float pry, int ptipus, int _cat)
        {
            px = ppx;
            py = ppy;
            pz = ppz;
            ry = pry;
            tipus = ptipus;
            cat = _cat;
        }
    }
    public buildingGroup[] groups;

    public float RND(float a, float b)
    {
        // Works in hundredths with an exclusive upper bound: RND(1.5f, 3f) calls Next(150, 300)
        // and yields 1.50 to 2.99. Equal bounds return the lower one, and b below a makes Next
        // throw.
        return (float)systemRandom.Next((int)(a*100),(int)(b*100))*0.01f;
    }
    public int RND(int a, int b)
    {
        return systemRandom.Next(a, b);
    }

    public TerrainGenerationSettings settings;

    public bool generate;
    public float placeDist;
    public float removeDist;
    public List<buildinginmemory> buildings;
    public randomside[] defaultSides;
    public Transform world;
    public roadGenScript road;
    public Transform parent;
    public float distModifier;
    public int maxBuildings;

    public int currentGroup;
    public double nextDist;
    public float minStartDist;
    public float maxStartDist;
    System.Random systemRandom;
    buildingType currentBuildingType;
    float tempDist;
    int rside;
    Vector3 tempV;
    string buildingNamesList;
    int lastBuilding;
    GameObject go;

    public float tempTime;

    public void FStart()
    {
        Debug.Log("CLOG roadbuilding seed:" + mainscript.M.seed);
        // The seeded generator repeats the layout for the same game seed, as long as the RND calls
        // come in the same order.
        systemRandom = new System.Random(mainscript.M.seed);

        // Squared here so Update can compare against sqrMagnitude; a second FStart call would
        // square them again.
        placeDist *= placeDist;
        removeDist *= removeDist;

        for (int g = 0; g < groups.Length; g++)
        {
            for (int i = 0; i < groups[g].types.Length; i++)
            {
                // Types without their own sides get a copy of defaultSides. With useModifier the x
                // range is scaled, so 10..20 with xDistModifier 1.5 becomes 15..30; the angles are
                // copied unscaled.
                if (!groups[g].types[i].dontUseDefault && groups[g].types[i].sides.Length < 1)
                {
                    groups[g].types[i].sides = new randomside[defaultSides.Length];
                    for (int j = 0; j < defaultSides.Length; j++)
                    {
                        groups[g].types[i].sides[j] = new randomside();
                        groups[g].types[i].sides[j].minXpos = defaultSides[j].minXpos;
                        groups[g].types[i].sides[j].maxXpos = defaultSides[j].maxXpos;
                        if (groups[g].types[i].useModifier)
                        {
                            groups[g].types[i].sides[j].minXpos *= groups[g].types[i].xDistModifier;
                            groups[g].types[i].sides[j].maxXpos *= groups[g].types[i].xDistModifier;
                        }
                        groups[g].types[i].sides[j].minYAngle = defaultSides[j].minYAngle;
                        groups[g].types[i].sides[j].maxYAngle = defaultSides[j].maxYAngle;
                    }
                }
            }
        }

        nextDist = RND(minStartDist, maxStartDist)*distModifier;
        placedBuildings = new Dictionary<int, GameObject>();
        GenAll();
    }
    public void GenAll()
    {
        buildingNamesList = "\n";

        Vector3 pos, previousPos;
        // The road and main world offsets are saved and zeroed so that OneCoord and the terrain
        // heights are taken relative to the origin; they are restored after the loop.
        Vector3 v1 = road.world.position, v2 = mainscript.M.world.position;
        doublecoord d1, d2;
        d1.x = road.world2.coord.x;d1.y = road.world2.coord.y;d1.z = road.world2.coord.z;
        d2.x = mainscript.M.mainWorld.coord.x;d2.y = mainscript.M.mainWorld.coord.y;d2.z = mainscript.M.mainWorld.coord.z;
        road.world.position = Vector3.zero;
        road.world2.coord.x = 0;road.world2.coord.y = 0;road.world2.coord.z = 0;
        mainscript.M.world.position = Vector3.zero;
        mainscript.M.mainWorld.coord.x = 0;mainscript.M.mainWorld.coord.y = 0;mainscript.M.mainWorld.coord.z = 0;

        Init();
        // GenerateOne is the only step that raises nextDist, so the loop ends once the drawn
        // spacings add up past 5,000,000.
        while (nextDist < 5000000d)
        {
            pos.x = 0;pos.y = 0;pos.z = (float)nextDist;
            previousPos = pos;
            // A point 30 units further along is mapped as well, and the negated signed angle from
            // forward to the direction between the two points gives the building's yaw along the
            // road.
            previousPos.z += 30;
            pos = road.OneCoord(pos);
            previousPos = road.OneCoord(previousPos);
            // Height is stored relative to the terrain at the origin, and z is the road distance
            // nextDist rather than the mapped pos.z.
            GenerateOne(pos.x, TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(pos.x, pos.z), false, false, false) - TerrainGenerator.TG.GetTerrainHeightWorld(Vector2.zero, false, false, false), nextDist, -Vector3.SignedAngle(previousPos - pos, Vector3.forward, Vector3.up));
        }



        road.world.position = v1;
        road.world2.coord.x = d1.x;
        road.world2.coord.y = d1.y;
        road.world2.coord.z = d1.z;
        mainscript.M.world.position = v2;
        mainscript.M.mainWorld.coord.x = d2.x;
        mainscript.M.mainWorld.coord.y = d2.y;
        mainscript.M.mainWorld.coord.z = d2.z;


        // One line per building, indented with a dash unless it belongs to group 0, with the
        // distance rounded to whole km: pz 12345 gives 12 km.
        for (int i = 0; i < buildings.Count; i++)buildingNamesList += (buildings[i].cat == 0 ? "   " : "  -") + (i + 1) + ".: \t[" + buildings[i].tipus + "] \t\t" + (Mathf.Round((float)(buildings[i].pz * 0.001f))) + " km \t" + ((itemdatabase.b)buildings[i].tipus) + "\n";

        if (mainscript.M.menu.Kaposztaleves != null)
        {
            mainscript.M.menu.Kaposztaleves.RefreshBuildingNames(buildingNamesList);
        }
    }




    public void Init()
    {
        currentGroup = RND(0, groups.Length);
        groups[currentGroup].InitCount(this);
    }
    public void GenerateOne(double x, double y, double z, float yrot)
    {
        // When a group has used its drawn count, the next group (wrapping to 0) takes over with a
        // fresh count.
        if (groups[currentGroup].Done())
        {
            currentGroup++;
            if (currentGroup >= groups.Length)currentGroup = 0;
            groups[currentGroup].InitCount(this);
        }
        int r = groups[currentGroup].GetRandom(this);
        // One redraw if the type repeats the previous building's type; the redraw can match again,
        // and it also counts toward currentCount. lastBuilding starts at 0, so a type with value 0
        // is redrawn on the first call.
        if ((int)groups[currentGroup].types[r].type == lastBuilding) r = groups[currentGroup].GetRandom(this);
        currentBuildingType = groups[currentGroup].types[r];
        lastBuilding = (int)currentBuildingType.type;
        rside = RND(0, currentBuildingType.sides.Length);
        // The side's x offset is rotated by the road yaw, so the building sits beside the road
        // rather than along world x.
        tempV = Quaternion.Euler(0, yrot, 0) * new Vector3(RND(currentBuildingType.sides[rside].minXpos, currentBuildingType.sides[rside].maxXpos), 0, 0);
        buildings.Add(new buildinginmemory(x + tempV.x, y + tempV.y, z + tempV.z, yrot + RND(currentBuildingType.sides[rside].minYAngle, currentBuildingType.sides[rside].maxYAngle), (int)currentBuildingType.type, currentGroup));
        // Spacing to the next building: minDist 200, maxDist 400 and distModifier 1.5 give 300 to
        // 598.5.
        tempDist = RND(groups[currentGroup].types[r].minDist, groups[currentGroup].types[r].maxDist) * distModifier;
        nextDist += tempDist;
    }


    public Dictionary<int, GameObject> placedBuildings;

    public List<int> buildingsPlace = new List<int>();
    float dist2;
    public bool ready;
    private void Update()
    {
        ready = false;

        tempTime = Time.realtimeSinceStartup;
        if (generate)
        {
            buildingsPlace.Clear();
            settings.CheckImportantObjsNull();
            
            for (int b = 0; b < buildings.Count; b++)
            {
                for (int i = 0; i < settings.importantObjs.Count; i++)
                {
                    // Squared distance in x and z only, measured against each important object's
                    // noSnapPos.
                    dist2 = (settings.importantObjs[i].noSnapPos - new Vector2((float)buildings[b].px, (float)buildings[b].pz)).sqrMagnitude;
                    if (dist2 < placeDist)
                    {
                        if (buildingsPlace.Contains(b)) break;
                        buildingsPlace.Add(b);
                        break;
                    }
                }
                // Out of range but still placed: destroy it and stop scanning. At most one
                // building is removed per frame, and later buildings are not collected that frame.
                if (!buildingsPlace.Contains(b) && placedBuildings.ContainsKey(b))
                {
                    DestroyOne(b);
                    break;
                }
            }
            // At most one missing building is placed per frame, in the order collected above.
            for (int b = 0; b < buildingsPlace.Count; b++)
            {
                if (!placedBuildings.ContainsKey(buildingsPlace[b]))
                {
                    PlaceOne(buildingsPlace[b]);
                    break;
                }
            }
            ready = true;
        }
        tempTime = (Time.realtimeSinceStartup - tempTime) * 1000f;
    }
    public void PlaceOne(int pi)
    {
        // Stored coordinates are origin-relative, so the current world2.coord offset is added back
        // when spawning.
        go = Instantiate(itemdatabase.d.buildings[buildings[pi].tipus], new Vector3((float)(road.world2.coord.x+buildings[pi].px), (float)(road.world2.coord.y+buildings[pi].py), (float)(road.world2.coord.z+buildings[pi].pz)), Quaternion.Euler(0, buildings[pi].ry, 0), parent);
        go.GetComponent<terrainHeightAlignToBuildingScript>().FStart(false);
        go.GetComponent<buildingscript>().FStart(0);
        // Keyed by the index into buildings; Update checks ContainsKey first, since Add throws on
        // a duplicate key.
        placedBuildings.Add(pi, go);
    }
    public void DestroyOne(int pi)
    {
        Destroy(placedBuildings[pi]);
        placedBuildings.Remove(pi);
    }
}
