/*
 * Temporarily removes this object from physics and later restores it. FreezeStart copies every
 * setting of a CharacterJoint on the object (or, when there is none, of a ConfigurableJoint) into
 * a plain data object and destroys the joint. Freeze then removes the Rigidbody. UnFreezeStart
 * adds a fresh Rigidbody and asks the nearest massScript to Upd. UnFreeze rebuilds the joint from
 * the copy and reattaches it to the Rigidbody currently on the stored connected transform. The
 * freezed flag gates Freeze and both unfreeze calls. Call UnFreezeStart before UnFreeze, because a
 * Unity joint needs a Rigidbody on its own object.
 */
using UnityEngine;

public class jointHelpScript : MonoBehaviour
{
    /// <summary>
    /// Holds a snapshot of the CharacterJoint settings that UnFreeze writes back. Vector3,
    /// SoftJointLimit and SoftJointLimitSpring are value types, so the snapshot stays unchanged
    /// after the joint it came from is destroyed.
    /// </summary>
    public class CharacterJointData
    {
        public Vector3 anchor;
        public Vector3 axis;
        public bool autoConfigureConnectedAnchor;
        public Vector3 connectedAnchor;
        public Vector3 swingAxis;
        public SoftJointLimitSpring twistLimitSpring;
        public SoftJointLimit lowTwistLimit;
        public SoftJointLimit highTwistLimit;
        public SoftJointLimitSpring swingLimitSpring;
        public SoftJointLimit swing1Limit;
        public SoftJointLimit swing2Limit;

        public bool enableProjection;
        public float projectionDistance;
        public float projectionAngle;

        public float breakForce;
        public float breakTorque;
        public bool enableCollision;
        public bool enablePreprocessing;
        public float massScale;
        public float connectedMassScale;

    }
    /// <summary>
    /// Holds the same kind of snapshot for a ConfigurableJoint, including motions, limits, drives
    /// and targets. Only one of DCharacter and DConfigurable is filled by a single FreezeStart
    /// call, depending on which joint was found first.
    /// </summary>
    public class ConfigurableJointData
    {
        public Vector3 anchor;
        public Vector3 axis;
        public bool autoConfigureConnectedAnchor;
        public Vector3 connectedAnchor;
        public Vector3 secondaryAxis;
        public ConfigurableJointMotion xMotion;
        public ConfigurableJointMotion yMotion;
        public ConfigurableJointMotion zMotion;
        public ConfigurableJointMotion angularXMotion;
        public ConfigurableJointMotion angularYMotion;
        public ConfigurableJointMotion angularZMotion;
        public SoftJointLimitSpring linearLimitSpring;
        public SoftJointLimit linearLimit;
        public SoftJointLimitSpring angularXLimitSpring;
        public SoftJointLimit lowAngularXLimit;
        public SoftJointLimit highAngularXLimit;
        public SoftJointLimitSpring angularYZLimitSpring;
        public SoftJointLimit angularYLimit;
        public SoftJointLimit angularZLimit;
        public Vector3 targetPosition;
        public Vector3 targetVelocity;
        public JointDrive xDrive;
        public JointDrive yDrive;
        public JointDrive zDrive;
        public Quaternion targetRotation;
        public Vector3 targetAngularVelocity;
        public RotationDriveMode rotationDriveMode;
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
        public JointDrive slerpDrive;
        public JointProjectionMode projectionMode;
        public float projectionDistance;
        public float projectionAngle;
        public bool configuredInWorldSpace;
        public bool swapBodies;

