// Stand-in for the Unity player loop: simulated frames and fixed steps, the script lifecycle
// (Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy), coroutines, Invoke,
// delayed Destroy, Instantiate's cloning, scene loading and the prefab table. The example's
// player drives it; nothing here is part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static int buildingAssets;
        private static int cloning;
        internal static int frame, fixedStep;
        internal static float time;
        internal static bool inFixedStep;

        /// <summary>Scene builders in build-index order, registered by the player.</summary>
        public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        /// <summary>Builds the prefab for a Resources path, or returns null for a blank one.</summary>
        public static Func<string, GameObject> PrefabResolver;
        /// <summary>Every exception a script threw; Unity logs them and carries on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        internal static string pendingScene;

        /// <summary>Clears the player loop: all objects, timers and time (the player resets the other statics).</summary>
        public static void Reset()
        {
            roots.Clear(); behaviours.Clear(); invokes.Clear(); routines.Clear(); destroyQueue.Clear();
            prefabs.Clear(); operations.Clear(); Exceptions.Clear(); Scenes.Clear();
            frame = 0; fixedStep = 0; time = 0f; pendingScene = null; buildingAssets = 0; cloning = 0;
        }

        public static IEnumerable<GameObject> RootObjects { get { return roots.Where(r => !r.destroyed).ToList(); } }

        public static void LoadFirstScene() { LoadSceneNow(Scenes[0].Key); }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            frame++;
            time = frame * FrameTime;
            while ((fixedStep + 1) * Time.fixedDeltaTime <= time + 1e-6f)
            {
                fixedStep++;
                inFixedStep = true;
                // Only scripts already started get FixedUpdate, and Start runs after these fixed
                // steps, so a new script misses the fixed steps of its first frame; Unity calls
                // Start before that frame's FixedUpdate.
                foreach (var b in Live()) if (b.started) Call(b, "FixedUpdate");
                Resume(r => r.kind == Wait.Fixed && r.waitStep < fixedStep);
                inFixedStep = false;
            }
            RunStarts();
            // No LateUpdate follows in this stub, unlike Unity, which calls LateUpdate on every
            // live script after each frame's Update.
            foreach (var b in Live()) if (b.started) Call(b, "Update");
            foreach (var inv in invokes.ToList())
            {
                if (!invokes.Contains(inv) || inv.due > time + 1e-6f) continue;
                if (Object.IsNull(inv.owner)) { invokes.Remove(inv); continue; }
                if (inv.rate > 0) inv.due += inv.rate; else invokes.Remove(inv);
                CallByName(inv.owner, inv.method, null, false);
            }
            Resume(r => (r.kind == Wait.Frame && r.waitFrame < frame) || (r.kind == Wait.Time && r.until <= time + 1e-6f)
                || (r.kind == Wait.Operation && r.operation.isDone));
            foreach (var op in operations.ToList()) op.Step();
            Resume(r => r.kind == Wait.EndOfFrame);
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadSceneNow(s); }
            foreach (var d in destroyQueue.ToList())
                if (d.Key <= time + 1e-6f) { destroyQueue.Remove(d); DestroyNow(d.Value); }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
        }

        private static List<MonoBehaviour> Live() { return behaviours.Where(b => b.isActiveAndEnabled && b.awoken).ToList(); }

        private static void RunStarts()
        {
            foreach (var b in Live())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
        }

        /// <summary>Sends an engine message (OnApplicationPause, OnApplicationQuit) to every live script.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var b in Live()) CallByName(b, message, arg, arg != null);
        }

        // ------------------------------------------------------------------ lifecycle

        internal static GameObject NewObject(string name, bool asset)
        {
            if (asset) buildingAssets++;
            try { return new GameObject(name); } finally { if (asset) buildingAssets--; }
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset || !(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (cloning == 0 && c.gameObject.activeInHierarchy) Activate(b);
        }

        private static void Activate(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                FillFields(b);
                Call(b, "Awake");
            }
            if (b.isActiveAndEnabled && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour b)
        {
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable");
            }
            StopCoroutines(b);
        }

        internal static void ChangeActivation(GameObject go, bool nowActive)
        {
            if (go.isAsset || cloning > 0) return;
            foreach (GameObject g in go.transform.Walk(!nowActive).ToList())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive && g.activeInHierarchy) Activate(b);
                    else if (!nowActive) Deactivate(b);
                }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.gameObject.activeInHierarchy || b.gameObject.isAsset) return;
            if (b.enabled) Activate(b);
            else if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            destroyQueue.Add(new KeyValuePair<float, Object>(time + delay, obj));
        }

        private static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var all = go.transform.Walk(true).ToList();
                foreach (GameObject g in all)
                    foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Deactivate(b);
                foreach (GameObject g in all)
                    foreach (var c in g.components.ToList()) DestroyComponent(c);
                foreach (GameObject g in all) g.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component comp && !(comp is Transform))
            {
                if (comp is MonoBehaviour b) Deactivate(b);
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
                invokes.RemoveAll(i => i.owner == (object)b);
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Lenient serialized fields: the scenes and prefabs are not written, so an Inspector
        /// reference still unset before Awake gets a child named after the field carrying that
        /// type, and unset arrays and lists of Unity objects become empty.
        /// </summary>
        private static int fillDepth;

        private static void FillFields(MonoBehaviour b)
        {
            if (fillDepth > 3) return;
            fillDepth++;
            try
            {
                for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f) || f.GetValue(b) != null) continue;
                        object value = MakeDefault(f.FieldType, f.Name, b.gameObject);
                        if (value != null) f.SetValue(b, value);
                    }
            }
            finally { fillDepth--; }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        private static object MakeDefault(Type type, string name, GameObject owner)
        {
            if (type == typeof(GameObject)) return Child(owner, name);
            if (typeof(Transform).IsAssignableFrom(type)) return Child(owner, name).transform;
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return Child(owner, name).AddComponent(type);
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type))
                return Resources.Placeholder(type, name);
            if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType())) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
                return Activator.CreateInstance(type);
            return null;
        }

        private static GameObject Child(GameObject owner, string name)
        {
            GameObject go = NewObject(name, owner.isAsset);
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        // ------------------------------------------------------------------ messages

        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        private static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            if (methodCache.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methodCache[key] = m;
        }

        private static void Call(MonoBehaviour b, string name) { CallByName(b, name, null, false); }

        /// <summary>Calls a method by name, private ones too, as SendMessage and Invoke do.</summary>
        internal static bool CallByName(MonoBehaviour b, string name, object arg, bool withArg)
        {
            if (Object.IsNull(b)) return false;
            MethodInfo m = (withArg ? FindMethod(b.GetType(), name, 1) : null) ?? FindMethod(b.GetType(), name, 0);
            if (m == null) return false;
            try { m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        public static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void AddInvoke(MonoBehaviour b, string method, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { owner = b, method = method, due = time + delay, rate = rate });
        }

        internal class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due, rate;
        }

        public static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                try { t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); }
                catch (ReflectionTypeLoadException) { }
                if (t != null) break;
            }
            return typeCache[name] = t;
        }

        // ------------------------------------------------------------------ coroutines

        private enum Wait { Frame, Time, Fixed, Operation, EndOfFrame }

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Wait kind;
            public int waitFrame, waitStep;
            public float until;
            public AsyncOperation operation;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return new Coroutine();
            }
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            routines.RemoveAll(r => r.owner == (object)b);
        }

        private static void Resume(Func<Routine, bool> ready)
        {
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && ready(r)) Step(r);
        }

        private static void Step(Routine r)
        {
            while (true)
            {
                if (Object.IsNull(r.owner)) { routines.Remove(r); return; }
                IEnumerator top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); routines.Remove(r); return; }
                if (!routines.Contains(r)) return;
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { routines.Remove(r); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                // Any other yielded value, a Coroutine included, only waits one frame here; Unity
                // instead holds the outer coroutine until a yielded Coroutine has finished.
                if (y is WaitForSeconds w) { r.kind = Wait.Time; r.until = time + w.seconds; }
                else if (y is WaitForFixedUpdate) { r.kind = Wait.Fixed; r.waitStep = fixedStep; }
                else if (y is WaitForEndOfFrame) r.kind = Wait.EndOfFrame;
                else if (y is AsyncOperation op) { r.kind = Wait.Operation; r.operation = op; }
                else { r.kind = Wait.Frame; r.waitFrame = frame; }
                return;
            }
        }

        // ------------------------------------------------------------------ Instantiate

        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            cloning++;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                if (parent != null) copy.transform.SetParent(parent, false);
            }
            finally { cloning--; }
            if (copy.activeInHierarchy) ChangeActivation(copy, true);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            var st = (RectTransform)source.transform;
            var t = (RectTransform)go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            t.sizeDelta = st.sizeDelta;
            map[st] = t;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
                Added(nc);
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                if (child.destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!engineType && !IsSerialized(f)) continue;
                    if (f.DeclaringType == typeof(MonoBehaviour) || f.DeclaringType == typeof(Behaviour) && f.Name != "isEnabled") continue;
                    // A field whose type is a [Serializable] class is handed over by reference in
                    // the last branch below, so the clone and the original share one instance;
                    // Unity gives the clone its own copy.
                    object v = f.GetValue(from);
                    if (v is Object o) f.SetValue(to, map.TryGetValue(o, out Object mapped) ? mapped : o);
                    else if (v == null || v is string || f.FieldType.IsValueType) f.SetValue(to, v);
                    else if (v is Array arr && !engineType)
                    {
                        var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                        for (int i = 0; i < arr.Length; i++) na.SetValue(MapValue(arr.GetValue(i), map), i);
                        f.SetValue(to, na);
                    }
                    else if (v is IList list && f.FieldType.IsGenericType && !engineType)
                    {
                        var nl = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list) nl.Add(MapValue(item, map));
                        f.SetValue(to, nl);
                    }
                    else if (!engineType && f.FieldType.IsDefined(typeof(SerializableAttribute))) f.SetValue(to, v);
                }
            }
        }

        private static object MapValue(object v, Dictionary<Object, Object> map)
        {
            return v is Object o && map.TryGetValue(o, out Object mapped) ? mapped : v;
        }

        // ------------------------------------------------------------------ scenes and assets

        internal static void LoadSceneNow(string name)
        {
            int index = Scenes.FindIndex(s => s.Key == name);
            // This stub throws for a scene name that is not registered, whereas Unity only logs an
            // error and loads nothing.
            if (index < 0) throw new ArgumentException("Scene '" + name + "' is not in the build settings.");
            foreach (GameObject root in roots.ToList())
                if (!root.keptAcrossScenes) DestroyNow(root);
            SceneManager.SetActive(new Scene(name));
            Scenes[index].Value();
            SceneManager.RaiseLoaded();
        }

        /// <summary>A prefab from the player's table, built once as an asset (no lifecycle until instantiated).</summary>
        internal static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject p)) return p;
            buildingAssets++;
            try
            {
                // A path the resolver does not know still gives an empty object named after its
                // last segment, where Unity loads a missing Resources asset as null.
                p = PrefabResolver?.Invoke(path) ?? new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            }
            finally { buildingAssets--; }
            return prefabs[path] = p;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Resumes after this frame's updates and coroutines, where Unity has drawn the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal Action onActivate;
        internal Func<bool> finished;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Scene loads climb to 0.9 over a few frames and wait there for activation.</summary>
        internal void Step()
        {
            if (finished == null && progress < 0.9f) progress = Mathf.Min(0.9f, progress + 0.3f);
            else if (finished != null ? finished() : allowSceneActivation)
            {
                onActivate?.Invoke();
                progress = 1f;
                isDone = true;
                Engine.operations.Remove(this);
            }
        }
    }
}
