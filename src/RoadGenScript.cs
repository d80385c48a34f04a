/*
 * Builds a long road as a chain of fixed-length segments and streams their game objects in and out
 * around important objects. FStart seeds the noise, sizes the arrays and precomputes the first
 * segments. CalcOneRoad then extends the chain one segment at a time, steering each bone toward a
 * smoothed terrain height and toward a sideways curve made of summed Perlin noise (OneValue and
 * OneCoord). Update keeps computing segments in batches, rebuilds the wanted segment indices when
 * an important object has moved far enough, and places or destroys at most one segment object per
 * frame for each. PlaceOneRoad instantiates a computed segment, links its rope to placed
 * neighbours and attaches waiting building ropes through CheckCableConnections.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;


public class roadGenScript : MonoBehaviour
{
    /// <summary>
    /// Scratch values for CheckCableConnections: the best distance so far, the candidate distance,
    /// the per-target distance, the chosen index into EzekenVanUt and the chosen rope target index.
    /// </summary>
    float closestconnect = 0;
    float closestconnect2 = 0;
    float closestconnect3 = 0;
    int closestConnectIndex = 0;
    int closestConnectIndex2 = 0;

    /// <summary>
    /// For each waiting building rope, searches the placed road segments (EzekenVanUt) for the
    /// nearest rope target and connects to it. A road is compared first by its target 0; only if
    /// that beats the best so far does it scan its other targets.
    /// </summary>
    public void CheckCableConnections()
    {
        for (int j = 0; j < buildingsNeedingConnect.Count; j++)
        {
            if (buildingsNeedingConnect[j] == null)
            {
                // Null entries are dropped, and j is stepped back so the element that shifts into
                // slot j is not skipped.
                buildingsNeedingConnect.RemoveAt(j);
                j--;
                continue;
            }
            closestconnect = float.MaxValue;
            closestConnectIndex = -1;
            for (int i = 0; i < EzekenVanUt.Count; i++)
            {
                if (roadList[EzekenVanUt[i]].rope != null)
                {
                    closestconnect2 = (roadList[EzekenVanUt[i]].rope.ropeTargets[0].position - buildingsNeedingConnect[j].ropes[0].position).magnitude;
                    if (closestconnect2 < closestconnect)
                    {
                        // A road whose first target is closer than the best but 200 units or more
                        // away is neither chosen nor a reason to stop searching.
                        if (closestconnect2 < 200)
                        {
                            closestConnectIndex2 = 0;
                            // Target 0 is already measured, so the scan starts at 1 and keeps the
                            // smallest distance and its index.
                            for (int k = 1; k < roadList[EzekenVanUt[i]].rope.ropeTargets.Count; k++)
                            {
                                closestconnect3 = (roadList[EzekenVanUt[i]].rope.ropeTargets[k].position - buildingsNeedingConnect[j].ropes[0].position).magnitude;
                                if (closestconnect3 < closestconnect2)
                                {
                                    closestconnect2 = closestconnect3;
                                    closestConnectIndex2 = k;
                                }
                            }
                            closestconnect = closestconnect2;
                            closestConnectIndex = i;
                        }
                    }
                    else
                    {
                        // Stops the search for this building once a road's first target is more
                        // than 500 units beyond the best. For example, with a best of 120, a road
                        // at 650 ends the loop and later entries are not examined. While the best
                        // is still float.MaxValue this never triggers.
                        if (closestconnect2 - 500 > closestconnect)
                            break;
                    }
                }
            }
            // closestConnectIndex2 was written in this same pass whenever closestConnectIndex is
            // not -1, so the pair always belongs to one road.
            if (closestConnectIndex != -1)
            {
                buildingsNeedingConnect[j].gameObject.SetActive(true);
                buildingsNeedingConnect[j].Connect(roadList[EzekenVanUt[closestConnectIndex]].rope, closestConnectIndex2);
            }
        }
    }


    /// <summary>
    /// Building ropes waiting for a cable. Connecting does not remove an entry, so every later
    /// CheckCableConnections call measures it again.
    /// </summary>
    public List<ropeScript> buildingsNeedingConnect = new List<ropeScript>();
    public homesickscript homesick;
    public bool forceHomesick;
    float dist2 = 0;
    float dist = 0;
    /// <summary>
    /// Segment indices near any important object, rebuilt by Update on a refresh. It may hold
    /// duplicates when objects overlap.
    /// </summary>
    public List<int> EzekreKellUt = new List<int>();
    /// <summary>
    /// Segment indices whose objects are currently instantiated, in placement order.
    /// </summary>
    public List<int> EzekenVanUt = new List<int>();
    public int lastPlacedRoad = 0;
    public roadBuildingScript buildings;
    /// <summary>
    /// Length of road generated so far, grown by roadSegmentLength per CalcOneRoad and compared
    /// with the building and homesick nextDist values.
    /// </summary>
    public double currentGenDist = 0;

    public bool GenerateRoad;
    public int startStraight;
    public float straightModifier;
    public bool alignEdgeOfTheWorld = false;
    public bool aliignRoad = false;
    public bool alignBuildings = false;
    public float roadSeed = 0;
    public TerrainGenerator terrainGenerator;
    public float length;
    public float width;
    public float scale;
    public float defPointRange;
    public float defPointStep;
    public int addPoint;
    public int roadArrayLength;
    public float roadAboveTerrain;

    [Header("Road XMaxAngle, YMaxAngle")]
    public float XmaxAngle;
    public float YmaxAngle;

    [System.Serializable]
    public class noise
    {
        public float amplitude;   
        public float frequency;    
        public int octaves;        
        public float persistence;   
        public float lacunarity;  
        float a = 0;
        float f = 0;
        int i = 0;
        float v = 0;
        float m = 0;
        /// <summary>
        /// Sums octaves + 1 Perlin samples, multiplying amplitude by persistence and frequency by
        /// lacunarity each step. With amplitude 2 and persistence 0.5 over three samples, the
        /// weights are 2, 1 and 0.5.
        /// </summary>
        public float Get(float x, float l, float s, float seed)
        {
            v = 0f;
            a = amplitude;
            f = frequency;
            i = 1;
            while (i <= octaves + 1)
            {
                // Both Perlin coordinates are divided by l * s * f, so a larger f, length or scale
                // stretches the pattern along x. The second coordinate is shifted per octave so
                // octaves sample different rows.
                float iValue = Mathf.PerlinNoise(seed + x / (l * s * f), (seed + ((float)i / (float)octaves + 1f) + x) / (l * s * f)) * a;
                v += iValue;
                a *= persistence;
                f *= lacunarity;
                i++;
            }
            return v;
        }
    }
   
    public noise[] noises;
    public TerrainGenerationSettings settings;
    public Transform world;
    public visszarako world2;
    public Transform parent;
    public GameObject[] prefabs;
    public GameObject Test;
    float offset = 0;
    float currentValue = 0;
    public bool first = false;

    public Vector3 sstart, scurrent, sstep;

    int scount = 0;
    int scount2 = 0;
    System.Random rnd;

    public float roadSegmentLength;
    public float roadBoneLength;
    public int roadBoneNum;
    public int roadNum;
    public int genAtStart = 0;
    public int genInOneFrame;

    public float placeDist; //Terrain generation distance from player
    public int buildingBoneNum;
    /// <summary>
    /// Compared against a squared distance in Update, so 10000 means an important object must move
    /// 100 units to force a refresh.
    /// </summary>
    public static float controlDist = 10000; //importanobject distance from road, if this is more than this then road refresh

    public float doubleRoadSegmentLengthSqr = 0;
    public float placeDistSqr = 0;

    public roadclass[] roads;
    public bool started = false;

    /// <summary>
    /// Measures the object's distance along world.forward from the road origin held in
    /// world2.coord. The projection's magnitude is unsigned, so points behind the origin give
    /// positive distances too.
    /// </summary>
    public float OneValue(Vector3 objInWorld)
    {
        return OneValue(Vector3.Project(objInWorld - new Vector3((float)world2.coord.x, (float)world2.coord.y, (float)world2.coord.z), world.forward).magnitude);
    }

    /// <summary>
    /// Returns the summed noise at an along-road distance, shifted by offset. The offset makes the
    /// value at distance 0 exactly zero.
    /// </summary>
    public float OneValue(float pos)
    {
        if (!first)
        {
            first = true;
            offset = 0;
            // The recursive call does not re-enter this branch because first is already true, and
            // offset is 0 during it. Setting first back to false recomputes the offset on the next
            // call.
            offset = -OneValue(0);
            Debug.Log("CLOG RoadGen OneValue() first, offset: " + offset.ToString());
        }

        currentValue = 0;
        for (int i = 0; i < noises.Length; i++)
            currentValue += noises[i].Get(pos, length, scale, roadSeed);

        return currentValue + offset;
    }

    /// <summary>
    /// Point on the ideal curve level with the object along the road axis: the axis projection plus
    /// the noise value times width along world.right.
    /// </summary>
    public Vector3 OneCoord(Vector3 objInWorld)
    {
        return world.position 
            + Vector3.Project(objInWorld - new Vector3((float)world2.coord.x, (float)world2.coord.y, (float)world2.coord.z), world.forward) 
            + (world.right * OneValue(objInWorld) * width);
    }

    public Vector3 OneCoord(float _dist)
    {
        return world.position
            + (world.forward * _dist)
            + (world.right * OneValue(_dist) * width);
    }

    /// <summary>
    /// Unregisters from both lists so they keep no destroyed generators.
    /// </summary>
    private void OnDestroy()
    {
        if (terrainGenerator.roads.Contains(this))
            terrainGenerator.roads.Remove(this);
        if (temporary.RoadGens.Contains(this))
            temporary.RoadGens.Remove(this);
    }

    /// <summary>
    /// Must be called before Update does any work. It registers the generator, snaps the origin to
    /// the terrain and precomputes the starting segments.
    /// </summary>
    public void FStart()
    {
        started = true;
        Debug.Log("CLOG Road FStart()");
        temporary.RoadGens.Add(this);
        // On a new game the origin is placed on the terrain and copied into world2.coord. When
        // loading, both positions keep their existing values.
        if (!mainscript.M.load)
        {
            world.position = new Vector3(world.position.x, 
                TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(world.position.x, world.position.z), alignEdgeOfTheWorld, aliignRoad, alignBuildings), 
                world.position.z);

            world2.coord.x = world.position.x;
            world2.coord.y = world.position.y;
            world2.coord.z = world.position.z;
        }


        terrainGenerator.roads.Add(this);
        rnd = new System.Random(settings.seed);
        // rnd.Next(-100000, 100000) gives -100000 to 99999, so roadSeed lies in [-1, 0.99999], and
        // the same settings.seed always gives the same road.
        roadSeed = rnd.Next(-100000, 100000) * 0.00001f;

        if (buildings != null)
            buildings.FStart();
        placeDist = mainscript.M.DDS.RoadGenDist;
        // Twice the squared segment length; a 50-unit segment gives 5000.
        doubleRoadSegmentLengthSqr = roadSegmentLength * roadSegmentLength * 2;
        placeDistSqr = placeDist * placeDist;

        // Integer truncation: length 10025 with 50-unit segments gives 200 segments, and the
        // remainder is not generated.
        roadNum = (int)(length / roadSegmentLength);
        roads = new roadclass[roadNum];
        roadList = new roadscript[roadNum];


        // When loading, the segments up to the saved last placed index are recomputed too, so
        // placement can resume where it was without gaps.
        int k = genAtStart;
        if (mainscript.M.load)
        {
            Debug.Log("CLOG lastPlacedRoadIndex: " + savedatascript.d.data.lastPlacedRoadIndex);
            k += savedatascript.d.data.lastPlacedRoadIndex;
        }

        for (int i = 0; i < k; i++)
            CalcOneRoad();
        mainCablePoints = new Vector3[10];
    }



    /// <summary>
    /// Per-frame streaming. tempTime and tempTime2 record the whole frame's and the generation
    /// step's cost in milliseconds.
    /// </summary>
    void Update()
    {
        if (!started)
            return;
        tempTime = Time.realtimeSinceStartup;

        tempTime2 = Time.realtimeSinceStartup;
        if (GenerateRoad)
        {
            // lastGenTime is tested before it is incremented, so a batch of genInOneFrame segments
            // is computed once every 11 frames.
            if (lastGenTime > 10)
            {
                lastGenTime = 0;
                if (calcNum < roadNum)
                {
                    for (int i = 0; i < genInOneFrame; i++)
                        CalcOneRoad();
                }
            }
            lastGenTime++;
            tempTime2 = (Time.realtimeSinceStartup - tempTime2) * 1000;
            foreach (ImportantObj importantObj in settings.importantObjs)
            {
                // A refresh starts when any object has moved at least sqrt(controlDist) since its
                // last refresh, or when a flag is already set. forceRefresh is set here and not
                // cleared in this class.
                if ((importantObj.noSnapPos - importantObj.lastRoadPos).sqrMagnitude >= controlDist || kellvaltoztatni || forceRefresh)
                {
                    forceRefresh = true;
                    kellvaltoztatni = true;
                    EzekreKellUt.Clear();
                    break;
                }
            }
            if (kellvaltoztatni)
            {
                lepakolni = 0;
                torolni = 0;
                kellvaltoztatni = false;
                // Both cursors were reset above, so the place and destroy scans restart from the
                // start of the rebuilt lists.
                foreach (ImportantObj importantObj2 in settings.importantObjs)
                {
                    importantObj2.lastRoadPos = importantObj2.noSnapPos;

                    List<int> near = TerrainGenerator.TG.GetNearRoads(importantObj2.noSnapPos, placeDistSqr, terrainGenerator.roads.IndexOf(this));
                    for (int k = 0; k < near.Count; k++)
                        EzekreKellUt.Add(near[k]);
                }
            }
            // Places at most one segment per frame. The break skips the increment, so the cursor
            // stays on the placed index, and the next frame passes it because it is now in
            // EzekenVanUt.
            for (; lepakolni < EzekreKellUt.Count; lepakolni++)
            {
                if (!EzekenVanUt.Contains(EzekreKellUt[lepakolni]))
                {
                    PlaceOneRoad(EzekreKellUt[lepakolni]);
                    EzekenVanUt.Add(EzekreKellUt[lepakolni]);
                    break;
                }
            }
            // Destroys at most one unwanted segment per frame. After RemoveAt the next element
            // shifts into the cursor's slot, and the missing increment means it is checked next
            // frame.
            for (; torolni < EzekenVanUt.Count; torolni++)
            {
                if (!EzekreKellUt.Contains(EzekenVanUt[torolni]))
                {
                    DestroyOneRoad(EzekenVanUt[torolni]);
                    EzekenVanUt.RemoveAt(torolni);
                    break;
                }
            }
        }
        else
        {
            tempTime2 = (Time.realtimeSinceStartup - tempTime2) * 1000;
            // Setting the flag makes the wanted list rebuild when generation resumes, while placed
            // segments are torn down one per frame from the oldest.
            kellvaltoztatni = true;
            if (EzekenVanUt.Count > 0)
            {
                DestroyOneRoad(EzekenVanUt[0]);
                EzekenVanUt.RemoveAt(0);
            }
        }


        tempTime = (Time.realtimeSinceStartup - tempTime) * 1000;
    }


    /// <summary>
    /// Instantiates precomputed segment pi at the road origin plus its stored offset. pi must
    /// already have been computed by CalcOneRoad.
    /// </summary>
    public void PlaceOneRoad(int pi)
    {
        tempCoord.x = world2.coord.x + roads[pi].posX;
        tempCoord.y = world2.coord.y + roads[pi].posY;
        tempCoord.z = world2.coord.z + roads[pi].posZ;
        tempVector3 = new Vector3((float)tempCoord.x, (float)tempCoord.y, (float)tempCoord.z);

        // The biome index at the segment start selects the prefab, so prefabs needs an entry for
        // every biome the terrain can report.
        currentRoad = Instantiate(prefabs[terrainGenerator.GetBiome(tempVector3, false)], tempVector3, Quaternion.Euler(0, 0, 0), parent).GetComponent<roadscript>();
        roadList[pi] = currentRoad;
        currentRoad.doublePos = tempCoord;

        // Replays the stored per-bone angles in world space: pitch about the parent's right axis,
        // yaw about world up, then roll about the parent's up axis.
        for (int i = 0; i < currentRoad.bones.Length; i++)
        {
            currentRoad.bones[i].Rotate(currentRoad.bones[i].transform.parent.right, roads[pi].rots[i].x, Space.World);
            currentRoad.bones[i].Rotate(Vector3.up, roads[pi].rots[i].y, Space.World);
            currentRoad.bones[i].Rotate(currentRoad.bones[i].transform.parent.up, roads[pi].rots[i].z, Space.World);
        }

        currentRoad.BakeCollider();

        roadList[pi].koz.FStart();
        placedRoadCount++;
        roadList[pi].RandomPoleRot(pi);

        // Ropes are always linked from the lower index to the higher, whichever neighbour was
        // placed first.
        if (pi - 1 >= 0)
        {
            if (roadList[pi - 1] != null)
            {
                roadList[pi - 1].rope.Connect(roadList[pi].rope);
            }
        }

        if (pi + 1 < roadList.Length)
        {
            if (roadList[pi + 1] != null)
            {
                roadList[pi].rope.Connect(roadList[pi + 1].rope);
            }
        }

        lastPlacedRoad = pi;

        // Update adds pi to EzekenVanUt only after this returns, so the segment just placed is not
        // yet a cable candidate in this call.
        CheckCableConnections();
    }

    /// <summary>
    /// The roadList slot keeps its reference to the destroyed object; the caller is the one that
    /// removes pi from EzekenVanUt.
    /// </summary>
    public void DestroyOneRoad(int pi)
    {
        Destroy(roadList[pi].gameObject);
        placedRoadCount--;
    }

    public roadscript[] roadList;
    public int placedRoadCount = 0;

    public temporaryTurnOffGeneration temporary;
    public float tempTime = 0;
    public float tempTime2 = 0;
    private bool kellvaltoztatni = false;
    private int lepakolni = 0;
    private int torolni = 0;
    public bool forceRefresh = false;

    private int lastGenTime = 0;


    //cables
    public Vector3[] mainCablePoints;

    public float sagAmplitude = 1f;    // The amplitude of the Perlin noise sag effect
    public float swayMultiplier = 1f;  // Multiplie the Sway movement speed
    public float swayXMultiplier = 1f; // Multiplie the Sway movement speed in x axis
    public float swayYMultiplier = 0.5f;// Multiplie the Sway movement speed in y axis
    public float swayFrequency = 1f;   // The frequency of the Movement (Multiplie both axis speed)

    private float cableValue = 0;
    private float tempCableTime = 0;

    private roadscript currentRoad;
    private doublecoord tempCoord;
    private Vector3 tempVector3;

    public int calcNum = 0;
    public Vector3 lastPos;
    public Vector3 tempPos;
    public doublecoord doublePos;
    public Vector3 lastRot;
    public Vector3 svector;
    public Vector3 svectorhalf;
    public Vector3 sumRot;
    public float height;

    public Vector3 V;

    private StreamWriter txt;

    /// <summary>
    /// Computes the next segment's start offset and per-bone rotations and coordinates, then
    /// advances calcNum. It returns false once every segment is computed. sumRot and doublePos
    /// carry the heading and position from one call to the next.
    /// </summary>
    public bool CalcOneRoad()
    {
        if (calcNum >= roads.Length)
            return false;

        roads[calcNum] = new roadclass();

        roads[calcNum].posX = doublePos.x;
        roads[calcNum].posY = doublePos.y;
        roads[calcNum].posZ = doublePos.z;
        roads[calcNum].rots = new roadbonerot[roadBoneNum];
        roads[calcNum].coords = new coord[roadBoneNum];

        // Bone 0 carries the whole heading inherited from earlier segments; later entries store
        // only their own increment.
        roads[calcNum].rots[0] = new roadbonerot(sumRot.x, sumRot.y, sumRot.z);

        lastPos = Quaternion.Euler(sumRot.x, sumRot.y, sumRot.z) * (world.forward * roadBoneLength);
        doublePos.x += lastPos.x;
        doublePos.y += lastPos.y;
        doublePos.z += lastPos.z;

        roads[calcNum].coords[0].x = lastPos.x;
        // Coordinates are stored relative to the segment start and lowered by roadAboveTerrain.
        roads[calcNum].coords[0].y = lastPos.y - roadAboveTerrain;
        roads[calcNum].coords[0].z = lastPos.z;



        for (int i = 1; i < roadBoneNum; i++)
        {
            lastRot = Vector3.zero;
            // World position one bone ahead of the current end in the current heading. The
            // steering below compares this point with the terrain and with the ideal curve.
            svector = new Vector3((float)(world2.coord.x + roads[calcNum].posX + lastPos.x), (float)(world2.coord.y + roads[calcNum].posY + lastPos.y), (float)(world2.coord.z + roads[calcNum].posZ + lastPos.z)) + Quaternion.Euler(sumRot.x, sumRot.y, sumRot.z) * (world.forward * roadBoneLength);

            // Five terrain samples, at 0, +V, +2V, -V and -2V, are folded in by repeated halving.
            // The final weights are 1/16, 1/16, 1/8, 1/4 and 1/2, so the -2V sample counts most.
            // Each sample adds roadAboveTerrain, so the weights sum to one offset.
            height = roadAboveTerrain + TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(svector.x, svector.z), alignEdgeOfTheWorld, aliignRoad, alignBuildings, true, false);
            Vector3 V = Quaternion.Euler(sumRot.x, sumRot.y, sumRot.z) * (world.forward * roadBoneLength);
            height = (height + roadAboveTerrain + TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(svector.x + V.x, svector.z + V.z), alignEdgeOfTheWorld, aliignRoad, alignBuildings, true, true)) * 0.5f;
            height = (height + roadAboveTerrain + TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(svector.x + V.x + V.x, svector.z + V.z + V.z), alignEdgeOfTheWorld, aliignRoad, alignBuildings, true, true)) * 0.5f;
            height = (height + roadAboveTerrain + TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(svector.x - V.x, svector.z - V.z), alignEdgeOfTheWorld, aliignRoad, alignBuildings, true, true)) * 0.5f;
            height = (height + roadAboveTerrain + TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(svector.x - V.x - V.x, svector.z - V.z - V.z), alignEdgeOfTheWorld, aliignRoad, alignBuildings, false, true)) * 0.5f;

            // The pitch step is driven by how far the look-ahead point sits above or below the
            // smoothed target height, limited through XmaxAngle.
            lastRot.x = mainscript.TurnAngle((float)(svector.y - (mainscript.M.mainWorld.coord.y + height)), roadBoneLength, XmaxAngle);
            // The yaw step is driven by the signed sideways distance from the look-ahead point to
            // the noise curve, measured along world.right.
            lastRot.y = mainscript.TurnAngle(Vector3.Dot(OneCoord(svector) - svector, world.right), roadBoneLength, YmaxAngle);
            // The first startStraight segments scale the yaw, so a modifier below 1 keeps the
            // road's start straighter.
            if (calcNum < startStraight)
                lastRot.y *= straightModifier;    
            lastRot.z = 0f;

            roads[calcNum].rots[i] = new roadbonerot(lastRot.x, lastRot.y, lastRot.z);
            sumRot += lastRot;
            // Each axis of the accumulated heading is kept within [-90, 90] degrees, so the road
            // cannot turn back on itself.
            sumRot = new Vector3(Mathf.Clamp(sumRot.x, -90, 90), Mathf.Clamp(sumRot.y, -90, 90), Mathf.Clamp(sumRot.z, -90, 90));
            tempPos = Quaternion.Euler(sumRot.x, sumRot.y, sumRot.z) * (world.forward * roadBoneLength);
            lastPos += tempPos;
            doublePos.x += tempPos.x;
            doublePos.y += tempPos.y;
            doublePos.z += tempPos.z;

            roads[calcNum].coords[i].x = lastPos.x;
            roads[calcNum].coords[i].y = lastPos.y - roadAboveTerrain;
            roads[calcNum].coords[i].z = lastPos.z;
        }
        currentGenDist += roadSegmentLength;
        
        if (buildings != null)
        {
            // A home is generated only while the road is still short of the next regular building
            // distance, and only when homesick mode is 2 or forced. It is placed at this segment's
            // start and faces its final yaw.
            if (!(currentGenDist > buildings.nextDist))
            {
                if (mainscript.M.GSettings.homesickMode == 2 || forceHomesick)
                {
                    if (homesick != null)
                    {
                        if (currentGenDist > homesick.nextDist)
                        {
                            homesick.GenerateHome(roads[calcNum].posX, roads[calcNum].posY, roads[calcNum].posZ, sumRot.y);
                        }
                    }
                }
            }
        }
        calcNum++;
        return true;
    }
}
