// Stand-in for the Unity engine: only the members that the project's scripts and the player
// (example/) call. It keeps state and does no rendering, audio or input; the player does the
// engine's part of building a scene, calling Start and clicking.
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
        public string name;

        public static T FindObjectOfType<T>() where T : Object
        {
            // Searches the components of inactive GameObjects too, unlike Unity, whose
            // FindObjectOfType skips inactive objects.
            return GameObject.scene.SelectMany(go => go.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        // Every GameObject of the loaded scene; Application.LoadLevel empties it.
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public bool activeSelf = true;

        public GameObject(string name)
        {
            // Adds no component, unlike Unity, which gives every new GameObject a Transform; a
            // caller must add a RectTransform for GetComponent to find one.
            this.name = name;
            scene.Add(this);
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // Calls no Awake or OnEnable, unlike Unity's AddComponent.
            var component = (Component)Activator.CreateInstance(type);
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        // Runs the named coroutine to its end at once: every WWW it waits for is already done.
        public void StartCoroutine(string methodName)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var routine = (IEnumerator)method.Invoke(this, null);
            while (routine.MoveNext()) { }
        }
    }

    public class Transform : Component
    {
        public List<Transform> children = new List<Transform>();

        /// <summary>
        /// Only appends the child to the new parent's list and never removes it from a previous
        /// parent, unlike Unity; worldPositionStays is ignored.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) { parent.children.Add(this); }
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D;
        public Vector2 sizeDelta;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

        public override string ToString() { return $"({x:0.##}, {y:0.##})"; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public override string ToString() { return $"({x:0.##}, {y:0.##}, {z:0.##})"; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }

        public override string ToString() { return $"RGBA({r}, {g}, {b}, {a})"; }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);

        public static float Sin(float f) { return (float)Math.Sin(f); }

        public static float Cos(float f) { return (float)Math.Cos(f); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a shader for any name, unlike Unity, which returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;

        /// <summary>
        /// isPlaying stays true once set; unlike Unity, it never turns false when the clip would
        /// end.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
    }

    public static class Resources
    {
        // Finds Assets/Resources/<path>.* beside the program; null when there is none.
        public static T Load<T>(string path) where T : Object, new()
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path));
            var name = Path.GetFileName(path);
            return Directory.Exists(dir) && Directory.GetFiles(dir, name + ".*").Length > 0 ? new T { name = name } : null;
        }
    }

    // Does its request in the constructor, so error and text are known at once.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        public string url, error, text = string.Empty;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            try
            {
                var response = postData == null ? client.GetAsync(url).Result : client.PostAsync(url, new ByteArrayContent(postData)).Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return;
                }
                text = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception ex)
            {
                error = ex.GetBaseException().Message;
            }
        }

        public AudioClip GetAudioClip()
        {
            return error == null ? new AudioClip { name = Path.GetFileName(new Uri(url).AbsolutePath) } : null;
        }
    }

    public static class Application
    {
        public static string loadedLevelName;

        // Like the engine, leaves the objects of the old scene behind.
        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
            GameObject.scene.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;

        public void AddListener(UnityAction call) { listeners += call; }

        public void Invoke() { listeners?.Invoke(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite overrideSprite;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();

        public Image image { get { return GetComponent<Image>(); } }
    }
}
