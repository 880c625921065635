// Stand-in for the Unity engine, which is not rebuilt: the frame loop, object registry, lifecycle messages and the host hooks
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Each Step advances the clock by this fixed amount, unlike Unity, where frame time
        /// follows real elapsed time, so durations here are set by step counts alone.
        /// </summary>
        public static float FrameTime = 0.02f;
        public static bool QuitRequested;
        /// <summary>
        /// The host sets the hovered object here, unlike Unity, where a camera raycast against
        /// colliders picks it.
        /// </summary>
        public static GameObject PointerOver;
        public static bool PointerOverUI;
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action OnFrame;   // once a frame, after the Updates (DOTween ticks here)
        public static event Action OnReset;   // at the end of Reset (static stand-in state clears here)

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static string buildingScene, activeScene;
        internal static double time;
        internal static int frame;
        internal static bool inFrame;
        static GameObject lastPointer;

        /// <summary>
        /// Only Start, Update and LateUpdate run in the frame loop; FixedUpdate, which Unity calls
        /// on its own fixed-timestep cycle, is never sent.
        /// </summary>
        public static void Step()
        {
            inFrame = true;
            AsyncOperation.Process();
            for (int i = 0; i < 10 && RunStarts(); i++) { }
            MouseMessages();
            var behaviours = Behaviours();
            foreach (var b in behaviours)
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                if (!b.started) { b.started = true; Send(b, "Start"); if (b.destroyed || !b.isActiveAndEnabled) continue; }
                Send(b, "Update");
            }
            Invoke(OnFrame);
            Coroutine.Tick();
            foreach (var b in behaviours)
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");
            for (int i = 0; i < 10 && destroyQueue.Count > 0; i++)
            {
                var queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in queue) DestroyNow(o);
            }
            Input.EndFrame();
            time += FrameTime;
            frame++;
            inFrame = false;
        }

        public static void Run(float seconds)
        {
            double end = time + seconds - 1e-6;
            do Step(); while (time < end);
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.parentT == null) DestroyNow(g);
            objects.Clear();
            destroyQueue.Clear();
            Coroutine.all.Clear();
            AsyncOperation.loading.Clear();
            Input.Clear();
            time = 0; frame = 0;
            PointerOver = lastPointer = null;
            PointerOverUI = QuitRequested = false;
            Errors.Clear();
            buildingScene = activeScene = null;
            Invoke(OnReset);
        }

        public static IEnumerable<GameObject> AllGameObjects() => objects.Where(g => !g.destroyed).ToArray();

        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        public static GameObject CreatePrefab(string name)
        {
            var g = new GameObject(name);
            MarkAsset(g);
            return g;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        static void Invoke(Action a)
        {
            try { a?.Invoke(); } catch (Exception e) { Report(e); }
        }

        internal static void BuildScene(string name)
        {
            if (!sceneBuilders.TryGetValue(name, out var build)) return;
            var prev = buildingScene;
            buildingScene = name;
            try { build(); } catch (Exception e) { Report(e); } finally { buildingScene = prev; }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // the most derived declaration of a parameterless instance method, whatever its access
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        static void Send(MonoBehaviour b, string message)
        {
            var m = FindMethod(b.GetType(), message);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { Report(e); }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in objects.ToArray())
                foreach (var c in g.components) if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        static bool RunStarts()
        {
            bool any = false;
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled) { b.started = true; any = true; Send(b, "Start"); }
            return any;
        }

        static void MouseMessages()
        {
            var p = PointerOver != null && PointerOver.activeInHierarchy ? PointerOver : null;
            if (lastPointer != p)
            {
                if (lastPointer != null) SendAll(lastPointer, "OnMouseExit");
                lastPointer = p;
                if (p != null) SendAll(p, "OnMouseEnter");
            }
            if (p == null) return;
            SendAll(p, "OnMouseOver");
            // Only enter, over, exit and left-button down are sent; Unity also sends OnMouseUp,
            // OnMouseUpAsButton and OnMouseDrag, which never arrive here.
            if (Input.GetMouseButtonDown(0)) SendAll(p, "OnMouseDown");
        }

        static void SendAll(GameObject g, string message)
        {
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed) Send(b, message);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabledFlag && !b.enabledState && !b.destroyed && b.go.activeInHierarchy) { b.enabledState = true; Send(b, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour b)
        {
            if (!b.enabledState) return;
            b.enabledState = false;
            Send(b, "OnDisable");
        }

        internal static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && g.activeInHierarchy) Wake(b);
            foreach (var t in g.transform.children.ToArray())
                if (t.go.activeInHierarchy) Activate(t.go);
        }

        static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b) { Sleep(b); b.StopAllCoroutines(); }
            foreach (var t in g.transform.children.ToArray())
                if (t.go.active) Deactivate(t.go);
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            Cloner.FillDefaults(c);
            if (c is MonoBehaviour b && g.activeInHierarchy) Wake(b);
            return c;
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.active == value) return;
            bool was = g.activeInHierarchy;
            g.active = value;
            bool now = g.activeInHierarchy;
            if (!was && now) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value) return;
            b.enabledFlag = value;
            if (b is MonoBehaviour m && m.awoken && m.go.activeInHierarchy)
            {
                if (value) Wake(m); else Sleep(m);
            }
        }

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (t.parentT == p) return;
            var pos = t.position;
            var scale = t.lossyScale;
            bool was = t.go.activeInHierarchy;
            t.parentT?.children.Remove(t);
            t.parentT = p;
            if (p != null)
            {
                p.children.Add(t);
                SetScene(t.go, p.go.scene);
                if (p.go.isAsset) MarkAsset(t.go);
            }
            if (worldPositionStays)
            {
                t.position = pos;
                t.localScale = p == null ? scale : Transform.Div(scale, p.lossyScale);
            }
            bool now = t.go.activeInHierarchy;
            if (!was && now) Activate(t.go);
            else if (was && !now) Deactivate(t.go);
        }

        internal static void SetScene(GameObject g, string scene)
        {
            g.scene = scene;
            foreach (var t in g.transform.children) SetScene(t.go, scene);
        }

        internal static void MarkAsset(GameObject g)
        {
            g.isAsset = true;
            objects.Remove(g);
            foreach (var t in g.transform.children) MarkAsset(t.go);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                CallOnDestroy(g);
                if (g.destroyed) return;
                g.transform.parentT?.children.Remove(g.transform);
                MarkDestroyed(g);
                objects.RemoveAll(x => x.destroyed);
            }
            else if (o is Transform) return;
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Sleep(b);
                    b.StopAllCoroutines();
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void CallOnDestroy(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
            foreach (var t in g.transform.children.ToArray()) CallOnDestroy(t.go);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            foreach (var t in g.transform.children) MarkDestroyed(t.go);
        }
    }
}
