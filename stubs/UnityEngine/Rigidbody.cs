// Stand-in for the Unity engine: Rigidbody (velocity, gravity, forces, wheels and drag integrated each fixed step; resting contact is Physics.StepBodies').
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        const float maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 centerOfMass;
        Vector3 vel, angVel, dv, dw, v0, w0;
        bool sleeping;

        public Vector3 velocity { get => vel; set { vel = value; sleeping = false; } }
        public Vector3 angularVelocity { get => angVel; set { angVel = value; sleeping = false; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        internal Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        // The inertia about the body's axes, as the engine derives it from the colliders: a box of the body's mass spanning its
        // solid colliders (not the wheels) and its centre of mass.
        Vector3 Inertia
        {
            get
            {
                Vector3 lo = centerOfMass, hi = centerOfMass;
                Quaternion q = Quaternion.Inverse(transform.rotation);
                foreach (var c in GetComponentsInChildren<Collider>())
                    if (c.enabled && !c.isTrigger && !(c is WheelCollider) && c.attachedRigidbody == this)
                        foreach (Vector3 p in c.Extremes()) { Vector3 l = q * (p - transform.position); lo = Vector3.Min(lo, l); hi = Vector3.Max(hi, l); }
                Vector3 s = Vector3.Scale(hi - lo, hi - lo);
                return Vector3.Max(new Vector3(s.y + s.z, s.x + s.z, s.x + s.y) * mass / 12f, Vector3.one * 1e-4f);
            }
        }
        // A torque's change of the spin (per unit time) about the axes the constraints leave free.
        Vector3 Spin(Vector3 t)
        {
            Vector3 i = Inertia, l = Quaternion.Inverse(transform.rotation) * t;
            return Free(transform.rotation * new Vector3(l.x / i.x, l.y / i.y, l.z / i.z));
        }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void Sleep() { sleeping = true; vel = angVel = dv = dw = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        internal bool Sleeping => sleeping;
        internal Vector3 GetPointVelocity(Vector3 worldPoint) => vel + Vector3.Cross(angVel, worldPoint - worldCenterOfMass);
        // The point's velocity as this step began (the suspension's dampers all act on it, none on another wheel's push).
        internal Vector3 StartPointVelocity(Vector3 worldPoint) => v0 + Vector3.Cross(w0, worldPoint - worldCenterOfMass);
        // An impulse at a world point (the wheels'): the body's velocity and its spin about the axes its constraints leave free;
        // Mass is the impulse along d at the point that changes the point's velocity along d by one.
        internal void Push(Vector3 j, Vector3 at) { vel += j / Mathf.Max(mass, 1e-7f); angVel += Spin(Vector3.Cross(at - worldCenterOfMass, j)); }
        internal float Mass(Vector3 d, Vector3 at) { Vector3 r = at - worldCenterOfMass; return 1f / (1f / Mathf.Max(mass, 1e-7f) + Vector3.Dot(Vector3.Cross(Spin(Vector3.Cross(r, d)), r), d)); }
        Vector3 Free(Vector3 w)
        {
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            return w;
        }

        Vector3 Delta(Vector3 f, ForceMode mode, float m) => mode switch
        {
            ForceMode.Force => f / m * Time.fixedDeltaTime,
            ForceMode.Acceleration => f * Time.fixedDeltaTime,
            ForceMode.Impulse => f / m,
            _ => f,
        };
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { dv += Delta(force, mode, Mathf.Max(mass, 1e-7f)); sleeping = false; }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { dw += mode == ForceMode.Force || mode == ForceMode.Impulse ? Spin(Delta(torque, mode, 1f)) : Delta(torque, mode, 1f); sleeping = false; }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        internal void Step(float dt)
        {
            if (isKinematic) { dv = dw = Vector3.zero; return; }
            if (sleeping) return;
            v0 = vel; w0 = angVel;
            vel += dv + (useGravity ? Physics.gravity * dt : Vector3.zero);
            var wheels = Array.FindAll(GetComponentsInChildren<WheelCollider>(), wc => wc.enabled && wc.attachedRigidbody == this);
            foreach (var wc in wheels) wc.Drive(this, mass / wheels.Length, dt);
            angVel += dw;
            dv = dw = Vector3.zero;
            vel *= Mathf.Clamp01(1f - drag * dt);
            angVel *= Mathf.Clamp01(1f - angularDrag * dt);
            if (angVel.magnitude > maxAngularVelocity) angVel = angVel.normalized * maxAngularVelocity;
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) vel.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) vel.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) vel.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) angVel.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) angVel.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) angVel.z = 0;
            transform.position += vel * dt;
            float w = angVel.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angVel / w) * transform.rotation;
            foreach (var wc in wheels) wc.Step(dt);
        }
    }
}
