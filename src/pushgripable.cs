/*
 * Holds a car reference and push state, and measures how far its transform turns about the world
 * up axis.
 */
using UnityEngine;

public class pushgripable : MonoBehaviour
{

    public Transform HT;

    public carscript car;

    public bool inuse;

    public float steerValue;

    public Vector3 pushValue;

    public Vector3 lastForward;

    /// <summary>
    /// Returns the signed yaw since the previous call and stores the new forward, so each call
    /// consumes the change.
    /// </summary>
    public float GetRot()
    {
        float result = Vector3.SignedAngle(lastForward, base.transform.forward, Vector3.up);
        lastForward = base.transform.forward;
        return result;
    }
}
