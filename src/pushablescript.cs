/*
 * Applies push forces to this object's rigidbody. In multiplayer it also sends each push it is
 * allowed to send through sns.s.SPush, with the contact point in local space. PushLocal turns such
 * a local point back into world space and pushes without sending again.
 */
using UnityEngine;

public class pushablescript : MonoBehaviour
{

	public float modifier;

	public bool onlyProjected;

	public bool both;

	public bool pushEvenIfSameParent;

    private Rigidbody RB;

    private Vector3 dir;

    private Vector3 lPos;

    private tosaveitemscript tosave;

    public void PushLocal(Vector3 _dir, Vector3 _pos)
    {
        _pos = transform.TransformPoint(_pos);
        Push(_dir, _pos, false);
    }

    public void Push(Vector3 _dir, Vector3 _pos, bool _sendMulti = true)
    {
        // Without a Rigidbody the push does nothing, and the lookup is retried on every call.
        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
        if (RB != null)
        {
            if (mainscript.M.multi && _sendMulti)
            {
                if (tosave == null)
                {
                    tosave = GetComponentInParent<tosaveitemscript>();
                }
                if (tosave != null)
                {
                    lPos = base.transform.InverseTransformPoint(_pos);
                    sns.s.SPush(tosave.idInSave, _dir, lPos);
                }
            }
            // Scaling by mass gives the same acceleration whatever the mass.
            _dir *= RB.mass * mainscript.M.pushForce;
            if (both)
            {
                // With both set, the push is flattened only when it is already within 45° of
                // horizontal, so steeper pushes keep their vertical part.
                dir = Vector3.ProjectOnPlane(_dir, Vector3.up);
                if (Vector3.Angle(dir, _dir) < 45f)
                {
                    _dir = dir;
                }
            }
            else if (onlyProjected)
            {
                _dir = Vector3.ProjectOnPlane(_dir, Vector3.up);
            }
            // Scaled by the frame time and by modifier, and applied at the contact point so
            // off-center pushes also add torque.
            RB.AddForceAtPosition(_dir * Time.deltaTime * modifier, _pos);
        }
    }
}
