// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.UI): not the engine,
// only the members the game calls, with Unity's life cycle, coroutines, frames and scenes run plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        // The objects of the active scene and the kept ones.
        public static List<GameObject> all = new List<GameObject>();
        public List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            c.Call("Awake");
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // This only sets the flag, whereas Unity also runs OnEnable or OnDisable and affects
            // children.
            activeSelf = value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        // Runs a message such as Awake or Start, found by name at any access level; an exception is logged.
        internal void Call(string method)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m != null)
                {
                    Frames.Guard(() => m.Invoke(this, null));
                    return;
                }
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        public void StartCoroutine(IEnumerator routine)
        {
            Frames.Guard(() =>
            {
                // A yielded WWW is finished when made, so only null waits: for the next frame.
                while (routine.MoveNext())
                {
                    // Only null waits a frame. Any other yielded value continues at once, while
                    // Unity would wait on WaitForSeconds and similar objects.
                    if (routine.Current == null)
                    {
                        Frames.Next(() => { if (GameObject.all.Contains(gameObject)) StartCoroutine(routine); });
                        return;
                    }
                }
            });
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        // No parents here, so the local position is the position.
        public Vector3 localPosition { get => position; set => position = value; }
    }

    public class AudioSource : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Collider : Component
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x; this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color black => new Color { a = 1 };
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// The frame time is fixed at 1/30 s here, whereas Unity measures each frame.
        /// </summary>
        public static float deltaTime => 1f / 30;
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> ints = new Dictionary<string, int>();
        /// <summary>
        /// The prefs are kept in memory only, whereas Unity saves PlayerPrefs on the device.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // The device's network; this machine's is a local one.
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        public string error;
        public string text = string.Empty;

        // A real GET, finished when made.
        public WWW(string url)
        {
            try
            {
                // The request blocks until the answer arrives, whereas Unity's WWW downloads in
                // the background.
                text = client.GetStringAsync(url).Result;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }
    }

    // What the host drives: frames of game time at a fixed step.
    public static class Frames
    {
        static List<Action> next = new List<Action>();

        internal static void Next(Action action) => next.Add(action);

        // Logs an exception as Unity's console does, and goes on.
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException) e = e.InnerException;
                Debug.Log(e.GetType().Name + ": " + e.Message);
            }
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--)
            {
                List<Action> now = next;
                next = new List<Action>();
                foreach (GameObject go in GameObject.all.ToArray())
                {
                    foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (!go.activeSelf || !GameObject.all.Contains(go)) break;
                        if (!m.started)
                        {
                            m.started = true;
                            m.Call("Start");
                        }
                        m.Call("Update");
                    }
                }
                foreach (Action a in now) Guard(a);
            }
        }

        // A new start of the program: no objects, nothing pending, no saved prefs.
        public static void Reset()
        {
            GameObject.all.Clear();
            next.Clear();
            PlayerPrefs.ints.Clear();
        }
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
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // The load happens right away inside this call, whereas Unity's LoadScene finishes on
            // the next frame.
            GameObject.all.RemoveAll(go => !go.kept);
            active.name = sceneName;
            builders[sceneName]();
        }
    }
}

namespace UnityEngine.UI
{
    // Only so that `using UnityEngine.UI;` compiles: the game uses none of its types.
    internal class Text : MonoBehaviour
    {
    }
}
