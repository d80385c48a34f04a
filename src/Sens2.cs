/*
 * A sphere-overlap sensor polled every physics step. Any hit sets sensed, with T as the first
 * collider returned and T2 as all of them. After hits stop, the results are cleared only after
 * three more empty steps.
 */
using UnityEngine;

public class sens2 : MonoBehaviour
{
    public LayerMask LM;
    public int v;
    public bool sensed = false;
    public float radius;
    public Collider T;
    public Collider[] T2, cols;
    private void FixedUpdate()
    {
        if (v > 0)
        {
            v--;
        }
        else
        {
            sensed = false;
            T = null;
            T2 = null;
        }
        cols = Physics.OverlapSphere(transform.position, radius, LM);
        if(cols.Length!=0) {
            sensed = true;
            v = 3;
            T = cols[0];
            T2 = cols;
        }
    }
}
