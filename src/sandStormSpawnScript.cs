/*
 * Spawns a storm prefab at random intervals. After each wait of minTime to maxTime seconds it
 * picks a random angle and places storms[prefabid] on a circle of the given radius around the
 * player, with a random yaw. A nonzero lastTime skips the timer reset in Start.
 */
using UnityEngine;

public class sandStormSpawnScript : MonoBehaviour
{
    public float minTime, maxTime, nextTime, lastTime;
    public float radius;
    public int prefabid;
    float r;
    Vector3 pos;

    void Start()
    {
        if (lastTime == 0f)
        {
            UpdTime();
        }
    }

    void UpdTime()
    {
        lastTime = Time.time;
        nextTime = Random.Range(minTime, maxTime);
    }

    void Update()
    {
        if (Time.time >= lastTime + nextTime)
        {
            UpdTime();

            Spawn();
        }
    }

    public void Spawn()
    {
        r = Random.Range(0f, Mathf.PI * 2f);
        // With angle r the point is the player position plus (cos r, 0, sin r) × radius. For
        // example, r = 0 gives radius units along +x.
        pos = mainscript.M.player.transform.position + Vector3.right * Mathf.Cos(r) * radius + Vector3.forward * Mathf.Sin(r) * radius;

        SpawnAt(pos);
    }

    public void SpawnAtPlayer()
    {
        SpawnAt(mainscript.M.player.transform.position);
    }

    public void SpawnAt(Vector3 _pos)
    {
        Instantiate(itemdatabase.d.storms[prefabid], _pos, Quaternion.Euler(0,Random.Range(0f,360f),0));
    }
}
