using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fluid tank: F holds the fluids, TC the caps that pour from it. RandomFluid fills a fresh
/// spawn; Upd tidies the contents and, for local changes, sends them to the other players.
/// </summary>
public class tankscript : MonoBehaviour
{
    public mainscript.fluidcontainer F = new mainscript.fluidcontainer();
    public List<tankcapscript> TC = new List<tankcapscript>();
    public bool noFillThis, noFillFrom, noDrink, slowOil;
    public bool alwaysDefaultFluid;
    // emptyChance 0..1; minFluid and maxFluid are shares of maxC.
    public float emptyChance, minFluid, maxFluid = 1f, mixChance;
    public List<mainscript.fluidenum> randomFluids = new List<mainscript.fluidenum>();
    public bool noMixedFluids;
    public tankscript[] otherTanks = new tankscript[0];

    public int tosaveid, tankid;
    public bool setid, building;
    public buildingscript buildingid;
    bool started;
    List<mainscript.fluidenum> defFluids = new List<mainscript.fluidenum>();

    void Start()
    {
        FStart();
    }

    /// <summary>
    /// Remembers the fluids the tank came with, the ones RandomFluid uses by default.
    /// </summary>
    public void FStart()
    {
        if (started)
            return;
        started = true;
        foreach (mainscript.fluid f in F.fluids)
            defFluids.Add(f.type);
    }

    public void SetTankId(int _tosaveid, int _tankid)
    {
        tosaveid = _tosaveid;
        tankid = _tankid;
        setid = true;
    }

    public void SetTankId(buildingscript _building, int _tankid)
    {
        buildingid = _building;
        tankid = _tankid;
        building = true;
    }

    public void RandomFluid()
    {
        FStart();
        float amount = Random.value < emptyChance ? 0f : Random.Range(minFluid, maxFluid) * F.maxC;
        List<mainscript.fluidenum> types = new List<mainscript.fluidenum>(defFluids);
        if (!alwaysDefaultFluid && randomFluids.Count > 0)
        {
            types.Clear();
            types.Add(randomFluids[Random.Range(0, randomFluids.Count)]);
            if (!noMixedFluids && Random.value < mixChance)
                types.Add(randomFluids[Random.Range(0, randomFluids.Count)]);
        }
        F.fluids.Clear();
        foreach (mainscript.fluidenum t in types)
            F.ChangeOne(amount / types.Count, t);
        Upd(false);
    }

    /// <summary>
    /// Drops emptied fluids; _fromMulti is true for contents another player sent.
    /// </summary>
    public void Upd(bool _fromMulti)
    {
        F.fluids.RemoveAll(f => f.amount <= 0f);
        if (_fromMulti || !mainscript.M.multi)
            return;
        if (setid)
            sns.s.STank(tosaveid, tankid, F.fluids);
        else if (building)
            sns.s.STank(buildingid.pos.x, buildingid.pos.y, buildingid.pos.z, tankid, F.fluids);
    }
}
