// A plain stand-in for the Unity engine, which cannot be had here: only the members that the
// scripts in src/ call, and what stubs/Player.cs needs to build a scene and run frames. It draws
// nothing; the player prints what the scene shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        /// <summary>Every object of the scene, in the order it was built.</summary>
        public static List<GameObject> all = new List<GameObject>();

        private List<Component> components = new List<Component>();
        public bool activeSelf = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Finds an active object by name, as Unity does; null where there is none.</summary>
        public static GameObject Find(string name) => all.Find(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component { }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>
        /// Reads src/Resources as copied beside the program: a PNG gives a Sprite named after its
        /// file, any other file a TextAsset with its text; null where there is no such file.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            return file.EndsWith(".png") ? new Sprite { name = path } : new TextAsset { name = path, text = File.ReadAllText(file) };
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Debug
    {
        /// <summary>Writes to standard error, the player's log, apart from the printed screen.</summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>The upper bound is excluded, as in Unity.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color red => new Color(1, 0, 0, 1);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>The mouse and touches of the current frame, set by the player.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static bool mouseDown, mouseUp;

        public static int touchCount => touches.Length;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    public static class Screen
    {
        public static int width, height;
    }

    public static class Time
    {
        public static float deltaTime;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = new Color(1, 1, 1, 1);
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image => GetComponent<Image>();
    }
}
