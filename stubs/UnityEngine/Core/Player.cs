// Stand-in for the Unity player loop: the host (start program or test) drives frames through Player.Tick/RunFrames/Quit/Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        [ThreadStatic]
        internal static GameObject constructingOwner;
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<Object> otherAssets = new List<Object>();
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastTick = -1;
        static readonly MainThreadContext context = new MainThreadContext();

        static Player()
        {
            InstallContext();
        }

        public static SynchronizationContext Context
        {
            get { return context; }
        }

        // As Unity's player: await continuations come back to the frame loop. A thread that already has
        // a context (a test runner's) keeps it; a test may install Player.Context itself.
        static void InstallContext()
        {
            if (SynchronizationContext.Current == null)
            {
                context.mainThread = Thread.CurrentThread.ManagedThreadId;
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        public static float FrameTime { get; set; }

        public static bool QuitRequested { get; set; }

        public static bool IsQuitting { get; private set; }

        public static event Action FrameStarted;

        public static void Tick()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = FrameTime > 0f ? FrameTime : lastTick < 0 ? 0.02f : (float)(now - lastTick);
            lastTick = now;
            Tick(dt);
        }

        public static void Tick(float deltaTime)
        {
            InstallContext();
            Time.Advance(deltaTime);
            FrameStarted?.Invoke();
            CompleteOps();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.inFixedTimeStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Coroutines.Resume(Coroutines.Phase.Fixed);
                Time.inFixedTimeStep = false;
            }
            RunStarts();
            CallAll("Update");
            Coroutines.Resume(Coroutines.Phase.Update);
            context.Run();
            Invokes.Run();
            CallAll("LateUpdate");
            CallAll("OnGUI"); // once, as the repaint; GUI draws nothing
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            ProcessDestroys();
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
                Tick();
        }

        public static bool RunCoroutine(IEnumerator routine, int maxFrames = 1000000)
        {
            var host = new GameObject("Coroutine host").AddComponent<MonoBehaviour>();
            var co = host.StartCoroutine(routine);
            for (int i = 0; i < maxFrames && co != null && !co.done; i++)
                Tick();
            bool finished = co == null || co.done;
            DestroyNow(host.gameObject);
            if (co != null && co.error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(co.error).Throw();
            return finished;
        }

        public static void Run()
        {
            while (!QuitRequested)
            {
                double start = clock.Elapsed.TotalSeconds;
                Tick();
                // Here a targetFrameRate of zero or less paces the loop at 60 frames per second;
                // in Unity, -1 selects the platform's default rate rather than a fixed 60.
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double wait = 1.0 / rate - (clock.Elapsed.TotalSeconds - start);
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            Quit();
        }

        public static void Quit()
        {
            if (IsQuitting)
                return;
            IsQuitting = true;
            foreach (var mb in live.ToArray())
                if (mb.live)
                    Lifecycle.CallNamed(mb, "OnApplicationQuit");
            DestroyEverything();
            PlayerPrefs.Save();
            Application.isPlaying = false;
        }

        public static void SetFocus(bool focus)
        {
            Application.SetFocus(focus);
            Broadcast("OnApplicationFocus", focus);
        }

        public static void SetPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        static void Broadcast(string method, object arg)
        {
            foreach (var mb in live.ToArray())
            {
                var m = mb.live ? Lifecycle.FindMethod(mb.GetType(), method, arg) : null;
                if (m != null && m.GetParameters().Length == 1)
                    Lifecycle.Call(mb, m, new[] { arg });
            }
        }

        public static void Reset()
        {
            DestroyEverything();
            destroyQueue.Clear();
            pendingOps.Clear();
            otherAssets.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            Input.ResetInputAxes();
            SceneManagement.SceneManager.ResetScenes();
            lastTick = -1;
            QuitRequested = false;
            IsQuitting = false;
            Application.isPlaying = true;
        }

        static void DestroyEverything()
        {
            foreach (var go in Roots().ToArray())
                DestroyNow(go);
            foreach (var so in assets.ToArray())
                DestroyNow(so);
            gameObjects.Clear();
            assets.Clear();
            live.Clear();
            startQueue.Clear();
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        public static void RegisterAsset(Object asset)
        {
            if (asset is ScriptableObject so)
                assets.Add(so);
            else
                otherAssets.Add(asset);
        }

        internal static IEnumerable<GameObject> GameObjects()
        {
            return gameObjects.Where(g => !g.destroyed).ToArray();
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return gameObjects.Where(g => !g.destroyed && g.transform.parentTransform == null).ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive, bool includeAssets)
        {
            var found = new List<Object>();
            foreach (var go in gameObjects.ToArray())
            {
                if (go.destroyed || !(includeInactive || go.activeInHierarchy))
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
            }
            foreach (var a in assets)
                if (!a.destroyed && type.IsInstanceOfType(a))
                    found.Add(a);
            if (includeAssets)
                foreach (var a in otherAssets)
                    if (!a.destroyed && type.IsInstanceOfType(a))
                        found.Add(a);
            return found;
        }

        internal static Component Construct(Type type, GameObject owner)
        {
            var previous = constructingOwner;
            constructingOwner = owner;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                constructingOwner = previous;
            }
            c.owner = owner;
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed)
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.transform))
                    return null;
                var replacement = (Transform)Construct(type, go);
                go.transform.ReplaceWith(replacement);
                return replacement;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && typeof(Component).IsAssignableFrom(req) && go.GetComponent(req) == null)
                        AddComponent(go, req);
            var c = Construct(type, go);
            go.components.Add(c);
            Serializer.FillDefaults(c);
            Refresh(c);
            return c;
        }

        internal static ScriptableObject CreateAsset(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + type + " couldn't be created because the type is abstract or not a ScriptableObject.");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillDefaults(so);
            AwakeAsset(so);
            return so;
        }

        internal static void AwakeAsset(ScriptableObject so)
        {
            assets.Add(so);
            so.awoken = true;
            Lifecycle.CallNamed(so, "Awake");
            if (so.destroyed)
                return;
            so.live = true;
            Lifecycle.CallNamed(so, "OnEnable");
        }

        internal static void Refresh(Component c)
        {
            if (c.destroyed || !(c is MonoBehaviour mb))
                return;
            bool active = c.owner.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Lifecycle.CallNamed(c, "Awake");
                if (c.destroyed)
                    return;
                active = c.owner.activeInHierarchy;
            }
            if (!active)
                Coroutines.Stop(mb, co => true);
            bool shouldLive = active && c.awoken && c.EnabledSelf;
            if (shouldLive == c.live)
                return;
            c.live = shouldLive;
            if (shouldLive)
            {
                live.Add(mb);
                if (!c.started)
                    startQueue.Add(mb);
                Lifecycle.CallNamed(c, "OnEnable");
            }
            else
            {
                live.Remove(mb);
                Lifecycle.CallNamed(c, "OnDisable");
            }
        }

        internal static void RefreshTree(Transform t)
        {
            foreach (var c in t.gameObject.components.ToArray())
                Refresh(c);
            foreach (var child in t.children.ToArray())
                RefreshTree(child);
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (var mb in batch)
                {
                    if (!mb.live || mb.started)
                        continue;
                    mb.started = true;
                    var r = Lifecycle.CallNamed(mb, "Start");
                    if (r is IEnumerator e && mb.live)
                        mb.StartCoroutine(e);
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (var mb in live.ToArray())
                if (mb.live && mb.started)
                    Lifecycle.CallNamed(mb, method);
        }

        internal static void CompleteNextFrame(AsyncOperation op)
        {
            pendingOps.Add(op);
        }

        static void CompleteOps()
        {
            var ops = pendingOps.ToArray();
            pendingOps.Clear();
            foreach (var op in ops)
                op.Complete();
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.Value <= Time.time).ToArray();
            destroyQueue.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due)
                DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go.transform, all);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        Disable(c);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c.awoken && !c.destroyed)
                            Lifecycle.CallNamed(c, "OnDestroy");
                go.transform.DetachFromParent();
                foreach (var g in all)
                {
                    foreach (var c in g.components)
                        c.destroyed = true;
                    g.destroyed = true;
                    gameObjects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c.awoken)
                    Lifecycle.CallNamed(c, "OnDestroy");
                c.destroyed = true;
                c.owner?.components.Remove(c);
            }
            else if (obj is ScriptableObject so)
            {
                if (so.live)
                {
                    so.live = false;
                    Lifecycle.CallNamed(so, "OnDisable");
                }
                if (so.awoken)
                    Lifecycle.CallNamed(so, "OnDestroy");
                so.destroyed = true;
                assets.Remove(so);
            }
            else
            {
                obj.destroyed = true;
                otherAssets.Remove(obj);
            }
        }

        static void Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (var child in t.children)
                Collect(child, all);
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, co => true);
                Invokes.Cancel(mb, null);
                if (mb.live)
                {
                    mb.live = false;
                    live.Remove(mb);
                    Lifecycle.CallNamed(mb, "OnDisable");
                }
            }
        }
    }

    sealed class MainThreadContext : SynchronizationContext
    {
        readonly System.Collections.Concurrent.ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new System.Collections.Concurrent.ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
        internal int mainThread;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal void Run()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
            {
                try
                {
                    work.Key(work.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    static class Lifecycle
    {
        static readonly Dictionary<(Type, string, Type, bool), MethodInfo> cache = new Dictionary<(Type, string, Type, bool), MethodInfo>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo FindMethod(Type type, string name, object arg, bool messageOnly = false)
        {
            var key = (type, name, arg?.GetType(), messageOnly);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var found))
                    return found;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    var candidates = t.GetMethods(Declared).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                    if (messageOnly)
                        found = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                    else
                        found = candidates.FirstOrDefault(m => Fits(m, arg, true)) ?? candidates.FirstOrDefault(m => Fits(m, arg, false));
                }
                cache[key] = found;
                return found;
            }
        }

        static bool Fits(MethodInfo m, object arg, bool exact)
        {
            var ps = m.GetParameters();
            if (ps.Length == 0)
                return !exact || arg == null;
            if (ps.Length != 1)
                return false;
            return arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static object CallNamed(object target, string name)
        {
            var m = FindMethod(target.GetType(), name, null, true);
            if (m == null)
                return null;
            return Call(target, m, null);
        }

        internal static IEnumerable<Type> SafeTypes(Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    static class Coroutines
    {
        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.owner == null || !owner.owner.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.error = e;
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        Finish(co);
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = y;
                co.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w)
                    co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
        }

        internal static void Resume(Phase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done)
                    continue;
                if (!co.owner)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, phase))
                    Step(co);
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            var w = co.waitingOn;
            if (phase == Phase.Fixed)
                return w is WaitForFixedUpdate;
            if (phase == Phase.EndOfFrame)
                return w is WaitForEndOfFrame;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame || Time.frameCount < co.resumeFrame)
                return false;
            if (w is WaitForSeconds)
                return Time.time >= co.resumeTime;
            if (w is Coroutine other)
                return other.done;
            if (w is AsyncOperation op)
                return op.isDone;
            return true;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in running.ToArray())
                if (co.owner == (object)owner && which(co))
                    Finish(co);
        }

        internal static void Clear()
        {
            foreach (var co in running.ToArray())
                Finish(co);
        }
    }

    static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time;
            internal float repeat;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            entries.Add(new Entry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return entries.Any(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (var e in entries.ToArray())
            {
                if (!entries.Contains(e) || e.time > Time.time)
                    continue;
                if (!e.owner)
                {
                    entries.Remove(e);
                    continue;
                }
                if (e.repeat > 0f)
                    e.time += e.repeat;
                else
                    entries.Remove(e);
                var m = Lifecycle.FindMethod(e.owner.GetType(), e.method, null, true);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Lifecycle.Call(e.owner, m, null);
            }
        }

        internal static void Clear()
        {
            entries.Clear();
        }
    }
}
