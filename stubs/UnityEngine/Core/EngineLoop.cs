// Stand-in for the Unity player loop: Time, the MonoBehaviour messages in Unity's order, coroutines,
// Invoke and Destroy at frame end. The player (and the tests) call EngineLoop.Step once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class EngineLoop
    {
        private class Timer
        {
            public float due; public bool unscaled; public Action action; public Object owner;
        }

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Timer> _timers = new List<Timer>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<GameObject> _deferred = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _deferDepth;

        /// <summary>Exceptions thrown by game code inside messages and coroutines (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame of deltaTime seconds of real time.</summary>
        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            // Time.deltaTime is the real frame time times timeScale, with no upper limit in this
            // stub. Unity caps it at Time.maximumDeltaTime, so a 1-second step at scale 1 gives
            // deltaTime 1 here but a capped value in Unity.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            SceneManager.ProcessPending();

            var behaviours = LiveBehaviours();
            foreach (var b in behaviours)
                if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }

            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                // Time.time and Time.deltaTime keep their frame values during these FixedUpdate
                // calls. Unity returns fixedTime and fixedDeltaTime from them inside FixedUpdate.
                foreach (var b in LiveBehaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "FixedUpdate");
            }

            RunTimers();
            foreach (var b in LiveBehaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            RunCoroutines(false);
            foreach (var b in LiveBehaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            FlushDestroyQueue();
            RunCoroutines(true);
            FlushDestroyQueue();
        }

        /// <summary>Destroys every object as quitting does (OnDisable, OnDestroy), drops scenes, timers and coroutines, and resets Time.</summary>
        public static void Reset()
        {
            _deferDepth = 0;
            foreach (var root in _objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(root);
            foreach (var go in _objects.ToList())
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            _objects.Clear(); _coroutines.Clear(); _timers.Clear(); _destroyQueue.Clear(); _deferred.Clear();
            _deferDepth = 0;
            Exceptions.Clear();
            SceneManager.ResetAll();
            Resources.Clear();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.fixedTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Random.InitState(1);
        }

        /// <summary>A prefab asset: never awakened or updated, found only through references and Resources.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            _deferDepth++;
            var go = new GameObject(name);
            go.MoveToScene(SceneManager.AssetScene);
            go.assetRoot = true;
            _deferDepth--;
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>Runs build with Awake/OnEnable held back, then sends them in script execution order.</summary>
        public static void Deferred(Action build)
        {
            _deferDepth++;
            try { build(); }
            finally
            {
                _deferDepth--;
                if (_deferDepth == 0) FlushDeferred();
            }
        }

        private static void FlushDeferred()
        {
            var pending = _deferred.ToList();
            _deferred.Clear();
            var behaviours = pending.Where(g => !g.destroyed)
                .SelectMany(g => g.components.OfType<Behaviour>())
                .Distinct()
                .Select((b, i) => (b, i))
                .OrderBy(x => ExecutionOrder(x.b.GetType())).ThenBy(x => x.i)
                .Select(x => x.b).ToList();
            foreach (var b in behaviours)
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        private static int ExecutionOrder(Type t) =>
            t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
            if (_deferDepth > 0) _deferred.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (_deferDepth > 0) { if (!_deferred.Contains(c.gameObject)) _deferred.Add(c.gameObject); return; }
            if (c.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        private static void AwakeAndEnable(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (!b.destroyed && b.EnabledValue && !b.enableCalled && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (_deferDepth > 0 || !b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.EnabledValue && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable"); }
            else if (!b.EnabledValue && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject root)
        {
            var list = new List<(GameObject, bool)>();
            void Walk(GameObject g) { list.Add((g, g.activeInHierarchy)); foreach (var c in g.transform.children) Walk(c.gameObject); }
            Walk(root);
            return list;
        }

        internal static void ApplyActivation(List<(GameObject go, bool wasActive)> before)
        {
            if (_deferDepth > 0) return;
            foreach (var (go, wasActive) in before)
            {
                if (go.destroyed) continue;
                var now = go.activeInHierarchy;
                if (wasActive && !now)
                {
                    foreach (var b in go.components.OfType<Behaviour>().ToList())
                        if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                    foreach (var c in _coroutines.Where(c => c.owner.gameObject == go)) c.finished = true;
                }
                else if (!wasActive && now)
                {
                    foreach (var b in go.components.OfType<Behaviour>().ToList())
                        if (!b.destroyed && go.activeInHierarchy) AwakeAndEnable(b);
                }
            }
        }

        private static List<Behaviour> LiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in _objects.ToList())
                if (!go.destroyed)
                    foreach (var c in go.components)
                        if (c is Behaviour b && !b.destroyed) list.Add(b);
            return list;
        }

        private static MethodInfo Message(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            return _methods[(type, name)] = m;
        }

        internal static MethodInfo FindMethod(Type type, string name) =>
            Message(type, name) ?? throw new MissingMethodException(type.Name, name);

        private static void Call(Behaviour b, string message)
        {
            var m = Message(b.GetType(), message);
            if (m == null) return;
            try
            {
                var result = m.Invoke(b, null);
                if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null) c.finished = true; }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines) if (c.owner == (object)owner) c.finished = true;
        }

        private static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                if (!Object.Alive(c.owner)) { c.finished = true; return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { c.finished = true; LogException(e); return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.finished = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                c.waitStart = y is WaitForSeconds ? Time.time : 0f;
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds w: return !endOfFrame && c.waitFrame < Time.frameCount && Time.time >= c.waitStart + w.seconds;
                case CustomYieldInstruction y: return !endOfFrame && c.waitFrame < Time.frameCount && !y.keepWaiting;
                case AsyncOperation op: return !endOfFrame && c.waitFrame < Time.frameCount && op.isDone;
                case Coroutine other: return !endOfFrame && c.waitFrame < Time.frameCount && other.finished;
                default: return !endOfFrame && c.waitFrame < Time.frameCount;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToList())
            {
                if (c.finished) continue;
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.finished = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            _coroutines.RemoveAll(c => c.finished);
        }

        #endregion

        #region Timers and destruction

        internal static void Schedule(float delay, bool unscaled, Action action, Object owner = null) =>
            _timers.Add(new Timer { due = (unscaled ? Time.unscaledTime : Time.time) + delay, unscaled = unscaled, action = action, owner = owner });

        private static void RunTimers()
        {
            foreach (var t in _timers.ToList())
            {
                if (!_timers.Contains(t)) continue;
                if ((t.unscaled ? Time.unscaledTime : Time.time) < t.due) continue;
                _timers.Remove(t);
                if (!ReferenceEquals(t.owner, null) && !Object.Alive(t.owner)) { _timers.Remove(t); continue; }
                try { t.action(); }
                catch (Exception e) { LogException(e is TargetInvocationException ti ? ti.InnerException : e); }
            }
        }

        internal static void QueueDestroy(Object obj) { if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj); }

        private static void FlushDestroyQueue()
        {
            while (_destroyQueue.Count > 0)
            {
                var obj = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                void Walk(GameObject g) { all.Add(g); foreach (var c in g.transform.children) Walk(c.gameObject); }
                Walk(go);
                foreach (var g in all)
                    foreach (var b in g.components.OfType<Behaviour>().ToList())
                        if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                foreach (var g in all)
                    foreach (var b in g.components.OfType<Behaviour>().ToList())
                        if (b.awoken && !b.destroyed) { Call(b, "OnDestroy"); }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else go.sceneData.roots.Remove(go);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                    _objects.Remove(g);
                }
            }
            else if (obj is Component comp)
            {
                if (comp is Behaviour b)
                {
                    if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        #endregion

        #region Queries

        internal static IEnumerable<GameObject> LoadedGameObjects() =>
            _objects.Where(g => !g.destroyed && !g.IsAsset && g.sceneData.loaded).ToList();

        internal static IEnumerable<GameObject> LoadedRoots() =>
            SceneManager.LoadedScenes().SelectMany(s => s.roots).ToList();

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive)
        {
            foreach (var go in LoadedGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void DestroyScene(SceneManager.SceneData scene)
        {
            foreach (var root in scene.roots.ToList()) DestroyNow(root);
        }

        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitStart;
        internal bool finished;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; }
    }
}
