using UnityEngine;

/// <summary>
/// Spawns creatures (rabbits) on the ground minDist..maxDist from the player. While on (START,
/// STOP) it tries every minTime..maxTime seconds, unless the AI is disabled or maxAlive of them
/// live already.
/// </summary>
public class aispawn : MonoBehaviour
{
    public GameObject prefab;
    public bool on = true;
    public float minTime = 20f;
    public float maxTime = 60f;
    public float minDist = 40f;
    public float maxDist = 80f;
    public int maxAlive = 10;
    float nextTime;

    void Start()
    {
        NextTime();
    }

    void NextTime()
    {
        nextTime = Time.time + Random.Range(minTime, maxTime);
    }

    void Update()
    {
        if (!on || Time.time < nextTime)
            return;
        NextTime();
        if (!mainscript.M.AIDisable && mainscript.M.nyulAlive < maxAlive)
            TrySpawn();
    }

    public void TrySpawn()
    {
        Vector3 pos = mainscript.M.player.transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(minDist, maxDist);
        RaycastHit hit;
        if (!Physics.Raycast(pos + Vector3.up * 1000f, Vector3.down, out hit, Mathf.Infinity))
            return;
        GameObject go = Instantiate(prefab, hit.point + Vector3.up * 0.5f, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
        tosaveitemscript t = go.GetComponent<tosaveitemscript>();
        if (t != null)
            t.FStart();
    }

    public void START()
    {
        on = true;
        NextTime();
    }

    public void STOP()
    {
        on = false;
    }
}
