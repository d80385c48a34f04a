// Stand-in for the Unity engine: Instantiate's copy of a hierarchy with its serialized fields, references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly object Skip = new object();
        static readonly HashSet<Type> own = new HashSet<Type> { typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(object) };

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object o = (Object)New(original.GetType());
                CopyFields(original, o, map, 0);
                o.name = original.name + "(Clone)";
                return o;
            }
            GameObject root = Make(src, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component c && !(kv.Key is Transform && kv.Key.GetType() == typeof(Transform))) CopyFields(c, kv.Value, map, 0);
            Transform t = root.transform;
            if (parent != null) { t.parentField = parent; parent.children.Add(t); }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot; }
            else if (parent == null) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            Engine.version++;
            foreach (var v in map.Values) if (v is MonoBehaviour b) Engine.Added(b);
            return (Object)map[original];
        }

        static GameObject Make(GameObject g, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeField = g.activeField };
            if (g.transform.GetType() != typeof(Transform)) n.AddComponent(g.transform.GetType());
            Transform s = g.transform, d = n.transform;
            d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
            map[g] = n; map[s] = d;
            foreach (Component c in g.components)
            {
                if (c is Transform) continue;
                var nc = (Component)New(c.GetType());
                if (nc is Behaviour nb) nb.enabledField = ((Behaviour)c).enabledField;
                n.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform ch in s.children)
            {
                Transform k = Make(ch.gameObject, map).transform;
                k.parentField = d; d.children.Add(k);
            }
            return n;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); } catch { return RuntimeHelpers.GetUninitializedObject(t); }
        }
        static bool IsEngine(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || ns.StartsWith("Unity.") || ns.StartsWith("Steamworks") || t.Name == "Outline";
        }
        static bool UserSerializable(Type t) => IsEngine(t) || t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");

        static readonly Dictionary<Type, (FieldInfo f, bool engine)[]> fields = new Dictionary<Type, (FieldInfo, bool)[]>();
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            Type t = from.GetType();
            if (!fields.TryGetValue(t, out var list))
            {
                var l = new List<(FieldInfo, bool)>();
                for (Type k = t; k != null && !own.Contains(k); k = k.BaseType)
                {
                    bool engine = IsEngine(k);
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (engine || f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly || f.IsDefined(typeof(SerializeField), false)) l.Add((f, engine));
                }
                fields[t] = list = l.ToArray();
            }
            foreach (var (f, engine) in list)
            {
                object v = Copy(f.GetValue(from), engine, map, depth + 1);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        static object Copy(object v, bool engine, Dictionary<object, object> map, int depth)
        {
            // A null reference stays null here; Unity's serializer has no null for a serializable
            // class, list or array field and gives the copy an empty instance instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate || depth > 10) return Skip;
            // An array or list whose elements are themselves arrays or lists is copied element by
            // element here; Unity's serializer does not serialize such nested containers.
            if (v is Array a)
            {
                if (a.Rank > 1) return engine ? a.Clone() : Skip;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object c = Copy(a.GetValue(i), engine, map, depth + 1); if (c != Skip) na.SetValue(c, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)New(t);
                foreach (object e in (IList)v) { object c = Copy(e, engine, map, depth + 1); if (c != Skip) nl.Add(c); }
                return nl;
            }
            if (v is IDictionary d)
            {
                if (!engine) return Skip;
                var nd = (IDictionary)New(t);
                foreach (DictionaryEntry e in d) nd[e.Key] = Copy(e.Value, true, map, depth + 1);
                return nd;
            }
            if (!UserSerializable(t)) return engine ? v : Skip;
            object r = t.IsValueType ? v : New(t);
            CopyFields(v, r, map, depth);
            return r;
        }
    }
}
