// Stand-in for UnityEngine's built-in components and assets (Unity is not on this machine): RectTransform, Canvas,
// renderers, sprites and textures, TextMesh, Animator (with host-declared animation events), AudioSource,
// ParticleSystem, 2D colliders with the OnMouseDown/OnMouseUp dispatcher, Camera, WWW (no network), GUI, Android JNI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Anchors, pivot and size as Unity keeps them; anchoredPosition is read from and written to
    /// localPosition, relative to the anchor point in the parent's rect. No layout engine runs.</summary>
    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r) { _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _pivot = r._pivot; _sizeDelta = r._sizeDelta; }
        }

        // Setting anchors or pivot keeps anchoredPosition and sizeDelta, as in Unity.
        public Vector2 anchorMin { get { return _anchorMin; } set { var p = anchoredPosition; _anchorMin = value; anchoredPosition = p; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { var p = anchoredPosition; _anchorMax = value; anchoredPosition = p; } }
        public Vector2 pivot { get { return _pivot; } set { var p = anchoredPosition; _pivot = value; anchoredPosition = p; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        Vector2 ParentSize()
        {
            var p = parent as RectTransform;
            if (p == null) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.width, r.height);
        }
        Vector2 AnchorPoint()
        {
            var p = parent as RectTransform;
            if (p == null) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.x + r.width * (_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x),
                r.y + r.height * (_anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y));
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 l = localPosition; Vector2 a = AnchorPoint(); return new Vector2(l.x - a.x, l.y - a.y); }
            set { Vector2 a = AnchorPoint(); localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize();
                float w = ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, h = ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - _sizeDelta.x * _pivot.x, a.y - _sizeDelta.y * _pivot.y); }
            set
            {
                Vector2 o = offsetMin, d = new Vector2(value.x - o.x, value.y - o.y), a = anchoredPosition;
                _sizeDelta = _sizeDelta - d;
                anchoredPosition = new Vector2(a.x + d.x * (1f - _pivot.x), a.y + d.y * (1f - _pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + _sizeDelta.x * (1f - _pivot.x), a.y + _sizeDelta.y * (1f - _pivot.y)); }
            set
            {
                Vector2 o = offsetMax, d = new Vector2(value.x - o.x, value.y - o.y), a = anchoredPosition;
                _sizeDelta = _sizeDelta + d;
                anchoredPosition = new Vector2(a.x + d.x * _pivot.x, a.y + d.y * _pivot.y);
            }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>
        /// An empty call in this stub. Unity brings the layout of every canvas up to date here, but
        /// no layout engine runs in this one.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class Material : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Keeps the bytes it is given; there is no image decoder here.</summary>
    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Unity decodes PNG or JPG bytes and resizes the texture to the image. This stub only
        /// keeps the bytes, so width and height stay as they were constructed.
        /// </summary>
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return false;
            data = bytes;
            return true;
        }
        /// <summary>
        /// Returns the bytes LoadImage kept, not a JPG encoded from pixels as in Unity. A texture
        /// that was never loaded gives an empty array.
        /// </summary>
        public byte[] EncodeToJPG() { return data; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>Local bounds in world units around the sprite's pivot.</summary>
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            return new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
                bounds = new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f), size)
            };
        }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>World bounds: the local box moved by the position and sized by the lossy scale (no rotation).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds b = LocalBounds();
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(s, b.center),
                    new Vector3(Mathf.Abs(s.x) * b.size.x, Mathf.Abs(s.y) * b.size.y, Mathf.Abs(s.z) * b.size.z));
            }
        }
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public bool flipX { get; set; }
        internal override Bounds LocalBounds() { return sprite == null ? base.LocalBounds() : sprite.bounds; }
    }

    /// <summary>Sized from a TextMesh beside it: each glyph a characterSize-high cell half as wide.</summary>
    public sealed class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            var tm = GetComponent<TextMesh>();
            if (tm == null || string.IsNullOrEmpty(tm.text)) return base.LocalBounds();
            int lines = tm.text.Split('\n').Length, longest = tm.text.Split('\n').Max(l => l.Length);
            return new Bounds(Vector3.zero, new Vector3(longest * tm.characterSize * 0.5f, lines * tm.characterSize, 0f));
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float characterSize { get; set; } = 1f;
    }

    /// <summary>Keeps the parameters the game sets. Animations do not play; the host declares the animation
    /// events a clip would raise with AddEvent, and they are sent to the GameObject after their delay.</summary>
    public sealed class Animator : Behaviour
    {
        [Serializable]
        sealed class Parameter { public int id; public float value; }
        [Serializable]
        sealed class AnimationEvent { public int id; public float delay; public string method; }

        List<Parameter> parameters = new List<Parameter>();
        List<AnimationEvent> events = new List<AnimationEvent>();
        static readonly List<KeyValuePair<float, KeyValuePair<Animator, string>>> pending = new List<KeyValuePair<float, KeyValuePair<Animator, string>>>();

        static Animator() { Runtime.Tickers += SendDueEvents; }

        /// <summary>
        /// The ids this hash gives are this stub's own, not Unity's hash values. Only ids made by
        /// this method match the parameters set here.
        /// </summary>
        public static int StringToHash(string name)
        {
            int h = 17;
            foreach (char c in name) h = unchecked(h * 31 + c);
            return h;
        }

        /// <summary>Host: after SetTrigger(parameter), or SetBool(parameter, true), sends methodName to this
        /// GameObject (SendMessage, no receiver required) delaySeconds later on the simulated clock, if the
        /// Animator is then still active and enabled.</summary>
        public void AddEvent(string parameter, float delaySeconds, string methodName)
        {
            events.Add(new AnimationEvent { id = StringToHash(parameter), delay = delaySeconds, method = methodName });
        }

        Parameter Find(int id, bool create)
        {
            var p = parameters.FirstOrDefault(x => x.id == id);
            if (p == null && create) parameters.Add(p = new Parameter { id = id });
            return p;
        }
        void Raise(int id)
        {
            foreach (var e in events)
                if (e.id == id) pending.Add(new KeyValuePair<float, KeyValuePair<Animator, string>>(Time.time + e.delay, new KeyValuePair<Animator, string>(this, e.method)));
        }
        static void SendDueEvents(float dt)
        {
            foreach (var p in pending.ToList())
            {
                if (p.Key > Time.time) continue;
                pending.Remove(p);
                Animator a = p.Value.Key;
                if (a != null && a.isActiveAndEnabled) a.gameObject.SendMessage(p.Value.Value, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// A trigger stays set until ResetTrigger is called, because no transition consumes it as
        /// one does in Unity.
        /// </summary>
        public void SetTrigger(int id) { Find(id, true).value = 1f; Raise(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Find(id, true).value = 0f; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Find(id, true).value = value ? 1f : 0f; if (value) Raise(id); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { var p = Find(id, false); return p != null && p.value != 0f; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Find(id, true).value = value; }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Records what the game asks; no sound is played.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// In this stub isPlaying turns true even with no clip and stays true until Stop or Pause.
        /// In Unity it stays false without a clip and clears when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>Writes through to its particle system, as Unity's module struct does.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startDelay { get { return system.startDelay; } set { system.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
        }

        MinMaxCurve startDelay = 0f, startLifetime = 5f;
        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop. In Unity a non-looping system stops playing on its own
        /// once its particles are gone.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        static Collider2D() { Runtime.EarlyTickers += DispatchMouse; }

        public bool OverlapPoint(Vector2 point) { return Contains(point); }
        internal abstract bool Contains(Vector2 point);

        static Collider2D pressed;

        /// <summary>Runs at the start of each frame: on mouse button 0 down, sends OnMouseDown to the topmost
        /// active, enabled collider under Camera.main's mouse point (smallest world z, then latest in the
        /// hierarchy); on button up, sends OnMouseUp to that same object.</summary>
        static void DispatchMouse()
        {
            if (Input.GetMouseButtonDown(0))
            {
                pressed = ColliderUnderMouse();
                if (pressed != null) pressed.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                var p = pressed;
                pressed = null;
                if (p != null) p.gameObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>The collider OnMouseDown would go to at the current Input.mousePosition, or null.</summary>
        public static Collider2D ColliderUnderMouse()
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Vector2 p = cam.ScreenToWorldPoint(Input.mousePosition);
            Collider2D best = null;
            foreach (var c in FindObjectsOfType<Collider2D>())
                if (c.enabled && c.OverlapPoint(p) && (best == null || c.transform.position.z <= best.transform.position.z)) best = c;
            return best;
        }
    }

    /// <summary>An axis-aligned box: offset and size scaled by the lossy scale around the position (rotation ignored).</summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override bool Contains(Vector2 point)
        {
            Vector3 s = transform.lossyScale, pos = transform.position;
            float cx = pos.x + offset.x * s.x, cy = pos.y + offset.y * s.y;
            float hw = Mathf.Abs(size.x * s.x) / 2f, hh = Mathf.Abs(size.y * s.y) / 2f;
            return point.x >= cx - hw && point.x <= cx + hw && point.y >= cy - hh && point.y <= cy + hh;
        }
    }

    /// <summary>A plain orthographic camera centred on its position, looking along +z (rotation ignored).</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first active, enabled camera tagged MainCamera, else the first active, enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToList();
                // Unity returns null when no enabled camera is tagged MainCamera. This stub falls
                // back to the first enabled camera instead.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3(((p.x - c.x) / w + 0.5f) * Screen.width, ((p.y - c.y) / h + 0.5f) * Screen.height, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
    }

    /// <summary>No network here: a request completes at once with an error and no data.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url) { this.url = url; }
        public string url { get; }
        public bool isDone { get { return true; } }
        public string error { get { return "No network in this build: " + url; } }
        public byte[] bytes { get { return new byte[0]; } }
        public string text { get { return ""; } }
        public override bool keepWaiting { get { return !isDone; } }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing in this stub, whereas Unity draws the label during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    /// <summary>Not on Android: answers default values.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
        }
    }
}
