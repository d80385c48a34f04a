/*
 * Sets up the procedural world at game start and keeps its draw distances in step with the display
 * settings on mainscript.M.DDS. FStart runs the whole sequence. It first applies camera and
 * generator distances, then terrain material scales and the TerrainGenerator and road generators.
 * Next it lifts the scene's start objects and the player's spawn point onto the generated ground
 * and starts the object generators. It then picks holiday, random and start-car objects and
 * finally sets started. Awake stores a static reference so other code can reach the instance, and
 * UpdGenDists and UpdDistTerrains can be called again later to reapply changed settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TerrainGenerationSettings : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is available before any Start runs; the last instance to wake wins.
    /// </summary>
    public static TerrainGenerationSettings staticReference;
    public bool GenerateTerrain, GenerateDistantTerrain, GenerateDistantTerrain2;
    public bool parenting;
    public bool randomSeed;

    public float edgeOfWorld, edgeOfWorldGradient,   edgeOfWorldWarpDist, edgeOfWorldWarpOffset, edgeOfWorldGenerationDist;

    public Material MaterialTerrain;
    public Material MaterialDistantTerrain;
    public Material MaterialDistant2Terrain;
    /// <summary>
    /// The szorzo values are computed in FStart2 and UpdDistTerrains and written into the matching
    /// material's _MainScale; the def sizes are the divisors for the two distant scales.
    /// </summary>
    public float defTerrainSize, szorzo, defDistantTerrainSize, szorzo1, defDistantTerrain2Size, szorzo2;
    public Transform world;
    public visszarako world2;
    public Transform terrainParent;

    /// <summary>
    /// Positions used for nearest-distance checks; entries whose T has been destroyed are pruned
    /// lazily by CheckImportantObjsNull.
    /// </summary>
    public List<ImportantObj> importantObjs;

    /// <summary>
    /// Removes entries whose transform is gone; stepping i back after RemoveAt rechecks the same
    /// index, so consecutive nulls such as [a, null, null, b] are all removed instead of every
    /// second one being skipped.
    /// </summary>
    public void CheckImportantObjsNull()
    {
        for(int i = 0; i < importantObjs.Count; i++)
        {
            if(importantObjs[i].T == null)
            {
                importantObjs.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Prunes dead entries first so no destroyed transform is dereferenced, then returns the plain
    /// (not squared) distance to the nearest entry, or float.MaxValue when the list ends up empty.
    /// </summary>
    public float CheckImportatntObjsClosest(Vector3 _pos)
    {
        CheckImportantObjsNull();

        float closest = float.MaxValue;

        for(int i = 0; i < importantObjs.Count; i++)
        {
            float t = (importantObjs[i].T.position - _pos).magnitude;
            if(t < closest)
                closest = t;
        }

        return closest;
    }

    public int seed;

    public Transform[] StartObjs;
    public Transform[] StartObjsFix;
    public GameObject[] EnableAfterStart;
    [SerializeField]
    public Transform[] StartObjsDonTMoveOnLoad;
    [Serializable]
    public class randomStart
    {
        public GameObject[] objs;
    }
    public randomStart[] randomStarts;

    [Serializable]
    public class dateItems
    {
        public mainscript.holiday date;
        public GameObject[] objs;
    }
    [SerializeField]
    public dateItems[] StartDateItems;


    public GameObject     StartCar01;
public GameObject     StartCar02;
    public GameObject     StartCar02k;
    public GameObject     StartCar03;
    public GameObject     StartCar03k;
    public GameObject     StartCar04;
    public GameObject     StartCar05;
    public GameObject     StartCar06;
    public GameObject     StartCar06p;
    public GameObject     StartCar08;
    public GameObject     StartCar08c;
    public GameObject     StartCar09;
    public GameObject     StartCar09S;
    public GameObject     StartCar09P;
    public GameObject     StartCar10;
    public GameObject     StartCar10k;
    public TerrainSetting Terrain;
    public TerrainSetting DistantTerrain;
    public TerrainSetting DistantTerrain2;
    public homesickscript HomeSick;
    public ObjectGenerationScript mountainGeneration;
    public ObjectGenerationScript objGeneration;
    public ObjectGenerationScript desertTowerGeneration;
    public ObjectGenerationScript desertBuildingGeneration;
    public roadBuildingScript roadBuildingGeneration;


    public TerrainGenerator terranGenerator;

    public List<roadGenScript> roadGens;

    /// <summary>
    /// Vertical offset from the first start object to the terrain under it, reused for the other
    /// moved objects and the player's spawn height.
    /// </summary>
    private float sp;

    /// <summary>
    /// Set only as the last step of FStart, so code polling it sees a fully prepared world.
    /// </summary>
    public bool started;

    void Awake()
    {
        staticReference = this;
    }

    /// <summary>
    /// Not a Unity message, so it runs only when called from elsewhere. Distances are applied
    /// before FStart2 starts the terrain generator, because the height queries below read the
    /// generated terrain.
    /// </summary>
    public void FStart()
    {

        Debug.Log("CLOG Terrain Generation Settings Start()");

        UpdGenDists();

    
        FStart2();

        for(int i = 0; i < StartObjs.Length; i++)
        {
            // Only the first object is measured: sp is the gap between it and the ground, so every
            // StartObjs entry moves by the same amount and keeps its position relative to the
            // others. With an empty array sp keeps its previous value (initially 0).
            if(i==0)
              sp = (float)(mainscript.M.mainWorld.coord.y+ TerrainGenerator.TG.GetTerrainHeightWorld(
                    new Vector2(StartObjs[i].position.x, StartObjs[i].position.z), true, true, true)
                    - StartObjs[i].position.y);

            StartObjs[i].position += Vector3.up * sp;
            if(StartObjs[i].GetComponent<childmoverscript>() != null)
            {
                // Objects with a childmoverscript also get the same shift passed on, so whatever
                // it manages follows the parent.
                StartObjs[i].GetComponent<childmoverscript>().Move(Vector3.up * sp);
            }
            // Terrain alignment and hole refresh run only in a fresh single-player game; a load or
            // multiplayer session skips them.
            if(!mainscript.M.load&& !mainscript.M.multi)
            {
                if(StartObjs[i].GetComponent<terrainHeightAlignToBuildingScript>() != null)
                {
                    StartObjs[i].GetComponent<terrainHeightAlignToBuildingScript>().FStart(false);
                }
                digholescript2[] digholes = StartObjs[i].GetComponentsInChildren<digholescript2>();
                foreach(digholescript2 didxd in digholes)
                {
                    didxd.Refresh();
                }
            }
        }
        // The spawn point is the player's current position raised by the same sp as the start
        // objects, so the player lands next to them.
        mainscript.M.playerSpawnStartPos = new doublecoord();
        mainscript.M.playerSpawnStartPos.x
            = mainscript.M.player.transform.position.x;
        mainscript.M.playerSpawnStartPos.y
            =mainscript.M.player.transform.position.y+ sp;
        mainscript.M.playerSpawnStartPos.z
            = mainscript.M.player.transform.position.z;

        // These objects are shifted only in a new game; a loaded game leaves them where they are.
        if(!mainscript.M.load)
        {
            for(int i = 0; i < StartObjsDonTMoveOnLoad.Length; i++)
            {
                StartObjsDonTMoveOnLoad[i].position += Vector3.up * sp;
                if(StartObjsDonTMoveOnLoad[i].GetComponent<childmoverscript>() != null)
                {
                    StartObjsDonTMoveOnLoad[i].GetComponent<childmoverscript>().Move(Vector3.up * sp);
                }
                if(StartObjsDonTMoveOnLoad[i].GetComponent<terrainHeightAlignToBuildingScript>() != null)
                {
                    StartObjsDonTMoveOnLoad[i].GetComponent<terrainHeightAlignToBuildingScript>().FStart(false);
                }
            }
        }

        // Unlike StartObjs, each of these is measured and snapped on its own so its base sits
        // exactly on the terrain at its own x/z. sp is recomputed per object first so the child
        // mover gets that object's own offset.
        for(int i = 0; i < StartObjsFix.Length; i++)
        {
             sp = (float)(mainscript.M.mainWorld.coord.y+ TerrainGenerator.TG.GetTerrainHeightWorld(
                    new Vector2(StartObjsFix[i].position.x, StartObjsFix[i].position.z), true, true, true)
                    - StartObjsFix[i].position.y);

            StartObjsFix[i].position = new Vector3(
                StartObjsFix[i].position.x,
                (float)(mainscript.M.mainWorld.coord.y+
                TerrainGenerator.TG.GetTerrainHeightWorld(
                    new Vector2(StartObjsFix[i].position.x, StartObjsFix[i].position.z), true, true, true)),
                StartObjsFix[i].position.z
                );


            if(StartObjsFix[i].GetComponent<childmoverscript>() != null)
            {
                StartObjsFix[i].GetComponent<childmoverscript>().Move(Vector3.up * sp);
            }
            if(!mainscript.M.load&& !mainscript.M.multi)
            {
                if(StartObjsFix[i].GetComponent<terrainHeightAlignToBuildingScript>() != null)
                {
                    StartObjsFix[i].GetComponent<terrainHeightAlignToBuildingScript>().FStart(false);
                }
                digholescript2[] digholes = StartObjsFix[i].GetComponentsInChildren<digholescript2>();
                foreach(digholescript2 didxd in digholes)
                {
                    didxd.Refresh();
                }
            }
        }

        // Object generators start only after the ground and start objects are in place, and each
        // is skipped if not assigned.
        if(mountainGeneration != null)
            mountainGeneration.FStart();
        if(objGeneration != null)
            objGeneration.FStart();

        if(desertTowerGeneration != null)
            desertTowerGeneration.FStart();

        if(desertBuildingGeneration != null)
            desertBuildingGeneration.FStart();

        // Seeds each entry's last road position with a fixed point at controlDist * 2 on every
        // axis.
        foreach(ImportantObj item in importantObjs) {
            item.lastRoadPos = roadGenScript.controlDist * Vector3.one * 2;
        }

        // Holiday, random and extra start objects are chosen only for a fresh single-player game;
        // otherwise their scene state is left untouched.
        if(!mainscript.M.load && !mainscript.M.multi)
        {
            bool date;
            for(int i = 0; i < StartDateItems.Length; i++)
            {
                 // Each group's objects are switched on or off together, depending on whether its
                 // holiday is current.
                 date = mainscript.CheckHoliday(StartDateItems[i].date);

                for(int j = 0; j < StartDateItems[i].objs.Length; j++)
                {
                    StartDateItems[i].objs[j].SetActive(date);
                }
            }

            for(int i = 0; i < randomStarts.Length; i++)
            {
                // Int Random.Range excludes the upper bound, so exactly one object per group, at
                // an index from 0 to Length - 1, is activated.
                randomStarts[i].objs[UnityEngine.Random.Range(0, randomStarts[i].objs.Length)].SetActive(true);
            }

            for(int i = 0; i < EnableAfterStart.Length; i++)
            {
                EnableAfterStart[i].SetActive(true);
            }
        }

        if(mainscript.M.multi || mainscript.M.load)
        {
            // In multiplayer, none of the start cars are kept; a loaded game brings its car back from the save.
            Destroy(StartCar01);
            Destroy(StartCar02);
            Destroy(StartCar02k);
            Destroy(StartCar03);
            Destroy(StartCar03k);
            Destroy(StartCar04);
            Destroy(StartCar05);
            Destroy(StartCar06);
            Destroy(StartCar06p);
            Destroy(StartCar08);
            Destroy(StartCar08c);
            Destroy(StartCar09);
            Destroy(StartCar09S);
            Destroy(StartCar09P);
            Destroy(StartCar10);
            Destroy(StartCar10k);
        }
        else
        {
            // In a fresh single-player game the selected car's object is activated and every other
            // start car is destroyed.
            switch(mainscript.M.currentCar)
            {
                case itemdatabase.CarType.car01:
                DestroyOthers(StartCar01);
                 break;
                case itemdatabase.CarType.car02:
                DestroyOthers(StartCar02);
                break;
                case itemdatabase.CarType.car02k:
                DestroyOthers(StartCar02k);
                break;
                case itemdatabase.CarType.car03:
                DestroyOthers(StartCar03);
                 break;
                case itemdatabase.CarType.car03k:
                DestroyOthers(StartCar03k);
                break;
                case itemdatabase.CarType.car04:
                  DestroyOthers(StartCar04);
                break;
                case itemdatabase.CarType.car05:
                DestroyOthers(StartCar05);
                break;
                case itemdatabase.CarType.car06:
                DestroyOthers(StartCar06);
                break;
                case itemdatabase.CarType.car06p:
                DestroyOthers(StartCar06p);
                break;
                case itemdatabase.CarType.car08:
                DestroyOthers(StartCar08);
                break;
                case itemdatabase.CarType.car08c:
                DestroyOthers(StartCar08c);
                break;
                case itemdatabase.CarType.car09:
                // car09 picks one of two variants with equal odds.
                if(UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    DestroyOthers(StartCar09);
                else
                    DestroyOthers(StartCar09S);
                break; 
                case itemdatabase.CarType.car09P:
                DestroyOthers(StartCar09P);
                break;
                case itemdatabase.CarType.car10:
                DestroyOthers(StartCar10);
                break;
                case itemdatabase.CarType.car10k:
                DestroyOthers(StartCar10k);
                break;
             // Unlisted car types fall back to StartCar01.
             default:
                 DestroyOthers(StartCar01);
                break;
            }
        }

        if(HomeSick != null)
            HomeSick.FStart();

        started = true;

        Debug.Log("CLOG Settings Started True");
    }
    
    /// <summary>
    /// Walks every start-car field so exactly the selected one survives. Passing an object that is
    /// none of these fields destroys them all.
    /// </summary>
    public void DestroyOthers(GameObject selectedCar)
    {
        CheckCar(selectedCar, StartCar01);
        CheckCar(selectedCar, StartCar02);
        CheckCar(selectedCar, StartCar02k);
        CheckCar(selectedCar, StartCar03);
        CheckCar(selectedCar, StartCar03k);
        CheckCar(selectedCar, StartCar04);
        CheckCar(selectedCar, StartCar05);
        CheckCar(selectedCar, StartCar06);
        CheckCar(selectedCar, StartCar06p);
        CheckCar(selectedCar, StartCar08);
        CheckCar(selectedCar, StartCar08c);
        CheckCar(selectedCar, StartCar09);
        CheckCar(selectedCar, StartCar09S);
        CheckCar(selectedCar, StartCar09P);
        CheckCar(selectedCar, StartCar10);
        CheckCar(selectedCar, StartCar10k);
    }

    /// <summary>
    /// Activates the kept car rather than only sparing it, so it can sit inactive in the scene
    /// until chosen.
    /// </summary>
    public void CheckCar(GameObject selectedCar, GameObject other)
    {
        if(selectedCar == other)
            other.SetActive(true);
        else
            Destroy(other);
    }

    void FStart2()
    {

        // With randomSeed off, the seed value assigned in the inspector is kept.
        if(randomSeed)
            seed = mainscript.M.seed;

        // The near terrain is always shaded at a scale of 1; only the two distant layers are
        // rescaled.
        szorzo = 1;
        MaterialTerrain.SetFloat("_MainScale", szorzo);
        // Re-runs Upd with the terrain's current resolution and tile size, which also rebuilds its
        // precomputed tile coordinates.
        Terrain.Upd(Terrain.resolution, Terrain.tileSize, mainscript.M.DDS.TerrainGenDist, mainscript.M.DDS.TerrainRemoveDist);


        // Distant layers are sized before terranGenerator.FStart so the generator starts with the
        // updated settings.
        UpdDistTerrains();

        terranGenerator.FStart();

        foreach(roadGenScript item in roadGens)
        {
            item.FStart();
        }

    }

    public void UpdDistTerrains()
    {
        // Scale equals drawDistance * 4 / 9 divided by the default size; for example, drawDistance
        // 900 with defDistantTerrainSize 100 gives 900 / 9 * 4 / 100 = 4.
        szorzo1 = mainscript.M.DDS.drawDistance / 3f / 3f*4 / defDistantTerrainSize;
        MaterialDistantTerrain.SetFloat("_MainScale", szorzo1);
        MaterialDistantTerrain.SetFloat("_Amount", mainscript.M.DDS.DistantTerrainShader1Amount);
        szorzo2 = mainscript.M.DDS.Cam2FarPlane / 3f/3f * 4 / defDistantTerrain2Size;
        MaterialDistant2Terrain.SetFloat("_MainScale", szorzo2);
        MaterialDistant2Terrain.SetFloat("_Amount", mainscript.M.DDS.DistantTerrainShader2Amount);

        // Scales the currently stored resolution and tile size by the factor and truncates them to
        // ints, so factor 4 turns resolution 16 and tile 50 into 64 and 200.
        DistantTerrain.Upd((int)((float)DistantTerrain.resolution * szorzo1), (int)((float)DistantTerrain.tileSize * szorzo1),
         mainscript.M.DDS.DistantTerrainGenDist, mainscript.M.DDS.DistantTerrainRemoveDist);


        DistantTerrain2.Upd((int)((float)DistantTerrain2.resolution*szorzo2), (int)((float)DistantTerrain2.tileSize * szorzo2),
        mainscript.M.DDS.DistantTerrain2GenDist, mainscript.M.DDS.DistantTerrain2RemoveDist);
    }

    /// <summary>
    /// Reapplies every distance from DDS without changing the terrain resolution or tile size. It
    /// covers camera clip planes, terrain rings, distant-material fade range, object and building
    /// generators, and road placement.
    /// </summary>
    public void UpdGenDists()
    {
        // The near camera ends at Cam1FarPlane and the far camera covers Cam2NearPlane to
        // Cam2FarPlane.
        mainscript.M.player.Cam.farClipPlane = mainscript.M.DDS.Cam1FarPlane;
        mainscript.M.player.farCamera.nearClipPlane = mainscript.M.DDS.Cam2NearPlane;
         mainscript.M.player.farCamera.farClipPlane = mainscript.M.DDS.Cam2FarPlane;

        Terrain.UpdJustDist(mainscript.M.DDS.TerrainGenDist, mainscript.M.DDS.TerrainRemoveDist);
        DistantTerrain.UpdJustDist(mainscript.M.DDS.DistantTerrainGenDist, mainscript.M.DDS.DistantTerrainRemoveDist);
        DistantTerrain2.UpdJustDist(mainscript.M.DDS.DistantTerrain2GenDist, mainscript.M.DDS.DistantTerrain2RemoveDist);

        MaterialDistantTerrain.SetFloat("_NearDist", mainscript.M.DDS.DistantTerrainShader1Near);
        MaterialDistantTerrain.SetFloat("_FarDist", mainscript.M.DDS.DistantTerrainShader1Far);

        MaterialDistant2Terrain.SetFloat("_NearDist", mainscript.M.DDS.DistantTerrainShader2Near);
        MaterialDistant2Terrain.SetFloat("_FarDist", mainscript.M.DDS.DistantTerrainShader2Far);




         // Each generator gets its new distances and then refreshes its local important-object
         // data.
         objGeneration.UpdPreComputed(mainscript.M.DDS.ObjGenDist, mainscript.M.DDS.ObjRemoveDist);
        objGeneration.UpdLocalImportantObjs(true);

         mountainGeneration.UpdPreComputed(mainscript.M.DDS.MountainGenDist, mainscript.M.DDS.MountainRemoveDist);
        mountainGeneration.UpdLocalImportantObjs(true);

        desertBuildingGeneration.UpdPreComputed(mainscript.M.DDS.BuildingGenDist, mainscript.M.DDS.BuildingRemoveDist);
        desertBuildingGeneration.UpdLocalImportantObjs(true);
        // Towers and road buildings use the same building distances as desert buildings.
        desertTowerGeneration.UpdPreComputed(mainscript.M.DDS.BuildingGenDist, mainscript.M.DDS.BuildingRemoveDist);
        desertTowerGeneration.UpdLocalImportantObjs(true);
        roadBuildingGeneration.placeDist = mainscript.M.DDS.BuildingGenDist;
        roadBuildingGeneration.removeDist = mainscript.M.DDS.BuildingRemoveDist;


        foreach(roadGenScript item in roadGens)
        {
            item.placeDist = mainscript.M.DDS.RoadGenDist;
        }
    }

}
