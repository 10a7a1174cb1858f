// Stand-in for the Unity engine (Resources, AssetBundle): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // Assets are JSON files <Resources.Root>/<path>.json. A prefab:
    //   {"name":"N", "active":true, "tag":"T", "layer":0,
    //    "components":[{"type":"Full.TypeName", "fields":{"field":value, ...}}], "children":[ <prefab>, ... ]}
    // A data object: {"type":"Full.TypeName", "name":"N", "fields":{...}}. Field values: numbers, strings, bools,
    // enum names, arrays (arrays/List<T>), objects (nested classes/structs, e.g. {"x":1,"y":2,"z":0}),
    // {"$res":"path"} (another asset) and {"$ref":"child/path"} (a GameObject/component of the same prefab, "" = root:
    // the GameObject for a GameObject/Object field, else the first component of the field's type, not the Transform if another
    // fits; {"$ref":"child/path","type":"dfButton"} names the component's type; {"$ref":"/Object","type":"CampMgr"}, a component
    // of an object of the scene, is found when the prefab is instantiated into it);
    // a number or string for a type with an implicit conversion (e.g. ObscuredInt) goes through that conversion;
    // a nested object may name its class with "$type":"Full.TypeName" (resolved as component types are), for a subclass
    // in a field typed as its base, e.g. "RootTask":{"$type":"BehaviorDesigner.Runtime.Tasks.BM_Interrupt", "children":[{"$type":...}]}.
    // Anything missing comes back as a blank placeholder of the asked type named after the path.
    public static class Resources
    {
        static string root;
        public static string Root { get { return root ?? (root = FindRoot()); } set { root = value; cache.Clear(); } }
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "003_Assets", "Resources");
                    if (Directory.Exists(p)) return p;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "003_Assets", "Resources");
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            if (!cache.TryGetValue(path, out o) || o.destroyed)
            {
                string file = Path.Combine(Root, path);
                o = File.Exists(file + ".json") ? Read(file + ".json", path) : null;
                // Unity gives null for a missing asset; this stub returns a blank placeholder of
                // the requested type, named after the last path part, and does not cache it.
                if (o == null) return Placeholder.Make(systemTypeInstance, Path.GetFileName(path));
                cache[path] = o;
            }
            return As(o, systemTypeInstance);
        }
        static Object As(Object o, Type t)
        {
            if (t == null || t.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
            return null;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, path);
            var all = (Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories) : new string[0]).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .Select(f => Load(f.Substring(0, f.LastIndexOf('.')), systemTypeInstance)).Where(o => o != null);
            return Object.Typed(systemTypeInstance, all);
        }
        public static void UnloadAsset(Object assetToUnload)
        {
            // This only drops the asset from the cache, so the next Load reads its file again; the
            // object itself is left untouched, unlike Unity, which frees it from memory.
            foreach (var kv in cache.Where(kv => kv.Value == (object)assetToUnload).ToArray()) cache.Remove(kv.Key);
        }
        /// <summary>
        /// Returns an operation that is already done, without freeing anything.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }

        static Object Read(string file, string path)
        {
            JsonElement e = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            JsonElement v;
            if (e.TryGetProperty("type", out v) && !e.TryGetProperty("components", out _))
            {
                Type t = Engine.FindType(v.GetString());
                if (t == null) { Debug.LogError("Resources: unknown type " + v.GetString()); return null; }
                Object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
                o.name = e.TryGetProperty("name", out v) ? v.GetString() : Path.GetFileName(path);
                if (e.TryGetProperty("fields", out v)) Apply(o, v, null);
                Copier.Init(o, 0);
                return o;
            }
            var todo = new List<KeyValuePair<object, JsonElement>>();
            GameObject g;
            Engine.buildingAsset = true;
            try { g = Build(e, null, todo, Path.GetFileName(path)); } finally { Engine.buildingAsset = false; }
            foreach (var kv in todo) Apply(kv.Key, kv.Value, g);
            foreach (Component c in g.GetComponentsInChildren<Component>(true)) Copier.Init(c, 0);
            return g;
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<object, JsonElement>> todo, string name)
        {
            JsonElement v;
            var g = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : name);
            if (e.TryGetProperty("tag", out v)) g.tag = v.GetString();
            if (e.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
            if (e.TryGetProperty("active", out v) && !v.GetBoolean()) g.SetActive(false);
            if (parent != null) { g.transform.parentRaw = parent; parent.children.Add(g.transform); }
            var listed = new HashSet<Component>();
            if (e.TryGetProperty("components", out v))
                foreach (JsonElement c in v.EnumerateArray())
                {
                    string tn = c.GetProperty("type").GetString();
                    Type t = Engine.FindType(tn);
                    if (t == null) { Debug.LogError("Resources: unknown component type " + tn); continue; }
                    Component comp = g.components.FirstOrDefault(x => x.GetType() == t && !listed.Contains(x)) ?? g.AddComponent(t);
                    listed.Add(comp);
                    JsonElement f;
                    if (c.TryGetProperty("fields", out f)) todo.Add(new KeyValuePair<object, JsonElement>(comp, f));
                }
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement c in v.EnumerateArray()) Build(c, g.transform, todo, "GameObject");
            return g;
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static void Apply(object target, JsonElement fields, GameObject root)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                FieldInfo f = null; PropertyInfo pi = null;
                for (Type t = target.GetType(); t != null && f == null && pi == null; t = t.BaseType)
                {
                    f = t.GetField(p.Name, Any | BindingFlags.DeclaredOnly);
                    if (f == null) pi = t.GetProperty(p.Name, Any | BindingFlags.DeclaredOnly);
                }
                if (f != null) f.SetValue(target, Value(p.Value, f.FieldType, root));
                else if (pi != null && pi.CanWrite) pi.SetValue(target, Value(p.Value, pi.PropertyType, root));
                else if (target is Object) Debug.LogWarning("Resources: " + target.GetType().Name + " has no field " + p.Name); // a data row drops what its class lacks, as Unity does
            }
        }

        static object Value(JsonElement v, Type t, GameObject root)
        {
            JsonElement x;
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("$res", out x)) return Load(x.GetString(), t);
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("$ref", out x))
            {
                string path = x.GetString();
                Type want = v.TryGetProperty("type", out x) ? Engine.FindType(x.GetString()) : null;
                if (path.StartsWith("/")) return Placeholder.Make(want ?? t, path);
                Transform tr = path == "" ? root.transform : root.transform.Find(path);
                if (tr == null) return null;
                if (want == null && t.IsAssignableFrom(typeof(GameObject))) return tr.gameObject;
                Func<Component, bool> fits = c => !c.destroyed && t.IsInstanceOfType(c) && (want == null || want.IsInstanceOfType(c));
                return tr.gameObject.components.FirstOrDefault(c => fits(c) && !(c is Transform)) ?? tr.gameObject.components.FirstOrDefault(fits);
            }
            if (typeof(Object).IsAssignableFrom(t)) return v.ValueKind == JsonValueKind.String ? Load(v.GetString(), t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(i => Value(i, t.GetElementType(), root)).ToArray();
                var a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (JsonElement i in v.EnumerateArray()) l.Add(Value(i, t.GetGenericArguments()[0], root));
                return l;
            }
            if (v.ValueKind != JsonValueKind.Object && v.ValueKind != JsonValueKind.Array)
            {
                MethodInfo op = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t
                    && (v.ValueKind == JsonValueKind.String ? m.GetParameters()[0].ParameterType == typeof(string) : m.GetParameters()[0].ParameterType.IsPrimitive));
                if (op != null) return op.Invoke(null, new[] { Value(v, op.GetParameters()[0].ParameterType, root) });
            }
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("$type", out x))
            {
                Type sub = Engine.FindType(x.GetString());
                if (sub != null && t.IsAssignableFrom(sub)) t = sub; else Debug.LogError("Resources: " + x.GetString() + " is no " + t.Name);
            }
            object o = Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Array)
            {
                FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                int i = 0;
                foreach (JsonElement n in v.EnumerateArray()) { if (i < fs.Length) fs[i].SetValue(o, Value(n, fs[i].FieldType, root)); i++; }
            }
            else Apply(o, v, root);
            return o;
        }
    }

    // An asset bundle is a Resources sub-folder; its bytes hold the folder's path (UTF-8).
    public class AssetBundle : Object
    {
        internal string folder;
        internal static AssetBundle FromBytes(byte[] bytes, string fallback)
        {
            string text = bytes == null ? "" : Encoding.UTF8.GetString(bytes).Trim();
            if (text.Length == 0 || text.Length > 260 || text.Any(char.IsControl)) text = fallback;
            return new AssetBundle { folder = text, name = text };
        }
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return FromBytes(binary, ""); }
        public Object[] LoadAll() { return Resources.LoadAll(folder); }
        /// <summary>
        /// The argument is ignored, and only the bundle is marked destroyed; objects already loaded
        /// from it stay usable, unlike Unity with true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
}
