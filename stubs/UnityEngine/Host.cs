// Stand-in for the Unity engine's player loop (frames, messages, invokes, coroutines, destruction) and Time, plus the host-side calls the Player and the tests use: a plain replacement so the game's scripts run outside the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each frame lasts exactly FrameTime here (1/30 s by default), unlike Unity, where
        /// deltaTime is the measured length of the previous frame.
        /// </summary>
        public static float deltaTime { get; internal set; } = Host.FrameTime;
        public static int frameCount { get; internal set; }
    }

    public static class Host
    {
        public static float FrameTime = 1f / 30f;
        public static string ResourcesFolder;
        public static TextWriter Out = Console.Out;

        internal const double Epsilon = 1e-5;
        internal static double time;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly HashSet<GameObject> prefabs = new HashSet<GameObject>();
        internal static readonly Dictionary<string, GameObject> prefabPaths = new Dictionary<string, GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static bool deferring;
        static int nextSeq;
        static Type[] executionOrder = Type.EmptyTypes;
        static readonly Dictionary<Type, int> orderCache = new Dictionary<Type, int>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();

        sealed class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public int frame;
        }

        sealed class PendingDestroy
        {
            public Object target;
            public double due;
        }

        public static IEnumerable<GameObject> Objects => gameObjects.Where(g => !g.destroyed && !g.IsAsset).ToArray();

        public static void Load(Action build, params Type[] order)
        {
            executionOrder = order ?? Type.EmptyTypes;
            orderCache.Clear();
            deferring = true;
            try
            {
                build();
            }
            finally
            {
                deferring = false;
            }
            foreach (Component c in Ordered(components.ToArray()))
            {
                Refresh(c);
            }
        }

        public static void Frame()
        {
            Time.deltaTime = FrameTime;
            time += FrameTime;
            Time.frameCount++;

            for (int pass = 0; pass < 100; pass++)
            {
                Component[] pending = Ordered(components.Where(c => c is MonoBehaviour && c.onEnabled && !c.started).ToArray());
                if (pending.Length == 0)
                {
                    break;
                }
                foreach (Component c in pending)
                {
                    if (c.onEnabled && !c.started && !c.destroyed)
                    {
                        c.started = true;
                        Call(c, "Start");
                    }
                }
            }
            foreach (Component c in components.ToArray())
            {
                if (c is Animator a)
                {
                    a.Run();
                }
            }
            // Only Update is sent as a per-frame message; unlike Unity, FixedUpdate and LateUpdate
            // are never called on any script.
            RunMessage("Update");

            Invocation[] due = invokes.Where(i => i.frame < Time.frameCount && time + Epsilon >= i.due).OrderBy(i => i.due).ToArray();
            foreach (Invocation i in due)
            {
                invokes.Remove(i);
                if (!i.target.destroyed)
                {
                    Call(i.target, i.method);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed)
                {
                    c.done = true;
                }
                else if (c.Due)
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);

            DG.Tweening.DOTween.Tick(FrameTime);

            Coroutine[] atEnd = endOfFrame.ToArray();
            endOfFrame.Clear();
            foreach (Coroutine c in atEnd)
            {
                if (!c.done && !c.owner.destroyed)
                {
                    c.Step();
                }
            }

            PendingDestroy[] now = destroys.Where(d => time + Epsilon >= d.due).ToArray();
            if (now.Length > 0)
            {
                foreach (PendingDestroy d in now)
                {
                    destroys.Remove(d);
                    DestroyNow(d.target);
                }
                gameObjects.RemoveAll(g => g.destroyed);
                components.RemoveAll(c => c.destroyed);
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Send(string message, object arg)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && c.onEnabled && !c.destroyed)
                {
                    Call(c, message, arg);
                }
            }
        }

        public static void Clear()
        {
            foreach (GameObject g in gameObjects)
            {
                g.destroyed = true;
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour m)
                {
                    m.routines.Clear();
                }
            }
            gameObjects.Clear();
            components.Clear();
            prefabs.Clear();
            prefabPaths.Clear();
            coroutines.Clear();
            endOfFrame.Clear();
            invokes.Clear();
            destroys.Clear();
            Resources.cache.Clear();
            time = 0;
            Time.frameCount = 0;
            Time.deltaTime = FrameTime;
            Input.Reset();
            PlayerPrefs.Reset();
            DG.Tweening.DOTween.Clear();
        }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefabs.Add(prefab);
            prefabPaths[path] = prefab;
            RefreshTree(prefab);
        }

        internal static bool IsPrefab(GameObject g) => prefabs.Count > 0 && prefabs.Contains(g);

        internal static void Register(GameObject g)
        {
            gameObjects.Add(g);
        }

        internal static void Register(Component c)
        {
            c.seq = nextSeq++;
            components.Add(c);
        }

        internal static IEnumerable<Component> LiveComponents => components.Where(c => !c.destroyed);

        // Brings a component's messages in line with its state: Awake when its object is first
        // active in the scene, OnEnable/OnDisable as it becomes live or not.
        internal static void Refresh(Component c)
        {
            if (deferring || c.destroyed || c is Transform)
            {
                return;
            }
            GameObject g = c.go;
            bool live = g.activeInHierarchy && !g.IsAsset;
            if (live && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
                if (c.destroyed)
                {
                    return;
                }
                live = g.activeInHierarchy && !g.IsAsset;
            }
            bool enabled = live && (!(c is Behaviour b) || b.enabled);
            if (enabled && !c.onEnabled)
            {
                c.onEnabled = true;
                Call(c, "OnEnable");
            }
            else if (!enabled && c.onEnabled)
            {
                c.onEnabled = false;
                Call(c, "OnDisable");
            }
            if (!g.activeInHierarchy && c is MonoBehaviour m && m.routines.Count > 0)
            {
                m.StopAllCoroutines();
            }
        }

        internal static void RefreshTree(GameObject g)
        {
            if (deferring || g.destroyed)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in g.tr.children.ToArray())
            {
                RefreshTree(child.go);
            }
        }

        static int OrderOf(Type t)
        {
            if (!orderCache.TryGetValue(t, out int index))
            {
                index = Array.FindIndex(executionOrder, o => o.IsAssignableFrom(t));
                if (index < 0)
                {
                    index = executionOrder.Length;
                }
                orderCache[t] = index;
            }
            return index;
        }

        static Component[] Ordered(Component[] list) => list.OrderBy(c => OrderOf(c.GetType())).ThenBy(c => c.seq).ToArray();

        static void RunMessage(string message)
        {
            Component[] targets = Ordered(components.Where(c => c.onEnabled && c.started && Find(c.GetType(), message, 0) != null).ToArray());
            foreach (Component c in targets)
            {
                if (c.onEnabled && !c.destroyed)
                {
                    Call(c, message);
                }
            }
        }

        // Unity calls the most-derived declaration of a message, whatever its access.
        static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (!messageCache.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == args)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                messageCache[key] = found;
            }
            return found;
        }

        internal static void Call(Component c, string message, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), message, args.Length);
            if (m == null && args.Length > 0)
            {
                m = Find(c.GetType(), message, 0);
                args = Array.Empty<object>();
            }
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e)
        {
            Out.WriteLine("error: " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new Invocation { target = target, method = method, due = time + delay, frame = Time.frameCount });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroys.Add(new PendingDestroy { target = target, due = time + delay });
        }

        static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            switch (target)
            {
                case GameObject g:
                    Disable(g);
                    Kill(g);
                    g.tr.parentT?.children.Remove(g.tr);
                    break;
                // Destroying a Transform does nothing and logs nothing here, unlike Unity, which
                // refuses it with an error telling you to destroy the GameObject instead.
                case Transform:
                    break;
                case Component c:
                    if (c.onEnabled)
                    {
                        c.onEnabled = false;
                        Call(c, "OnDisable");
                    }
                    KillComponent(c);
                    c.go.components.Remove(c);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        static void Disable(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c.onEnabled)
                {
                    c.onEnabled = false;
                    Call(c, "OnDisable");
                }
            }
            foreach (Transform child in g.tr.children.ToArray())
            {
                Disable(child.go);
            }
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.tr.children.ToArray())
            {
                Kill(child.go);
            }
            foreach (Component c in g.components.ToArray())
            {
                KillComponent(c);
            }
            g.destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                CancelInvoke(m, null);
            }
        }
    }
}
