using UnityEngine;

/// <summary>
/// Spawns one of its prefabs here, by chance, buried in the ground, when the building's items
/// spawn.
/// </summary>
public class undergroundSpawnScript : MonoBehaviour
{
    public GameObject[] prefabs;
    public float chance;

    public void Spawn()
    {
        if (prefabs.Length < 1 || Random.Range(0f, 1f) >= chance)
            return;
        tosaveitemscript t = Instantiate(prefabs[Random.Range(0, prefabs.Length)], transform.position, transform.rotation).GetComponent<tosaveitemscript>();
        if (t != null)
        {
            t.FStart();
            t.Bury();
        }
    }
}
