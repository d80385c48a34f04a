/*
 * Backs a settings and spawn panel. Its public methods are meant to be wired to UI events; they
 * read the panel's sliders, toggles, input field and dropdown and forward the values to
 * mainscript.M or to the temporaryTurnOffGeneration found above this object. Generation toggles
 * write flags into that object and, for some layers, trigger a refresh when switched on. Each
 * spawn method records which variant ran, the prefab, the condition and the random type, so
 * LastSpawn can repeat the most recent spawn with the same method.
 */
using UnityEngine;
using UnityEngine.UI;

public class kaposztaleves : MonoBehaviour
{
    /// <summary>
    /// Found in Start. The force-spawn methods fetch it again if it is still null, while the Ch
    /// handlers use it directly.
    /// </summary>
    temporaryTurnOffGeneration temp;
    public Image ImgColorDisplay;
    public InputField IF_RandomType;
    public Slider SRcolor;
    public Slider SGcolor;
    public Slider SBcolor;
    public Slider SFcolor;
    public Slider SWorn;
    public Text STerrain;
    public Text STerrainDistant;
    public Text STerrainDistant2;
    public Text SMountain;
    public Text SObject;
    public Text SDesertMiscBuildings;
    public Text SDesertBuilding;
    public Text SRoadBuilding;
    public Text SRoad;
    public Text Sitems;
    public Text SAI;
    public Text STerrainMillisec;
    public Text SMountainMillisec;
    public Text SObjectMillisec;
    public Text SDesertMiscBuildingsMillisec;
    public Text SDesertBuildingMillisec;
    public Text SRoadBuildingMillisec;
    public Text SRoadMillisec;
    public Text SAllMillisec;
    public Text SVisszaMillisec;
    public Text SUnderMillisec;
    public Text TBuildingList;
    public Toggle TTerrainHighRes;
    public Toggle TTerrainLowRes;
    public Toggle TTerrainLowestRes;
    public Toggle TMountainGeneration;
    public Toggle TObjectGeneration;
    public Toggle TDesertMiscBuildingGeneration;
    public Toggle TDesertBuildingGeneration;
    public Toggle TRoadBuildingGeneration;
    public Toggle TRoadGeneration;
    public Toggle TVissza;
    public Toggle TUnder;
    public Toggle TAi;
    public Toggle TAISpawn;
    public Toggle TShowIngame;
    public Toggle TogKmh;
    public Toggle TogLights;
    public Toggle TogDevBacon;
    public Toggle TogHorror;
    public Toggle TogTankText;
    public Toggle TogNapszak;
    public Toggle TogCoord;
    public Toggle TogStat;
    public Toggle TogGod;
    public Dropdown Lods;
    /// <summary>
    /// Each entry offers two prefabs, a full one and a kaszni one. The selected entry is chosen by
    /// the index in selectedCar.
    /// </summary>
    public ccar[] carList;
    /// <summary>
    /// Set by SelectCar without a range check, and starts at 0. Every spawn shortcut indexes
    /// carList with it directly.
    /// </summary>
    int selectedCar;
    public GameObject lastSpawnedG;
    /// <summary>
    /// Read back only by the spawnRP branch of LastSpawn. The Spawn variant re-reads SWorn each
    /// time it runs.
    /// </summary>
    public int lastSpawnedCondition;
    public int lastSpawnedRandom;
    public lastSpawnedEmu emu;

    public Slider SlidSpeed;
    public Slider SlidSpeed2;
    /// <summary>
    /// Shifts the dropdown index down by one, so the first option (index 0) sends -1 and the fourth
    /// option (index 3) sends 2.
    /// </summary>
    public void ChangeLod()
    {
        mainscript.M.SetLod(Lods.value-1);
    }
    // Start is called before the first frame update
    void Start()
    {
        temp = GetComponentInParent<temporaryTurnOffGeneration>();
    }

