// Stand-in for the Unity engine's player loop: Unity cannot run on these machines. The console
// player and the tests drive this frame loop. Each Step runs, as the engine does: Start for new
// scripts, Update, the coroutines waiting on null or WaitForSeconds, the animators (with their
// animation events), LateUpdate, the coroutines waiting on WaitForEndOfFrame, then the
// destruction of objects and the scene change asked for during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Component> pendingLifecycle = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int suspended;
        static bool inEndOfFrame;
        static string pendingScene;

        /// <summary>Builds the named scene's objects; registered by the host (the player or a test).</summary>
        public static Action<string> sceneLoader;
        /// <summary>The scene loaded last.</summary>
        public static string activeScene = "";
        public static int frameCount;

        /// <summary>
        /// Host side: ends every object of the session, kept ones too, as quitting would, and
        /// starts the clock again; a test begins from here.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingLifecycle.Clear();
            suspended = 0;
            pendingScene = null;
            activeScene = "";
            frameCount = 0;
            Time.time = 0f;
        }

        #region objects
        internal static void Register(GameObject go) => objects.Add(go);

        static bool IsAsset(GameObject go) => go.transform.root.gameObject.isAsset;

        /// <summary>The live objects of the loaded scenes, prefabs left out.</summary>
        public static List<GameObject> SceneObjects()
        {
            var result = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if (!go.destroyed && !IsAsset(go)) result.Add(go);
            }
            return result;
        }

        /// <summary>A blank prefab: an object that is never alive in the scene, only copied by Instantiate.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }
        #endregion

        #region lifecycle
        internal static void SuspendLifecycle() => suspended++;

        internal static void ResumeLifecycle()
        {
            if (--suspended > 0) return;
            var pending = new List<Component>(pendingLifecycle);
            pendingLifecycle.Clear();
            foreach (Component c in pending) Wake(c);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b) behaviours.Add(b);
            if (suspended > 0) pendingLifecycle.Add(c);
            else Wake(c);
        }

        static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed || IsAsset(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (IsAsset(go)) return;
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (active && suspended > 0) pendingLifecycle.Add(b);
                else if (active) Wake(b);
                else
                {
                    Sleep(b);
                    if (b is MonoBehaviour mb) StopCoroutinesOf(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.awoken && b.enabled) Wake(b);
            else if (!b.enabled) Sleep(b);
        }

        /// <summary>Calls a message the script declares (public or not), as the engine does by name.</summary>
        public static object Send(Component target, string message, params object[] args)
        {
            Type type = target.GetType();
            var key = (type, message, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == message && candidate.GetParameters().Length == args.Length) { m = candidate; break; }
                    }
                }
                methods[key] = m;
            }
            if (m == null) return null;
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) return StartCoroutine(mb, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
        #endregion

        #region frame loop
        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            frameCount++;
            // Unity caps Time.deltaTime at Time.maximumDeltaTime, but this stub passes dt through
            // unchanged, so scripts see the whole value of one long step.
            Time.deltaTime = dt;
            Time.time += dt;

            for (int i = 0; i < behaviours.Count; i++)
            {
                Behaviour b = behaviours[i];
                if (b is MonoBehaviour && !b.started && Alive(b) && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            ForEachStarted("Update");
            RunCoroutines();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is Animator animator && Alive(b) && b.isActiveAndEnabled) animator.Advance(dt);
            }
            ForEachStarted("LateUpdate");
            inEndOfFrame = true;
            RunCoroutines();
            inEndOfFrame = false;
            DestroyQueued();
            LoadPendingScene();
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>Runs frames of dt seconds until the given time has passed.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        static bool Alive(Behaviour b) => !b.destroyed && !IsAsset(b.gameObject);

        static void ForEachStarted(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour && b.started && Alive(b) && b.isActiveAndEnabled) Send(b, message);
            }
        }
        #endregion

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null) c.done = true;
        }

        static void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner) c.done = true;
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    c.done = true;
                    Debug.LogException(e);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object instruction = top.Current;
                if (instruction is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = instruction;
                c.yieldFrame = frameCount;
                c.yieldedAtEndOfFrame = inEndOfFrame;
                if (instruction is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForEndOfFrame _:
                    return inEndOfFrame && (c.yieldFrame < frameCount || !c.yieldedAtEndOfFrame);
                case WaitForSeconds _:
                    return !inEndOfFrame && c.yieldFrame < frameCount && Time.time >= c.resumeTime - 1e-5f;
                case Coroutine other:
                    return other.done;
                default:
                    return !inEndOfFrame && c.yieldFrame < frameCount;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) continue;
                if (Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }
        #endregion

        #region destruction and scenes
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            destroyQueue.Add(obj);
        }

        static void DestroyQueued()
        {
            Object[] queued = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object obj in queued) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool asset = IsAsset(go);
                var all = go.GetComponentsInChildren<Component>(true);
                if (!asset)
                {
                    foreach (Component c in all) if (c is Behaviour b) Sleep(b);
                    foreach (Component c in all) if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                }
                foreach (Component c in all)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
                }
                foreach (Component c in all) c.gameObject.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour b)
                {
                    Sleep(b);
                    if (b.awoken) Send(b, "OnDestroy");
                    if (b is MonoBehaviour mb) StopCoroutinesOf(mb);
                }
                // There is no check for a Transform here, so it is marked destroyed and dropped
                // from the component list; Unity refuses to destroy a Transform, logs an error and
                // tells the caller to destroy the game object instead.
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else obj.destroyed = true;
        }

        internal static void LoadScene(string name) => pendingScene = name;

        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
            }
            destroyQueue.RemoveAll(o => o.destroyed);
            activeScene = name;
            SuspendLifecycle();
            try { sceneLoader?.Invoke(name); }
            finally { ResumeLifecycle(); }
        }
        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal float resumeTime;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }
}
