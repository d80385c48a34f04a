using UnityEngine;

/// <summary>
/// The scene's prefab tables: items (category 0), buildings (category 1) and sandstorms, indexed by
/// the ids the save and the multiplayer sync store.
/// </summary>
public class itemdatabase : MonoBehaviour
{
    public static itemdatabase d;

    public enum CarType { notset, car01, car02, car02k, car03, car03k, car04, car05, car06, car06p, car08, car08c, car09, car09P, car10, car10k }

    /// <summary>Names of the item prefabs by id (the table is the scene's).</summary>
    public enum i { }

    /// <summary>Names of the building prefabs by id (the table is the scene's).</summary>
    public enum b { }

    public GameObject[] items;
    public GameObject[] buildings;
    public GameObject[] storms;

    void Awake()
    {
        d = this;
    }

    public GameObject ReturnItem(int category, int id)
    {
        if (category == 1)
            return buildings[id];
        return items[id];
    }
}
