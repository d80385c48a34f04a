/*
 * Registers a placed building with the save system, restores its saved state and spawns its
 * contents once something important comes near. FStart builds a save key by taking the position
 * relative to mainWorld.coord and rounding it to buildingRounding. That key seeds an optional ramp
 * and selects which saved entry restores its numbered buttons, doors, tanks, valves and paintings.
 * FStart then writes the building back to memory and polls distance once a second. When CheckDist
 * finds an object within ItemSpawnDist, SpawnStuff prepares the spawners and SPAWN activates
 * items, paintings, flyers and random spawns. OnDestroy saves the state again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NAudio.Wave;

public class buildingscript : MonoBehaviour
{
    public ropeScript connectToPole;
    public developerBaconScript bacon;
    public falugenscript falu;
    public int tipus;
    public doublecoord pos;
    public bool itemsSpawned;
    public float dist;
    public float dist2;
    public List<tosaveitemscript> toStart;
    public bool startHouse;


    public bool manualStart;
    public float randomLight;
    public float randomLight2;
    public float minRandomSpawn;
    public float maxRandomSpawn;
    float randomSpawn;
    public bool started;

    Vector3 sv;
    doublecoord defPos;

    public float rampChance;
    public GameObject rampPrefab;
    public float rampMinRadius;
    public float rampMaxRadius;
    public float rampMinOffsety;
    public float rampMaxOffsety;
    public float rampOffsetRY;

    public int localSeed;
    System.Random seedRnd;
    float rampR;
    Vector3 rampV;
    float rampRY;

    #region lists
    public List<flashlightscript> buttons;
    public List<usablescript> doors;
    public List<tankcapscript> valves;
    public List<tankscript> tanks;
    public List<seatscript> seats;
    public List<paintingScript> paintings;
    #endregion

    public newRandomStuffSpawnScript[] newRandomStuff;
    public undergroundSpawnScript[] undergroundSpawn;

    public bool randomFlyerOnHalloween;
    public bool forceRandomFlyer;
    public float randomFlyerOffsetty;
    public float randomFlyerVertical;
    public float randomFlyerHorizontalMin;
    public float randomFlyerHorizontalMax;

    IEnumerator DoCheck()
    {
        // One WaitForSeconds is reused, and the loop ends once itemsSpawned is true, including
        // when it was restored from a save.
        WaitForSeconds wf = new WaitForSeconds(1);
        while (!itemsSpawned)
        {
            CheckDist();
            yield return wf;
        }
    }

    public void CheckDist()
    {
        dist = TerrainGenerationSettings.staticReference.CheckImportatntObjsClosest(transform.position);
        if (dist < mainscript.M.DDS.ItemSpawnDist)
        {
            itemsSpawned = true;
            SpawnStuff(0);
        }
    }
    private void Start()
    {
        // Buildings started here use tipus 2, the dictionary for buildings carrying a save-item
        // component.
        if (manualStart || GetComponent<tosaveitemscript>() != null)
        {
            FStart(2);
        }
        savedatascript.d.buildings.Add(this);
    }

    public void FStart(int _int)
    {
        // Pole cable connections are queued only for tipus 0 or a startHouse.
        if(_int == 0 || startHouse)
        {
            if(connectToPole != null)
            {
                TerrainGenerationSettings.staticReference.roadGens[0].buildingsNeedingConnect.Add(connectToPole);
                TerrainGenerationSettings.staticReference.roadGens[0].CheckCableConnections();
            }
        }

        tipus = _int;
        pos = new doublecoord();
        // Subtracting mainWorld.coord gives the position the save key is built from.
        pos.x = -mainscript.M.mainWorld.coord.x + transform.position.x;
        pos.y = -mainscript.M.mainWorld.coord.y + transform.position.y;
        pos.z = -mainscript.M.mainWorld.coord.z + transform.position.z;

        // defPos keeps the unrounded value, used only in the bacon debug text.
        defPos.x = pos.x;
        defPos.y = pos.y;
        defPos.z = pos.z;

        // Example with a rounding of 5: x 12.4 becomes Round(2.48)=2 and then 10, so small
        // placement jitter maps to the same key. System.Math.Round rounds exact halves to even.
        pos.x = System.Math.Round(pos.x / savedatascript.buildingRounding) * savedatascript.buildingRounding;
        pos.y = System.Math.Round(pos.y / savedatascript.buildingRounding) * savedatascript.buildingRounding;
        pos.z = System.Math.Round(pos.z / savedatascript.buildingRounding) * savedatascript.buildingRounding;

        // Seeding happens after rounding, so the same building always gets the same ramp.
        SeedAndCoordBasedObjs();

        if(bacon != null)
        {
            bacon.textCoord.text = "dx: " + defPos.x.ToString() + " ; px: " + pos.x.ToString() + "\ndy: " + defPos.y.ToString() + " ; py: " + pos.y.ToString() + "\ndz: " + defPos.z.ToString() + " ; pz: " + pos.z.ToString() + "\nls: " + localSeed.ToString();
            // Drops the last seven characters of the object name.
            bacon.textName.text = gameObject.name.Substring(0, gameObject.name.Length - 7) + "\n|\nˇ";
        }
        if(falu != null)
        {
            // The village script is seeded with the same formula as localSeed.
            falu.FStart(mainscript.M.seed+(int)pos.x + (int)pos.y + (int)pos.z);
        }

        #region init objects
        InitButtons();
        InitDoors();
        // Tank and valve ids are their list indexes; these indexes are also used for save entries
        // and multiplayer messages.
        if (tanks != null)
        {
            for (int a = 0; a < tanks.Count; a++)
            {
                tanks[a].SetTankId(this, a);
            }
        }
        if (valves != null)
        {
            for (int a = 0; a < valves.Count; a++)
            {
                valves[a].SetTankCapId(this, a);
            }
        }
        #endregion
        #region refresh memory
        // tipus selects the dictionary: 0 road, 1 desert, 2 save-item buildings. Other values
        // restore nothing.
        switch (tipus)
        {
            case 0:
                if (savedatascript.d.data.BuildingsRoad.ContainsKey(pos))
                {
                    RefreshFromMemory(savedatascript.d.data.BuildingsRoad[pos]);
                }
                break;
            case 1:
                if (savedatascript.d.data.BuildingsDesert.ContainsKey(pos))
                {
                    RefreshFromMemory(savedatascript.d.data.BuildingsDesert[pos]);
                }
                break;
            case 2:
                if (savedatascript.d.data.BuildingsWithToSaveScript.ContainsKey(pos))
                {
                    RefreshFromMemory(savedatascript.d.data.BuildingsWithToSaveScript[pos]);
                }
                break;
        }
        #endregion
        if (!mainscript.M.load && startHouse)
        {
            InitLists();
        }
        // Writing memory right after restore creates an entry for new buildings and refreshes
        // existing ones.
        RefreshMemory();
        started = true;
        StartCoroutine(DoCheck());
    }

    public void SeedAndCoordBasedObjs()
    {
        // Example: seed 100 and pos (10, 0, -20) give localSeed 90; coordinates are truncated to
        // int before adding.
        localSeed = mainscript.M.seed + (int)pos.x + (int)pos.y + (int)pos.z;
        seedRnd = new System.Random(localSeed);
        rampR = (float)seedRnd.NextDouble();
        // One number is always drawn for the chance check; the others are drawn only when a ramp
        // spawns. Reordering the draws changes every ramp placement.
        if (rampPrefab != null && rampR < rampChance)
        {
            rampRY = (float)seedRnd.NextDouble()*360;
            rampV = Quaternion.Euler(0, rampRY, 0)*Vector3.forward*Mathf.Lerp(rampMinRadius, rampMaxRadius, ((float)seedRnd.NextDouble()));
            // The ramp yaw adds rampOffsetRY and a seeded choice of -90 or +90 to its placement
            // angle.
            Instantiate(rampPrefab, transform.position + rampV + Vector3.up * Mathf.Lerp(rampMinOffsety, rampMaxOffsety, (float)seedRnd.NextDouble()), Quaternion.Euler(0, (rampRY) + rampOffsetRY + (seedRnd.Next(0,2) == 0? -90:90), 0), transform);
        }
    }

    public void RefreshFromMemory(save_building _save)
    {
        // A restored itemsSpawned stops DoCheck from spawning the contents a second time.
        itemsSpawned = _save.itemsSpawned;

        #region refresh buttons
        // Each restore loop is bounded by both counts, so a save with more or fewer entries than
        // the building does not overrun either list.
        for (int a = 0; a < buttons.Count && a < _save.buttons.Length; a++)
        {
            if (_save.buttons[a].ON)
            {
                buttons[a].TurnOn(false);
            }
            else
            {
                buttons[a].TurnOff(false);
            }
            for (int b = 0; b < buttons[a].Lamps.Count && b<_save.buttons[a].broken.Length; b++)
            {
                buttons[a].Lamps[b].broken = _save.buttons[a].broken[b];
            }
            buttons[a].Refresh(true);
        }
        #endregion
        #region refresh doors
        for (int a = 0; a < doors.Count && a < _save.doors.Length; a++)
        {
            _save.doors[a].SetTosave(doors[a]);
        }
        #endregion
        #region refresh valves
        for (int a = 0; a < valves.Count && a < _save.valves.Length; a++)
        {
            valves[a].SetValve(_save.valves[a].valve);
        }
        #endregion
        #region refresh tanks
        for (int a = 0; a < tanks.Count && a < _save.tanks.Length; a++)
        {
            // The tank is started before its fluids are cleared and rebuilt from the parallel type
            // and amount arrays.
            tanks[a].FStart();
            tanks[a].F.fluids.Clear();
            for (int b = 0; b < _save.tanks[a].amount.Length; b++)
            {
                tanks[a].F.fluids.Add(new mainscript.fluid((mainscript.fluidenum)_save.tanks[a].type[b], _save.tanks[a].amount[b]));
            }
            tanks[a].Upd(false);
        }
        #endregion
        #region refresh paintings
        if (paintings != null && _save.paintings!=null)
        {
            for (int a = 0; a < paintings.Count && a < _save.paintings.Length; a++)
            {
                paintingScript p = paintings[a];
                _save.paintings[a].SetTosave(ref p);
            }
        }
        #endregion
    }

    #region save memory
    public void RefreshMemory()
    {
        savedatascript.d.AddOrRefreshBuilding(this, tipus);
    }
    private void OnDestroy()
    {
        // Only started buildings save on destroy, since unstarted ones have no computed pos or
        // ids.
        if (started)
        {
            RefreshMemory();
            if (savedatascript.d.buildings.Contains(this))
            {
                savedatascript.d.buildings.Remove(this);
            }
        }

    }
    #endregion


    public void SpawnStuff(int pId)
    {
        // Inactive children are included, so disabled spawners are also found.
        newRandomStuff = GetComponentsInChildren<newRandomStuffSpawnScript>(true);
        // When both bounds are zero, the spawners keep their own chances.
        if (minRandomSpawn != 0 || maxRandomSpawn != 0)
        {
            // One roll is shared by every spawner that has buildingAffectsThis set.
            randomSpawn = UnityEngine.Random.Range(minRandomSpawn, maxRandomSpawn);
            foreach (newRandomStuffSpawnScript n in newRandomStuff)
            {
                if (n.buildingAffectsThis)
                {
                    n.chanceToSpawn = randomSpawn;
                }
            }
        }
        undergroundSpawn = GetComponentsInChildren<undergroundSpawnScript>(true);
        foreach(undergroundSpawnScript u in undergroundSpawn)
        {
            u.Spawn();
        }
        StartCoroutine(SPAWN());
    }


    /// <summary>
    /// Flyers spawn when forced, or on Halloween when a roll exceeds 0.35, which is a 65% chance.
    /// </summary>
    public static void RandomFlyerSpawn(bool _forceRandomFlyer, bool _randomFlyerOnHalloween, Vector3 _pos, float _offsetty, float _vertical, float _horizontalMin, float _horizontalMax)
    {
        if (!_forceRandomFlyer)
        {
            if (!(_randomFlyerOnHalloween && mainscript.CheckHoliday(mainscript.holiday.halloween) && Random.Range(0f,1f) > 0.35f))
            {
                return;
            }
        }
        // The int overload excludes the maximum, so this gives 5 to 29 flyers.
        int r = Random.Range(5, 30);
        for (int a = 0; a < r; a++)
        {
            // A unit-sphere point is stretched: vertically by _vertical and horizontally by one
            // random factor for both x and z.
            Vector3 v = UnityEngine.Random.onUnitSphere;
            v.y *= _vertical;
            float hm = Random.Range(_horizontalMin, _horizontalMax);
            v.x *= hm;
            v.z *= hm;
            tosaveitemscript t = Instantiate(mainscript.M.randomFlyerPrefab, _pos + Vector3.up * _offsetty + v, Quaternion.identity).GetComponent<tosaveitemscript>();
            t.FStart();
        }
    }

    IEnumerator SPAWN()
    {
        if (toStart != null)
        {
            foreach (tosaveitemscript t in toStart)
            {
                t.gameObject.SetActive(true);
                t.FStart();
            }
        }
        if (paintings != null)
        {
            foreach (paintingScript p in paintings)
            {
                p.FStart();
            }

        }
        RandomFlyerSpawn(forceRandomFlyer, randomFlyerOnHalloween, transform.position, randomFlyerOffsetty, randomFlyerVertical, randomFlyerHorizontalMin, randomFlyerHorizontalMax);

        // Waiting a frame after each spawn spreads the random spawns out; skipped spawners do not
        // wait.
        for (int a = 0; a < newRandomStuff.Length; a++)
        {
            if (!newRandomStuff[a].dontSpawn)
            {
                newRandomStuff[a].Spawn();
                yield return null;
            }
        }
    }

    #region inits (save reflevant)
    public void InitButtons()
    {
        for (int a = 0; a < buttons.Count; a++)
        {
            // Each button's id is its list index.
            buttons[a].SetBuildId(this, a);
        }
    }
    public void InitDoors()
    {
        for (int a = 0; a < doors.Count; a++)
        {
            doors[a].building = this;
            doors[a].usableid = a;
            doors[a].setid = true;
        }
    }
    #endregion
    #region multi
    /// <summary>
    /// Pushes every door, tank, valve and button state, keyed by the rounded pos and the list
    /// index, to the network.
    /// </summary>
    public void MultiSendAll()
    {
        #region send doors
        for (int a = 0; a < doors.Count; a++)
        {
            doors[a].SyncMulti(true);
        }
        #endregion
        #region send tanks
        for (int a = 0; a < tanks.Count; a++)
        {
            sns.s.STank(pos.x, pos.y, pos.z, a, tanks[a].F.fluids);
        }
        #endregion
        #region send valves
        for (int a = 0; a < valves.Count; a++)
        {
            sns.s.STankCap(pos.x, pos.y, pos.z, a, valves[a].valve);
        }
        #endregion
        #region send buttons
        for (int a = 0; a < buttons.Count; a++)
        {
            buttons[a].SendMulti();
        }
        #endregion
    }
    #endregion
    public void InitLists()
    {
        foreach (flashlightscript fl in buttons)
        {
            List<bool> newl = new List<bool>();
            foreach (flashlightscript.Lamp l in fl.Lamps)
            {
                newl.Add(l.broken);
            }
        }
    }
}
