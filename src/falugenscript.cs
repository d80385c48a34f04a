using UnityEngine;

/// <summary>
/// Fills a village's places with houses chosen by the building's seed, so the same village is
/// built the same way every time it is placed.
/// </summary>
public class falugenscript : MonoBehaviour
{
    public Transform[] points;
    public GameObject[] prefabs;
    public float chance;

    public void FStart(int _seed)
    {
        System.Random r = new System.Random(_seed);
        foreach (Transform p in points)
        {
            if (prefabs.Length > 0 && r.NextDouble() < chance)
                Instantiate(prefabs[r.Next(prefabs.Length)], p.position, p.rotation, transform);
        }
    }
}