        public float breakForce;
        public float breakTorque;
        public bool enableCollision;
        public bool enablePreprocessing;
        public float massScale;
        public float connectedMassScale;

    }
    /// <summary>
    /// Holds the Rigidbody that Freeze destroyed. After destruction, Unity's overloaded equality
    /// makes this reference compare equal to null, and UnFreezeStart relies on that to decide
    /// whether to add a new body.
    /// </summary>
    Rigidbody RB;
    CharacterJoint joint;
    ConfigurableJoint joint2;
    /// <summary>
    /// Stores the connected body's Transform rather than its Rigidbody, so UnFreeze looks up
    /// whatever Rigidbody is on that object at restore time. A connected body that was itself
    /// removed and re-added is therefore still found.
    /// </summary>
    Transform connected;
    Transform parent;
    /// <summary>
    /// Set only by Freeze and cleared only by UnFreeze. UnFreezeStart checks it but leaves it set,
    /// so UnFreeze still runs after UnFreezeStart. FreezeStart ignores it.
    /// </summary>
    bool freezed = false;
    /// <summary>
    /// Snapshots are never cleared after a restore. Repeating UnFreeze after another Freeze, with
    /// no new FreezeStart in between, rebuilds the joint from the same data. When both snapshots
    /// exist, DCharacter wins.
    /// </summary>
    CharacterJointData DCharacter;
    ConfigurableJointData DConfigurable;
    /// <summary>
    /// Looks for a CharacterJoint first and for a ConfigurableJoint only when none is present. If
    /// neither exists, nothing is copied, and any earlier snapshot and connected transform are left
    /// as they were.
    /// </summary>
    public void FreezeStart()
    {
        joint = GetComponent<CharacterJoint>();
        if(joint != null)
        {
            // Reads the connected body before the joint is destroyed, because the link is only
            // available through the joint.
            connected = joint.connectedBody.transform;
            DCharacter = new CharacterJointData();
            DCharacter.anchor = joint.anchor;
            DCharacter.axis = joint.axis;
            DCharacter.autoConfigureConnectedAnchor = joint.autoConfigureConnectedAnchor;
            DCharacter.connectedAnchor = joint.connectedAnchor;
            DCharacter.swingAxis = joint.swingAxis;
            DCharacter.twistLimitSpring = joint.twistLimitSpring;
            DCharacter.lowTwistLimit = joint.lowTwistLimit;
            DCharacter.highTwistLimit = joint.highTwistLimit;
            DCharacter.swingLimitSpring = joint.swingLimitSpring;
            DCharacter.swing1Limit = joint.swing1Limit;
            DCharacter.swing2Limit = joint.swing2Limit;
            DCharacter.enableProjection = joint.enableProjection;
            DCharacter.projectionDistance = joint.projectionDistance;
            DCharacter.projectionAngle = joint.projectionAngle;
            DCharacter.breakForce = joint.breakForce;
            DCharacter.breakTorque = joint.breakTorque;
            DCharacter.enableCollision = joint.enableCollision;
            DCharacter.enablePreprocessing = joint.enablePreprocessing;
            DCharacter.massScale = joint.massScale;
            DCharacter.connectedMassScale = joint.connectedMassScale;
            // Destroy is deferred by Unity until the end of the frame. The joint still exists for
            // the rest of this frame, but every value needed later is already in DCharacter.
            Destroy(joint);
        }
        else
        {
            // Reached only when no CharacterJoint was found, so an object carrying both joint
            // types has only its CharacterJoint saved.
            joint2 = GetComponent<ConfigurableJoint>();
            if (joint2 != null)
            {
                connected = joint2.connectedBody.transform;
                DConfigurable = new ConfigurableJointData();
                DConfigurable.anchor = joint2.anchor;
                DConfigurable.axis = joint2.axis;
                DConfigurable.autoConfigureConnectedAnchor = joint2.autoConfigureConnectedAnchor;
                DConfigurable.connectedAnchor = joint2.connectedAnchor;
                DConfigurable.secondaryAxis = joint2.secondaryAxis;
                DConfigurable.xMotion = joint2.xMotion;
                DConfigurable.yMotion = joint2.yMotion;
                DConfigurable.zMotion = joint2.zMotion;
                DConfigurable.angularXMotion = joint2.angularXMotion;
                DConfigurable.angularYMotion = joint2.angularYMotion;
                DConfigurable.angularZMotion = joint2.angularZMotion;
                DConfigurable.linearLimitSpring = joint2.linearLimitSpring;
                DConfigurable.linearLimit = joint2.linearLimit;
                DConfigurable.angularXLimitSpring = joint2.angularXLimitSpring;
                DConfigurable.lowAngularXLimit = joint2.lowAngularXLimit;
                DConfigurable.highAngularXLimit = joint2.highAngularXLimit;
                DConfigurable.angularYZLimitSpring = joint2.angularYZLimitSpring;
                DConfigurable.angularYLimit = joint2.angularYLimit;
                DConfigurable.angularZLimit = joint2.angularZLimit;
                DConfigurable.targetPosition = joint2.targetPosition;
                DConfigurable.targetVelocity = joint2.targetVelocity;
                DConfigurable.xDrive = joint2.xDrive;
                DConfigurable.yDrive = joint2.yDrive;
                DConfigurable.zDrive = joint2.zDrive;
                DConfigurable.targetRotation = joint2.targetRotation;
                DConfigurable.targetAngularVelocity = joint2.targetAngularVelocity;
                DConfigurable.rotationDriveMode = joint2.rotationDriveMode;
                DConfigurable.angularXDrive = joint2.angularXDrive;
                DConfigurable.angularYZDrive = joint2.angularYZDrive;
                DConfigurable.slerpDrive = joint2.slerpDrive;
                DConfigurable.projectionMode = joint2.projectionMode;
                DConfigurable.projectionDistance = joint2.projectionDistance;
                DConfigurable.projectionAngle = joint2.projectionAngle;
                DConfigurable.configuredInWorldSpace = joint2.configuredInWorldSpace;
                DConfigurable.swapBodies = joint2.swapBodies;
                DConfigurable.breakForce = joint2.breakForce;
                DConfigurable.breakTorque = joint2.breakTorque;
                DConfigurable.enableCollision = joint2.enableCollision;
                DConfigurable.enablePreprocessing = joint2.enablePreprocessing;
                DConfigurable.massScale = joint2.massScale;
                DConfigurable.connectedMassScale = joint2.connectedMassScale;
                Destroy(joint2);
            }
        }
    }
    /// <summary>
    /// Sets freezed even when no Rigidbody is found, so a later UnFreezeStart adds one anyway. A
    /// second call returns at once and does not touch RB.
    /// </summary>
    public void Freeze()
    {
        if (freezed) return;
        freezed = true;
        RB = GetComponent<Rigidbody>();
        if (RB != null)
        {
            Destroy(RB);
        }
    }
    /// <summary>
    /// Adds back the body that physics needs before UnFreeze can attach a joint. It does nothing
    /// unless Freeze ran first.
    /// </summary>
    public void UnFreezeStart()
    {
        if (!freezed) return;

        // Only a body that is missing or destroyed is replaced. A body still alive, for example
        // when Freeze found none but one was added elsewhere, keeps its own settings.
        if (RB == null)
        {
            RB = gameObject.AddComponent<Rigidbody>();
            // The new body starts with Unity's default mass and drag. Only collision mode, gravity
            // and kinematic state are set here.
            RB.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            RB.useGravity = true;
            RB.isKinematic = false;
        }
        // GetComponentInParent searches this object first and then its ancestors, so a massScript
        // on the object itself is found too.
        massScript ms = GetComponentInParent<massScript>();
        if (ms != null)
            ms.Upd();
    }
    /// <summary>
    /// Clears freezed first, so even a failed restore leaves the object unfrozen. Then it adds the
    /// joint type that was saved and copies every stored setting back onto it. Nothing is added
    /// when neither snapshot exists.
    /// </summary>
    public void UnFreeze()
    {
        if (!freezed) return;
        freezed = false;
        if(DCharacter != null)
        {
            joint = gameObject.AddComponent<CharacterJoint>();
            // Sets the connected body before the anchors and limits, using the Rigidbody present
            // on the connected object at this moment.
            joint.connectedBody = connected.GetComponent<Rigidbody>();
            joint.anchor = DCharacter.anchor;
            joint.axis = DCharacter.axis;
            joint.autoConfigureConnectedAnchor = DCharacter.autoConfigureConnectedAnchor;
            joint.connectedAnchor = DCharacter.connectedAnchor;
            joint.swingAxis = DCharacter.swingAxis;
            joint.twistLimitSpring = DCharacter.twistLimitSpring;
            joint.lowTwistLimit = DCharacter.lowTwistLimit;
            joint.highTwistLimit = DCharacter.highTwistLimit;
            joint.swingLimitSpring = DCharacter.swingLimitSpring;
            joint.swing1Limit = DCharacter.swing1Limit;
            joint.swing2Limit = DCharacter.swing2Limit;
            joint.enableProjection = DCharacter.enableProjection;
            joint.projectionDistance = DCharacter.projectionDistance;
            joint.projectionAngle = DCharacter.projectionAngle;
            joint.breakForce = DCharacter.breakForce;
            joint.breakTorque = DCharacter.breakTorque;
            joint.enableCollision = DCharacter.enableCollision;
            joint.enablePreprocessing = DCharacter.enablePreprocessing;
            joint.massScale = DCharacter.massScale;
            joint.connectedMassScale = DCharacter.connectedMassScale;
        }
        else
        {
            if (DConfigurable != null)
            {
                // Mirrors the CharacterJoint branch field for field, in the same order in which
                // FreezeStart copied them.
                joint2 = gameObject.AddComponent<ConfigurableJoint>();
                joint2.connectedBody = connected.GetComponent<Rigidbody>();
                joint2.anchor = DConfigurable.anchor;
                joint2.axis = DConfigurable.axis;
                joint2.autoConfigureConnectedAnchor = DConfigurable.autoConfigureConnectedAnchor;
                joint2.connectedAnchor = DConfigurable.connectedAnchor;
                joint2.secondaryAxis = DConfigurable.secondaryAxis;
                joint2.xMotion = DConfigurable.xMotion;
                joint2.yMotion = DConfigurable.yMotion;
                joint2.zMotion = DConfigurable.zMotion;
                joint2.angularXMotion = DConfigurable.angularXMotion;
                joint2.angularYMotion = DConfigurable.angularYMotion;
                joint2.angularZMotion = DConfigurable.angularZMotion;
                joint2.linearLimitSpring = DConfigurable.linearLimitSpring;
                joint2.linearLimit = DConfigurable.linearLimit;
                joint2.angularXLimitSpring = DConfigurable.angularXLimitSpring;
                joint2.lowAngularXLimit = DConfigurable.lowAngularXLimit;
                joint2.highAngularXLimit = DConfigurable.highAngularXLimit;
                joint2.angularYZLimitSpring = DConfigurable.angularYZLimitSpring;
                joint2.angularYLimit = DConfigurable.angularYLimit;
                joint2.angularZLimit = DConfigurable.angularZLimit;
                joint2.targetPosition = DConfigurable.targetPosition;
                joint2.targetVelocity = DConfigurable.targetVelocity;
                joint2.xDrive = DConfigurable.xDrive;
                joint2.yDrive = DConfigurable.yDrive;
                joint2.zDrive = DConfigurable.zDrive;
                joint2.targetRotation = DConfigurable.targetRotation;
                joint2.targetAngularVelocity = DConfigurable.targetAngularVelocity;
                joint2.rotationDriveMode = DConfigurable.rotationDriveMode;
                joint2.angularXDrive = DConfigurable.angularXDrive;
                joint2.angularYZDrive = DConfigurable.angularYZDrive;
                joint2.slerpDrive = DConfigurable.slerpDrive;
                joint2.projectionMode = DConfigurable.projectionMode;
                joint2.projectionDistance = DConfigurable.projectionDistance;
                joint2.projectionAngle = DConfigurable.projectionAngle;
                joint2.configuredInWorldSpace = DConfigurable.configuredInWorldSpace;
                joint2.swapBodies = DConfigurable.swapBodies;
                joint2.breakForce = DConfigurable.breakForce;
                joint2.breakTorque = DConfigurable.breakTorque;
                joint2.enableCollision = DConfigurable.enableCollision;
                joint2.enablePreprocessing = DConfigurable.enablePreprocessing;
                joint2.massScale = DConfigurable.massScale;
                joint2.connectedMassScale = DConfigurable.connectedMassScale;
            }
        }
    }
}
