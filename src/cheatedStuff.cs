using UnityEngine;

/// <summary>
/// Marks what the developer panel spawned: it lists itself in mainscript.cheatedStuffs, and Delete
/// removes the object with its saved items.
/// </summary>
public class cheatedStuff : MonoBehaviour
{
    void Start()
    {
        mainscript.M.cheatedStuffs.Add(this);
    }

    public void Delete()
    {
        foreach (tosaveitemscript ts in GetComponentsInChildren<tosaveitemscript>())
        {
            ts.removeFromMemory = true;
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if (mainscript.M != null)
            mainscript.M.cheatedStuffs.Remove(this);
    }
}
