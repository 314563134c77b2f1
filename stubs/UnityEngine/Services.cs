// Stand-in for UnityEngine's static services (Unity is not on this machine): Time on a simulated clock, Input set by
// the host, Application, Screen, SystemInfo, Debug writing to the console, PlayerPrefs kept in a file,
// Resources reading src/Resources, SceneManager, JsonUtility and UnityEvent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Reads the simulated clock, so it stands still between frames and follows dt, unlike
        /// Unity, where it is real time since the player started.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void EndFrame() { }
        internal static void Reset() { time = 0; deltaTime = 0; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> downKeys = new HashSet<KeyCode>();
        static bool button, buttonDown, buttonUp;
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;

        /// <summary>Host: presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) { downKeys.Add(key); }
        /// <summary>Host: sets the mouse button for the next frame.</summary>
        public static void SetMouseButton(bool pressed)
        {
            if (pressed && !button) buttonDown = true;
            if (!pressed && button) buttonUp = true;
            button = pressed;
        }
        public static bool GetKeyDown(KeyCode key) { return downKeys.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked in this stub; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int b) { return b == 0 && button; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && buttonDown; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && buttonUp; }
        internal static void EndFrame() { downKeys.Clear(); buttonDown = buttonUp = false; }
        internal static void Reset() { EndFrame(); button = false; mousePosition = Vector3.zero; deviceOrientation = DeviceOrientation.Portrait; }
    }

    public static class Application
    {
        static string _persistentDataPath;
        public static string persistentDataPath
        {
            get { return _persistentDataPath ?? (_persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data")); }
            // Unity's persistentDataPath is read-only; this setter lets the host move the data
            // folder, creates it and reloads PlayerPrefs from it.
            set { _persistentDataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Load(); }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        public static string identifier { get; set; } = "com.game";
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every URL the game asked to open, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>
        /// Only records and logs the URL, where Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Only logs; Unity's Quit ends the player.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
        public static string deviceModel { get { return "Host"; } }
    }

    public static class Debug
    {
        /// <summary>Every error and exception logged, in order (the host and tests read it).</summary>
        public static readonly List<string> Errors = new List<string>();
        public static bool Verbose = true;
        public static bool isDebugBuild { get { return true; } }
        /// <summary>
        /// Writes to standard error and only while Verbose is set, unlike Unity, whose Log always
        /// reaches the player log.
        /// </summary>
        public static void Log(object message) { if (Verbose) Console.Error.WriteLine(message); }
        public static void LogError(object message) { Errors.Add(message + ""); Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Errors.Add(e.ToString()); Console.Error.WriteLine("Exception: " + e); }
    }

    /// <summary>Stand-in for PlayerPrefs: a JSON file in Application.persistentDataPath, written at the end of a
    /// frame after a change and on Save, so a second run continues the first.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static bool dirty;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
            dirty = false;
        }
        internal static void FlushIfDirty() { if (dirty) Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            dirty = false;
        }
        /// <summary>The saved keys and their values, for the host's `prefs` command.</summary>
        public static IEnumerable<KeyValuePair<string, string>> All()
        {
            return values.OrderBy(v => v.Key).Select(v => new KeyValuePair<string, string>(v.Key, v.Value.ToString()));
        }
        static void Set(string key, object v) { values[key] = JsonSerializer.SerializeToElement(v); dirty = true; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (values.Remove(key)) dirty = true; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Stand-in for Resources: text files under the Resources folder copied beside the game (from
    /// src/Resources).</summary>
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>
        /// Only text comes back here: the first file found is read as a TextAsset, where Unity also
        /// loads sprites, prefabs and other assets, so Load&lt;T&gt; with another type gives null.
        /// </summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type type) { var o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Serializes with System.Text.Json, which writes public properties and skips private
        /// fields, unlike Unity's JsonUtility, which takes public and [SerializeField] fields and
        /// no properties.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string _name;
        internal Scene(string name) { _name = name; }
        public string name { get { return _name; } }
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() { return new Scene(Runtime.ActiveSceneName); }
        /// <summary>The scene loads at the end of the current frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) { Runtime.pendingLoad = new AsyncOperation(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Runtime.pendingLoad = new AsyncOperation(sceneName) { allowSceneActivation = true };
        }
        internal static void RaiseLoaded(Scene previous, Scene scene)
        {
            activeSceneChanged?.Invoke(previous, scene);
        }
        internal static void ResetEvents() { activeSceneChanged = null; }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        bool _done;
        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; allowSceneActivation = true; }
        public bool allowSceneActivation { get; set; }
        public bool isDone { get { return _done; } }
        /// <summary>Loading stops at 0.9 while activation is not allowed, as in Unity.</summary>
        public float progress { get { return _done ? 1f : 0.9f; } }
        internal void Complete() { _done = true; completed?.Invoke(this); }
        public event Action<AsyncOperation> completed;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners set in a scene or prefab (target object and method name, as Unity serializes them) are
    /// kept apart from runtime ones so that Instantiate points a clone's listeners at the clone's objects.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        public class PersistentCall { public Object target; public string method; public object argument; }
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>Host: a listener as the editor would serialize it: target's method by name.</summary>
        public void AddPersistentListener(Object target, string method, object argument = null)
        {
            persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument });
        }

        protected void InvokeAll(object[] args)
        {
            if (listeners == null) listeners = new List<Delegate>();
            foreach (var call in persistentCalls.ToList())
            {
                if (call.target == null) continue;
                var targets = call.target is GameObject go ? go.GetComponents<MonoBehaviour>().Cast<Object>().Append(go) : new[] { call.target };
                foreach (var t in targets)
                {
                    var m = Runtime.FindMethod(t.GetType(), call.method, call.argument != null ? 1 : args.Length);
                    if (m == null) continue;
                    object[] a = m.GetParameters().Length == 0 ? null : call.argument != null ? new[] { call.argument } : args;
                    try { m.Invoke(t, a); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
            foreach (var l in listeners.ToList())
            {
                try { l.DynamicInvoke(args); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { (listeners ??= new List<Delegate>()).Add(call); }
        public void RemoveListener(UnityAction call) { listeners?.Remove(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { (listeners ??= new List<Delegate>()).Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners?.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
