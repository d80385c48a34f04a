using UnityEngine;

/// <summary>
/// A tumbleweed rolls with thumbleweedMain's wind unless it is inside walls (an interior
/// collider); only one inside walls stays in the save.
/// </summary>
public class thumbleweedScript : MonoBehaviour
{
    public float force;
    Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (rb != null && thumbleweedMain.s != null && !CheckWalls())
            rb.AddForce(thumbleweedMain.s.wind * force);
    }

    public bool CheckWalls()
    {
        foreach (Collider c in mainscript.M.interiorCols)
        {
            if (c != null && c.bounds.Contains(transform.position))
                return true;
        }
        return false;
    }
}
