// What a scene file's loading gives the objects: arrays and lists empty, strings "", [Serializable] fields created,
// art as blank placeholders (an array of art holds one), and the references the scene would hold: an engine-typed field gets a child object
// carrying that component, a game-typed field the prefab's own component of that type (in a prefab) or the scene's first one.
// Names in a skip list stay null, in the component and in the [Serializable] objects it holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Rendering.PostProcessing;

public static class Build
{
    static readonly List<(Component c, string skip)> pending = new List<(Component, string)>();
    static readonly Dictionary<Type, Component> single = new Dictionary<Type, Component>();

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent) g.transform.SetParent(parent.transform, false);
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>Adds a component; a game script is filled at End (skip: names left null, space separated).</summary>
    public static T Add<T>(this GameObject g, string skip = "") where T : Component
    {
        T c = g.AddComponent<T>();
        if (!IsEngine(typeof(T)))
        {
            pending.Add((c, " " + skip + " "));
            if (!IsPrefab(g)) single.TryAdd(typeof(T), c);
        }
        return c;
    }

    /// <summary>A child object carrying T.</summary>
    public static T Child<T>(this GameObject g, string name, string skip = "") where T : Component => Obj(name, g).Add<T>(skip);

    /// <summary>n children named name0.. each carrying T.</summary>
    public static T[] Children<T>(this GameObject g, string name, int n) where T : Component
    {
        var r = new T[n];
        for (int i = 0; i < n; i++) r[i] = g.Child<T>(name + i);
        return r;
    }

    static readonly HashSet<GameObject> prefabs = new HashSet<GameObject>();
    public static GameObject Prefab(string name) { var p = Engine.Prefab(name); prefabs.Add(p); return p; }
    static bool IsPrefab(GameObject g) => prefabs.Contains(g.transform.root.gameObject);

    /// <summary>Fills every component added since the last End.</summary>
    public static void End()
    {
        for (int i = 0; i < pending.Count; i++) Fill(pending[i].c, pending[i].c.gameObject, pending[i].skip, 0);
        pending.Clear(); single.Clear(); prefabs.Clear();
    }

    public static bool IsEngine(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

    static IEnumerable<FieldInfo> Fields(Type t)
    {
        for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
            foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly) yield return f;
    }

    static void Fill(object o, GameObject owner, string skip, int depth)
    {
        foreach (FieldInfo f in Fields(o.GetType()))
        {
            if (skip.Contains(" " + f.Name + " ")) continue;
            Type t = f.FieldType;
            object v = f.GetValue(o);
            if (v is UnityEngine.Object u ? u : v != null)
            {
                if (Serial(t) && depth < 6) Fill(v, owner, skip, depth + 1);
                else if (v is IList l && depth < 6 && Serial(t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object)))
                    foreach (object e in l) if (e != null) Fill(e, owner, skip, depth + 1);
                continue;
            }
            object n = null;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                object a = Art(t.GetElementType(), f.Name);
                var arr = Array.CreateInstance(t.GetElementType(), a == null ? 0 : 1);
                if (a != null) arr.SetValue(a, 0);
                n = arr;
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) n = Activator.CreateInstance(t);
            else if (t == typeof(string)) n = "";
            else if ((n = Art(t, f.Name)) != null) { }
            else if (t == typeof(GameObject)) n = Obj(f.Name, owner);
            else if (Body(t)) n = Array.Find(owner.GetComponents<Component>(), t.IsInstanceOfType);
            else if (typeof(Component).IsAssignableFrom(t) && IsEngine(t)) n = Part(owner, f.Name, t);
            else if (typeof(Component).IsAssignableFrom(t))
            {
                if (IsPrefab(owner)) n = Array.Find(owner.transform.root.GetComponentsInChildren<Component>(true), t.IsInstanceOfType);
                else if (single.TryGetValue(t, out Component c)) n = c;
            }
            else if (Serial(t) && depth < 6) { n = Activator.CreateInstance(t, true); Fill(n, owner, skip, depth + 1); }
            if (n != null) f.SetValue(o, n);
        }
    }

    /// <summary>A field of a physics type refers to the object's own body, collider or joint.</summary>
    static bool Body(Type t) => typeof(Rigidbody).IsAssignableFrom(t) || typeof(Collider).IsAssignableFrom(t) || typeof(Joint).IsAssignableFrom(t);

    static bool Serial(Type t) => t.IsClass && t.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(t) && !IsEngine(t)
        && !(t.Namespace ?? "").StartsWith("System") && !t.IsArray && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

    /// <summary>A blank placeholder for art, or null when t is not art.</summary>
    public static object Art(Type t, string name)
    {
        if (t == typeof(Material)) return new Material((Shader)null) { name = name };
        if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(1, 1) { name = name };
        if (t == typeof(RenderTexture)) return new RenderTexture(1, 1, 0) { name = name };
        if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        if (t == typeof(AudioClip)) return AudioClip.Create(name, 1, 1, 44100, false);
        if (t == typeof(AnimationCurve)) return new AnimationCurve();
        if (t == typeof(PostProcessProfile))
        {
            var p = new PostProcessProfile { name = name };
            p.AddSettings<AmbientOcclusion>(); p.AddSettings<Bloom>(); p.AddSettings<AutoExposure>();
            p.AddSettings<DepthOfField>(); p.AddSettings<MotionBlur>(); p.AddSettings<ColorGrading>();
            return p;
        }
        if (t == typeof(Mesh) || t == typeof(Gradient) || t == typeof(PhysicMaterial) || t == typeof(Shader) || t == typeof(UnityEngine.Audio.AudioMixer)
            || t == typeof(UnityEngine.Audio.AudioMixerGroup))
            return Activator.CreateInstance(t, true);
        return null;
    }

    static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
    {
        [typeof(Renderer)] = typeof(MeshRenderer), [typeof(Graphic)] = typeof(Image), [typeof(TMP_Text)] = typeof(TextMeshProUGUI),
        [typeof(Selectable)] = typeof(Button), [typeof(Behaviour)] = typeof(AudioSource), [typeof(Component)] = typeof(Transform),
    };

    static readonly MethodInfo addComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

    /// <summary>A child of owner named name carrying an engine component of type t.</summary>
    static Component Part(GameObject owner, string name, Type t)
    {
        GameObject g = Obj(name, owner);
        if (t == typeof(Transform)) return g.transform;
        return (Component)addComponent.MakeGenericMethod(concrete.TryGetValue(t, out Type k) ? k : t).Invoke(g, null);
    }
}
