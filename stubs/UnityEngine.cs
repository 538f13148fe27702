// Stand-in for the engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.UI): the objects,
// maths, input, physics and frame that the game's scripts use, with nothing drawn. What a player
// would see or hear is printed as one short line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies a GameObject and its components into the scene at position. Fields of the copies
        /// that pointed at the original or its components point at the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject;
            var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
            copy.SetActive(source.activeSelf);
            copy.components.Clear();
            var map = new Dictionary<object, object> { [source] = copy };
            foreach (var component in source.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.Add(clone);
                map[component] = clone;
            }
            foreach (var clone in copy.components)
                for (var type = clone.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(clone) is object value && map.TryGetValue(value, out var mine))
                            field.SetValue(clone, mine);
            copy.transform.position = position;
            return copy as T;
        }

        /// <summary>Takes the object out of the scene t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Later(t, () => Engine.scene.Remove(obj as GameObject));
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        /// <summary>A new object is in the scene; the host keeps a prefab out with Engine.scene.Remove.</summary>
        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform => GetComponent<Transform>();
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Add(component);
            return component;
        }

        internal void Add(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
        }

        public static GameObject FindWithTag(string tag) => Engine.scene.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Calls the named method, a private one too, time seconds later while this object is in the scene.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.Later(time, () => { if (Engine.scene.Contains(gameObject)) Call(methodName); });
        }

        internal void Call(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    /// <summary>The host's side of the engine: the scene's objects and the frame it runs.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(float at, Action call)> timed = new List<(float, Action)>();
        private static long frames;

        internal static void Later(float delay, Action call)
        {
            timed.Add((Time.time + delay, call));
        }

        /// <summary>
        /// One frame of 1/60 s with these touches: Start once for each active component not yet
        /// started, in the order they were added, then Update, then the Invoke calls and Destroys
        /// that have come due, then a pending scene load.
        /// </summary>
        public static void Frame(params Touch[] touches)
        {
            Input.touches = touches;
            Time.time = ++frames * Time.deltaTime;
            behaviours.RemoveAll(b => !scene.Contains(b.gameObject));
            var live = behaviours.ToList();
            foreach (var b in live)
                if (!b.started && Runs(b)) { b.started = true; b.Call("Start"); }
            foreach (var b in live)
                if (b.started && Runs(b)) b.Call("Update");
            var due = timed.Where(x => x.at <= Time.time).ToList();
            timed.RemoveAll(x => x.at <= Time.time);
            due.ForEach(x => x.call());
            SceneManagement.SceneManager.LoadPending();
        }

        private static bool Runs(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        private Vector3 angles;

        /// <summary>Read back between 0 and 360. Parents only carry activeness here, so local and world angles are one.</summary>
        public Vector3 eulerAngles
        {
            get => new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z));
            set => angles = value;
        }
        public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }
        public Vector3 forward => Rotate(new Vector3(0, 0, 1));

        public Vector3 TransformPoint(Vector3 point) =>
            position + Rotate(new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z));

        private static float Wrap(float angle) => (angle % 360 + 360) % 360;

        // Turns v by z (roll), then x (pitches down), then y (turns right), as the engine's angles do.
        private Vector3 Rotate(Vector3 v)
        {
            float x = angles.x * MathF.PI / 180, y = angles.y * MathF.PI / 180, z = angles.z * MathF.PI / 180;
            v = new Vector3(v.x * MathF.Cos(z) - v.y * MathF.Sin(z), v.x * MathF.Sin(z) + v.y * MathF.Cos(z), v.z);
            v = new Vector3(v.x, v.y * MathF.Cos(x) - v.z * MathF.Sin(x), v.y * MathF.Sin(x) + v.z * MathF.Cos(x));
            return new Vector3(v.x * MathF.Cos(y) + v.z * MathF.Sin(y), v.y, v.z * MathF.Cos(y) - v.x * MathF.Sin(y));
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class RectTransform : Component
    {
        public Rect rect;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
        public static float time { get; internal set; }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount => touches.Length;
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>The nearest active object with a SphereCollider in front of origin along direction.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (var o in Engine.scene.Where(o => o.activeInHierarchy))
            {
                var sphere = o.GetComponent<SphereCollider>();
                if (sphere == null) continue;
                Vector3 toCentre = o.transform.position - origin;
                float a = Vector3.Dot(direction, direction), b = Vector3.Dot(toCentre, direction);
                float h = b * b - a * (Vector3.Dot(toCentre, toCentre) - sphere.radius * sphere.radius);
                float t = (b - MathF.Sqrt(h)) / a;
                if (h >= 0 && t >= 0 && t < nearest) { nearest = t; hit.transform = o.transform; }
            }
            return hit.transform != null;
        }
    }

    public class Camera : Behaviour { }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) => Console.WriteLine($"[animation] {gameObject.name}: {name}");
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] slots = new Material[0];

        /// <summary>Get gives a copy; set replaces the slots.</summary>
        public Material[] materials
        {
            get => (Material[])slots.Clone();
            set => slots = (Material[])value.Clone();
        }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class Material : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Console.WriteLine($"[sound] {gameObject.name}");
    }

    /// <summary>Kept as key=value lines in a small file beside the program.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static Dictionary<string, string> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value.ToString();
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        /// <summary>Set by Quit, for the host to end the program.</summary>
        public static bool quitCalled;

        public static void Quit()
        {
            Console.WriteLine("[quit]");
            quitCalled = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are built in code: the host registers a builder under each scene's name.</summary>
    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        public static string activeScene { get; private set; }
        private static string pending;

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        // At the end of the frame the scene's started scripts get OnDestroy, and its objects are
        // replaced by the named scene's.
        internal static void LoadPending()
        {
            if (pending == null) return;
            activeScene = pending;
            pending = null;
            foreach (var b in Engine.behaviours.Where(b => b.started)) b.Call("OnDestroy");
            Engine.scene.Clear();
            Engine.behaviours.Clear();
            Engine.timed.Clear();
            Console.WriteLine("[scene] " + activeScene);
            builders[activeScene]();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action calls;
            public void AddListener(Action call) { calls += call; }
            public void Invoke() { calls?.Invoke(); }
        }
    }
}
