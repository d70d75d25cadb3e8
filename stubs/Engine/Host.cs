// Stand-in for the engine's player loop: runs the lifecycle calls (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, destroying, scene loading and 2D trigger
// contacts, one frame per Step. The example (the start) drives it and builds each scene.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace EngineStandIn
{
    /// <summary>
    /// Keeps every scene object, script, coroutine, pending Invoke, queued destroy and trigger pair
    /// in static lists, and Step walks them in a fixed order. That order is posted actions, any
    /// pending scene load, Start, trigger contacts, Update, coroutines, invokes, FrameUpdate,
    /// LateUpdate, then due destroys. While the building counter is above zero, as inside Build or
    /// Clone, Awake and OnEnable are held back, and the new roots are woken afterwards in creation
    /// order. BeginIO and EndIO count requests in flight, so SynchronousIO and Reset can wait for
    /// their answers.
    /// </summary>
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string name, float at, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(UnityEngine.Object obj, float at)> destroyQueue = new List<(UnityEngine.Object, float)>();
        static readonly HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building, creationOrder;
        internal static bool prefabMode;
        internal static (string name, AsyncOperation op)? pendingLoad;

        /// <summary>Builds the named scene; set by the start. Returns false for an unknown name.</summary>
        public static Func<string, bool> BuildScene;
        /// <summary>Runs once a frame after Update, for tweens and library stand-ins.</summary>
        public static event Action FrameUpdate;
        /// <summary>Runs on Reset, for library stand-ins that keep state.</summary>
        public static event Action Resetting;
        public static string ActiveScene = "";
        public static bool QuitRequested;
        public static int FrameCount;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>For tests: each frame first waits for the answers to the requests already sent.</summary>
        public static bool SynchronousIO;
        static int pendingIO;

        public static void BeginIO() => Interlocked.Increment(ref pendingIO);
        public static void EndIO(int count = 1) => Interlocked.Add(ref pendingIO, -count);

        /// <summary>Queues work from another thread to run at the start of the next frame.</summary>
        public static void Post(Action action) => mainThread.Enqueue(action);

        public static IEnumerable<GameObject> Roots() => objects.Where(o => !o.destroyed && o.transform.parent == null).ToList();
        public static IEnumerable<T> Components<T>() where T : Behaviour => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).Where(c => c.enabled).ToList();
        public static IEnumerable<T> FindAll<T>() => behaviours.Where(b => !b.destroyed && b.isActiveAndEnabled).OfType<T>().ToList();

        /// <summary>Creates a template: its objects are outside the scene and get no lifecycle calls.</summary>
        public static GameObject Prefab(Func<GameObject> make)
        {
            bool was = prefabMode;
            prefabMode = true;
            try { return make(); }
            finally { prefabMode = was; }
        }

        internal static void Register(GameObject go)
        {
            go.order = creationOrder++;
            if (prefabMode) { go.isPrefab = true; return; }
            objects.Add(go);
        }

        internal static Component Attach(GameObject go, Type t)
        {
            var c = (Component)Activator.CreateInstance(t);
            c.owner = go;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(c) == null && (f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            go.components.Add(c);
            if (c is MonoBehaviour mb && !go.isPrefab)
            {
                behaviours.Add(mb);
                if (building == 0 && go.activeInHierarchy) Wake(mb);
            }
            return c;
        }

        // ---- lifecycle ----

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
            foreach (Transform child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Sleep(mb);
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToList()) Deactivate(child.gameObject);
        }

        internal static void ActivityChanged(GameObject go, bool was)
        {
            if (building > 0 || go.isPrefab) return;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (building > 0 || mb.gameObject.isPrefab || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb); else Sleep(mb);
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(t, name)] = m;
        }

        /// <summary>Calls a message method by name, as the engine does; an exception is logged, not thrown.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                object[] a = m.GetParameters().Length == args.Length ? args : null;
                if (a == null && m.GetParameters().Length != 0) return null;
                return m.Invoke(target, a);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        public static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Sends a message to every script on the object, as GameObject.SendMessage.</summary>
        public static void Send(GameObject go, string name, params object[] args)
        {
            // Unlike GameObject.SendMessage, whose default RequireReceiver option logs an error
            // when no script has the method, a message nobody handles passes here without a word.
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Call(mb, name, args);
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.destroyed)
                throw new MissingReferenceException("The object of type '" + owner.GetType().Name + "' has been destroyed but you are still trying to access it.");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = name, startFrame = FrameCount };
            c.stack.Push(routine);
            if (Advance(c)) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.Where(c => match(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        static bool Advance(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _ when Time.time < c.waitUntil - 1e-5f: return true;
                case CustomYieldInstruction y when y.keepWaiting: return true;
                case AsyncOperation op when !op.isDone: return true;
                case Coroutine other when !other.done: return true;
            }
            c.wait = null;
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; return false; }
                if (c.done) return false;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return false; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                if (cur is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                c.wait = cur;
                return true;
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) => invokes.Add((mb, name, Time.time + time, rate));
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(inv => inv.mb == mb && inv.name == name);

        // ---- destroying ----

        internal static void Destroy(UnityEngine.Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(UnityEngine.Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { Sleep(mb); if (mb.awoken) Call(mb, "OnDestroy"); }
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- cloning ----

        internal static T Clone<T>(T original, Transform parent, bool keepLocal, Vector3? position, Quaternion? rotation) where T : UnityEngine.Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original;
            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, !keepLocal);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { building--; }
            if (building == 0 && !copy.isPrefab) ActivateNew(new[] { copy });
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
                map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            Assembly engine = typeof(Host).Assembly;
            for (Type t = from.GetType(); t != typeof(UnityEngine.Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object v, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            switch (v)
            {
                case UnityEngine.Object o: return map.TryGetValue(o, out UnityEngine.Object m) ? m : o;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(Remap(e, map));
                    return nl;
                case UnityEngine.Events.PersistentCall p:
                    return new UnityEngine.Events.PersistentCall(Remap(p.target, map), p.method, Remap(p.argument, map));
                case UnityEngine.Events.UnityEvent e:
                    var ne = (UnityEngine.Events.UnityEvent)Activator.CreateInstance(e.GetType());
                    foreach (var p in e.calls) ne.calls.Add((UnityEngine.Events.PersistentCall)Remap(p, map));
                    return ne;
                default: return v;
            }
        }

        // ---- scenes ----

        /// <summary>Runs the start's scene setup with lifecycle calls held back, then wakes the new objects.</summary>
        public static bool Build(Func<bool> setup)
        {
            int first = creationOrder;
            bool ok;
            building++;
            try { ok = setup(); }
            finally { building--; }
            ActivateNew(objects.Where(o => o.order >= first && o.transform.parent == null).ToList());
            return ok;
        }

        static void ActivateNew(IEnumerable<GameObject> roots)
        {
            foreach (GameObject r in roots.OrderBy(r => r.order).ToList()) Activate(r);
        }

        internal static void RequestLoad(string name, AsyncOperation op) => pendingLoad = (name, op);

        static void LoadPending()
        {
            if (pendingLoad == null) return;
            var (name, op) = pendingLoad.Value;
            // Progress rises by a fixed 0.3 a frame, and the load runs on the frame after it
            // reaches 0.9, so an async load takes the same few frames whatever the scene. In Unity
            // the pace follows the real loading.
            if (op != null && op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); return; }
            pendingLoad = null;
            // What was destroyed in the frame that asked for the scene is gone before the scene wakes.
            DestroyDue();
            foreach (GameObject r in Roots().Where(r => !r.persistent)) DestroyImmediate(r);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            contacts.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
            ActiveScene = name;
            Debug.Log("Loading scene " + name);
            if (BuildScene == null || !Build(() => BuildScene(name)))
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        // ---- the frame ----

        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            FrameCount++;
            Input.BeginFrame();
            if (SynchronousIO && !SpinWait.SpinUntil(() => Volatile.Read(ref pendingIO) <= 0, 10000)) Console.Error.WriteLine("IO TIMEOUT " + pendingIO + " scene " + ActiveScene + " frame " + FrameCount);
            while (mainThread.TryDequeue(out Action a))
            {
                try { a(); } catch (Exception e) { Report(e); }
            }
            LoadPending();
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled && mb.awoken) { mb.started = true; Call(mb, "Start"); }
            Triggers();
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.startFrame == FrameCount) continue;
                if (c.owner.destroyed || !Advance(c)) coroutines.Remove(c);
            }
            foreach (var inv in invokes.ToList())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
                if (Time.time + 1e-5f < inv.at) continue;
                invokes.Remove(inv);
                if (inv.rate > 0) invokes.Add((inv.mb, inv.name, inv.at + inv.rate, inv.rate));
                Call(inv.mb, inv.name);
            }
            FrameUpdate?.Invoke();
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            DestroyDue();
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        static void DestroyDue()
        {
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-5f).ToList())
            {
                destroyQueue.Remove(d);
                DestroyImmediate(d.obj);
            }
        }

        static void Triggers()
        {
            // Any two enabled boxes on active objects whose layers are not ignored count as
            // touching once they overlap. Unity also needs a Rigidbody2D on one of them and a
            // trigger collider, and checks in its physics step rather than once a frame before
            // Update. No OnTriggerStay2D is sent while a pair keeps overlapping, though Unity
            // sends it.
            List<BoxCollider2D> live = Components<BoxCollider2D>().ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if (!Physics2D.Ignored(live[i].gameObject.layer, live[j].gameObject.layer) && live[i].Overlaps(live[j]))
                        now.Add(live[i].gameObject.order < live[j].gameObject.order ? (live[i], live[j]) : (live[j], live[i]));
            foreach (var p in contacts.Except(now).ToList())
            {
                contacts.Remove(p);
                if (!p.Item1.destroyed && !p.Item2.destroyed)
                {
                    Send(p.Item1.gameObject, "OnTriggerExit2D", p.Item2);
                    Send(p.Item2.gameObject, "OnTriggerExit2D", p.Item1);
                }
            }
            foreach (var p in now.Except(contacts).ToList())
            {
                contacts.Add(p);
                Send(p.Item1.gameObject, "OnTriggerEnter2D", p.Item2);
                Send(p.Item2.gameObject, "OnTriggerEnter2D", p.Item1);
            }
        }

        /// <summary>Ends the running world: every object is destroyed and the clock starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject r in Roots()) DestroyImmediate(r);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); contacts.Clear();
            pendingLoad = null;
            Resetting?.Invoke();
            // Answers still on their way belong to the ended world: they are let in, then dropped.
            SpinWait.SpinUntil(() => Volatile.Read(ref pendingIO) <= 0, 10000);
            while (mainThread.TryDequeue(out _)) { }
            Time.time = 0; Time.deltaTime = 0; FrameCount = 0; pendingIO = 0;
            ActiveScene = ""; QuitRequested = false;
            Exceptions.Clear();
        }
    }
}