    public void SelectCar(int i)
    {
        selectedCar = i;
    }
    /// <summary>
    /// Each shortcut below skips the spawn when the chosen prefab slot is empty, then delegates to
    /// the matching spawn variant.
    /// </summary>
    public void SpawnFullRandom()
    {
        if(carList[selectedCar].full != null)
        SpawnF(carList[selectedCar].full);
    }
    public void SpawnRandom()
    {
        if (carList[selectedCar].full != null)
            SpawnR(carList[selectedCar].full);
    }
    public void SpawnRandomPainted()
    {
        if (carList[selectedCar].full != null)
            SpawnRP(carList[selectedCar].full,(int)SWorn.value);
    }
    public void SpawnKaszni()
    {
        if(carList[selectedCar].kaszni != null)
        Spawn(carList[selectedCar].kaszni);
    }
    public void SpawnFull()
    {
        if (carList[selectedCar].full != null)
            Spawn(carList[selectedCar].full);
    }
    /// <summary>
    /// Parses the input field as the random type. For example, "3" sends and records 3, while an
    /// empty or non-numeric text sends -1. The slider condition is cast to int, which truncates, so
    /// 2.7 becomes 2.
    /// </summary>
    public void Spawn(GameObject g)
    {
        emu = lastSpawnedEmu.spawn;
        lastSpawnedG = g;
        int c;
        if(int.TryParse(IF_RandomType.text, out c))
        {
            lastSpawnedRandom = c;
            mainscript.M.Spawn(g, GetPaintColor(), (int)SWorn.value, c);
        }
        else
        {
            lastSpawnedRandom = -1;
            mainscript.M.Spawn(g, GetPaintColor(), (int)SWorn.value, -1);
        }
        lastSpawnedCondition = (int)SWorn.value;
    }
    /// <summary>
    /// Uses the two-argument Spawn overload, so no paint colour or condition is sent, and
    /// lastSpawnedCondition keeps its previous value.
    /// </summary>
    public void SpawnOnly(GameObject g)
    {
        emu = lastSpawnedEmu.spawnonly;
        lastSpawnedG = g;
        int c;
        if (int.TryParse(IF_RandomType.text, out c))
        {
            lastSpawnedRandom = c;
            mainscript.M.Spawn(g, c);
        }
        else
        {
            lastSpawnedRandom = -1;
            mainscript.M.Spawn(g, -1);
        }
    
    }
    /// <summary>
    /// Returns at once if nothing has been spawned yet. Otherwise it replays lastSpawnedG through
    /// the method recorded in emu. Every branch except spawnRP re-reads the current input field and
    /// sliders, so the repeat uses the panel's present values, not the original ones.
    /// </summary>
    public void LastSpawn()
    {
        if (lastSpawnedG == null) return;
        switch (emu)
        {
            case lastSpawnedEmu.spawn:
                Spawn(lastSpawnedG);
                break;
            case lastSpawnedEmu.spawnonly:
                SpawnOnly(lastSpawnedG);
                break;
            case lastSpawnedEmu.spawnF:
                SpawnF(lastSpawnedG);
                break;
            case lastSpawnedEmu.spawnR:
                SpawnR(lastSpawnedG);
                break;
            case lastSpawnedEmu.spawnRP:
                SpawnRP(lastSpawnedG, lastSpawnedCondition);
                break;
        }
    }
    public void RefreshBuildingNames(string _list)
    {
        TBuildingList.text = _list;
    }
    /// <summary>
    /// Looks up temp again if Start did not find it. If it is still missing, the request is
    /// silently dropped.
    /// </summary>
    public void ForceSpawnAI()
    {
        if (temp == null)
            temp = GetComponentInParent<temporaryTurnOffGeneration>();
        if (temp != null)
            temp.AISPAWN.TrySpawn();
    }
    public void ForceSpawnFedo()
    {
        if (temp == null)
            temp = GetComponentInParent<temporaryTurnOffGeneration>();
        if(temp != null)
        {
            temp.FEDOSPAWN.DoSpawn();
        }
    }

