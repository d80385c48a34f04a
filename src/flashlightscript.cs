/*
 * A lamp's Light is enabled only while ON is set and the lamp is not broken. Every change goes
 * through Refresh, which sends ON and the broken flags in multiplayer when multisync is true. The
 * sync target is the item id from SetId, else the building position and index from SetBuildId;
 * with neither set, nothing is sent. UpdMulti applies received state without sending it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A switchable light (flashlight, lamp or a building's light switch): its lamps light while ON,
/// except a broken one.
/// </summary>
public class flashlightscript : MonoBehaviour
{
    [Serializable]
    public class Lamp
    {
        public bool broken;
        public breakablescript breakable;
        public Light L;
    }

    public bool ON;
    public List<Lamp> Lamps = new List<Lamp>();

    int itemid, idinbuilding;
    bool setid, inBuilding;
    buildingscript building;

    void Start()
    {
        // Applies the serialized ON and broken state to the lights without sending it.
        Refresh(false);
    }

    public void TURN()
    {
        if (ON)
            TurnOff(true);
        else
            TurnOn(true);
    }

    public void TurnOn(bool multisync)
    {
        ON = true;
        Refresh(multisync);
    }

    public void TurnOff(bool multisync)
    {
        ON = false;
        Refresh(multisync);
    }

    public void Refresh(bool multisync)
    {
        foreach (Lamp l in Lamps)
            if (l.L != null)
                l.L.enabled = ON && !l.broken;
        if (multisync && mainscript.M.multi)
            SendMulti();
    }

    /// <summary>
    /// Called by the breakable of one lamp when it breaks.
    /// </summary>
    public void Break(breakablescript _b)
    {
        foreach (Lamp l in Lamps)
            if (l.breakable == _b)
                l.broken = true;
        Refresh(true);
    }

    public void SetId(int _itemid)
    {
        itemid = _itemid;
        setid = true;
    }

    public void SetBuildId(buildingscript _building, int _id)
    {
        building = _building;
        idinbuilding = _id;
        inBuilding = true;
    }

    public void SendMulti()
    {
        // The flags follow Lamps order, and UpdMulti matches them back by index.
        bool[] broken = Lamps.ConvertAll(l => l.broken).ToArray();
        if (setid)
            sns.s.SFlashlight(itemid, ON, broken);
        else if (inBuilding)
            sns.s.SFlashlight(building.pos.x, building.pos.y, building.pos.z, idinbuilding, ON, broken);
    }

    public void UpdMulti(bool _ON, bool[] _broken)
    {
        ON = _ON;
        // Copies only the overlap, so 3 lamps and 2 flags leave the third lamp unchanged.
        for (int i = 0; i < Lamps.Count && i < _broken.Length; i++)
            Lamps[i].broken = _broken[i];
        Refresh(false);
    }
}
