// Stand-in for the game engine: the frame loop that the host calls. It sends the scripts' messages
// (found by reflection, private and inherited ones too), runs coroutines and destroys objects at the end
// of the frame. An exception from a message or a coroutine goes to standard error and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Resume treats a WaitForFixedUpdate like a null yield, so the coroutine goes on at the next
    /// frame's Update step. Unity resumes it after the physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float resumeAt;
        internal bool atEndOfFrame;
        internal Coroutine waitingFor;
        internal int lastFrame = -1;
    }

    public static class EngineLoop
    {
        /// <summary>The fixed length of a frame at time scale 1.</summary>
        public static float fixedStep = 1f / 30f;
        /// <summary>While true, new components wait for EndLoading to get Awake, as a loading scene's do.</summary>
        public static bool loading;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
        private static int frame;

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Created(Component c)
        {
            components.Add(c);
            if (!loading && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) Awaken(c);
        }

        internal static void Instantiated(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                foreach (Component c in t.gameObject.components.ToList())
                {
                    components.Add(c);
                    if (!loading && c.gameObject.activeInHierarchy) Awaken(c);
                }
        }

        internal static void ActiveChanged(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (c.destroyed || go.isAsset || loading) continue;
                    if (active && !c.awoken) Awaken(c);
                    else if (c.awoken && (!(c is Behaviour b) || b.enabled)) Send(c, active ? "OnEnable" : "OnDisable");
                }
        }

        /// <summary>Marks go and its children as prefabs: they get no messages and are not found in the scene.</summary>
        public static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (Transform child in go.transform) MarkAsset(child.gameObject);
        }

        /// <summary>Ends the scene's loading: Awake of every waiting component, in the order they were made.</summary>
        public static void EndLoading()
        {
            loading = false;
            foreach (Component c in components.ToList())
                if (!c.awoken && !c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) Awaken(c);
        }

        /// <summary>Destroys every object, scene and asset, and clears the loop: a fresh scene follows.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            frame = 0;
            Time.Reset();
            Input.Reset();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => !go.destroyed && !go.isAsset);
        }

        /// <summary>The live components of type T on active scene objects.</summary>
        public static IEnumerable<T> Live<T>()
        {
            foreach (Component c in components.ToList())
                if (c is T t && !c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) yield return t;
        }

        private static bool Runs(Component c)
        {
            return !c.destroyed && c.awoken && !c.gameObject.isAsset && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        private static void Awaken(Component c)
        {
            c.awoken = true;
            Send(c, "Awake");
            if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) Send(c, "OnEnable");
        }

        public static void RunFrame()
        {
            frame++;
            Input.BeginFrame();
            Time.Advance(fixedStep);

            foreach (Component c in components.ToList())
                if (!c.awoken && !c.destroyed && !loading && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) Awaken(c);
            foreach (Component c in components.ToList())
            {
                if (c.started || !Runs(c) || !(c is MonoBehaviour)) continue;
                c.started = true;
                object r = Send(c, "Start");
                if (r is IEnumerator e) StartCoroutine((MonoBehaviour)c, e);
            }
            var running = components.Where(c => c.started && c is MonoBehaviour).ToList();
            // FixedUpdate runs exactly once per frame here. Unity runs it as many times as fixed
            // steps fit into the frame, which can be none.
            foreach (Component c in running) if (Runs(c)) Send(c, "FixedUpdate");
            Physics.Step();
            foreach (Component c in running) if (Runs(c)) Send(c, "Update");
            StepCoroutines(false);
            foreach (Component c in running) if (Runs(c)) Send(c, "LateUpdate");

            Animation.Step(Time.deltaTime);

            GUI.BeginFrame();
            // OnGUI runs once per frame here. Unity calls it several times a frame, once for
            // layout and once per input or repaint event.
            foreach (Component c in running) if (Runs(c)) { Send(c, "OnGUI"); GUI.RunWindows(); }
            GUI.EndFrame();

            StepCoroutines(true);
            foreach (var pair in destroyQueue.ToList())
            {
                if (pair.Value > Time.time) continue;
                destroyQueue.Remove(pair);
                DestroyNow(pair.Key);
            }
            components.RemoveAll(c => c.destroyed);
            objects.RemoveAll(go => go.destroyed);
            Input.EndFrame();
        }

        /// <summary>Calls a message method on every script of go.</summary>
        public static void Send(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour && Runs(c)) Send(c, message, args);
        }

        internal static object Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            if (messageCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && !m.IsAbstract);
            messageCache[key] = found;
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine co in coroutines.Where(co => co.owner == owner))
                if (which == null || which == co || which == co.routine) co.done = true;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.lastFrame == frame && !endOfFrame) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.atEndOfFrame != endOfFrame) continue;
                if (co.resumeAt > Time.time) continue;
                if (co.waitingFor != null && !co.waitingFor.done) continue;
                Resume(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        private static void Resume(Coroutine co)
        {
            co.lastFrame = frame;
            co.atEndOfFrame = false;
            co.resumeAt = 0f;
            co.waitingFor = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) co.atEndOfFrame = true;
                else if (y is Coroutine other) co.waitingFor = other;
                return;
            }
            co.done = true;
        }

        internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken && Runs(c)) Send(c, "OnDisable");
            // Only OnDisable is sent here. Unity also sends OnDestroy to a destroyed component
            // that was awoken.
            c.destroyed = true;
        }
    }
}
