// Stand-in for the engine's player loop (UnityEngine): the frame, the life cycle (Awake, Start,
// Update, OnDestroy, called on private methods too), coroutines, Invoke, delayed Destroy, Time,
// Resources and SceneManager fed by the host's registrations. Own code; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Runs the frames. The host drives it; the frame itself is 1/60 s.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object target, double at)> destroyQueue = new List<(Object, double)>();
        internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static int frameCount;

        /// <summary>Ends every object and timer and sets time back, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                go.DestroyNow(false);
            objects.Clear();
            pending.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            Resources.assets.Clear();
            SceneManager.Reset();
            Time.timeScale = 1f;
            Time.preciseTime = 0;
            Input.Release(Input.mousePosition.x, Input.mousePosition.y);
            Input.EndFrame();
        }

        /// <summary>Calls Awake on every new behaviour of a live, active object.</summary>
        public static void WakePending()
        {
            while (pending.Count > 0)
            {
                MonoBehaviour next = pending.FirstOrDefault(b => b.IsDestroyed || b.gameObject.template || b.gameObject.activeInHierarchy);
                if (next is null)
                    return;
                pending.Remove(next);
                if (next.IsDestroyed || next.gameObject.template)
                    continue;
                next.awoken = true;
                behaviours.Add(next);
                Call(next, "Awake");
            }
        }

        public static void Step()
        {
            frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.preciseTime += Time.deltaTime;
            SceneManager.LoadPending();
            WakePending();
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (!b.started && !b.IsDestroyed && b.isActiveAndEnabled)
                    {
                        b.started = again = true;
                        Call(b, "Start");
                    }
                WakePending();
            }
            Physics.Step();
            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour b in live)
                if (b.started && !b.IsDestroyed && b.isActiveAndEnabled)
                    Call(b, "Update");
            foreach (MonoBehaviour b in live)
                foreach (Coroutine co in b.coroutines.ToArray())
                    if (!b.IsDestroyed && b.gameObject.activeInHierarchy && b.coroutines.Contains(co)
                        && co.lastFrame != frameCount && Time.preciseTime >= co.resumeAt - 1e-6)
                        Guarded(() => b.Advance(co));
            foreach (var due in invokes.Where(i => Time.preciseTime >= i.at - 1e-6).ToArray())
            {
                invokes.Remove(due);
                if (!due.owner.IsDestroyed)
                    Call(due.owner, due.method);
            }
            foreach (var due in destroyQueue.Where(d => Time.preciseTime >= d.at - 1e-6).ToArray())
            {
                destroyQueue.Remove(due);
                if (due.target is GameObject go)
                    go.DestroyNow(true);
                else if (due.target is Component c)
                    c.DestroyNow(true);
            }
            behaviours.RemoveAll(b => b.IsDestroyed);
            Input.EndFrame();
        }

        /// <summary>Runs frames for that many seconds of real time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
                Step();
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The named method, private ones of base classes too; looked up once a type.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = found;
        }

        internal static void Call(MonoBehaviour target, string method, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), method);
            if (m != null)
                Guarded(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : args));
        }

        /// <summary>An error in one script is logged and the frame goes on, as in the engine.</summary>
        static void Guarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                errors.Add(inner);
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
            }
        }

        /// <summary>The script errors logged so far.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Every live object, roots and children, in the order they were made.</summary>
        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        /// <summary>Makes a prefab template: not live, so nothing runs on it and no search finds it.</summary>
        internal static void MakeTemplate(GameObject go)
        {
            go.template = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
                MakeTemplate(child.gameObject);
        }
    }

    public static class Time
    {
        internal static double preciseTime;
        public static float timeScale = 1f;
        public static float deltaTime;
        public static float time { get { return (float)preciseTime; } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host side: the asset or prefab template under a path; a GameObject becomes a template.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
                Engine.MakeTemplate(go);
            assets[path] = asset;
        }

        public static Object Load(string path)
        {
            return assets.TryGetValue(path, out Object asset) ? asset : null;
        }
    }

    public class AsyncOperation
    {
        public float progress;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string activeScene = "";
        static (string name, AsyncOperation operation)? pendingLoad;

        /// <summary>Host side: the builder that makes a scene's objects.</summary>
        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

        internal static void Reset()
        {
            builders.Clear();
            activeScene = "";
            pendingLoad = null;
        }

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }

        /// <summary>Loads at the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            pendingLoad = (sceneName, operation);
            return operation;
        }

        /// <summary>Every object not kept by DontDestroyOnLoad goes, the builder runs, its objects wake.</summary>
        internal static void LoadPending()
        {
            if (pendingLoad == null)
                return;
            var (sceneName, operation) = pendingLoad.Value;
            pendingLoad = null;
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.transform.parent == null && !go.kept)
                    go.DestroyNow(true);
            builders[sceneName]();
            activeScene = sceneName;
            Engine.WakePending();
            operation.progress = 1f;
        }
    }
}
