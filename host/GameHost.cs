// The host's commands (README.md): runs frames of the engine stand-in on its simulated clock and feeds taps, drags
// and keys to the game, as Unity's player would; `show` and `prefs` print what a player would see and what is kept.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Facebook;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        public const float FrameTime = 1f / 60f;

        public GameHost(string dataDir)
        {
            Start(dataDir);
        }

        /// <summary>Starts the game on the data dir, as a device of its own: no Facebook or server session is kept
        /// from another; the server's and the sign-in's stand-ins keep what they hold.</summary>
        void Start(string dataDir)
        {
            Runtime.Reset();
            FB.LogOut();
            ParseUser.LogOutAsync();
            Application.persistentDataPath = dataDir;
            Scenes.Register();
            Runtime.LoadScene(Scenes.Loading);
        }

        public string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

        public void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Runtime.Frame(FrameTime);
        }

        public static GameObject Find(string path)
        {
            var go = GameObject.Find(path);
            if (go == null) throw new ArgumentException("no active object at " + path);
            return go;
        }

        /// <summary>A tap on a Button or a Toggle: the mouse goes down at it for a frame and up again, and on the release
        /// the button's onClick or the toggle's flip, if it is still active and interactable; else OnMouseDown and
        /// OnMouseUp. Then one frame.</summary>
        public void Click(string path)
        {
            var go = Find(path);
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            if (button != null || toggle != null)
            {
                Input.mousePosition = ScreenPoint(go.transform);
                Input.SetMouseButton(true);
                Runtime.Frame(FrameTime);
                Input.SetMouseButton(false);
                bool active = go.activeInHierarchy;
                if (active && button != null && button.interactable && button.enabled) button.onClick.Invoke();
                if (active && toggle != null && toggle.interactable && toggle.enabled) toggle.isOn = !toggle.isOn;
            }
            else
            {
                go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
            }
            Runtime.Frame(FrameTime);
        }

        /// <summary>Mouse down on the first object, over each next one a frame at a time, up on the last.</summary>
        public void Drag(params string[] paths)
        {
            Input.mousePosition = ScreenPoint(Find(paths[0]).transform);
            Input.SetMouseButton(true);
            Runtime.Frame(FrameTime);
            foreach (var p in paths.Skip(1))
            {
                Input.mousePosition = ScreenPoint(Find(p).transform);
                Runtime.Frame(FrameTime);
            }
            Input.SetMouseButton(false);
            Runtime.Frame(FrameTime);
        }

        /// <summary>Where the object is on the screen: a canvas's objects are placed in screen pixels.</summary>
        static Vector3 ScreenPoint(Transform t)
        {
            return t.GetComponentInParent<Canvas>() != null ? t.position : Camera.main.WorldToScreenPoint(t.position);
        }

        /// <summary>From now on a login answers as the player named first, whose friends who play the game are the
        /// others (ids made from the names); no names: logins are cancelled.</summary>
        public void Facebook(params string[] names)
        {
            FB.LoginAnswer = names.Length > 0 ? LoginResult.Success : LoginResult.Cancelled;
            if (names.Length == 0) return;
            FB.Me = FacebookUser(names[0]);
            FB.Friends.Clear();
            FB.Friends.AddRange(names.Skip(1).Select(FacebookUser));
        }

        static FBUser FacebookUser(string name)
        {
            return new FBUser { id = "fb-" + name, name = name, picurl = "" };
        }

        public void Key(string name)
        {
            Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
            Runtime.Frame(FrameTime);
        }

        /// <summary>The active scene's name, then every active object that shows text, with its path.</summary>
        public string Show()
        {
            var sb = new StringBuilder(ActiveScene + "\n");
            foreach (var root in SceneRoots())
                foreach (var t in root.GetComponentsInChildren<Transform>(false))
                {
                    string text = ShownText(t.gameObject);
                    if (text != null) sb.Append(PathOf(t)).Append(": ").Append(text.Replace("\n", "\\n")).Append('\n');
                }
            return sb.ToString();
        }

        /// <summary>The subtree at path, each object with its components.</summary>
        public string Show(string path)
        {
            var sb = new StringBuilder();
            void Walk(Transform t, int depth)
            {
                sb.Append(new string(' ', depth * 2)).Append(t.gameObject.activeSelf ? "" : "(inactive) ").Append(t.name).Append(" [")
                  .Append(string.Join(", ", t.GetComponents<Component>().Select(c => c.GetType().Name))).Append(']');
                string text = ShownText(t.gameObject);
                if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                sb.Append('\n');
                foreach (Transform c in t) Walk(c, depth + 1);
            }
            Walk(Find(path).transform, 0);
            return sb.ToString();
        }

        static readonly string[] TextTypes = { "Text", "TextMesh", "TextMeshPro", "TextMeshProUGUI", "TextField", "BitmapText" };
        static readonly string[] TextMembers = { "text", "Text", "NumberText" };

        static string ShownText(GameObject go)
        {
            foreach (var c in go.GetComponents<Component>())
            {
                if (!TextTypes.Contains(c.GetType().Name) || c is Behaviour b && !b.enabled) continue;
                foreach (var m in TextMembers)
                {
                    var p = c.GetType().GetProperty(m, BindingFlags.Instance | BindingFlags.Public);
                    if (p != null && p.PropertyType == typeof(string)) return (string)p.GetValue(c);
                    var f = c.GetType().GetField(m, BindingFlags.Instance | BindingFlags.Public);
                    if (f != null && f.FieldType == typeof(string)) return (string)f.GetValue(c);
                }
            }
            return null;
        }

        static GameObject[] SceneRoots()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        public string Prefs()
        {
            PlayerPrefs.Save();
            return string.Concat(PlayerPrefs.All().Select(kv => kv.Key + " = " + kv.Value + "\n"));
        }

        public void Quit()
        {
            PlayerPrefs.Save();
        }

        /// <summary>The line's words; a path with spaces is written in double quotes.</summary>
        static string[] Words(string line)
        {
            return System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|\\S+")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        }

        /// <summary>Runs one command line; false on quit.</summary>
        public bool Execute(string line, TextWriter output)
        {
            var words = Words(line);
            if (words.Length == 0) return true;
            // A single path may hold spaces unquoted: it is the rest of the line.
            string rest = line.Trim().Substring(words[0].Length).Trim().Trim('"');
            try
            {
                switch (words[0])
                {
                    case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "click": Click(rest); break;
                    case "drag": Drag(words.Skip(1).ToArray()); break;
                    case "key": Key(words[1]); break;
                    case "facebook": Facebook(words.Skip(1).ToArray()); break;
                    case "restart": Quit(); Start(rest); break;
                    case "show": output.Write(words.Length > 1 ? Show(rest) : Show()); break;
                    case "prefs": output.Write(Prefs()); break;
                    case "quit": return false;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                output.WriteLine("error: " + e.Message);
            }
            output.Flush();
            return true;
        }
    }
}
