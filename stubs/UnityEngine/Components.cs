// Stand-in for Unity's engine (UnityEngine): cameras, renderers, particles, animation, audio, input, resources and
// the application, keeping what the scripts set and answering what they read. Nothing is drawn or played aloud. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps whatever the scripts set on cameras, renderers, particles, animators, audio and input,
    /// and answers their reads from that state alone. Input is two-staged: the host records held
    /// buttons with SetMouseButton and SetButton, then Engine.Step calls BeginFrame, which compares
    /// them with the last frame to produce the Down and Up edges.
    /// </summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float pixelsPerUnit = 100;

        public static Camera main => Engine.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // An orthographic view centred on the camera: pixelsPerUnit screen pixels make one world unit.
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
            transform.position.x + (p.x - Screen.width / 2f) / pixelsPerUnit,
            transform.position.y + (p.y - Screen.height / 2f) / pixelsPerUnit,
            transform.position.z + p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
            (p.x - transform.position.x) * pixelsPerUnit + Screen.width / 2f,
            (p.y - transform.position.y) * pixelsPerUnit + Screen.height / 2f,
            p.z - transform.position.z);
    }

    public class Sprite : Object
    {
        public Vector2 size = new Vector2(1, 1);

        public Sprite(string name, Vector2 size) { this.name = name; this.size = size; }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        [NonSerialized] bool isEnabled = true;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(
            sprite == null ? Vector3.zero : new Vector3(sprite.size.x, sprite.size.y, 0), transform.lossyScale));
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor, endColor;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        public bool loop;
        public bool playOnAwake = true;
        public float duration = 1;
        public Color startColor = Color.white;
        [NonSerialized] public int emitted;
        [NonSerialized] float playedAt = -1;

        public struct MinMaxGradient
        {
            public Color color;
        }

        // Unity's main module is a handle: what is set on it is set on the system.
        public struct MainModule
        {
            internal ParticleSystem system;

            public MinMaxGradient startColor { get => new MinMaxGradient { color = system.startColor }; set => system.startColor = value.color; }
            public bool loop { get => system.loop; set => system.loop = value; }
        }

        public MainModule main => new MainModule { system = this };

        public void Play() => playedAt = Time.time;
        public void Emit(int count) => emitted += count;
        public bool isPlaying => playedAt >= 0 && gameObject.activeInHierarchy && (loop || Time.time - playedAt < duration);

        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() => playedAt = -1;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Parameter names need no declaration here. SetTrigger leaves its name set until SetBool
        /// clears it, because no state machine consumes it, whereas Unity resets a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => bools[name] = true;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Length is lengthSamples / frequency seconds, so 44100 samples at 44100 Hz give 1. The
        /// clip holds no sample data, and channels and stream are ignored.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        [NonSerialized] float startAt = -1;

        public void PlayDelayed(float delay) => startAt = Time.time + delay;
        public bool isPlaying => clip != null && startAt >= 0 && Time.time >= startAt && Time.time < startAt + clip.length;
    }

    public static class Input
    {
        static bool mouseHeld, mouseWasHeld, mouseDown, mouseUp;
        static readonly HashSet<string> held = new HashSet<string>(), wasHeld = new HashSet<string>(), down = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>The host sets, before a frame, whether the left mouse button is held in it.</summary>
        public static void SetMouseButton(bool isHeld) => mouseHeld = isHeld;

        /// <summary>The host sets, before a frame, whether a named button (Fire1, Fire2) is held in it.</summary>
        public static void SetButton(string buttonName, bool isHeld) { if (isHeld) held.Add(buttonName); else held.Remove(buttonName); }

        internal static void BeginFrame()
        {
            mouseDown = mouseHeld && !mouseWasHeld;
            mouseUp = !mouseHeld && mouseWasHeld;
            mouseWasHeld = mouseHeld;
            down.Clear();
            down.UnionWith(held.Where(b => !wasHeld.Contains(b)));
            wasHeld.Clear();
            wasHeld.UnionWith(held);
        }

        internal static void Clear()
        {
            mouseHeld = mouseWasHeld = mouseDown = mouseUp = false;
            held.Clear();
            wasHeld.Clear();
            down.Clear();
        }

        /// <summary>
        /// Only button 0 is modelled, so the right and middle buttons always read false here,
        /// unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, List<Object>> registry = new Dictionary<string, List<Object>>();

        /// <summary>The host registers what a Resources folder of the project would serve under that path.</summary>
        public static void Register(string path, Object asset)
        {
            if (!registry.TryGetValue(path, out List<Object> list)) registry[path] = list = new List<Object>();
            list.Add(asset);
        }

        public static Object Load(string path) => registry.TryGetValue(path, out List<Object> list) ? list.FirstOrDefault() : null;
        public static T[] LoadAll<T>(string path) where T : Object =>
            registry.TryGetValue(path, out List<Object> list) ? list.OfType<T>().ToArray() : new T[0];
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static string version = "1.0";
        public static string persistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HexMerge");
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width = 600;
        public static int height = 1200;
        public static int sleepTimeout;
    }
}
