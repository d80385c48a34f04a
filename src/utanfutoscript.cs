/*
 * Switches a rigidbody's center of mass between two marker transforms depending on whether it is
 * attached, and each frame sets every listed wheel's brake torque to brakeForce while the brake
 * light is on, or to zero while it is off.
 */
using System.Collections.Generic;
using UnityEngine;

public class utanfutoscript : MonoBehaviour
{
    public Rigidbody RB;
    public Transform CenterOfMass;
    public Transform CenterOfMassAttached;
    public List<WheelCollider> wheels;
    public bool attached;
    public rearlights rear;
    public float brakeForce;
    public flashlightscript brake;

    void Start()
    {
        RefreshCenterOffMass(false, null);
    }
    public void RefreshCenterOffMass(bool _attached, rearlights _rear)
    {
        attached = _attached;
        rear = _rear;
        RB = GetComponent<Rigidbody>();
        if (RB != null)
        {
            if (attached)
            {
                // centerOfMass is in local space, so the marker's world position is converted
                // first.
                RB.centerOfMass = transform.InverseTransformPoint(CenterOfMassAttached.position);
            }
            else
            {
                RB.centerOfMass = transform.InverseTransformPoint(CenterOfMass.position);
            }
        }
    }

    private void Update()
    {
        if (brake != null)
        {
            if (brake.ON == true)
            {
                foreach (var i in wheels)
                {
                    i.brakeTorque = brakeForce;
                }
            }
            else
            {
                foreach (var i in wheels)
                {
                    i.brakeTorque = 0;
                }
            }
        }
    }
}