    public void SpawnSandStorm()
    {
        if (temp == null)
            temp = GetComponentInParent<temporaryTurnOffGeneration>();
        if(temp != null)
        {
            temp.sandstormspawn.SpawnAtPlayer();
        }
    }
    public void ChTerrainHighRes()
    {
        
        temp.Settings.GenerateTerrain = TTerrainHighRes.isOn;
    }
    public void ChTerrainLowRes()
    {
        temp.Settings.GenerateDistantTerrain = TTerrainLowRes.isOn;
    }
    public void ChTerrainLowestRes()
    {
        temp.Settings.GenerateDistantTerrain2 = TTerrainLowestRes.isOn;
    }
    /// <summary>
    /// Calls UpdLocalImportantObjs(true) only on an off-to-on change. Switching off to on triggers
    /// it; switching on to on again does not, because lastMountainState is updated after the check.
    /// The three handlers below follow the same pattern for their own layer.
    /// </summary>
    public void ChMountain()
    {
        temp.Mountains.generate = TMountainGeneration.isOn;
        if (temp.lastMountainState == false && temp.Mountains.generate == true)
            temp.Mountains.UpdLocalImportantObjs(true);
        temp.lastMountainState = temp.Mountains.generate;
    }
    public void ChObjects()
    {
        temp.Objects.generate = TObjectGeneration.isOn;
        if (temp.lastObjectsState == false && temp.Objects.generate == true)
            temp.Objects.UpdLocalImportantObjs(true);
        temp.lastObjectsState = temp.Objects.generate;
    }
    public void ChDesertMiscBuildings()
    {
        temp.DesertMiscBuildings.generate = TDesertMiscBuildingGeneration.isOn;
        if (temp.lastDesertMiscBuildingsState == false && temp.DesertMiscBuildings.generate == true)
            temp.DesertMiscBuildings.UpdLocalImportantObjs(true);
        temp.lastDesertMiscBuildingsState = temp.DesertMiscBuildings.generate;
    }
    public void ChDesertBuildings()
    {
        temp.DesertBuildings.generate = TDesertBuildingGeneration.isOn;
        if (temp.lastDesertBuildingsState == false && temp.DesertBuildings.generate == true)
            temp.DesertBuildings.UpdLocalImportantObjs(true);
        temp.lastDesertBuildingsState = temp.DesertBuildings.generate;
    }
    /// <summary>
    /// Unlike the four handlers above, this sets only the generate flag and makes no refresh call.
    /// </summary>
    public void ChRoadBuildings()
    {
        temp.RoadBuildings.generate = TRoadBuildingGeneration.isOn;
    }
    /// <summary>
    /// Writes the same toggle state to every roadGenScript in temp.RoadGens.
    /// </summary>
    public void ChRoads()
    {
        foreach(roadGenScript r in temp.RoadGens)
        {
            r.GenerateRoad = TRoadGeneration.isOn;
        }
    }
    /// <summary>
    /// The toggle is inverted into a negative flag: toggle on gives nemvissza false. The next two
    /// handlers invert dontUnder and AIDisable in the same way.
    /// </summary>
    public void ChVissza()
    {
        mainscript.M.nemvissza = !TVissza.isOn;
    }
    public void ChUnderMap()
    {
        mainscript.M.dontUnder = !TUnder.isOn;
    }
    public void ChAi()
    {
        mainscript.M.AIDisable = !TAi.isOn;
    }



    /// <summary>
    /// Stores the toggle in temp.showingame and activates or deactivates GIngame to match.
    /// </summary>
    public void ChChangeIngame()
    {
        temp.showingame = TShowIngame.isOn;
        temp.GIngame.SetActive(temp.showingame);
    }


    public void ChAISpawn()
    {
        if (TAISpawn.isOn)
            temp.AISPAWN.START();
        else
            temp.AISPAWN.STOP();
    }

    public void ChKmh()
    {
        mainscript.M.ChKmh(TogKmh.isOn);
    }
    public void ChCoord()
    {
        mainscript.M.ChCoord(TogCoord.isOn);
    }


    public void ChStat()
    {
        mainscript.M.ChStat(TogStat.isOn);
    }
    public void ChGodMode()
    {
        mainscript.M.ChGodMode(TogGod.isOn);
    }
    /// <summary>
    /// Sends the product of the two sliders. For example, 0.5 and 4 give 2.
    /// </summary>
    public void ChTSpeed()
    {
        mainscript.M.ChTSpeed(SlidSpeed.value * SlidSpeed2.value);
    }
    public void ChLights()
    {
        mainscript.M.ChLights(TogLights.isOn);
    }
    public void ChDevBacon()
    {
        mainscript.M.DevBacons(TogDevBacon.isOn);
    }
    /// <summary>
    /// Skips the spawn when the static thumbleweedMain.s has not been assigned.
    /// </summary>
    public void SpawnThumbleweed()
    {
        if(thumbleweedMain.s != null)
        thumbleweedMain.s.Spawn(true);
    }



