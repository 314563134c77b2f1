// Stand-in for the Unity player loop (Unity is not on this machine): the host calls Runtime.Frame to run one frame
// on a simulated clock: Start, Update, Invoke timers, coroutines, LateUpdate, registered tickers (tweens),
// destruction, scene loading and saving PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Runtime
    {
        public const string DontDestroyScene = "DontDestroyOnLoad";
        const string PrefabScene = "Prefabs";
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static GameObject prefabRoot;

        internal static string ActiveSceneName = "";
        internal static AsyncOperation pendingLoad;
        internal static bool deferActivation;

        /// <summary>Called after the frame's LateUpdate, with the frame's delta time (DOTween and the like).</summary>
        public static event Action<float> Tickers;
        /// <summary>Called at the start of a frame, before Start and Update (mouse events on colliders).</summary>
        public static event Action EarlyTickers;
        /// <summary>Called by Reset, for stand-ins that keep state of their own (running tweens).</summary>
        public static event Action Resetting;

        /// <summary>Registers what builds a scene's objects when it is loaded.</summary>
        public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

        /// <summary>An inactive, kept parent for prefabs: their components do not wake until instantiated.</summary>
        public static Transform PrefabRoot
        {
            get
            {
                if (prefabRoot == null)
                {
                    prefabRoot = new GameObject("Prefabs");
                    prefabRoot.SetActive(false);
                    prefabRoot.sceneName = PrefabScene;
                }
                return prefabRoot.transform;
            }
        }

        /// <summary>Loads a scene now: the host's start and tests use it; the game loads scenes via SceneManager.</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in Roots(true).Where(r => r.sceneName != DontDestroyScene && r.sceneName != PrefabScene).ToList())
                DestroyNow(root);
            var previous = new Scene(ActiveSceneName);
            ActiveSceneName = name;
            // As a scene file loads whole before any Awake runs, the builder's objects wake when it has finished.
            int before = objects.Count;
            deferActivation = true;
            try
            {
                if (sceneBuilders.TryGetValue(name, out var builder)) builder();
                else Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered");
            }
            finally { deferActivation = false; }
            foreach (var go in objects.Skip(before).Where(o => o.transform.parent == null).ToList()) go.Activate();
            SceneManager.RaiseLoaded(previous, new Scene(name));
        }

        /// <summary>Clears every object and setting of the stand-in: a new start of the game in the same process.</summary>
        public static void Reset()
        {
            // Newest first, as scene objects go before the kept managers they unregister from.
            foreach (var go in objects.AsEnumerable().Reverse().ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); toDestroy.Clear(); sceneBuilders.Clear();
            prefabRoot = null; pendingLoad = null; deferActivation = false; ActiveSceneName = "";
            SceneManager.ResetEvents();
            Resetting?.Invoke();
            Debug.Errors.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Load();
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> Roots(bool includeHidden = false)
        {
            return objects.Where(o => !o.destroyed && o.transform.parent == null && (includeHidden || o.sceneName != PrefabScene)).ToList();
        }
        internal static IEnumerable<Component> AllComponents()
        {
            return Roots().Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<Component>(false));
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            EarlyTickers?.Invoke();
            var behaviours = AllComponents().OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Call(b, "Start"); }
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            foreach (var b in AllMonoBehaviours())
                foreach (var inv in b.invokes.ToList())
                    if (inv.due <= Time.time && b.invokes.Contains(inv) && !b.destroyed)
                    {
                        if (inv.repeat >= 0f) inv.due += Math.Max(inv.repeat, 0.0001f); else b.invokes.Remove(inv);
                        Call(b, inv.method);
                    }
            foreach (var b in AllMonoBehaviours())
                foreach (var c in b.coroutines.ToList()) if (!b.destroyed) c.Step();
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            Tickers?.Invoke(dt);
            foreach (var d in toDestroy.ToList())
                if (d.Value <= Time.time) { toDestroy.Remove(d); DestroyNow(d.Key); }
            objects.RemoveAll(o => o.destroyed);
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                var op = pendingLoad;
                pendingLoad = null;
                LoadScene(op.sceneName);
                op.Complete();
            }
            Time.EndFrame();
            Input.EndFrame();
            PlayerPrefs.FlushIfDirty();
        }

        static IEnumerable<MonoBehaviour> AllMonoBehaviours()
        {
            return objects.Where(o => !o.destroyed).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        internal static void ScheduleDestroy(Object obj, float t) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                if (go.activeInHierarchy) foreach (var c in go.components.ToList()) c.OnDeactivated();
                foreach (var c in go.components.ToList()) DestroyComponent(c, false);
                go.transform.SetParentRaw(null);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c.gameObject.activeInHierarchy) c.OnDeactivated();
                DestroyComponent(c, true);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool remove)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.invokes.Clear(); }
            if (c is Behaviour b && b.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            if (remove) c.gameObject.components.Remove(c);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            // A method taking the argument comes first; else one that can be called without it.
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && (x.GetParameters().Length == args || args == 1 && x.GetParameters().Length == 0 || x.GetParameters().All(p => p.IsOptional)))
                    .OrderBy(x => x.GetParameters().Length == args ? 0 : 1).FirstOrDefault();
            return methods[(type, name, args)] = m;
        }

        /// <summary>Calls a message method (Awake, Start, Update, ...) by name, as Unity does; exceptions are logged.</summary>
        internal static void Call(Component target, string method)
        {
            var m = FindMethod(target.GetType(), method, 0);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Select(p => p.DefaultValue).ToArray());
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal sealed class Invocation
        {
            internal readonly string method;
            internal float due;
            internal readonly float repeat;
            internal Invocation(MonoBehaviour owner, string method, float due, float repeat) { this.method = method; this.due = due; this.repeat = repeat; }
        }
    }
}
