// Stand-in for UnityEngine (the Unity engine): Engine — the host's loop (frames, lifecycle messages, coroutines, destruction, scene loading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static Dictionary<string, Func<Object>> Resources = new Dictionary<string, Func<Object>>();
        public static List<string> Log = new List<string>();
        public static List<Exception> Exceptions = new List<Exception>();
        public static string LoadedScene { get; internal set; }
        public static string ServerAddress = Environment.GetEnvironmentVariable("GAME_SERVER");

        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();
        static readonly List<Component> deferred = new List<Component>();
        static int assetDepth, deferDepth;
        static string pendingScene;
        static bool inFrame;
        static float fixedAccumulator;
        partial class Invocation { public MonoBehaviour mb; public string name; public float time, repeat; }

        internal static bool InAssetMode => assetDepth > 0;
        internal static void Register(GameObject go) => live.Add(go);
        public static GameObject[] Objects => LiveObjects().ToArray();
        internal static IEnumerable<GameObject> LiveObjects() { foreach (var g in live.ToList()) if (!g.destroyed) yield return g; }

        // Builds prefabs/assets: GameObjects created inside get no lifecycle calls and are not part of any scene.
        public static T Asset<T>(Func<T> build) where T : Object
        {
            assetDepth++;
            try { return build(); } finally { assetDepth--; }
        }

        // Runs a builder as a scene load does: Awake/OnEnable of every component created inside come after the builder returns.
        public static void Build(Action build)
        {
            using (Defer()) build();
        }

        internal static IDisposable Defer() { deferDepth++; return new Undefer(); }
        sealed partial class Undefer : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return; done = true;
                if (--deferDepth > 0) return;
                while (deferred.Count > 0)
                {
                    var list = deferred.ToList(); deferred.Clear();
                    foreach (var mb in list) Wake(mb);
                }
            }
        }

        // ---- lifecycle ----
        internal static void Wake(Component c)
        {
            if (c.destroyed || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            if (deferDepth > 0) { if (!deferred.Contains(c)) deferred.Add(c); return; }
            if (!(c is MonoBehaviour mb)) { try { c.EngineActivated(); } catch (Exception e) { Report(e); } return; }
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabledField && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enabledCalled = true; Send(mb, "OnEnable"); }
        }

        internal static void Activate(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Wake(c);
            foreach (var ch in go.transform.children.ToList()) if (ch.gameObject.activeSelf) Activate(ch.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
                    StopCoroutines(mb, _ => true);
                }
            foreach (var ch in go.transform.children.ToList()) if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t <= 0 && destroyQueue.Any(d => ReferenceEquals(d.obj, obj) && d.time <= Time.time)) return;
            destroyQueue.Add((obj, Time.time + Math.Max(0, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                DestroyTree(go);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) EndBehaviour(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToList()) if (c is MonoBehaviour mb) EndBehaviour(mb);
            foreach (var ch in go.transform.children.ToList()) DestroyTree(ch.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            live.Remove(go);
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
            StopCoroutines(mb, _ => true);
            CancelInvoke(mb, null);
            if (mb.awoken) Send(mb, "OnDestroy");
            mb.destroyed = true;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, argCount), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                return methods[(type, name, argCount)] = m;
            }
        }

        // Calls a message on a behaviour (argument optional); exceptions are caught and logged as Unity does. True if a receiver exists.
        internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = null;
            if (withArg || arg != null) m = FindMethod(mb.GetType(), name, 1);
            bool one = m != null;
            if (m == null) m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, one ? new[] { arg } : null);
                if (r is IEnumerator e) StartCoroutine(mb, e, name);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (ArgumentException e) { Report(e); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        public static void Pause(bool paused) { foreach (var mb in Behaviours(false)) Send(mb, "OnApplicationPause", paused, true); }
        public static void Quit() { foreach (var mb in Behaviours(false)) Send(mb, "OnApplicationQuit"); }

        static List<MonoBehaviour> Behaviours(bool startedOnly)
        {
            var r = new List<MonoBehaviour>();
            foreach (var go in live.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToList())
                        if (c is MonoBehaviour mb && mb.enabledField && mb.awoken && (!startedOnly || mb.started)) r.Add(mb);
            return r;
        }

        static void CallStart(MonoBehaviour mb)
        {
            if (mb.started || mb.destroyed || !mb.enabledField || !mb.gameObject.activeInHierarchy) return;
            mb.started = true;
            Send(mb, "Start");
        }

        static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.enabledField && mb.gameObject.activeInHierarchy;

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (mb.gameObject == null || !mb.gameObject.activeInHierarchy || mb.destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co, false);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToList()) if (c.owner == (object)mb && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine co, bool inEndOfFrame)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is Coroutine)) { co.stack.Push(nested); continue; }
                co.wait = cur; co.waitFrame = Time.frameCount; co.waitInEndOfFrame = inEndOfFrame;
                if (cur is WaitForSeconds ws) co.until = Time.time + ws.seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return endOfFrame && !(co.waitInEndOfFrame && co.waitFrame == Time.frameCount);
            if (endOfFrame || co.waitFrame >= Time.frameCount) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.until;
                case WWW w: return w.isDone;
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                var mb = co.owner;
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co, endOfFrame);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) => invokes.Add(new Invocation { mb = mb, name = name, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(i => i.mb == (object)mb && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
                if (Time.time < inv.time || !invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.time += inv.repeat; else invokes.Remove(inv);
                if (inv.mb.gameObject.activeInHierarchy) Send(inv.mb, inv.name);
            }
        }

        // ---- frames ----
        public static void Step(float seconds = 1f / 30f)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = seconds;
                Time.deltaTime = seconds * Time.timeScale;
                Time.time += Time.deltaTime;
                Time.unscaledTime += seconds;
                Time.realtimeSinceStartup += seconds;
                Input.BeginFrame();

                foreach (var mb in Behaviours(false)) CallStart(mb);

                fixedAccumulator += Time.deltaTime;
                float frameDelta = Time.deltaTime;
                // Unlike Unity, which caps the fixed-step time simulated per frame with
                // Time.maximumDeltaTime, this loop has no cap: Step(1f) with a fixedDeltaTime of
                // 0.02 runs FixedUpdate and Physics.Simulate 50 times in that single frame.
                while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    foreach (var mb in Behaviours(true)) if (Alive(mb)) Send(mb, "FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                Time.deltaTime = frameDelta;

                foreach (var mb in Behaviours(false))
                {
                    if (!Alive(mb)) continue;
                    CallStart(mb);
                    if (Alive(mb)) Send(mb, "Update");
                }
                RunCoroutines(false);
                RunInvokes();
                foreach (var mb in Behaviours(true)) if (Alive(mb)) Send(mb, "LateUpdate");
                RunCoroutines(true);

                foreach (var d in destroyQueue.ToList())
                    if (d.time <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }

                foreach (var op in pendingLoads.ToList())
                {
                    op.frames++;
                    // Progress is fixed here: 0.9 after the first Step, whatever the scene, and
                    // the scene is built on a later Step once allowSceneActivation is true. In
                    // Unity, progress climbs as loading goes on and only holds at 0.9 while
                    // activation is withheld.
                    if (op.frames == 1) op.progress = 0.9f;
                    else if (op.allowSceneActivation)
                    {
                        pendingLoads.Remove(op);
                        LoadScene(op.scene);
                        op.progress = 1f; op.isDone = true;
                    }
                }
                if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
            }
            finally { inFrame = false; Input.EndFrame(); }
        }

        public static void Run(int frames, float seconds = 1f / 30f) { for (int i = 0; i < frames; i++) Step(seconds); }

        // ---- scenes ----
        public static void LoadScene(string name)
        {
            if (name == null || !Scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Level '{name}' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in live.ToList()) if (!go.destroyed && go.transform.parentT == null && !go.keepOnLoad) DestroyNow(go);
            LoadedScene = name;
            Time.levelLoadTime = Time.time;
            Build(build);
        }

        internal static void RequestLoad(string name)
        {
            if (inFrame) pendingScene = name; else LoadScene(name);
        }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            var op = new AsyncOperation { scene = name };
            pendingLoads.Add(op);
            return op;
        }

        public static void Reset()
        {
            foreach (var go in live.ToList()) if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
            foreach (var go in live.ToList()) DestroyNow(go);
            live.Clear(); coroutines.Clear(); destroyQueue.Clear(); invokes.Clear(); pendingLoads.Clear(); deferred.Clear();
            resourceCache.Clear();
            pendingScene = null; LoadedScene = null; fixedAccumulator = 0; assetDepth = 0; deferDepth = 0; inFrame = false;
            Time.Reset(); Input.Reset(); Screen.Reset(); Random.Reset(); Physics.Reset(); Application.Reset(); AudioListener.Reset();
            PlayerPrefs.Reload();
            Log.Clear(); Exceptions.Clear();
        }

        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            lock (typesByName)
            {
                if (typesByName.TryGetValue(name, out var t)) return t;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try { t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); } catch { }
                    if (t != null) break;
                }
                return typesByName[name] = t;
            }
        }
    }
}
