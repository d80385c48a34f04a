// Stand-in for the Unity engine: joints (Joint, ConfigurableJoint, CharacterJoint) and their limit/drive structs, held as data.
namespace UnityEngine
{
    public enum ConfigurableJointMotion { Locked, Limited, Free }
    public enum JointProjectionMode { None, PositionAndRotation }
    public enum RotationDriveMode { XYAndZ, Slerp }
    public struct SoftJointLimit { public float limit; }
    /// <summary>
    /// These structs are empty here. In Unity, SoftJointLimitSpring holds spring and damper values,
    /// and JointDrive holds a position spring, a position damper and a maximum force. Setting a
    /// drive or limit spring on these joints therefore stores nothing.
    /// </summary>
    public struct SoftJointLimitSpring { }
    public struct JointDrive { }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, connectedAnchor, axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true, enableCollision, enablePreprocessing = true;
        public float breakForce = Mathf.Infinity, breakTorque = Mathf.Infinity, massScale = 1f, connectedMassScale = 1f;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis = Vector3.up;
        public SoftJointLimitSpring twistLimitSpring, swingLimitSpring;
        public SoftJointLimit lowTwistLimit = new SoftJointLimit { limit = -20f }, highTwistLimit = new SoftJointLimit { limit = 70f };
        public SoftJointLimit swing1Limit = new SoftJointLimit { limit = 40f }, swing2Limit = new SoftJointLimit { limit = 40f };
        public bool enableProjection;
        public float projectionDistance = 0.1f, projectionAngle = 180f;
    }

    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = Vector3.up;
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free, yMotion = ConfigurableJointMotion.Free, zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free, angularYMotion = ConfigurableJointMotion.Free, angularZMotion = ConfigurableJointMotion.Free;
        public SoftJointLimitSpring linearLimitSpring, angularXLimitSpring, angularYZLimitSpring;
        public SoftJointLimit linearLimit, lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
        public Vector3 targetPosition, targetVelocity, targetAngularVelocity;
        public Quaternion targetRotation = Quaternion.identity;
        public JointDrive xDrive, yDrive, zDrive, angularXDrive, angularYZDrive, slerpDrive;
        public RotationDriveMode rotationDriveMode;
        public JointProjectionMode projectionMode;
        public float projectionDistance = 0.1f, projectionAngle = 180f;
        public bool configuredInWorldSpace, swapBodies;
    }
}
