using UnityEngine;

/// <summary>
/// Switches a body between its animated colliders and its ragdoll: the ragdoll colliders and
/// their Rigidbodies take over (non-kinematic) and the animator stops, or the other way round.
/// </summary>
public class ragdollactivatescript : MonoBehaviour
{
    public Collider[] ragdollColliders = new Collider[0];
    public Collider[] animColliders = new Collider[0];
    public Animator anim;

    public void SetRagdol(bool _on)
    {
        foreach (Collider c in ragdollColliders)
        {
            c.enabled = _on;
            Rigidbody rb = c.GetComponent<Rigidbody>();
            if (rb != null)
                rb.isKinematic = !_on;
        }
        foreach (Collider c in animColliders)
            c.enabled = !_on;
        if (anim != null)
            anim.enabled = !_on;
    }
}
