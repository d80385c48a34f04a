using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns tumbleweeds on the ground at radius from the player every minTime to maxTime seconds,
/// up to maxCount at once (a forced spawn ignores the count), and holds the wind they roll with.
/// </summary>
public class thumbleweedMain : MonoBehaviour
{
    public static thumbleweedMain s;
    public GameObject prefab;
    public float minTime, maxTime;
    public float radius, height;
    public int maxCount;
    public Vector3 wind;
    public List<thumbleweedScript> weeds = new List<thumbleweedScript>();
    float nextTime;

    void Awake()
    {
        s = this;
    }

    void Start()
    {
        if (wind == Vector3.zero)
            wind = Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward;
        nextTime = Time.time + Random.Range(minTime, maxTime);
    }

    void Update()
    {
        if (Time.time >= nextTime)
        {
            nextTime = Time.time + Random.Range(minTime, maxTime);
            Spawn(false);
        }
    }

    public void Spawn(bool _force)
    {
        weeds.RemoveAll(w => w == null);
        if (!_force && weeds.Count >= maxCount)
            return;
        float r = Random.Range(0f, Mathf.PI * 2f);
        Vector3 pos = mainscript.M.player.transform.position + new Vector3(Mathf.Cos(r), 0, Mathf.Sin(r)) * radius;
        pos.y = (float)(mainscript.M.mainWorld.coord.y + TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(pos.x, pos.z), true, true, true)) + height;
        GameObject g = Instantiate(prefab, pos, Quaternion.Euler(0, Random.Range(0f, 360f), 0));
        weeds.Add(g.GetComponent<thumbleweedScript>());
        if (g.GetComponent<tosaveitemscript>() != null)
            g.GetComponent<tosaveitemscript>().FStart();
    }
}
