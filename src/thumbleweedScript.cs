using UnityEngine;

/// <summary>
/// A tumbleweed rolls with thumbleweedMain's wind unless it is inside walls (an interior
/// collider); only one inside walls stays in the save.
/// </summary>
public class thumbleweedScript : MonoBehaviour
{
    public Rigidbody RB;
    public float force;

    void FixedUpdate()
    {
        if (RB != null && thumbleweedMain.s != null && !CheckWalls())
            RB.AddForce(thumbleweedMain.s.wind * force);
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
