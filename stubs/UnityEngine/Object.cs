// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour (lifecycle, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public string name
        {
            get => this is Component c ? c.gameObject?._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Engine.destroyQueue.Add((obj, Time.time + t)); }
        /// <summary>
        /// The allowDestroyingAssets flag is not passed on here. Unity refuses to destroy an asset,
        /// and logs an error, unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Engine.DestroyNow(obj);
        /// <summary>
        /// Here the root of whatever object is given is marked silently. Unity logs a warning when
        /// the object is not itself a root.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
            if (g) g.transform.root.gameObject.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)Engine.Find(typeof(T)).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T)).Cast<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, position, rotation);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset, activeField = true, tearing;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag and any int as a layer here. Unity throws for a tag that
        /// is not defined in its tag list and logs an error for a layer outside 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }
        internal void Attach(Component c) { c.gameObject = this; components.Add(c); Engine.version++; }
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (path.Length == 0) return null;
            foreach (GameObject g in Engine.objects.ToArray())
            {
                if (!g || g.IsAsset || !g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
                Transform t = g.transform; int i = path.Length - 1;
                while (i > 0 && t.parent != null && t.parent.name == path[i - 1]) { t = t.parent; i--; }
                if (i == 0 && (!name.StartsWith("/") || t.parent == null)) return g;
            }
            return null;
        }
        public bool activeSelf => activeField;
        public bool activeInHierarchy => activeField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.asset;
        public Scene scene => new Scene(transform.root.gameObject.keep ? "DontDestroyOnLoad" : SceneManager.active.name, !Engine.unloading || transform.root.gameObject.keep);
        public void SetActive(bool value)
        {
            if (activeField == value) return;
            bool before = activeInHierarchy;
            activeField = value;
            if (before != activeInHierarchy) Engine.ActivationChanged(this, !before);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            if (c is Transform nt) { transform.ReplaceWith(nt); return nt; }
            Attach(c);
            if (c is MonoBehaviour b) Engine.Added(b);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        internal Component GetComponent(Type t) { foreach (Component c in components) if (t.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            void Walk(GameObject g) { if (!includeInactive && !g.activeInHierarchy) return; r.AddRange(g.components.OfType<T>()); foreach (Transform c in g.transform.children) Walk(c.gameObject); }
            Walk(this);
            return r.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true, awoken, started;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Engine.version++;
                if (this is MonoBehaviour b && awoken && gameObject.activeInHierarchy) Engine.Call(b, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledField && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            co.Step();
            if (!co.done) Engine.coroutines.Add(co);
            return co;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
    /// <summary>
    /// This is a plain class here, recognized only inside Coroutine.Step. Unity's
    /// WaitForSecondsRealtime is a CustomYieldInstruction, which is an IEnumerator whose
    /// keepWaiting property the coroutine polls.
    /// </summary>
    public class WaitForSecondsRealtime { internal float s; public WaitForSecondsRealtime(float time) { s = time; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int frame, fixedStep;
        internal double until;
        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; stack.Clear(); }
                if (!more) { if (stack.Count > 0) stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                wait = y; frame = Time.frameCount; fixedStep = Engine.fixedSteps;
                if (y is WaitForSeconds ws) until = (Time.inFixed ? Time.fixedT : Time.t) + ws.s - 1e-6;
                else if (y is WaitForSecondsRealtime wr) until = Time.unscaled + wr.s - 1e-6;
                return;
            }
            done = true;
        }
        // phase: 0 update, 1 fixed, 2 end of frame
        internal bool Ready(int phase) => wait switch
        {
            WaitForFixedUpdate => phase == 1 && Engine.fixedSteps > fixedStep,
            WaitForEndOfFrame => phase == 2,
            Coroutine c => phase == 0 && (c.done || !c.owner),
            WaitForSeconds => phase == 0 && Time.frameCount > frame && Time.t >= until,
            WaitForSecondsRealtime => phase == 0 && Time.frameCount > frame && Time.unscaled >= until,
            _ => phase == 0 && Time.frameCount > frame,
        };
    }
}
