using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point an attachablescript can be fixed to; attachs lists what hangs on it now.
/// </summary>
public class attachTargetscript : MonoBehaviour
{
    public Transform target;
    public bool dontRemoveAttachedWhenLookingAtThis;
    public List<attachablescript> attachs = new List<attachablescript>();

    void Awake()
    {
        if (target == null)
            target = transform;
    }
    /// <summary>
    /// A target holds one attachable at a time.
    /// </summary>
    public bool CanAttach(attachablescript _a)
    {
        attachs.RemoveAll(a => a == null || !a.attached);
        return attachs.Count == 0;
    }
}
