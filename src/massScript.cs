using UnityEngine;

/// <summary>
/// Mass of an object: its own plus whatever hangs in it without a Rigidbody of its own
/// (mounted parts, stored items, worn things), each child counted through its own massScript.
/// Upd writes it to the Rigidbody (a held item keeps the carry mass) and tells the parent.
/// </summary>
public class massScript : MonoBehaviour
{
    public float mass = 1f;
    public int maxCountIfSpawnedInBox;
    public Rigidbody RB;

    void Awake()
    {
        if (RB == null)
            RB = GetComponent<Rigidbody>();
    }

    public float OwnMass()
    {
        return mass;
    }

    public float Mass()
    {
        return mass + ChildMass(transform);
    }

    float ChildMass(Transform _t)
    {
        float m = 0f;
        for (int i = 0; i < _t.childCount; i++)
        {
            Transform c = _t.GetChild(i);
            if (c.GetComponent<Rigidbody>() != null)
                continue;
            massScript ms = c.GetComponent<massScript>();
            m += ms != null ? ms.Mass() : ChildMass(c);
        }
        return m;
    }

    public void Upd()
    {
        if (RB == null)
            RB = GetComponent<Rigidbody>();
        pickupable p = GetComponent<pickupable>();
        if (RB != null && (p == null || !p.pickedUp))
            RB.mass = Mass();
        if (transform.parent != null)
        {
            massScript up = transform.parent.GetComponentInParent<massScript>();
            if (up != null)
                up.Upd();
        }
    }

    public bool AddRB()
    {
        if (RB != null)
            return false;
        RB = gameObject.AddComponent<Rigidbody>();
        RB.mass = Mass();
        return true;
    }

    public void RemoveRB()
    {
        if (RB != null)
            Destroy(RB);
        RB = null;
    }
}
