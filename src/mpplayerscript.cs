/*
 * Manages a multiplayer player's collision body: its colliders start disabled and switch on after
 * a delay, UpdCollider reshapes the body capsule from head positions and crouch amount and swaps
 * rigidbody and layer between sitting and standing, and IgnoreCollision toggles contacts with
 * another object's colliders.
 */
using UnityEngine;
using System.Collections;

public class mpplayerscript : MonoBehaviour
{
    public float startTime;
    public bool readyToMove = false;
    public playermodeloutfitscript outfit;
    public playeranimationscript anim;
    public helptextscript nameText;
    public AudioSource SVoice;
    public GameObject GTestVoice;
    public Transform handParent;
    public massScript mass;
    public bool zooming;
    public Collider[] cols;
    public Transform HeadCollider;
    public CapsuleCollider CBody;
    public Transform THead;
    public Transform TProneHeadPos;
    public float minBodyRadius;
    public float maxBodyRadius;
    /// <summary>
    /// Colliders stay off for the first 3 seconds after spawning.
    /// </summary>
    void Start()
    {
        startTime = Time.time;
        EnableColliders(false);
        StartCoroutine(EnableCollidersWithDelay(3f, true));
    }
    IEnumerator EnableCollidersWithDelay(float _delay, bool _enable)
    {
        yield return new WaitForSeconds(_delay);
        EnableColliders(_enable);
    }
    public void EnableColliders(bool _enable)
    {
        for (int a = 0; a < cols.Length; a++)
        {
            cols[a].enabled = _enable;
        }
    }
    /// <summary>
    /// On standing up the colliders go off for 1 second; sitting removes the rigidbody, standing
    /// adds it, sets rotation constraints only when AddRB returns true, and zeroes its velocities.
    /// </summary>
    public void UpdCollider(float _duck,bool _sitting)
    {
        if(lastSitting && !_sitting)
        {
            EnableColliders(false);
            StartCoroutine(EnableCollidersWithDelay(1f, true));
        }
        if (_sitting)
        {
            mass.RemoveRB();
        }
        else
        {
            if(mass.AddRB())
                mass.RB.constraints = RigidbodyConstraints.FreezeRotation;
            mass.RB.angularVelocity = Vector3.zero;
            mass.RB.velocity = Vector3.zero;
        }
        
        HeadCollider.position = THead.position;
        // The capsule spans vertically from the prone head point to head height. Example: prone
        // point (1,0.3,2) and head y 1.7 give centre (1,1.0,2) and height 1.4.
        hposy = TProneHeadPos.position;
        hposy.y = THead.position.y;
        CBody.transform.position = (hposy + TProneHeadPos.position) * 0.5f;
        CBody.height = Vector3.Distance(hposy, TProneHeadPos.position);
        // _duck 0 gives minBodyRadius, 1 gives maxBodyRadius; Mathf.Lerp clamps values outside
        // that range.
        CBody.radius = Mathf.Lerp(minBodyRadius, maxBodyRadius, _duck);
        for (int a = 0; a < cols.Length; a++)
        {
            if (_sitting)
            {
                cols[a].gameObject.layer = 10;
            }
            else
            {
                cols[a].gameObject.layer = 0;
            }
        }
        lastSitting = _sitting;

    }
    /// <summary>
    /// Applies the flag to every pair of a collider under _t and a player collider.
    /// </summary>
    public void IgnoreCollision(Transform _t,bool _ignore)
    {
        Collider[] cs = _t.GetComponentsInChildren<Collider>();
        for (int a = 0; a < cs.Length; a++)
        {
            for (int aa = 0; aa < cols.Length; aa++)
            {
                Physics.IgnoreCollision(cs[a], cols[aa], _ignore);
            }
        }
    }
    Vector3 hposy;
    bool lastSitting;
}
