// Stand-in for the engine (UnityEngine): time, input, PlayerPrefs, levels, log, screen, device,
// resources, the Java side, and the plain components (camera, audio, particles, renderer) that
// keep state only: nothing renders or sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>The frame step x timeScale; fixedDeltaTime inside FixedUpdate.</summary>
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>0 stops game time, 0.5 halves it.</summary>
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    /// <summary>Set by the host (Host.Touch, Host.Pad, Host.Button, ...).</summary>
    public static class Input
    {
        internal static string[] joysticks = new string[0];
        internal static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector2? touch;
        internal static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        internal static void Reset()
        {
            joysticks = new string[0];
            buttons.Clear();
            axes.Clear();
            touch = null;
            released.Clear();
            up.Clear();
        }

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(released);
            released.Clear();
        }

        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

        public static bool GetButton(string buttonName)
        {
            bool down;
            return buttons.TryGetValue(buttonName, out down) && down;
        }

        /// <summary>0 unless the host set it.</summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static int touchCount { get { return touch.HasValue ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index >= touchCount)
                throw new ArgumentException("Index out of bounds.");
            return new Touch { position = touch.Value };
        }

        /// <summary>True in the frame after the host let the key go.</summary>
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
    }

    /// <summary>
    /// Kept in a plain text file so values survive a restart: the file named by the environment
    /// variable PLAYERPREFS_FILE, else playerprefs.txt in the user's config folder.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string path;

        static PlayerPrefs() { Load(null); }

        internal static void Load(string file)
        {
            path = file ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity-standin", "playerprefs.txt");
            values.Clear();
            if (!File.Exists(path))
                return;
            foreach (string[] parts in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 3)) {
                values[Uri.UnescapeDataString(parts[0])] = parts[1] == "int" ? (object)int.Parse(parts[2]) : Uri.UnescapeDataString(parts[2]);
            }
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value) { values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, values.Select(p => Uri.EscapeDataString(p.Key) + "\t"
                + (p.Value is int ? "int\t" + p.Value : "string\t" + Uri.EscapeDataString((string)p.Value))));
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>At the end of the frame, the level the host registered under that name.</summary>
        public static void LoadLevel(string name)
        {
            Host.pendingLevel = name;
            Host.pendingOp = null;
        }

        /// <summary>The same; the operation is done once the level is loaded.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            Host.pendingLevel = levelName;
            return Host.pendingOp = new AsyncOperation();
        }

        public static void OpenURL(string url)
        {
            Host.openedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Host.log.Add(text);
            Console.WriteLine(text);
        }

        public static void LogError(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Host.errors.Add(text);
            Console.Error.WriteLine(text);
        }

        /// <summary>
        /// Draws nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    /// <summary>The machine's own values unless the host sets them.</summary>
    public static class SystemInfo
    {
        public static string deviceModel { get; internal set; }
        /// <summary>In megabytes.</summary>
        public static int systemMemorySize { get; internal set; }

        static SystemInfo() { Reset(); }

        internal static void Reset()
        {
            deviceModel = Environment.MachineName;
            // This is the memory the .NET runtime reports as available to the process, in MB. A
            // memory limit on the process can make it smaller than the device RAM that Unity
            // reports.
            systemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        }
    }

    /// <summary>Files of the main code's Resources folder, copied beside the program.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only a .png or a .txt file beside the program is found. A .png gives an empty
            // Texture2D with no pixels, and anything else gives null. Unity instead loads any
            // asset type from a Resources folder.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".png"))
                return new Texture2D { name = Path.GetFileName(path) };
            if (File.Exists(file + ".txt"))
                return new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) };
            return null;
        }
    }

    /// <summary>Stands in for the device's Java side: each call is recorded for the host and logged.</summary>
    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            string call = className + "." + methodName + "(" + string.Join(", ", args) + ")";
            Host.javaCalls.Add(call);
            Debug.Log("AndroidJavaClass " + call);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

        /// <summary>Perspective, from the camera's position through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * tan * Screen.width / Screen.height,
                (position.y / Screen.height * 2f - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, unlike Unity, where it turns false once a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        /// <summary>How many particles Emit was asked for.</summary>
        public int particleCount;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        /// <summary>
        /// particleCount only adds up Emit calls and never falls. In Unity it counts the live
        /// particles, which die as their lifetime runs out.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }
}
