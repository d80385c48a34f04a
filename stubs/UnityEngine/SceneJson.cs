// Stand-in for the Unity engine: SceneManagement (scenes built by host-registered builders) and JsonUtility (on Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public bool isLoaded { get; }
        internal Scene(string name, bool isLoaded) { this.name = name; this.isLoaded = isLoaded; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Scene active = new Scene("", true);
        static string pending;
        public static void RegisterBuilder(string sceneName, Action build) => builders[sceneName] = build;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => pending = sceneName;
        internal static void Reset() { active = new Scene("", true); pending = null; }
        internal static void Flush()
        {
            if (pending == null) return;
            string n = pending; pending = null;
            Engine.unloading = true;
            try { foreach (GameObject g in Engine.objects.ToArray()) if (g && g.transform.parent == null && !g.keep && !g.asset) Engine.DestroyNow(g); }
            finally { Engine.unloading = false; }
            Engine.objects.RemoveAll(g => g.destroyed);
            active = new Scene(n, true);
            Time.levelLoad = Time.t;
            if (builders.TryGetValue(n, out Action b)) Engine.Build(b);
            else Debug.LogError("Scene '" + n + "' couldn't be loaded because it has not been added to the build settings");
        }
    }
}

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        /// <summary>
        /// Newtonsoft writes an array or list passed in as a JSON array, but Unity's JsonUtility
        /// does not serialize a top-level array or list.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var r = new List<MemberInfo>();
                for (Type k = t; k != null && k != typeof(object) && k != typeof(Object); k = k.BaseType)
                    r.AddRange(k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField), false)) && Ok(f.FieldType)));
                return r;
            }
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                return p;
            }
            static bool Ok(Type t, bool inner = false)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                // Fields that refer to engine objects are left out entirely in this stub, whereas
                // Unity's JsonUtility writes them as instance IDs.
                if (typeof(Object).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
                if (t.IsArray) return !inner && t.GetArrayRank() == 1 && Ok(t.GetElementType(), true);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !inner && Ok(t.GetGenericArguments()[0], true);
                return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") || (t.Namespace ?? "").StartsWith("UnityEngine") && t.IsValueType;
            }
        }
    }
}
