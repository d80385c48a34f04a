using UnityEngine;

/// <summary>
/// A tool rubbed over a surface (wire brush, pointing finger): force is how fast the looked-at point
/// slides over the same collider, per second, while Use is called on consecutive frames.
/// </summary>
public class objSlideOnColliderScript : MonoBehaviour
{
    public LayerMask LM;
    public float distance;
    public float force;
    public bool doingWork;
    public bool disabled;
    Vector3 lastPoint;
    Collider lastCol;
    bool usedNow;
    bool usedLast;

    public void Equipped()
    {
        force = 0f;
    }
    public void Use(Transform ghead, Transform head, Transform gyro)
    {
        force = 0f;
        usedNow = true;
        if (Physics.Raycast(ghead.position, ghead.forward, out RaycastHit hit, distance, LM))
        {
            if (usedLast && hit.collider == lastCol && Time.deltaTime > 0f)
                force = (hit.point - lastPoint).magnitude / Time.deltaTime;
            lastPoint = hit.point;
            lastCol = hit.collider;
        }
        else
        {
            lastCol = null;
        }
    }
    void LateUpdate()
    {
        usedLast = usedNow;
        usedNow = false;
    }
    /// <summary>
    /// A worn-out tool: it no longer washes, and a wire brush loses its bristles.
    /// </summary>
    public void Disable()
    {
        disabled = true;
        drotkefescript d = GetComponent<drotkefescript>();
        if (d != null)
            d.Disable();
    }
}
