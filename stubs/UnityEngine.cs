// Plain stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): an in-memory scene that the host in example/ drives frame by frame; sounds, scene loads and Android calls print a line each.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2 { public float x, y; }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public class Object
    {
        public string name;
        internal bool gone;
        // As in Unity, a destroyed object compares equal to null.
        static Object Alive(Object o) => o is null || o.gone ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Alive(a), Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => GameObject.roots.SelectMany(g => g.Tree()).Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.Prepend<Object>(g)).Where(type.IsInstanceOfType).ToArray();
        /// <summary>
        /// Only a GameObject can be copied here, and the copy keeps the original name, while Unity
        /// adds "(Clone)" to it.
        /// </summary>
        public static Object Instantiate(Object original) => ((GameObject)original).Clone(null);
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        /// <summary>
        /// Destruction happens at once here, while Unity waits for the end of the frame; a
        /// Component argument fails the cast here, where Unity would remove just that component.
        /// </summary>
        public static void Destroy(Object target)
        {
            GameObject g = (GameObject)target;
            g.transform.parent = null;
            GameObject.roots.Remove(g);
            foreach (GameObject d in g.Tree())
                foreach (Object o in d.components.Prepend<Object>(d).Append(d.transform)) o.gone = true;
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            roots.Add(this);
        }

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        /// <summary>
        /// Only Awake is run here; Unity also calls OnEnable or OnDisable, and Start before the
        /// first Update.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            foreach (GameObject g in Tree().ToList())
                foreach (Component c in g.components.ToList()) Wake(c);
        }

        // Awake runs once, as soon as the object is active in the hierarchy.
        static void Wake(Component c)
        {
            if (c.awake || !c.gameObject.activeInHierarchy) return;
            c.awake = true;
            Call(c, "Awake", null);
        }

        static void Call(Component c, string method, object value)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type, true));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        Component Attach(Component c)
        {
            c.gameObject = this;
            c.awake = false;
            components.Add(c);
            Wake(c);
            return c;
        }

        /// <summary>
        /// A message that no component handles does nothing here, while Unity logs an error by
        /// default.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToList()) Call(c, methodName, value);
        }

        // Active objects only; a name holding '/' is a path from a root object.
        public static GameObject Find(string name)
        {
            GameObject[] all = FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().ToArray();
            if (!name.Contains('/')) return all.FirstOrDefault(g => g.name == name);
            string[] path = name.Split('/', 2);
            GameObject found = all.FirstOrDefault(g => g.transform.parent is null && g.name == path[0])?.transform.Find(path[1])?.gameObject;
            return found != null && found.activeInHierarchy ? found : null;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name) { active = active };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components) copy.Attach(c.Copy());
            foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awake;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component { }

    public class Camera : Component
    {
        public static Camera main => FindObjectOfType(typeof(Camera)) as Camera;
    }

    public class Transform : Component
    {
        Transform up;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one;

        public Transform parent
        {
            get { return up; }
            // The local position is kept here, while Unity's parent setter keeps the world
            // position.
            set
            {
                if (up is null) GameObject.roots.Remove(gameObject); else up.children.Remove(this);
                up = value;
                if (up is null) GameObject.roots.Add(gameObject); else up.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path) => path.Split('/').Aggregate(this, (t, part) => t?.children.FirstOrDefault(c => c.gameObject.name == part));
    }

    public class AudioClip : Object { }

    public class Sprite : Object { public int width, height; }

    public class AudioSource : Component
    {
        public bool loop, mute, isPlaying;
        public AudioClip clip;
        public void Play() { isPlaying = true; Say("play"); }
        public void Stop() { isPlaying = false; Say("stop"); }
        public void Pause() { isPlaying = false; Say("pause"); }
        void Say(string what) => Console.WriteLine($"[sound] {what} {clip?.name}{(mute ? " (muted)" : "")}");
    }

    public static class Resources
    {
        /// <summary>
        /// The type is ignored here, while Unity returns only an asset of that type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) => Load(path);

        // The file under Resources/ whose path, less its extension, is the given path; null where there is none.
        public static Object Load(string path)
        {
            string name = Path.GetFileName(path), dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            if (file.EndsWith(".wav")) return new AudioClip { name = name };
            if (!file.EndsWith(".png")) return Prefab(file, name);
            byte[] png = File.ReadAllBytes(file);
            return new Sprite { name = name, width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)) };
        }

        // A layout line is an object's path from the root, then the names of its components.
        static GameObject Prefab(string file, string name)
        {
            GameObject root = new GameObject(name);
            foreach (string[] words in File.ReadAllLines(file).Select(l => l.Split(' ')))
            {
                Transform t = root.transform;
                foreach (string part in words[0].Split('/').Skip(1))
                    t = t.Find(part) ?? new GameObject(part) { transform = { parent = t } }.transform;
                foreach (string type in words.Skip(1)) t.gameObject.AddComponent(Type.GetType(type));
            }
            GameObject.roots.Remove(root);
            return root;
        }

        /// <summary>
        /// Does nothing here, while Unity frees the assets that nothing references.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory here and are gone when the process ends, while Unity keeps
        /// them between runs.
        /// </summary>
        static Dictionary<string, string> values = new Dictionary<string, string>();
        public static string GetString(string key) => values.GetValueOrDefault(key, "");
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        // The keys that the host presses for the current frame.
        public static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public static class Time { public static float timeScale = 1, deltaTime; }

    public static class Screen { public static int sleepTimeout; }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public enum SystemLanguage { English, Korean }

    public static class Application
    {
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English;
    }

    // No Android device is here: the activity prints each call made to it.
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args) => Console.WriteLine($"[android] {methodName}({string.Join(", ", args)})");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        /// <summary>
        /// Returns a new default T here, not the Java static field that Unity reads.
        /// </summary>
        public T GetStatic<T>(string fieldName) where T : new() => new T();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Title, Chapter and the other scenes are engine scenes: loading one ends every object not kept by DontDestroyOnLoad.
        public static void LoadScene(string sceneName)
        {
            // Roots are destroyed at once here, while Unity completes the load in the next frame.
            foreach (GameObject g in GameObject.roots.Where(g => !g.kept).ToList()) Object.Destroy(g);
            Console.WriteLine("[scene] " + sceneName);
        }
    }
}
