// Stand-in for the Unity engine: the player loop (messages by reflection, coroutines, destroys, scene loads) and Time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static double t, unscaled, fixedT, levelLoad;
        internal static bool inFixed;
        internal static int frames;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime => frameDelta;
        public static float time => (float)(inFixed ? fixedT : t);
        public static float unscaledTime => (float)unscaled;
        /// <summary>
        /// This advances by FrameTime with each Frame(), like unscaledTime. In Unity it follows
        /// wall-clock time.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaled;
        public static float timeSinceLevelLoad => (float)((inFixed ? fixedT : t) - levelLoad);
        /// <summary>
        /// This is internal here, while Unity's Time.frameCount is public.
        /// </summary>
        internal static int frameCount => frames;
    }

    public static class Engine
    {
        /// <summary>Unscaled seconds one Frame() lasts.</summary>
        public static float FrameTime = 0.02f;
        public static bool QuitRequested;
        /// <summary>Exceptions and errors logged since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object o, float at)> destroyQueue = new List<(Object, float)>();
        internal static List<MonoBehaviour> deferred;
        /// <summary>Bumped whenever a component, parent, activity or enabled state changes.</summary>
        internal static int version, fixedSteps;
        internal static bool unloading;

        public static void Frame()
        {
            Time.frames++;
            Time.frameDelta = FrameTime;
            Time.unscaled += (double)FrameTime;
            Time.t += (double)FrameTime * Time.timeScale;
            try { Steamworks.SteamAPI.RunCallbacks(); } catch (Exception e) { Debug.LogException(e); }
            Starts();
            Time.inFixed = true;
            try
            {
                while (Time.fixedDeltaTime > 0 && Time.fixedT + Time.fixedDeltaTime <= Time.t + 1e-6)
                {
                    Time.fixedT += Time.fixedDeltaTime;
                    fixedSteps++;
                    Each("FixedUpdate");
                    try { Physics.StepBodies(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
                    Resume(1);
                }
            }
            finally { Time.inFixed = false; }
            Starts();
            Each("Update");
            Resume(0);
            Each("LateUpdate");
            try { ParticleSystem.Collide(); } catch (Exception e) { Debug.LogException(e); }
            // the cameras render: OnPreRender on the scripts beside each enabled camera
            foreach (MonoBehaviour b in scripts.ToArray())
                if (b.started && Live(b) && Method(b.GetType(), "OnPreRender").m != null && b.GetComponent<Camera>() is Camera c && c.enabled) Call(b, "OnPreRender");
            Resume(2);
            // Due destroys are carried out here, after OnPreRender and end-of-frame coroutines.
            // Unity finishes delayed destruction after the Update loop and before rendering.
            for (int i = 0; i < destroyQueue.Count; i++)
                if (destroyQueue[i].at <= Time.time) { DestroyNow(destroyQueue[i].o); destroyQueue.RemoveAt(i--); }
            scripts.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
            objects.RemoveAll(g => g.destroyed);
            Input.EndFrame();
            SceneManager.Flush();
        }

        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); scripts.Clear(); coroutines.Clear(); destroyQueue.Clear(); Errors.Clear();
            deferred = null; unloading = false; QuitRequested = false; Application.isPlaying = true; version++;
            Time.frames = 0; Time.t = Time.unscaled = Time.fixedT = Time.levelLoad = 0; Time.frameDelta = 0; Time.inFixed = false;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; FrameTime = 0.02f;
            Input.Reset(); PlayerPrefs.Load(); SceneManager.Reset(); Physics.Reset(); Steamworks.SteamAPI.Shutdown(); Random.InitState(1);
            Screen.Start(); Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
        }

        /// <summary>Runs build with Awake/OnEnable held back until it returns, as a scene load does.</summary>
        public static void Build(Action build)
        {
            var outer = deferred;
            var mine = deferred = new List<MonoBehaviour>();
            try { build(); }
            finally
            {
                deferred = outer;
                foreach (MonoBehaviour b in mine)
                    if (!b.destroyed && !b.awoken && b.gameObject.activeInHierarchy) Activate(b);
            }
        }

        /// <summary>A prefab: an asset object that gets no messages, is not found by Find and survives scene loads.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        // ---- messages ----
        static readonly Dictionary<(Type, string), (MethodInfo m, int n)> methods = new Dictionary<(Type, string), (MethodInfo, int)>();
        static (MethodInfo m, int n) Method(Type t, string msg)
        {
            if (methods.TryGetValue((t, msg), out var r)) return r;
            MethodInfo m = null;
            for (Type k = t; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == msg && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(t, msg)] = (m, m?.GetParameters().Length ?? 0);
        }
        /// <summary>Calls a message on a script by name (private too); an exception is logged.</summary>
        internal static bool Call(MonoBehaviour b, string msg, object arg = null)
        {
            var (m, n) = Method(b.GetType(), msg);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(b, n == 0 ? null : new[] { arg });
                // Any message whose method returns IEnumerator is started as a coroutine here.
                // Unity does this only for some messages, such as Start, and not for Awake or
                // Update.
                if (r is System.Collections.IEnumerator e && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
        /// <summary>SendMessage: calls msg on every script of the object.</summary>
        internal static void Send(GameObject g, string msg, object arg = null)
        {
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && b.isActiveAndEnabled && !b.destroyed) Call(b, msg, arg);
        }
        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabledField && b.gameObject.activeInHierarchy && !b.gameObject.IsAsset;
        static void Starts()
        {
            foreach (MonoBehaviour b in scripts.ToArray())
                if (b.awoken && !b.started && Live(b)) { b.started = true; Call(b, "Start"); }
        }
        static void Each(string msg)
        {
            foreach (MonoBehaviour b in scripts.ToArray())
                if (b.started && Live(b)) Call(b, msg);
        }
        static void Resume(int phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.Ready(phase)) c.Step();
            }
        }

        internal static void Added(MonoBehaviour b)
        {
            scripts.Add(b);
            if (deferred != null) deferred.Add(b);
            else if (b.gameObject.activeInHierarchy) Activate(b);
        }
        static void Activate(MonoBehaviour b)
        {
            if (b.gameObject.IsAsset) return;
            if (!b.awoken)
            {
                if (deferred != null) { deferred.Add(b); return; }
                b.awoken = true;
                Call(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabledField) Call(b, "OnEnable");
        }
        internal static void ActivationChanged(GameObject g, bool active)
        {
            version++;
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    if (active) Activate(b);
                    else
                    {
                        if (b.awoken && b.enabledField) Call(b, "OnDisable");
                        foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
                    }
                }
            foreach (Transform t in g.transform.children.ToArray())
                if (t.gameObject.activeSelf) ActivationChanged(t.gameObject, active);
        }

        // ---- destroy ----
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
            if (o is GameObject g)
            {
                bool active = g.activeInHierarchy;
                g.transform.parent?.children.Remove(g.transform);
                Teardown(g, active);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) Ending(b, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                version++;
            }
            else o.destroyed = true;
        }
        // Sibling components stay usable until every OnDestroy on their object has run, as in the engine.
        static void Ending(MonoBehaviour b, bool active, bool mark = true)
        {
            if (b.awoken && !b.destroyed)
            {
                if (active && b.enabledField) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            if (mark) b.destroyed = true;
            foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
        }
        static void Teardown(GameObject g, bool active)
        {
            if (g.destroyed || g.tearing) return;
            g.tearing = true;
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b) Ending(b, active, false);
            foreach (Transform t in g.transform.children.ToArray()) Teardown(t.gameObject, active && t.gameObject.activeSelf);
            foreach (Component c in g.components) c.destroyed = true;
            g.destroyed = true;
            version++;
        }

        internal static IEnumerable<Object> Find(Type t)
        {
            if (t == typeof(GameObject)) return objects.Where(g => !g.destroyed && !g.IsAsset && g.activeInHierarchy);
            return objects.ToArray().Where(g => !g.destroyed && !g.IsAsset && g.activeInHierarchy)
                .SelectMany(g => g.components.Where(c => t.IsInstanceOfType(c)));
        }
    }
}
