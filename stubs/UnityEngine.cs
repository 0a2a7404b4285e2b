// Stand-in for the game engine, a host that can't be had here: only the members that the scripts,
// the example and the tests call. Engine runs the frame loop and has the host build each scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NAudio.Dsp;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        const float fixedStep = 0.02f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static Action<string> buildScene;
        internal static Action update;
        static double steps;

        /// <summary>
        /// One frame of the given length, with keys pressed in it: Start, fixed steps with the
        /// 2D physics after each, then Update.
        /// </summary>
        public static void Frame(float seconds, params KeyCode[] keys)
        {
            Input.down = keys;
            Time.unscaledDeltaTime = seconds;
            foreach (AudioSource source in All<AudioSource>())
                source.Advance(seconds);
            foreach (MonoBehaviour b in All<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            for (steps += seconds * Time.timeScale; steps >= fixedStep; steps -= fixedStep)
            {
                Time.deltaTime = fixedStep;
                foreach (MonoBehaviour b in All<MonoBehaviour>())
                    Send(b, "FixedUpdate");
                Physics();
            }
            Time.deltaTime = seconds * Time.timeScale;
            foreach (MonoBehaviour b in All<MonoBehaviour>())
                Send(b, "Update");
            update?.Invoke();
            Input.down = new KeyCode[0];
        }

        static T[] All<T>()
        {
            return objects.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// Messages go only to active, undestroyed objects and are never queued. A component added
        /// to an inactive object therefore never gets Awake, even once the object is shown; Unity
        /// runs Awake when the object is first activated.
        /// </summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            if (!c.destroyed && c.gameObject.activeSelf)
                c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
        }

        static void Physics()
        {
            // Only Rigidbody2D boxes against other boxes are tested, and nothing moves. Unlike
            // Unity's Rigidbody2D, there is no gravity and no collision response, only messages.
            foreach (Rigidbody2D body in All<Rigidbody2D>())
            {
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                foreach (BoxCollider2D other in All<BoxCollider2D>().Where(c => c != own))
                {
                    Vector3 p = own.transform.position, q = other.transform.position;
                    bool now = Math.Abs(p.x - q.x) * 2 < own.size.x + other.size.x && Math.Abs(p.y - q.y) * 2 < own.size.y + other.size.y;
                    bool was = now ? !body.touching.Add(other) : body.touching.Remove(other);
                    // OnTriggerEnter2D is never sent, only Stay and Exit, whereas Unity sends
                    // Enter on the first overlap.
                    string message = other.isTrigger ? (now ? "OnTriggerStay2D" : was ? "OnTriggerExit2D" : null) : (now && !was ? "OnCollisionEnter2D" : null);
                    object arg = other.isTrigger ? other : new Collision2D { gameObject = other.gameObject };
                    if (message != null)
                        foreach (MonoBehaviour b in body.gameObject.components.OfType<MonoBehaviour>().ToArray())
                            Send(b, message, arg);
                }
            }
        }
    }

    public class Object
    {
        internal bool destroyed;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b && this == b;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction and OnDestroy take effect at once; Unity defers destroying an object to the
        /// end of the frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g)
            {
                Engine.objects.Remove(g);
                foreach (Component c in g.components)
                {
                    Engine.Send(c, "OnDestroy");
                    c.destroyed = true;
                }
                g.transform.children.ForEach(t => Destroy(t.gameObject));
                g.onDestroy?.Invoke();
            }
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal Action onDestroy;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public GameObject gameObject => this;
        /// <summary>
        /// Only sets the flag. Unity also sends OnEnable and OnDisable, and its Find uses
        /// activeInHierarchy, while this engine never inherits a parent's activity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeSelf && g.name == name);

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;

        public Vector3 position
        {
            get => parent == null ? local : parent.position + local;
            set => local = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = world;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static class Time
    {
        public static float timeScale = 1f, deltaTime, unscaledDeltaTime;
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Log10(float f) => (float)Math.Log10(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }

    public enum KeyCode { Space, Escape }

    public static class Input
    {
        internal static KeyCode[] down = new KeyCode[0];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public class Camera : Behaviour { }
    public class Sprite : Object { }
    public class SpriteRenderer : Component { public Sprite sprite; }
    public class Mesh : Object { public Vector3[] vertices; }
    public class MeshFilter : Component { public Mesh mesh; }

    public class LineRenderer : Component
    {
        public int numPositions;
        /// <summary>
        /// Discards the positions, which Unity's LineRenderer keeps and draws.
        /// </summary>
        public void SetPositions(Vector3[] positions) { }
    }

    public class Collider2D : Behaviour { public bool isTrigger; }
    public class BoxCollider2D : Collider2D { public Vector2 size = new Vector2(1f, 1f); }
    public class Collision2D { public GameObject gameObject; }

    public class Rigidbody2D : Component
    {
        internal readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();
        public void MovePosition(Vector2 p) => transform.position = new Vector3(p.x, p.y, transform.position.z);
    }

    public enum FFTWindow { BlackmanHarris }
    public static class AudioSettings { public static int outputSampleRate = 48000; }
    public class AudioClip : Object { internal float[] data; }

    /// <summary>
    /// Records the samples that the host gives it, or silence; with no devices it records nothing.
    /// </summary>
    public static class Microphone
    {
        public static float[] samples;
        public static string[] devices = { "WAV" };
        static bool recording;

        public static AudioClip Start(string device, bool loop, int lengthSec, int frequency)
        {
            recording = devices.Length > 0;
            return recording ? new AudioClip { data = samples ?? new float[lengthSec * frequency] } : null;
        }

        public static bool IsRecording(string device) => recording;
        /// <summary>
        /// Gives 1 while recording, not the sample offset into the clip that Unity reports.
        /// </summary>
        public static int GetPosition(string device) => recording ? 1 : 0;
        public static void End(string device) => recording = false;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        int position;

        public void Play() => playing = clip != null;

        internal void Advance(float seconds)
        {
            if (playing)
                position = (position + (int)Math.Round(seconds * AudioSettings.outputSampleRate)) % clip.data.Length;
        }

        float[] Latest(int n)
        {
            float[] d = new float[n];
            for (int i = 0; playing && i < n; i++)
                d[i] = clip.data[((position - n + i) % clip.data.Length + clip.data.Length) % clip.data.Length];
            return d;
        }

        public void GetOutputData(float[] data, int channel) => Latest(data.Length).CopyTo(data, 0);

        public void GetSpectrumData(float[] spectrum, int channel, FFTWindow window)
        {
            float[] s = Latest(2 * spectrum.Length);
            Complex[] c = new Complex[s.Length];
            for (int i = 0; i < s.Length; i++)
                c[i].X = s[i] * (float)FastFourierTransform.BlackmanHarrisWindow(i, s.Length);
            FastFourierTransform.FFT(true, (int)Math.Log2(s.Length), c);
            for (int i = 0; i < spectrum.Length; i++)
                spectrum[i] = (float)Math.Sqrt(c[i].X * c[i].X + c[i].Y * c[i].Y);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>
        /// Stores nothing and always returns true; Unity returns false when no exposed parameter
        /// has that name.
        /// </summary>
        public bool SetFloat(string name, float value) => true;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Image : Behaviour { }
    public class Button : Behaviour { public UnityEvent onClick = new UnityEvent(); }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        static string active;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>
        /// Swaps scenes immediately; Unity completes LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject g in Engine.objects.ToArray())
                Object.Destroy(g);
            active = name;
            Engine.buildScene(name);
        }
    }
}
