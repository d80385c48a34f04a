using System.Linq;
using UnityEngine;

/// <summary>
/// A melee weapon: while held (handling set by pickupable) each swing strikes the first thing in
/// reach that is not the player's, as an impact of the given force.
/// </summary>
public class meleeweaponscript : MonoBehaviour
{
    public weaponhandlingscript handling;
    public float force;

    void Update()
    {
        if (handling == null || !handling.Swing())
            return;
        Transform t = handling.transform;
        Transform holder = mainscript.M.player.transform.root;
        foreach (RaycastHit hit in Physics.RaycastAll(t.position, t.forward, handling.reach).OrderBy(h => h.distance))
        {
            if (hit.transform.IsChildOf(transform) || hit.transform.IsChildOf(holder))
                continue;
            breakchilds bc = hit.collider.GetComponent<breakchilds>();
            breakablescript b = hit.collider.GetComponentInParent<breakablescript>();
            if (bc != null)
                bc.TryBreak(force);
            else if (b != null)
                b.TryBreak(force);
            return;
        }
    }
}
