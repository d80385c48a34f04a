/*
 * Bends a bone chain toward a target each frame with backward and forward reach passes, then turns
 * each bone so its rest direction points at its new child. Start walks up chainLength parents from
 * endBone and records segment lengths, rest directions and rotations. It then reparents every bone
 * under this object. LateUpdate runs the solver toward an optional pole first, then toward the
 * target.
 */
using UnityEngine;

public class IKscript : MonoBehaviour
{
    public Transform target;

    public bool usePole;

    public Transform pole;

    public Transform endBone;

    public int chainLength;

    public bool forceEnd;

    public bool stretch;

    public Vector3 offsets;

    private float sumLength;

    private float sumLengthSqr;

    private Quaternion endBoneOffset;

    private Transform[] bones;

    private float[] lengths;

    private Vector3[] startDirs;

    private Quaternion[] startRots;

    private void Start()
    {
        // bones[0] is the root and bones[chainLength] is endBone; for example, chainLength 2 holds
        // endBone, its parent and its grandparent.
        bones = new Transform[chainLength + 1];
        bones[chainLength] = endBone;
        for (int i = chainLength - 1; i >= 0; i--)
        {
            bones[i] = bones[i + 1].parent;
        }
        sumLength = 0f;
        lengths = new float[chainLength];
        for (int i = 0; i < chainLength; i++)
        {
            lengths[i] = (bones[i].position - bones[i + 1].position).magnitude;
            sumLength += lengths[i];
        }
        // The end bone's rotation relative to the target at start; DoStuff reapplies it so the end
        // bone keeps that offset as the target turns.
        endBoneOffset = Quaternion.Inverse(target.rotation) * endBone.rotation;
        startDirs = new Vector3[chainLength];
        for (int i = chainLength - 1; i >= 0; i--)
        {
            startDirs[i] = bones[i + 1].position - bones[i].position;
        }
        // After reparenting, every bone's localPosition is in this object's space, so the position
        // differences taken in DoStuff can be compared across bones.
        for (int j = 0; j < bones.Length; j++)
        {
            bones[j].parent = base.transform;
        }
        startRots = new Quaternion[chainLength];
        for (int i = chainLength - 1; i >= 0; i--)
        {
            startRots[i] = bones[i].rotation;
        }
        sumLengthSqr = sumLength * sumLength;
    }

    private void LateUpdate()
    {
        if (target != null && endBone != null)
        {
            if (usePole && pole != null)
            {
                DoStuff(pole);
            }
            DoStuff(target);
        }
    }

    public void DoStuff(Transform _target)
    {
        endBone.position = _target.position;
        // Backward pass: working from the bone before the end, each bone is placed on the line
        // toward its child at its stored length; bones[0] stays in place.
        for (int i = chainLength - 1; i > 0; i--)
        {
            bones[i].position = bones[i + 1].position + (bones[i].position - bones[i + 1].position).normalized * lengths[i];
        }
        // Forward pass: bones are laid out again from the root outward at their stored lengths,
        // which can pull endBone off the target.
        for (int i = 1; i < bones.Length; i++)
        {
            bones[i].position = bones[i - 1].position + (bones[i].position - bones[i - 1].position).normalized * lengths[i - 1];
        }
        endBone.position = _target.position;
        // This second backward pass stops before bones[1], so bones[0] and bones[1] keep their
        // forward-pass positions.
        for (int i = chainLength - 1; i > 1; i--)
        {
            bones[i].position = bones[i + 1].position + (bones[i].position - bones[i + 1].position).normalized * lengths[i];
        }
        // Stretching applies only when the target is farther from this object than the whole
        // chain. Each bone then moves toward the target by its preceding segment's share of the
        // total; segments of 1 and 3 give 0.25 and 0.75.
        if (stretch && (target.position - base.transform.position).sqrMagnitude > sumLengthSqr)
        {
            for (int j = 1; j < bones.Length; j++)
            {
                bones[j].position = Vector3.Lerp(bones[j].position, target.position, Mathf.InverseLerp(0f, sumLength, lengths[j - 1]));
            }
        }
        if (forceEnd)
        {
            endBone.position = _target.position;
        }
        endBone.rotation = _target.rotation * endBoneOffset;
        for (int i = chainLength - 1; i >= 0; i--)
        {
            // Each parent bone gets its start rotation, turned by the rotation from its rest
            // direction to its current direction toward its child, and then offsets applied as
            // Euler angles.
            bones[i].localRotation = Quaternion.FromToRotation(startDirs[i], bones[i + 1].localPosition - bones[i].localPosition) * startRots[i] * Quaternion.Euler(offsets);
        }
    }
}
