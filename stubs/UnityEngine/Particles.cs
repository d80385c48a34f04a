// Stand-in for the Unity engine: ParticleSystem and its modules, held as data (no simulation; emitted particles live for the start lifetime;
// a system plays from the start, as with the engine's Play On Awake, and its stream collides along a particle's falling path).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the hit point is held here. Unity's ParticleCollisionEvent also carries the normal, the
    /// velocity and the collider component.
    /// </summary>
    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
    }

    public static class ParticlePhysicsExtensions
    {
        // The system's collisions of this frame with go's colliders.
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            foreach (var (g, e) in ps.hits) if (g == go) collisionEvents.Add(e);
            return collisionEvents.Count;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Only a constant is held here. Unity's MinMaxCurve can also hold curves or a random range
        /// between two values, selected by its mode.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        public struct MainModule
        {
            internal ParticleSystem p;
            public MinMaxCurve startSpeed { get => p.startSpeed; set => p.startSpeed = value; }
            public MinMaxGradient startColor { get => p.startColor; set => p.startColor = value; }
            public float simulationSpeed { get => p.simulationSpeed; set => p.simulationSpeed = value; }
            public Transform customSimulationSpace { get => p.customSpace; set => p.customSpace = value; }
        }
        public struct EmissionModule
        {
            internal ParticleSystem p;
            public bool enabled { get => p.emissionEnabled; set => p.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => p.rateOverTime; set => p.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => p.rateOverTime.constant; set => p.rateOverTime.constant = value; }
            public MinMaxCurve rateOverDistance { get => p.rateOverDistance; set => p.rateOverDistance = value; }
            public float rateOverDistanceMultiplier { get => p.rateOverDistance.constant; set => p.rateOverDistance.constant = value; }
        }
        public struct ShapeModule
        {
            internal ParticleSystem p;
            public float radius { get => p.shapeRadius; set => p.shapeRadius = value; }
            public Vector3 rotation { get => p.shapeRotation; set => p.shapeRotation = value; }
        }
        public struct TriggerModule
        {
            internal ParticleSystem p;
            public void SetCollider(int index, Component collider) { while (p.triggerColliders.Count <= index) p.triggerColliders.Add(null); p.triggerColliders[index] = collider; }
        }
        public struct CollisionModule
        {
            internal ParticleSystem p;
            public MinMaxCurve bounce { get => p.bounce; set => p.bounce = value; }
            public MinMaxCurve dampen { get => p.dampen; set => p.dampen = value; }
        }

        MinMaxCurve startSpeed = 5f, startLifetime = 5f, rateOverTime = 10f, rateOverDistance, bounce = 1f, dampen;
        MinMaxGradient startColor = Color.white;
        float simulationSpeed = 1f, duration = 5f, shapeRadius = 1f, startAt, pausedAt;
        bool loop = true, emissionEnabled = true, playing = true, stopping;
        Vector3 shapeRotation;
        Transform customSpace;
        List<Component> triggerColliders = new List<Component>();
        List<float> born = new List<float>();
        internal List<(GameObject, ParticleCollisionEvent)> hits = new List<(GameObject, ParticleCollisionEvent)>();

        public MainModule main => new MainModule { p = this };
        public EmissionModule emission => new EmissionModule { p = this };
        public ShapeModule shape => new ShapeModule { p = this };
        public TriggerModule trigger => new TriggerModule { p = this };
        public CollisionModule collision => new CollisionModule { p = this };

        /// <summary>
        /// This counts only particles added by Emit. Unlike Unity, a playing system with a rate
        /// over time emits no particles of its own here.
        /// </summary>
        public int particleCount
        {
            get
            {
                float life = startLifetime.constant / Mathf.Max(simulationSpeed, 1e-6f);
                born.RemoveAll(t => Time.time - t >= life);
                return born.Count;
            }
        }
        public bool isPlaying => playing && (!stopping || particleCount > 0);
        public bool isStopped => !isPlaying;
        public float time
        {
            get
            {
                if (!playing) return pausedAt;
                float e = (Time.time - startAt) * simulationSpeed;
                return loop ? (duration > 0f ? e % duration : 0f) : Mathf.Min(e, duration);
            }
        }

        /// <summary>
        /// The withChildren argument is ignored here. Unity also plays the child particle systems
        /// by default.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            if (!playing || stopping) { startAt = Time.time; pausedAt = 0f; }
            playing = true; stopping = false;
        }
        public void Stop(bool withChildren = true) { stopping = true; pausedAt = 0f; }
        public void Clear(bool withChildren = true) => born.Clear();
        public bool IsAlive(bool withChildren = true) => isPlaying || particleCount > 0;
        public void Emit(int count) { for (int i = 0; i < count; i++) born.Add(Time.time); }

        // Each frame a system that is emitting sends its stream along a particle's path (from its shape's forward at the start speed,
        // falling under gravity for its lifetime); the first solid collider met gets OnParticleCollision with the system's object and the system's object with the collider's.
        internal static void Collide()
        {
            var cols = new List<(Collider, Bounds)>(); // the solid colliders and their bounds, once a frame
            foreach (var c in Physics.Candidates(Physics.AllLayers, QueryTriggerInteraction.Ignore)) cols.Add((c, c.bounds));
            foreach (var ps in Object.FindObjectsOfType<ParticleSystem>())
            {
                ps.hits.Clear();
                if (!ps.playing || ps.stopping || !ps.emissionEnabled || ps.rateOverTime.constant <= 0f && ps.rateOverDistance.constant <= 0f || ps.startSpeed.constant <= 0f) continue;
                Vector3 a = ps.transform.position, v = ps.transform.rotation * Quaternion.Euler(ps.shapeRotation) * Vector3.forward * ps.startSpeed.constant;
                float dt = ps.startLifetime.constant / 20f;
                RaycastHit h = default;
                for (int i = 0; i < 20 && h.collider == null; i++, v += Physics.gravity * dt)
                {
                    Vector3 s = v * dt + 0.5f * dt * dt * Physics.gravity; // the path's chord over a twentieth of the lifetime
                    Bounds sb = new Bounds(a, Vector3.zero);
                    sb.Encapsulate(a + s);
                    h.distance = s.magnitude;
                    foreach (var (c, b) in cols)
                        if (b.Intersects(sb) && c.RayTest(a, s.normalized, h.distance, out float t, out _)) h = new RaycastHit { point = a + s.normalized * t, distance = t, col = c };
                    a += s;
                }
                if (h.collider == null) continue;
                GameObject g = h.collider.gameObject;
                ps.hits.Add((g, new ParticleCollisionEvent { intersection = h.point }));
                // These messages are sent no matter how collisions are configured. Unity sends
                // OnParticleCollision only when the collision module is enabled with Send
                // Collision Messages on. Unity can also report several colliders in one frame,
                // where this gives at most one per system.
                Engine.Send(ps.gameObject, "OnParticleCollision", g);
                Engine.Send(g, "OnParticleCollision", ps.gameObject);
            }
        }
    }
}
