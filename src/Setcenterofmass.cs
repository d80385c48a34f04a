/*
 * Applies a custom centre of mass and lets a registered object drop its physics body during a
 * pause and rebuild it afterwards. Pause stores the Rigidbody's drag, mass and velocities, plus
 * every ConfigurableJoint setting, then destroys both. UnPause adds a fresh body and restores
 * those values. It then recreates the joint and points the car, szan, seat, mass and save scripts
 * at the new body. The joint's connected body is kept as a Transform and relinked by a coroutine
 * once that object has a Rigidbody again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class setcenterofmass : MonoBehaviour
{
    public Transform T; public Rigidbody R;
    public bool removeRBOnPause;
    public carscript car;
    public szankoScript szan;
    public bool setRotationBeforeJoin;

    /// <summary>
    /// Set by Pause. UnPause rebuilds only when it is true, so an object that had no body stays
    /// without one.
    /// </summary>
    public bool hadRigidbodyOnPause;
    private float RDrag;
    private float RMass;
    private Vector3 RVelocity, RAngularVelocity;
    private massScript masss;

    /// <summary>
    /// Tells UnPause whether to recreate the joint from the fields below.
    /// </summary>
    private bool hadJoint;
    private ConfigurableJoint j;
    private tosaveitemscript tosave;
    private Transform connectedBody;
    private Vector3 anchor;
    private Vector3 connectedAnchor;
    private ConfigurableJointMotion xMotion;
    private ConfigurableJointMotion yMotion;
    private ConfigurableJointMotion zMotion;
    private ConfigurableJointMotion angularXMotion;
    private ConfigurableJointMotion angularYMotion;
    private ConfigurableJointMotion angularZMotion;
    private SoftJointLimit lowAngularXLimit;
    private SoftJointLimit highAngularXLimit;
    private SoftJointLimit angularYLimit;
    private SoftJointLimit angularZLimit;
    private SoftJointLimit linearLimit;
    private bool enableCollision;
    private bool enablePreprocessing;
    private SoftJointLimitSpring angularXLimitSpring;
    private SoftJointLimitSpring angularYZLimitSpring;
    private SoftJointLimitSpring linearLimitSpring;

    private Rigidbody cr;
    private Quaternion rotBefore;
    void Start()
    {
        if (R == null)
            R = GetComponent<Rigidbody>();

        if (R != null)
            SetCenterOfMass();

        // OnDestroy removes the registration, so a destroyed component does not remain in the
        // list.
        if (removeRBOnPause)
            mainscript.M.SetCenterOfMassList.Add(this);
    }

    private void OnDestroy()
    {
        if (removeRBOnPause && mainscript.M.SetCenterOfMassList.Contains(this))
            mainscript.M.SetCenterOfMassList.Remove(this);
    }

    public void SetCenterOfMass()
    {
        // Rigidbody.centerOfMass is in the body's local space, so T's local position matches it
        // only when T is a direct child of the body's object.
        if (T != null)
            R.centerOfMass = T.localPosition;
    }

    public void Pause()
    {
        if (car != null)
            car.enabled = false;
        // Fetched again because the cached reference may point at a body destroyed by an earlier
        // pause.
        R = GetComponent<Rigidbody>();
        if (R != null)
        {
            hadRigidbodyOnPause = true;
            RDrag = R.drag;
            RMass = R.mass;
            RVelocity = R.velocity;
            RAngularVelocity = R.angularVelocity;


            j = GetComponent<ConfigurableJoint>();
            if(j!=null)
            {
                hadJoint = true;

                SaveJointInfo();

                // The joint is removed before the body, since a joint requires a Rigidbody on the
                // same object.
                Destroy(j);
            }
            else
                hadJoint = false;

            // Destroy takes effect at the end of the frame, so GetComponent can still find this
            // body until then.
            Destroy(R);
        }
        else
            hadRigidbodyOnPause = false;
    }

    public void UnPause()
    {
        R = GetComponent<Rigidbody>();
        // If a body still exists, it is saved and removed at once first, so the rebuild below
        // can add a new one.
        if (hadRigidbodyOnPause && R != null)
        {
            // Calling Pause again records this body's latest drag, mass, velocities and joint
            // settings, so the rebuild uses current values.
            Pause();
            if (hadJoint && j != null)
                DestroyImmediate(j);
            DestroyImmediate(R);
            R = null;
        }
        if (R == null && hadRigidbodyOnPause)
        {
            R = gameObject.AddComponent<Rigidbody>();
            R.drag = RDrag;
            R.mass = RMass;
            // The new body always uses ContinuousDynamic, whatever mode the old one had, because
            // Pause does not store that mode.
            R.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            R.velocity = RVelocity;
            R.angularVelocity = RAngularVelocity;
            SetCenterOfMass();

            // Every script that cached the old body is now pointed at the new one.
            if (car != null)
            {
                car.RB = R;
                car.enabled = true;
            }
            if(szan != null)
            {
                szan.rb = R;
            }


            if (hadJoint)
                SetJointInfo();

            seatscript[] _seats = GetComponentsInChildren<seatscript>();
            for (int i = 0; i < _seats.Length; i++)
                _seats[i].RB = R;

            masss = R.GetComponent<massScript>();
            if(masss != null)
                masss.RB = R;
        }

        if (R != null)
        {
            tosave = R.GetComponent<tosaveitemscript>();
            if (tosave != null)
            {
                tosave.RB = R;
                if (tosave.P != null)
                    tosave.P.RB = R;
                // A buried save item keeps its body kinematic after the rebuild.
                if (tosave.buried)
                    R.isKinematic = true;
            }
        }
    }

    public void SaveJointInfo()
    {
        // Stores the transform, not the Rigidbody, since that body may also be destroyed during
        // the pause; a joint anchored to the world stores null.
        connectedBody = j.connectedBody != null ? j.connectedBody.transform : null;
        anchor = j.anchor;
        connectedAnchor = j.connectedAnchor;
        xMotion = j.xMotion;
        yMotion = j.yMotion;
        zMotion = j.zMotion;
        angularXMotion = j.angularXMotion;
        angularYMotion = j.angularYMotion;
        angularZMotion = j.angularZMotion;
        lowAngularXLimit = j.lowAngularXLimit;
        highAngularXLimit = j.highAngularXLimit;
        angularYLimit = j.angularYLimit;
        angularZLimit = j.angularZLimit;
        linearLimit = j.linearLimit;
        enableCollision = j.enableCollision;
        enablePreprocessing = j.enablePreprocessing;
        angularXLimitSpring = j.angularXLimitSpring;
        angularYZLimitSpring = j.angularYZLimitSpring;
        linearLimitSpring = j.linearLimitSpring;
        // Keeps this object's own rotation, so SetConnectedBody can restore it once the joint is
        // linked.
        if (setRotationBeforeJoin)
            rotBefore = transform.rotation;
    }

    public void SetJointInfo()
    {
        // The object temporarily takes the connected object's rotation, so the joint is created
        // and linked in that pose. SetConnectedBody then restores rotBefore.
        if (setRotationBeforeJoin && connectedBody != null)
            transform.rotation = connectedBody.rotation;

        j = gameObject.AddComponent<ConfigurableJoint>();

        j.anchor = anchor;
        j.connectedAnchor = connectedAnchor;
        j.xMotion = xMotion;
        j.yMotion = yMotion;
        j.zMotion = zMotion;
        j.angularXMotion = angularXMotion;
        j.angularYMotion = angularYMotion;
        j.angularZMotion = angularZMotion;
        j.lowAngularXLimit = lowAngularXLimit;
        j.highAngularXLimit = highAngularXLimit;
        j.angularYLimit = angularYLimit;
        j.angularZLimit = angularZLimit;
        j.linearLimit = linearLimit;
        j.enableCollision = enableCollision;
        j.enablePreprocessing = enablePreprocessing;
        j.angularXLimitSpring = angularXLimitSpring;
        j.angularYZLimitSpring = angularYZLimitSpring;
        j.linearLimitSpring = linearLimitSpring;

        // The connected body is linked later, because the object it points to may still be waiting
        // for its own Rigidbody to be rebuilt.
        StartCoroutine(C_SetConnectedBody());
    }

    public IEnumerator C_SetConnectedBody()
    {
        // Retries once per frame until linking succeeds. If the connected object never regains a
        // Rigidbody, the coroutine keeps looping.
        while (!SetConnectedBody())
            yield return new WaitForEndOfFrame();
    }
    public bool SetConnectedBody()
    {
        // A joint anchored to the world stored a null transform, so there is nothing to link and
        // this counts as done.
        if (connectedBody == null)
            return true;
        cr = connectedBody.GetComponent<Rigidbody>();
        if (cr == null)
        {
            return false;
        }

        j.connectedBody = cr;

        if (setRotationBeforeJoin)
            transform.rotation = rotBefore;
        return true;
    }
}
