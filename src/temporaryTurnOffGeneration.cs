/*
 * Refreshes generation statistics every frame by formatting counts and per-system timings from
 * terrain, mountains, objects, buildings, roads, items and AI into UI texts. When showingame is
 * set, it writes the in-game texts. Otherwise it writes menu.Kaposztaleves's texts, and only while
 * mainscript.M.crsrLocked is false. If menu.Kaposztaleves is null, the component disables itself.
 * Road figures are summed over every entry of RoadGens.
 */
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

public class temporaryTurnOffGeneration : MonoBehaviour
{
    public menuhandler menu;
    public GameObject GIngame;
    public TerrainGenerationSettings Settings;
    public ObjectGenerationScript Mountains;
    public ObjectGenerationScript Objects;
    public ObjectGenerationScript DesertMiscBuildings;
    public ObjectGenerationScript DesertBuildings;
    public roadBuildingScript RoadBuildings;
    public List<roadGenScript> RoadGens;
    public aispawn AISPAWN;
    public fedospawnscript FEDOSPAWN;
    public itemPlaceRemoveScript itemPlaceRemove;
    public sandStormSpawnScript sandstormspawn;

    public bool lastMountainState;
    public bool lastObjectsState;
    public bool lastDesertMiscBuildingsState;
    public bool lastDesertBuildingsState;
    /// <summary>
    /// Chooses the target: true writes the in-game texts, false writes the menu texts.
    /// </summary>
    public bool showingame;
    /// <summary>
    /// In-game targets; each one mirrors a menu.Kaposztaleves text with the same name minus the
    /// Ingame suffix.
    /// </summary>
    public UnityEngine.UI.Text STerrainIngame;
    public UnityEngine.UI.Text STerrainDistantIngame;
    public UnityEngine.UI.Text STerrainDistant2Ingame;
    public UnityEngine.UI.Text SMountainIngame;
    public UnityEngine.UI.Text SObjectIngame;
    public UnityEngine.UI.Text SDesertMiscBuildingsIngame;
    public UnityEngine.UI.Text SDesertBuildingIngame;
    public UnityEngine.UI.Text SRoadBuildingIngame;
    public UnityEngine.UI.Text SRoadIngame;
    public UnityEngine.UI.Text SitemsIngame;
    public UnityEngine.UI.Text SAIIngame;
    public UnityEngine.UI.Text STerrainMillisecIngame;
    public UnityEngine.UI.Text SMountainMillisecIngame;
    public UnityEngine.UI.Text SObjectMillisecIngame;
    public UnityEngine.UI.Text SDesertMiscBuildingsMillisecIngame;
    public UnityEngine.UI.Text SDesertBuildingMillisecIngame;
    public UnityEngine.UI.Text SRoadBuildingMillisecIngame;
    public UnityEngine.UI.Text SRoadMillisecIngame;
    public UnityEngine.UI.Text SAllMillisecIngame;
    public UnityEngine.UI.Text SVisszaMillisecIngame;
    public UnityEngine.UI.Text SUnderMillisecIngame;

    /// <summary>
    /// Per-frame road totals: mcount sums calcNum, pcount sums placedRoadCount, acount sums
    /// roadNum, and mscount and mscount2 sum tempTime and tempTime2.
    /// </summary>
    private int mcount;
    private int pcount;
    private int acount;
    private float mscount;
    private float mscount2;

