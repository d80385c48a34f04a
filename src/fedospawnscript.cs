using UnityEngine;

/// <summary>
/// Puts its creature on the ground minDist..maxDist from the player (the ground found from
/// above; without ground at the player's height).
/// </summary>
public class fedospawnscript : MonoBehaviour
{
    public GameObject prefab;
    public float minDist = 20f;
    public float maxDist = 40f;

    public void DoSpawn()
    {
        Vector3 pos = mainscript.M.player.transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(minDist, maxDist);
        RaycastHit hit;
        if (Physics.Raycast(pos + Vector3.up * 1000f, Vector3.down, out hit, Mathf.Infinity))
            pos = hit.point;
        GameObject go = Instantiate(prefab, pos + Vector3.up * 0.5f, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
        tosaveitemscript t = go.GetComponent<tosaveitemscript>();
        if (t != null)
            t.FStart();
    }
}
