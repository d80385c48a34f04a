using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A loot spot: Spawn rolls chanceToSpawn and spawns one weighted item of its category from
/// itemdatabase, with the ammo, condition and fluids the entry asks for. The category table is
/// static, shared with spawnInBoxScript (SelectItem); the scene fills it.
/// </summary>
public class newRandomStuffSpawnScript : MonoBehaviour
{
    [Serializable]
    public class item
    {
        public int id;
        public float chance;
        // Ammo range (fr) and condition range (ir) of the spawned item.
        public float fr1, fr2;
        public int ir1, ir2;
        public bool overrideFluidAmount;
        public float minFluid, maxFluid;
        public bool overrideFluidType;
        public List<mainscript.fluidenum> fluids = new List<mainscript.fluidenum>();
        public bool noMixedFluids;
        public bool overrideMixChance;
        public float mixChance;
    }
    [Serializable]
    public class category
    {
        public string name;
        public List<item> items = new List<item>();
    }
    public static List<category> categories = new List<category>();

    public string itemCategory;
    public bool buildingAffectsThis;
    public float chanceToSpawn;
    public bool dontSpawn;

    /// <summary>
    /// The id of a weighted random item of the category, or with _byName of the item prefab so
    /// named; -1 if there is none.
    /// </summary>
    public static int SelectItem(string _category, bool _byName)
    {
        if (_byName)
        {
            for (int i = 0; i < itemdatabase.d.items.Length; i++)
            {
                if (itemdatabase.d.items[i] != null && itemdatabase.d.items[i].name == _category)
                    return i;
            }
            return -1;
        }
        item it = Select(_category);
        return it == null ? -1 : it.id;
    }
    static item Select(string _category)
    {
        category c = categories.Find(x => x.name == _category);
        if (c == null || c.items.Count == 0)
            return null;
        float sum = 0f;
        foreach (item it in c.items)
            sum += it.chance;
        float r = Random.Range(0f, sum);
        foreach (item it in c.items)
        {
            if (r < it.chance)
                return it;
            r -= it.chance;
        }
        return c.items[c.items.Count - 1];
    }

    public void Spawn()
    {
        if (Random.Range(0f, 1f) >= chanceToSpawn)
            return;
        item it = Select(itemCategory);
        if (it == null)
            return;
        GameObject g = Instantiate(itemdatabase.d.ReturnItem(0, it.id), transform.position, transform.rotation);
        tosaveitemscript t = g.GetComponent<tosaveitemscript>();
        if (t != null)
        {
            t.FStart();
            t.RandomSpawned(it);
        }
    }
}