    private void Update()
    {
        // Checked before either branch, so the in-game texts also stop refreshing when it is null.
        if (menu.Kaposztaleves == null)
        {
            enabled = false;
            return;
        }

        if (showingame)
        {
            // In game
            mcount = 0;
            // Zeroed before summing so the texts show this frame's totals rather than a running
            // accumulation.
            pcount = 0;
            acount = 0;
            mscount = 0;
            mscount2 = 0;
            foreach (roadGenScript R in RoadGens)
            {
                mcount += R.calcNum;
                pcount += R.placedRoadCount;
                acount += R.roadNum;
                mscount += R.tempTime;
                mscount2 += R.tempTime2;
            }
            STerrainIngame.text = Settings.Terrain.terrainNum.ToString() + " ";
            STerrainDistantIngame.text = Settings.DistantTerrain.terrainNum.ToString() + " ";
            STerrainDistant2Ingame.text = Settings.DistantTerrain2.terrainNum.ToString() + " ";
            SMountainIngame.text = Mountains.objCount.ToString() + " ";
            SObjectIngame.text = Objects.objCount.ToString() + " ";
            SDesertMiscBuildingsIngame.text = DesertMiscBuildings.objCount.ToString() + " ";
            SDesertBuildingIngame.text = DesertBuildings.objCount.ToString() + " ";

            // Shown as placed/total, for example 3/12.
            SRoadBuildingIngame.text = RoadBuildings.placedBuildings.Count.ToString() + "/" + RoadBuildings.buildings.Count.ToString();
            // All adds the counts of savedatascript.d.toSaveStuff and data.farStuff. Placed shows
            // toSaveStuff alone, and Checked shows itemPlaceRemove.db.
            SitemsIngame.text = "Items: " + "All: " + (savedatascript.d.toSaveStuff.Count + savedatascript.d.data.farStuff.Count).ToString() + "\t Placed: " + savedatascript.d.toSaveStuff.Count.ToString() + "\t Checked: " + itemPlaceRemove.db.ToString();
            SAIIngame.text = mainscript.M.nyulAlive.ToString() + "/" + mainscript.M.nyulAll.ToString();

            // The format pads to at least three integer digits and three decimals, so 4.5 becomes
            // 004.500 and 1234.5 becomes 1234.500.
            STerrainMillisecIngame.text = string.Format("{0:000.000}", Settings.terranGenerator.manager.tempTime) + "ms";
            SMountainMillisecIngame.text = string.Format("{0:000.000}", Mountains.tempTime) + "ms";
            SObjectMillisecIngame.text = string.Format("{0:000.000}", Objects.tempTime) + "ms";
            SDesertMiscBuildingsMillisecIngame.text = string.Format("{0:000.000}", DesertMiscBuildings.tempTime) + "ms";
            SDesertBuildingMillisecIngame.text = string.Format("{0:000.000}", DesertBuildings.tempTime) + "ms";
            SRoadBuildingMillisecIngame.text = string.Format("{0:000.000}", RoadBuildings.tempTime) + "ms";
            // Shows both road timing sums, mscount first and mscount2 second.
            SRoadMillisecIngame.text = string.Format("{0:000.000}", mscount) + "ms, " + string.Format("{0:000.000}", mscount2) + "ms";
            // Order is placedRoadCount sum / calcNum sum / roadNum sum.
            SRoadIngame.text = pcount.ToString() + " / " + mcount.ToString() + " / " + acount.ToString() + " ";
            // The total adds the terrain, mountain, object, both building, road building and
            // mscount timings; mscount2 is not part of it.
            SAllMillisecIngame.text = "All: " + string.Format("{0:000.000}", Settings.terranGenerator.manager.tempTime + Mountains.tempTime + Objects.tempTime
                + DesertMiscBuildings.tempTime + DesertBuildings.tempTime + RoadBuildings.tempTime + mscount) + "ms";
            SVisszaMillisecIngame.text = string.Format("{0:000.000}", mainscript.M.visszaTime) + "ms";
            SUnderMillisecIngame.text = string.Format("{0:000.000}", mainscript.M.underTime) + "ms";
        }
        else
        {
            // Menu texts update only while the cursor is not locked; otherwise they keep their
            // last values.
            if (!mainscript.M.crsrLocked)
            {
                // Same totals as the in-game branch, recomputed here because that branch did not
                // run this frame.
                mcount = 0;
                pcount = 0;
                acount = 0;
                mscount = 0;
                mscount2 = 0;
                foreach (roadGenScript R in RoadGens)
                {
                    mcount += R.calcNum;
                    pcount += R.placedRoadCount;
                    acount += R.roadNum;
                    mscount += R.tempTime;
                    mscount2 += R.tempTime2;
                }

                // Writes the same values and formats as the in-game branch, but to the menu's
                // texts.
                menu.Kaposztaleves.STerrain.text = Settings.Terrain.terrainNum.ToString() + " ";
                menu.Kaposztaleves.STerrainDistant.text = Settings.DistantTerrain.terrainNum.ToString() + " ";
                menu.Kaposztaleves.STerrainDistant2.text = Settings.DistantTerrain2.terrainNum.ToString() + " ";
                menu.Kaposztaleves.SMountain.text = Mountains.objCount.ToString() + " ";
                menu.Kaposztaleves.SObject.text = Objects.objCount.ToString() + " ";
                menu.Kaposztaleves.SDesertMiscBuildings.text = DesertMiscBuildings.objCount.ToString() + " ";
                menu.Kaposztaleves.SDesertBuilding.text = DesertBuildings.objCount.ToString() + " ";

                menu.Kaposztaleves.SRoadBuilding.text = RoadBuildings.placedBuildings.Count.ToString() + "/" + RoadBuildings.buildings.Count.ToString();
                menu.Kaposztaleves.Sitems.text = "Items: " + "All: " + (savedatascript.d.toSaveStuff.Count + savedatascript.d.data.farStuff.Count).ToString() + "\t Placed: " + savedatascript.d.toSaveStuff.Count.ToString() + "\t Checked: " + itemPlaceRemove.db.ToString();
                menu.Kaposztaleves.SAI.text = mainscript.M.nyulAlive.ToString() + "/" + mainscript.M.nyulAll.ToString();

                menu.Kaposztaleves.STerrainMillisec.text = string.Format("{0:000.000}", Settings.terranGenerator.manager.tempTime) + "ms";
                menu.Kaposztaleves.SMountainMillisec.text = string.Format("{0:000.000}", Mountains.tempTime) + "ms";
                menu.Kaposztaleves.SObjectMillisec.text = string.Format("{0:000.000}", Objects.tempTime) + "ms";
                menu.Kaposztaleves.SDesertMiscBuildingsMillisec.text = string.Format("{0:000.000}", DesertMiscBuildings.tempTime) + "ms";
                menu.Kaposztaleves.SDesertBuildingMillisec.text = string.Format("{0:000.000}", DesertBuildings.tempTime) + "ms";
                menu.Kaposztaleves.SRoadBuildingMillisec.text = string.Format("{0:000.000}", RoadBuildings.tempTime) + "ms";
                menu.Kaposztaleves.SRoadMillisec.text = string.Format("{0:000.000}", mscount)+"ms, " + string.Format("{0:000.000}", mscount2) +"ms";
                menu.Kaposztaleves.SRoad.text = pcount.ToString() + " / " + mcount.ToString() + " / " + acount.ToString() + " ";
                // The same total as the in-game branch, also leaving out mscount2.
                menu.Kaposztaleves.SAllMillisec.text = "All: " + string.Format("{0:000.000}", Settings.terranGenerator.manager.tempTime + Mountains.tempTime + Objects.tempTime
                    + DesertMiscBuildings.tempTime+ DesertBuildings.tempTime + RoadBuildings.tempTime + mscount) +"ms";
                menu.Kaposztaleves.SVisszaMillisec.text = string.Format("{0:000.000}", mainscript.M.visszaTime) + "ms";
                menu.Kaposztaleves.SUnderMillisec.text = string.Format("{0:000.000}", mainscript.M.underTime) + "ms";
            }
        }
    }
}
