// Stand-in for the Unity engine, not the engine itself: objects and components, the fixed step that
// sends the scripts their messages, coroutines, input, saved preferences. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void Destroy(GameObject obj, float t = 0f) => obj.destroyAt = Time.time + t;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The copy keeps the original's name, where Unity appends (Clone), and gets none of
            // its children, where Unity copies the whole hierarchy; components are copied field by
            // field, so their references still point where the original's did.
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.transform.position = position;
            foreach (var c in original.components.Where(c => c is not Transform))
                copy.components.Add(c.copyTo(copy));
            return copy;
        }
    }

    public class GameObject : Object
    {
        // The objects of the scene, for the host.
        public static readonly List<GameObject> all = new();

        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new();
        internal float destroyAt = float.MaxValue;
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component copyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.resume(this, routine);
    }

    // Positions are world positions: a parent's move does not carry its children.
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public float angle;
        public Transform parent { get; private set; }
        readonly List<Transform> children = new();

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only z is added to angle and x and y are ignored, where Unity's Rotate turns the
        /// transform about all three axes.
        /// </summary>
        public void Rotate(float x, float y, float z) => angle += z;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public record WaitForSeconds(float seconds);

    public static class Time
    {
        public static float timeScale = 1f, time;
        /// <summary>
        /// A fixed 0.02 s per step, scaled, in Update as in FixedUpdate, where Unity's deltaTime in
        /// Update is the time the last frame took.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
    }

    // The host's side of the engine: each Step is one fixed step of 0.02 s of game time.
    public static class Engine
    {
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = new();

        public static void Step()
        {
            Time.time += Time.deltaTime;
            foreach (var b in live<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                send(b, "Start");
            }
            each("FixedUpdate");
            Physics2D.simulate();
            each("Update");
            routines.RemoveAll(r => r.owner.gameObject.destroyed);
            foreach (var r in routines.Where(r => r.until <= Time.time).ToList())
            {
                routines.Remove(r);
                guard("coroutine", () => resume(r.owner, r.routine));
            }
            each("LateUpdate");
            foreach (var g in GameObject.all.Where(g => g.destroyAt <= Time.time).ToList())
            {
                g.destroyed = true;
                GameObject.all.Remove(g);
            }
            Input.down.Clear();
            SceneManager.load();
        }

        internal static List<T> live<T>() where T : Behaviour =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => c.enabled).ToList();

        static void each(string message)
        {
            foreach (var b in live<MonoBehaviour>().Where(b => b.started))
                send(b, message);
        }

        internal static void send(GameObject target, string message, object arg)
        {
            if (!target.activeInHierarchy)
                return;
            foreach (var b in target.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
                send(b, message, arg);
        }

        static void send(MonoBehaviour b, string message, object arg = null)
        {
            var method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                guard(b.GetType().Name + "." + message, () => method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { arg }));
        }

        // As in the engine, a script's exception is logged and the step goes on.
        static void guard(string where, Action action)
        {
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine(where + ": " + (e.InnerException ?? e).Message); }
        }

        internal static void resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
        }
    }

    public enum KeyCode { A, D, W, Space, LeftShift, LeftArrow, RightArrow }

    public static class Input
    {
        static HashSet<KeyCode> held = new();
        internal static HashSet<KeyCode> down = new();

        // The host holds these keys, and only these, from now on; they go down on the next step.
        public static void Hold(params KeyCode[] keys)
        {
            held = new HashSet<KeyCode>(keys);
            down = new HashSet<KeyCode>(keys);
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// The axis name is ignored and the horizontal keys are always read, where Unity reads
        /// whichever input axis is named.
        /// </summary>
        public static float GetAxisRaw(string axis) =>
            (held.Contains(KeyCode.D) || held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.A) || held.Contains(KeyCode.LeftArrow) ? 1 : 0);
    }

    // Kept in a file beside the program, so that progress survives between runs.
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, int> read() =>
            File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();

        public static int GetInt(string key) => read().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            var prefs = read();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll() => File.Delete(path);
    }

    public static class Application
    {
        // Recorded, so that the host can stop.
        public static bool hasQuit;

        public static void Quit() => hasQuit = true;
    }

    public static class Debug
    {
        // There is no renderer: nothing is drawn.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Random
    {
        static readonly System.Random random = new();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
