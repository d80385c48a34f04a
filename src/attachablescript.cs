using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item that is attached to an attachTargetscript or glued to a surface: it hangs, without its
/// Rigidbody, under an attach point. The save keeps the target item (targetTosave), the collider
/// (colliderOrTarget false) or attach target (true) of it by index, and the point's local position.
/// </summary>
public class attachablescript : MonoBehaviour
{
    public tosaveitemscript tosave;
    public List<Collider> C = new List<Collider>();
    public bool onlyToPoint;
    public bool ignorePoints;
    public float offsetback;
    public bool useColliderAttachPoint;
    public bool lockRotation;
    public bool parentAtAttach;
    public bool attached;
    // Attached in the save but its target is not here yet: Refresh attaches it when it is.
    public bool reatach;
    public bool dontSendMulti;
    public tosaveitemscript targetTosave;
    public bool hasColliderOrTarget;
    public bool colliderOrTarget;
    public int colliderOrTargetId;
    public Vector3 pointLocalPos;
    Transform point;
    bool ownPoint;
    attachTargetscript target;
    pickupable P;

    public void Attach(attachTargetscript _target)
    {
        Fix(_target.target, _target, false, true);
    }
    public void Attach(Transform _point, RaycastHit _hit, attachTargetscript _target)
    {
        Fix(_point, _target, true, true);
    }
    /// <summary>
    /// Glued on the hit collider.
    /// </summary>
    public void Attach(Transform _point, RaycastHit _hit)
    {
        Fix(_point, null, true, true);
    }

    void Fix(Transform _point, attachTargetscript _target, bool _ownPoint, bool _place)
    {
        if (attached)
            Detach();
        if (P == null)
            P = GetComponent<pickupable>();
        if (tosave == null)
            tosave = GetComponent<tosaveitemscript>();
        if (_place)
        {
            if (lockRotation)
                transform.rotation = _point.rotation;
            fpscontroller player = mainscript.M.player;
            if ((parentAtAttach || useColliderAttachPoint) && C.Count > 0 && (player == null || !player.attachableOriginToggle))
            {
                // The collider point nearest to the attach point is moved onto it.
                Vector3 best = transform.position;
                float dist = float.MaxValue;
                foreach (Collider c in C)
                {
                    Vector3 cp = c.ClosestPoint(_point.position);
                    if ((cp - _point.position).sqrMagnitude < dist)
                    {
                        dist = (cp - _point.position).sqrMagnitude;
                        best = cp;
                    }
                }
                transform.position += _point.position - best;
            }
            else
            {
                transform.position = _point.position;
            }
        }
        point = _point;
        ownPoint = _ownPoint;
        target = _target;
        if (target != null)
            target.attachs.Add(this);
        targetTosave = point.GetComponentInParent<tosaveitemscript>();
        // pointLocalPos is kept in the space of the attach target, the glued collider or else the
        // target item.
        Transform anchor = point;
        hasColliderOrTarget = false;
        colliderOrTarget = target != null;
        colliderOrTargetId = -1;
        if (targetTosave != null)
        {
            if (target != null)
            {
                colliderOrTargetId = System.Array.IndexOf(targetTosave.attachTargets, target);
                anchor = target.target;
            }
            else if (point.parent != null)
            {
                colliderOrTargetId = System.Array.IndexOf(targetTosave.GetComponentsInChildren<Collider>(true), point.parent.GetComponent<Collider>());
                anchor = point.parent;
            }
            hasColliderOrTarget = colliderOrTargetId >= 0;
            if (!hasColliderOrTarget)
                anchor = targetTosave.transform;
        }
        pointLocalPos = anchor.InverseTransformPoint(point.position);
        if (P != null && P.RB != null)
        {
            P.RBs = new mainscript.RBStore(P.RB);
            Destroy(P.RB);
            P.RB = null;
        }
        transform.parent = point;
        attached = true;
        reatach = false;
        if (P != null)
            P.Crafted();
        SendMulti();
    }

    public void Detach()
    {
        if (!attached)
            return;
        attached = false;
        if (target != null)
            target.attachs.Remove(this);
        target = null;
        transform.parent = null;
        if (ownPoint && point != null)
            Destroy(point.gameObject);
        point = null;
        if (P != null)
        {
            if (P.RBs != null)
                P.RB = P.RBs.AddRB(gameObject);
            P.Crafted();
        }
        SendMulti();
    }

    /// <summary>
    /// Attaches again from saved or received data without moving the item.
    /// </summary>
    public void Load(Vector3 _pos)
    {
        pointLocalPos = _pos;
        if (targetTosave == null)
        {
            reatach = true;
            return;
        }
        attachTargetscript t = null;
        Transform anchor = targetTosave.transform;
        if (hasColliderOrTarget)
        {
            if (colliderOrTarget)
            {
                t = targetTosave.attachTargets[colliderOrTargetId];
                anchor = t.target;
            }
            else
            {
                anchor = targetTosave.GetComponentsInChildren<Collider>(true)[colliderOrTargetId].transform;
            }
        }
        Transform p = new GameObject("attachPoint").transform;
        p.parent = anchor;
        p.localPosition = _pos;
        p.localRotation = Quaternion.identity;
        Fix(p, t, true, false);
    }

    public void Refresh()
    {
        if (reatach && !attached && targetTosave != null)
            Load(pointLocalPos);
    }

    /// <summary>
    /// Held items can go through things: their colliders turn to triggers (_held) or off.
    /// </summary>
    public void SetCollider(bool _on)
    {
        SetCollider(_on, false);
    }
    public void SetCollider(bool _on, bool _held)
    {
        foreach (Collider c in C)
        {
            if (_on)
            {
                c.enabled = true;
                c.isTrigger = false;
            }
            else if (_held)
                c.isTrigger = true;
            else
                c.enabled = false;
        }
    }

    public void SendMulti()
    {
        if (dontSendMulti)
        {
            dontSendMulti = false;
            return;
        }
        if (mainscript.M.multi && tosave != null)
            sns.s.SAttachable(tosave.idInSave, attached, hasColliderOrTarget, colliderOrTarget, colliderOrTargetId, targetTosave != null ? targetTosave.idInSave : -1, pointLocalPos);
    }
}
