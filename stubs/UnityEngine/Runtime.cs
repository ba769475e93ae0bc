// Stand-in for the Unity engine: Time, Application, PlayerPrefs, Input, Screen, Cursor, Debug, Gizmos, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; }
        public static float timeScale { get; set; }
        public static int frameCount { get; internal set; }

        static Time()
        {
            Reset();
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }

        /// <summary>
        /// Always true in this stub; Unity gives false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// Always false in this stub; Unity gives true on Android and iOS.
        /// </summary>
        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Data"); }
        }

        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name);
        }

        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        /// <summary>
        /// Empty in this stub, so the values live only in memory for the life of the process;
        /// Unity's Save writes them to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches
        {
            get { return touchList.ToArray(); }
        }

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        public static bool GetButton(string buttonName)
        {
            return buttons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return buttonsUp.Contains(buttonName);
        }

        public static float GetAxisRaw(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// Gives the raw value with no smoothing; Unity's GetAxis smooths keyboard and joystick
        /// input according to the axis settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

        /// <summary>The names of the joypads: one empty name for each, as Unity gives when none is plugged in the slot.</summary>
        public static string[] GetJoystickNames()
        {
            return joystickNames.ToArray();
        }

        internal static List<string> joystickNames = new List<string>();

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
        }

        internal static void Reset()
        {
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            EndFrame();
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
            joystickNames.Clear();
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions { get; set; }

        /// <summary>
        /// The refresh rate is always 60 here; Unity reports the display's own rate.
        /// </summary>
        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        /// <summary>
        /// Takes effect at once in this stub; Unity applies the new size when the current frame
        /// ends, so width and height change only then.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        static Screen()
        {
            Reset();
        }

        internal static void Reset()
        {
            resolutions = new[] { new Resolution { width = 800, height = 600, refreshRate = 60 },
                new Resolution { width = 1280, height = 720, refreshRate = 60 },
                new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
            SetResolution(1280, 720, false);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; }

        static Cursor()
        {
            visible = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Empty here; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }

        /// <summary>
        /// Empty here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Reads the game's data from the Resources folder that the build copies beside the assembly.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            // Every found file becomes a TextAsset, so asking for any other type gives null here,
            // where Unity loads textures, prefabs and other assets of that type.
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
        }
    }
}
