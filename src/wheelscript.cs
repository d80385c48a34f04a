using UnityEngine;

/// <summary>
/// A wheel rim: its radius is the tyre's when one is fitted in gumiSlot, else the rim's own.
/// </summary>
public class wheelscript : MonoBehaviour
{
    public float rimRadius, radius;
    public partslotscript gumiSlot;

    public void Refresh()
    {
        gumiscript g = gumiSlot != null && gumiSlot.part != null ? gumiSlot.part.p.gumi : null;
        radius = g != null ? g.radius : rimRadius;
    }
}
