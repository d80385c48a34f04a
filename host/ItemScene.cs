// "SceneNewRandom": the item database's tables, the creatures' prefabs and the developer panel's crate.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>itemdatabase's tables: one blank prefab of each kind the code spawns.</summary>
    static void ItemTables(itemdatabase d)
    {
        d.items = new[] { Item("item0"), MusicBox() };
        d.buildings = new[] { Building("building0") };
        d.storms = new[] { Storm() };
    }

    static GameObject Item(string name)
    {
        GameObject g = Prefab(name);
        g.AddComponent<BoxCollider>();
        g.AddComponent<Rigidbody>();
        Saved(g);
        g.Add<pickupable>("disableThisWhenStored parentBeforeMount").canInventory = true;
        g.Add<massScript>();
        return g;
    }

    /// <summary>The creature spawners' prefabs: the rabbit and the enemy.</summary>
    static void Spawners(temporaryTurnOffGeneration t, GameObject gen)
    {
        t.AISPAWN = Obj("AISpawn", gen).Add<aispawn>();
        t.AISPAWN.prefab = Prefab("rabbit");
        t.AISPAWN.prefab.AddComponent<SphereCollider>();
        t.AISPAWN.prefab.AddComponent<Rigidbody>();
        t.AISPAWN.prefab.Add<nyulscript>();
        Saved(t.AISPAWN.prefab);
        t.AISPAWN.prefab.Add<breakablescript>();
        t.AISPAWN.prefab.Add<sensoryscript>();
        t.AISPAWN.prefab.Add<aiscript>();
        t.FEDOSPAWN = Obj("FedoSpawn", gen).Add<fedospawnscript>();
        t.FEDOSPAWN.prefab = Prefab("fedo");
        t.FEDOSPAWN.prefab.AddComponent<BoxCollider>();
    }

    /// <summary>The crate the developer panel spawns.</summary>
    static void DevCrate(kaposztaleves dev)
    {
        GameObject crate = Prefab("devcrate");
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<Rigidbody>();
        Saved(crate);
        crate.Add<partconditionscript>();
        crate.Add<cheatedStuff>();
        dev.carList = new[] { new kaposztaleves.ccar { full = crate } };
    }
}
