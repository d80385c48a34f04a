using UnityEngine;

/// <summary>
/// A part that mounts into a partslotscript whose maintipus and tipus it shares; slot is the slot
/// it sits in, or null.
/// </summary>
public class partscript : MonoBehaviour
{
    public pickupable p;
    public partslotscript slot;
    public Transform T;
    public Vector3 localRotationAfterMount;
    public partslotscript cover_CantCraftIfCovered;
    public string[] maintipus;
    public string[] tipus;
    public tosaveitemscript tosaveitem;
    bool started;

    void Start()
    {
        FStart();
    }
    public void FStart()
    {
        if (started)
            return;
        started = true;
        if (p == null)
            p = GetComponent<pickupable>();
        if (tosaveitem == null)
            tosaveitem = GetComponent<tosaveitemscript>();
        p.part = this;
        // The slot stores and destroys the Rigidbody on mount, so the pickupable must have found
        // it first.
        if (!p.started)
            p.FStart();
    }
    /// <summary>
    /// Marks the part mounted or unmounted; an UnCraft refused by a cover leaves it marked
    /// mounted.
    /// </summary>
    public void Crafted(bool _crafted)
    {
        p.crafted = _crafted;
    }
    /// <summary>
    /// The nearest free slot around the held part that this part fits (mainscript scanLayer within
    /// defScanRadius), or null. Slots on the part itself and on a held carrier are skipped.
    /// </summary>
    public partslotscript Scan()
    {
        FStart();
        if (p.dontMount)
            return null;
        partslotscript best = null;
        float bestDist = float.MaxValue;
        foreach (Collider c in Physics.OverlapSphere(transform.position, mainscript.M.defScanRadius, mainscript.M.scanLayer))
        {
            partslotscript s = c.GetComponent<partslotscript>();
            if (s == null || s.cantCraft || s.transform.IsChildOf(transform) || (s.pick != null && s.pick.pickedUp) || !s.CanCraft(this))
                continue;
            float d = (s.transform.position - transform.position).sqrMagnitude;
            if (d < bestDist)
            {
                bestDist = d;
                best = s;
            }
        }
        return best;
    }
}
