// Stand-in for the Unity engine (UnityEngine): time, input, screen, camera, application, device
// information, the log and PlayerPrefs. There is no device: the host sets the input each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            deltaTime = unscaled * timeScale;
            time += deltaTime;
            realtimeSinceStartup += unscaled;
            Input.BeginFrame();
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public float pressure;
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        static Touch? nextTouch;
        static Touch[] frameTouches = new Touch[0];
        static bool held, wasHeld, down, up;
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), frameKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => (Touch[])frameTouches.Clone();
        public static int touchCount => frameTouches.Length;
        /// <summary>
        /// Fixed at false here, while Unity reports whether the device measures touch pressure.
        /// </summary>
        public static bool touchPressureSupported => false;
        /// <summary>
        /// Only button 0 follows the simulated touch, so every other button always reads as not
        /// pressed here.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => frameKeys.Contains(key);

        /// <summary>Host: one finger at a screen position for the next frame; the mouse follows it,
        /// as Unity simulates the mouse with touches.</summary>
        public static void SetTouch(Vector2 screenPosition, TouchPhase phase)
        {
            nextTouch = new Touch { fingerId = 0, position = screenPosition, phase = phase };
        }

        /// <summary>Host: a key pressed in the next frame.</summary>
        public static void PressKey(KeyCode key) => nextKeys.Add(key);

        internal static void BeginFrame()
        {
            frameKeys.Clear();
            frameKeys.UnionWith(nextKeys);
            nextKeys.Clear();
            if (nextTouch is Touch t)
            {
                frameTouches = new[] { t };
                mousePosition = t.position;
                held = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
                nextTouch = null;
            }
            else if (held)
            {
                frameTouches = new[] { new Touch { position = mousePosition, phase = TouchPhase.Stationary } };
            }
            else frameTouches = new Touch[0];
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
        }

        internal static void Reset()
        {
            nextTouch = null;
            frameTouches = new Touch[0];
            held = wasHeld = down = up = false;
            nextKeys.Clear();
            frameKeys.Clear();
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here so the host can choose a size, while in Unity width and height are
        /// read-only and report the real screen.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                // Unity returns the first enabled camera tagged MainCamera, while this stub takes
                // the first active tagged object and does not check whether its camera is enabled.
                GameObject g = GameObject.FindGameObjectWithTag("MainCamera");
                return g != null ? g.GetComponent<Camera>() : null;
            }
        }

        /// <summary>
        /// Treats the camera as orthographic and unrotated, while Unity also applies the camera's
        /// rotation and perspective projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        /// <summary>Where PlayerPrefs keeps its file; the host may point it elsewhere.</summary>
        public static string persistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("PLAYER_DATA_PATH") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-player");

        /// <summary>
        /// Prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The model is a fixed value and the identifier is the machine name, while Unity reports
        /// the device's own model and unique identifier.
        /// </summary>
        public static string deviceModel => "Desktop";
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception e) => Console.WriteLine("[Exception] " + e);
    }

    /// <summary>Values kept in a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;
        static bool dirty;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            dirty = true;
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

        public static void DeleteAll() { Values.Clear(); dirty = true; Save(); }

        public static void Save()
        {
            if (!dirty) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            dirty = false;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string name;
        public AndroidJavaObject(string className, params object[] args) { name = className; }
        public override string ToString() => name;
        /// <summary>Releases the Java reference; there is none here.</summary>
        public void Dispose() { }
        /// <summary>
        /// No Java method runs here: the call is only written to the console, and Call&lt;T&gt;
        /// returns this object or T's default value, while Unity calls into Java through JNI.
        /// </summary>
        public void Call(string methodName, params object[] args) =>
            Console.WriteLine("[Android] " + name + "." + methodName + "(" + string.Join(", ", args) + ")");
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default(T);
        }
        public T GetStatic<T>(string fieldName) =>
            typeof(T) == typeof(string) ? (T)(object)(name + "." + fieldName) : (T)(object)new AndroidJavaObject(name + "." + fieldName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
