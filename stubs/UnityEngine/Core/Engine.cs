// Stand-in for the Unity engine (player loop, messages, coroutines, Invoke, Time, Instantiate): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Host entry: Engine.Step() runs one frame of Engine.FrameStep seconds (scaled by Time.timeScale).
    public static class Engine
    {
        public static float FrameStep = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> assets = new List<Object>();
        internal static bool buildingAsset;
        static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static void RunFor(float seconds) { Step(Mathf.Max(1, Mathf.CeilToInt(seconds / FrameStep - 0.001f))); }
        public static void Step()
        {
            Time.Advance(FrameStep);
            CallStarts();
            // FixedUpdate, physics and fixed-phase coroutines run exactly once per frame here,
            // whatever Time.fixedDeltaTime holds. Unity runs them zero or more times per frame to
            // keep pace with fixedDeltaTime.
            Call("FixedUpdate");
            Physics.Step();
            Coroutines.Run(Coroutines.Phase.Fixed);
            CallStarts();
            Call("Update");
            Invokes.Run();
            Coroutines.Run(Coroutines.Phase.Update);
            foreach (GameObject g in objects.ToArray()) if (g.live) foreach (Component c in g.components.ToArray()) if (!c.destroyed) Guard(c.Tick);
            Call("LateUpdate");
            // OnGUI gets one call per frame, with a Repaint event only. Unity calls it once per
            // event, Layout and input events included, so OnGUI code that waits for clicks or keys
            // never sees them here.
            Event.current = new Event { type = EventType.Repaint };
            Call("OnGUI");
            Event.current = null;
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time + 1e-4f) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
            Scenes.ProcessPending();
        }

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); assets.Clear(); destroyQueue.Clear();
            Coroutines.all.Clear(); Invokes.all.Clear();
            Resources.cache.Clear(); Physics.touching.Clear();
            Time.Reset(); Scenes.Reset();
            Application.quitRequested = false;
            Input.Touches.Clear(); Input.EndFrame();
        }

        public static void ApplicationFocus(bool focus) { SendToAll("OnApplicationFocus", focus); }
        public static void ApplicationQuit() { SendToAll("OnApplicationQuit", null); }
        public static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in Live()) if (!mb.destroyed && mb.go.live) Messages.Send(mb, message, arg, true);
        }

        internal static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static List<MonoBehaviour> Live()
        {
            var l = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
                if (g.live) foreach (Component c in g.components) if (c is MonoBehaviour mb && mb.enabled && mb.awoken && !mb.destroyed) l.Add(mb);
            return l;
        }
        static void CallStarts()
        {
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && !mb.destroyed && mb.enabled && mb.go.live) { mb.started = true; Messages.Send(mb, "Start", null, false); }
        }
        static void Call(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.started && !mb.destroyed && mb.enabled && mb.go.live) Messages.Send(mb, message, null, false);
        }

        // Runs build with Awake/OnEnable held back, then wakes every new object (as a scene load does, after its fields are set).
        public static void Batch(Action build)
        {
            bool was = deferring;
            deferring = true;
            try { Guard(build); } finally { deferring = was; }
            if (!was) foreach (GameObject g in objects.ToArray()) if (g.live) foreach (Component c in g.components.ToArray()) if (!c.destroyed && g.live) Added(c);
        }
        static bool deferring;

        internal static void Added(Component c)
        {
            if (deferring || !(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Messages.Send(mb, "Awake", null, false);
            if (mb.enabled && !mb.destroyed && mb.go.live) Messages.Send(mb, "OnEnable", null, false);
        }
        internal static void ActiveChanged(GameObject g, bool now)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (now) { if (!mb.awoken) Added(mb); else if (mb.enabled) Messages.Send(mb, "OnEnable", null, false); }
                else if (mb.awoken) { if (mb.enabled) Messages.Send(mb, "OnDisable", null, false); mb.StopAllCoroutines(); }
            }
            foreach (Transform t in g.transform.children.ToArray())
                if (t.gameObject.activeSelf && !t.gameObject.destroyed) ActiveChanged(t.gameObject, now);
        }
        internal static void Wake(GameObject g) { if (g.live) ActiveChanged(g, true); }

        internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                // As Unity: the whole hierarchy is marked, OnDisable then OnDestroy run parent first while all of it exists, then it goes.
                if (g.dying) return;
                GameObject[] tree = g.Tree(true).Where(x => !x.dying).ToArray();
                foreach (GameObject x in tree) x.dying = true;
                foreach (GameObject x in tree) if (x.live) foreach (Component c in x.components.ToArray()) Notify(c, true, false);
                foreach (GameObject x in tree) foreach (Component c in x.components.ToArray()) Notify(c, false, true);
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.components.ToArray()) if (!(c is Transform)) Remove(c);
                    x.destroyed = true; x.transform.destroyed = true;
                    if (x.transform.parentRaw != null) x.transform.parentRaw.children.Remove(x.transform);
                    objects.Remove(x);
                }
            }
            else if (obj is Component c) { if (!(c is Transform)) { Notify(c, c.go != null && c.go.live, true); Remove(c); } }
            else { obj.destroyed = true; assets.Remove(obj); }
        }
        static void Notify(Component c, bool disable, bool destroy)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed || !mb.awoken) return;
            if (disable && mb.enabled) Messages.Send(mb, "OnDisable", null, false);
            if (destroy) { Messages.Send(mb, "OnDestroy", null, false); Coroutines.Stop(mb, x => true); Invokes.Cancel(mb, null); }
        }
        static void Remove(Component c)
        {
            c.destroyed = true;
            c.go?.components.Remove(c);
        }

        static Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool referencesLoaded;
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                found = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                if (found != null) return types[name] = found;
            }
            if (referencesLoaded) return null;
            referencesLoaded = true;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                if (!loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(dll))) try { Assembly.LoadFrom(dll); } catch { }
            return FindType(name);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Advance(float step)
        {
            frameCount++;
            // Grows by the unscaled frame step rather than wall-clock time as in Unity. For
            // example, a 0.02 step at timeScale 0.5 adds 0.02 here and only 0.01 to time.
            realtimeSinceStartup += step;
            deltaTime = step * timeScale; time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
    }

    internal static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] ms;
            if (cache.TryGetValue(key, out ms)) return ms;
            var l = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(All))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !l.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        l.Add(m);
            return cache[key] = l.ToArray();
        }
        internal static MethodInfo Find(Type type, string name) { return Methods(type, name).FirstOrDefault(); }

        internal static bool Send(Object target, string name, object arg, bool withArg)
        {
            MethodInfo[] ms = Methods(target.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo m = null;
            if (withArg && arg != null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
            if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms[0];
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } }
        public bool allowSceneActivation = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal Coroutines.Phase phase;
        internal int frame;
        internal float until;
        internal Func<bool> ready;
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal static List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            all.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { Finish(c); return; }
            }
            catch (Exception e) { Debug.LogException(e); Finish(c); return; }
            object y = c.routine.Current;
            c.phase = Phase.Update; c.frame = Time.frameCount + 1; c.until = 0; c.ready = null;
            if (y is WaitForSeconds ws) { c.frame = 0; c.until = Time.time + ws.seconds; }
            else if (y is WaitForFixedUpdate) { c.phase = Phase.Fixed; }
            else if (y is WaitForEndOfFrame) { c.phase = Phase.EndOfFrame; c.frame = Time.frameCount; }
            else if (y is Coroutine co) { c.frame = 0; c.ready = () => co.done; }
            else if (y is AsyncOperation ao) { c.frame = 0; c.ready = () => ao.isDone; }
            else if (y is WWW w) { c.frame = 0; c.ready = () => w.isDone; }
            else if (y is IEnumerator e) { Coroutine n = Start(c.owner, e, null); c.frame = 0; c.ready = () => n == null || n.done; }
        }

        static void Finish(Coroutine c) { c.done = true; all.Remove(c); }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in all.ToArray()) if (c.owner == (object)owner && which(c)) Finish(c);
        }

        internal static void Run(Phase phase)
        {
            bool again = true;
            for (int pass = 0; again && pass < 20; pass++)
            {
                again = false;
                foreach (Coroutine c in all.ToArray())
                {
                    if (c.done || c.phase != phase) continue;
                    if (c.owner.destroyed || !c.owner.go.live) { Finish(c); continue; }
                    if (Time.frameCount < c.frame || Time.time + 1e-4f < c.until) continue;
                    if (c.ready != null && !c.ready()) continue;
                    if (pass > 0 && c.ready == null) continue;
                    Advance(c);
                    again |= c.done;
                }
            }
        }
    }

    internal static class Invokes
    {
        internal class Entry { public MonoBehaviour mb; public string name; public float due, rate; }
        internal static List<Entry> all = new List<Entry>();
        internal static void Add(MonoBehaviour mb, string name, float time, float rate) { all.Add(new Entry { mb = mb, name = name, due = Time.time + time, rate = rate }); }
        internal static void Cancel(MonoBehaviour mb, string name) { all.RemoveAll(e => e.mb == (object)mb && (name == null || e.name == name)); }
        internal static bool Has(MonoBehaviour mb, string name) { return all.Any(e => e.mb == (object)mb && (name == null || e.name == name)); }
        internal static void Run()
        {
            foreach (Entry e in all.OrderBy(x => x.due).ToArray())
            {
                if (!all.Contains(e)) continue;
                if (e.mb.destroyed) { all.Remove(e); continue; }
                if (e.due > Time.time + 1e-4f || !e.mb.go.live) continue;
                if (e.rate > 0) e.due += e.rate; else all.Remove(e);
                if (!Messages.Send(e.mb, e.name, null, false)) Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
            }
        }
    }

    internal static class Copier
    {
        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }
        internal static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all ? !f.IsStatic && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) && f.Name != "go" && f.Name != "parentRaw" && f.Name != "children" : Serialized(f)) yield return f;
        }

        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object o = original.Shallow();
                o.name = original.name + "(Clone)";
                if (o is ScriptableObject) Engine.assets.Add(o);
                return o;
            }
            var map = new Dictionary<object, object>();
            Engine.buildingAsset = true;
            GameObject root;
            try { root = Tree(src, null, map); } finally { Engine.buildingAsset = false; }
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c)
                    foreach (FieldInfo f in Fields(c.GetType(), c.GetType().Assembly == typeof(Object).Assembly))
                        f.SetValue(kv.Value, Deep(f.GetValue(c), map));
            foreach (var kv in map.ToArray()) if (kv.Key is Behaviour b) ((Behaviour)kv.Value)._enabled = b._enabled;
            foreach (object o in map.Values) if (o is Component) Init(o, 0);
            root.name = src.name + "(Clone)";
            root.transform.parentRaw = null;
            if (pos.HasValue) root.transform.position = pos.Value;
            if (rot.HasValue) root.transform.rotation = rot.Value;
            foreach (object o in map.Values) if (o is GameObject g) { g.asset = false; Engine.objects.Add(g); }
            Engine.Wake(root);
            return original is GameObject ? (Object)root : (Object)map[original];
        }

        static GameObject Tree(GameObject g, Transform parent, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name) { layer = g.layer, tag = g.tag };
            if (!g.activeSelf) n.SetActive(false);
            map[g] = n; map[g.transform] = n.transform;
            foreach (Component c in g.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = n; n.components.Add(nc);
                map[c] = nc;
            }
            if (parent != null) { n.transform.parentRaw = parent; parent.children.Add(n.transform); }
            foreach (Transform t in g.transform.children) if (!t.destroyed) Tree(t.gameObject, n.transform, map);
            return n;
        }

        internal static object Deep(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object m;
            if (map.TryGetValue(v, out m)) return m;
            if (v is Object) return Scene((Object)v);
            Type t = v.GetType();
            if (t.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Deep(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) nl.Add(Deep(x, map));
                return nl;
            }
            if (t.IsValueType || !t.IsSerializable || t.GetConstructor(Type.EmptyTypes) == null) return v;
            object n = Activator.CreateInstance(t);
            map[v] = n;
            foreach (FieldInfo f in Fields(t, false)) f.SetValue(n, Deep(f.GetValue(v), map));
            return n;
        }

        // A prefab's reference to a scene object (Resources' "$ref":"/path") is that object once the prefab is instantiated.
        static object Scene(Object o)
        {
            var c = o as Component;
            GameObject g = c != null && c.gameObject.asset && c.gameObject.name.StartsWith("/") ? GameObject.Find(c.gameObject.name) : null;
            return g != null && g.GetComponent(c.GetType()) != null ? g.GetComponent(c.GetType()) : o;
        }

        // As Unity's serializer leaves a loaded or instantiated script: null strings "", null arrays/lists empty, null [Serializable] class fields new.
        internal static void Init(object o, int depth)
        {
            // Nesting stops past depth 7 here (depth 0 is the component), so objects more than
            // seven levels down keep their null fields, while Unity's serializer goes to ten
            // levels.
            if (depth > 7 || (depth == 0 && o.GetType().Assembly == typeof(Object).Assembly)) return;
            foreach (FieldInfo f in Fields(o.GetType(), false))
            {
                Type t = f.FieldType, e = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                object v = f.GetValue(o);
                if (v == null) f.SetValue(o, v = t == typeof(string) ? "" : e != null ? (t.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(t)) : Custom(t) ? Activator.CreateInstance(t, true) : null);
                if (v is IList l && e != null && Custom(e)) for (int i = 0; i < l.Count; i++) Init(l[i] = l[i] ?? Activator.CreateInstance(e, true), depth + 1);
                else if (v != null && Custom(t)) Init(v, depth + 1);
            }
        }
        static bool Custom(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsArray && !t.IsGenericType && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
    }
}
