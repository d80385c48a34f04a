/*
 * Scatters gib pieces and removes them later. A gibMain object randomly rotates, spins, offsets
 * and pushes its listed children once in Start, then detaches them and destroys itself. Other
 * objects are removed in Update. In distance mode that happens once the player is life units away.
 * Otherwise colliders switch off at 95% of life and the object is destroyed at life.
 */
using UnityEngine;

public class gibscript : MonoBehaviour
{
    public bool gibMain;

    public Transform[] childs;

    public bool gibMainDontRot;

    public bool gibMainAddSmallPos;

    public bool distance;

    public float life;

    public float life2;

    public float startTime;

    public bool colsOff;

    private mainscript m;

    private Vector3 childCenter;

    private void Start()
    {
        m = mainscript.M;
        startTime = Time.time;
        // The time at which colliders switch off; life 10 gives 9.5 s.
        life2 = life * 0.95f;
        if (gibMain)
        {
            if (!gibMainDontRot)
            {
                // Each child gets up to two random rotations and a random spin, each with a 50%
                // chance, within the main script's gib limits.
                for (int i = 0; i < childs.Length; i++)
                {
                    if ((double)Random.Range(0f, 1f) < 0.5)
                    {
                        childs[i].Rotate(Random.Range(0f - mainscript.M.gibMainChildsRandomRot, mainscript.M.gibMainChildsRandomRot), Random.Range(0f - mainscript.M.gibMainChildsRandomRot, mainscript.M.gibMainChildsRandomRot), Random.Range(0f - mainscript.M.gibMainChildsRandomRot, mainscript.M.gibMainChildsRandomRot));
                    }
                    if ((double)Random.Range(0f, 1f) < 0.5)
                    {
                        childs[i].Rotate(Random.Range(0f - mainscript.M.gibMainChildsRandomRot, mainscript.M.gibMainChildsRandomRot), Random.Range(0f - mainscript.M.gibMainChildsRandomRot, mainscript.M.gibMainChildsRandomRot), Random.Range(0f - mainscript.M.gibMainChildsRandomRot, mainscript.M.gibMainChildsRandomRot));
                    }
                    if ((double)Random.Range(0f, 1f) < 0.5)
                    {
                        // Every child that rolls the spin needs a Rigidbody.
                        childs[i].GetComponent<Rigidbody>().AddTorque(Random.onUnitSphere * Random.Range(0f, mainscript.M.gibMainChildsAddForce), ForceMode.VelocityChange);
                    }
                }
            }
            if (gibMainAddSmallPos)
            {
                // childCenter is a running pairwise average rather than a true mean, so later
                // children weigh more: children at x 0, 0 and 4 give 2, while the mean is about
                // 1.33.
                childCenter = childs[0].position;
                for (int j = 1; j < childs.Length; j++)
                {
                    childCenter = (childCenter + childs[j].position) * 0.5f;
                }
                for (int k = 0; k < childs.Length; k++)
                {
                    if ((double)Random.Range(0f, 1f) < 0.5)
                    {
                        // Pushes the child outward from that center by a random distance.
                        childs[k].position += (childs[k].position - childCenter).normalized * Random.Range(0f, mainscript.M.gibMainChildsRandomPos);
                    }
                    if ((double)Random.Range(0f, 1f) < 0.5)
                    {
                        childs[k].position += Random.onUnitSphere * Random.Range(0f, mainscript.M.gibMainChildsRandomPos);
                    }
                    if ((double)Random.Range(0f, 1f) < 0.5)
                    {
                        childs[k].GetComponent<Rigidbody>().AddForce(Random.onUnitSphere * Random.Range(0f, mainscript.M.gibMainChildsAddForce), ForceMode.VelocityChange);
                    }
                }
            }
            // Detaching first keeps the children alive as separate objects when this one is
            // destroyed.
            base.transform.DetachChildren();
            Object.Destroy(base.gameObject);
        }
    }

    private void Update()
    {
        if (distance)
        {
            // In distance mode life is a distance, not a time, and colliders are never switched
            // off.
            if (Vector3.Distance(m.player.transform.position, base.transform.position) >= life)
            {
                Object.Destroy(base.gameObject);
            }
        }
        else if (colsOff)
        {
            // colsOff is set after the collider pass, so from then on the object only waits out
            // its full lifetime; setting it beforehand skips that pass.
            if (Time.time - startTime >= life)
            {
                Object.Destroy(base.gameObject);
            }
        }
        else if (Time.time - startTime >= life2)
        {
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                collider.enabled = false;
            }
            colsOff = true;
        }
    }
}