    /// <summary>
    /// Sends true with condition -1. In both branches it records lastSpawnedRandom as -1, while the
    /// parsed value is still passed on.
    /// </summary>
    public void SpawnF(GameObject g)
    {
        emu = lastSpawnedEmu.spawnF;
        int c;
        if (int.TryParse(IF_RandomType.text, out c))
        {
            lastSpawnedRandom = -1;
            mainscript.M.Spawn(g, true, -1, c);
        }
        else
        {
            lastSpawnedRandom = -1;
            mainscript.M.Spawn(g, true, -1, -1);
        }

        
    }
    /// <summary>
    /// Takes the condition as an argument, so LastSpawn can replay the exact value recorded in
    /// lastSpawnedCondition instead of reading SWorn again.
    /// </summary>
    public void SpawnRP(GameObject g, int condition)
    {
        emu = lastSpawnedEmu.spawnRP;
        lastSpawnedG = g;
        lastSpawnedCondition = condition;
        int c;
        if (int.TryParse(IF_RandomType.text, out c))
        {
            lastSpawnedRandom = c;
            mainscript.M.Spawn(g, false, condition, c);
        }
        else
        {
            lastSpawnedRandom = -1;
            mainscript.M.Spawn(g, false, condition, -1);
        }
    }

    /// <summary>
    /// Sends false with condition -1, together with the parsed random type.
    /// </summary>
    public void SpawnR(GameObject g)
    {
        emu = lastSpawnedEmu.spawnR;
        lastSpawnedG = g;
        int c;
        if (int.TryParse(IF_RandomType.text, out c))
        {
            lastSpawnedRandom = c;
            mainscript.M.Spawn(g, false, -1, c);
        }
        else
        {
            lastSpawnedRandom = -1;
            mainscript.M.Spawn(g, false, -1, -1);
        }


    }
    /// <summary>
    /// Turns SFcolor into an offset added to each channel: 0 gives -1, 0.5 gives 0 and 1 gives +1.
    /// Each channel is then clamped to 0–1. For example, SF 0.75 gives an offset of 0.5, so R 0.8
    /// becomes 1 after clamping and G 0.2 becomes 0.7. Alpha is always 1.
    /// </summary>
    public Color GetPaintColor()
    {
        float fl2 = (SFcolor.value - 0.5f)*2;
        return new Color(Mathf.Clamp(fl2 + SRcolor.value, 0, 1), Mathf.Clamp(fl2 + SGcolor.value, 0, 1), Mathf.Clamp(fl2 + SBcolor.value, 0, 1),1);
    }

    public void PressedTankInc()
    {
        mainscript.M.TankInc();
    }
    public void PressedTankDec()
    {
        mainscript.M.TankDec();
    }
    public void PressedTempInc()
    {
        mainscript.M.TempInc();
    }
    public void PressedTempDec()
    {
        mainscript.M.TempDec();
    }
    /// <summary>
    /// These handlers pass the amount set on the button event straight to the matching mainscript.M
    /// method.
    /// </summary>
    public void PressedFoodCh(float _m)
    {
        mainscript.M.FoodCh(_m);
    }
    public void PressedWaterCh(float _m)
    {
        mainscript.M.WaterCh(_m);
    }
    public void PressedHpCh(float _m)
    {
        mainscript.M.HpCh(_m);
    }
    public void PressedPissCh(float _m)
    {
        mainscript.M.PissCh(_m);
    }
    public void PressedShitCh(float _m)
    {
        mainscript.M.ShitCh(_m);
    }
    public void PressedRemoveAll()
    {
        mainscript.M.RemoveAll();
    }
    public void ChTankText()
    {
        mainscript.M.ChTankText(TogTankText.isOn);
    }
    public void ChNapszak()
    {
        mainscript.M.ChNapszak(TogNapszak.isOn);
    }
    /// <summary>
    /// Marked serializable so Unity can show and save carList entries in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ccar
    {
        public GameObject full;
        public GameObject kaszni;
    }
    /// <summary>
    /// Tells LastSpawn which spawn method to replay; emu holds the value set by the most recent
    /// spawn.
    /// </summary>
    public enum lastSpawnedEmu{spawn,spawnonly,spawnF,spawnR,spawnRP}
}
