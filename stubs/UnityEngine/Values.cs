// Stand-in for the Unity engine's value types, sprites, UI and scenes: what the scripts and the start use.
using System;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float k) => new(a.x * k, a.y * k);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new(a.x * k, a.y * k, a.z * k);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);

        public static Vector3 up => new(0, 1, 0);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color red => new(1, 0, 0, 1);
        public static Color white => new(1, 1, 1, 1);
        public static Color black => new(0, 0, 0, 1);
    }

    // A blank placeholder: it has a name and no picture.
    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        // The build's scenes in order, each a name and the code that lays it out; set by the host.
        public static (string name, Action layout)[] scenes = { };
        static Scene active;
        static int? pending;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int buildIndex) => pending = buildIndex;

        public static void LoadScene(string name) => pending = Array.FindIndex(scenes, s => s.name == name);

        // At the end of a step: every object of the scene goes, and the new scene is laid out.
        internal static void load()
        {
            if (pending is not int index)
                return;
            pending = null;
            foreach (var g in GameObject.all)
                g.destroyed = true;
            GameObject.all.Clear();
            active = new Scene { name = scenes[index].name, buildIndex = index };
            scenes[index].layout();
        }
    }
}
