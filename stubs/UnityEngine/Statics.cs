// Stand-in for the Unity engine: Debug, Input, Cursor, Application, PlayerPrefs, Screen, Display, attributes, TextEditor.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogError(object message) { Engine.Errors.Add(message + ""); Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Engine.Errors.Add(e.ToString()); Console.Error.WriteLine(e); }
        /// <summary>
        /// This stub draws nothing, while Unity draws the ray as a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> axisDown = new HashSet<string>(), axisUp = new HashSet<string>();
        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode k, bool isHeld)
        {
            if (isHeld && held.Add(k)) down.Add(k);
            else if (!isHeld && held.Remove(k)) up.Add(k);
        }
        public static void SetMouseButton(int button, bool isHeld) => SetKey(KeyCode.Mouse0 + button, isHeld);
        public static void SetAxis(string name, float value)
        {
            bool was = GetButton(name);
            axes[name] = value;
            if (!was && value != 0) axisDown.Add(name);
            if (was && value == 0) axisUp.Add(name);
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); axisDown.Clear(); axisUp.Clear(); }
        internal static void Reset() { EndFrame(); held.Clear(); axes.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws for an axis
        /// that is not set up; the value is also returned as set, with none of Unity's sensitivity
        /// or gravity smoothing.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static bool GetButton(string name) => GetAxis(name) != 0 || name == "Cancel" && GetKey(KeyCode.Escape);
        public static bool GetButtonDown(string name) => axisDown.Contains(name) || name == "Cancel" && GetKeyDown(KeyCode.Escape);

        static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
        {
            ["space"] = KeyCode.Space, ["return"] = KeyCode.Return, ["enter"] = KeyCode.KeypadEnter, ["escape"] = KeyCode.Escape, ["tab"] = KeyCode.Tab,
            ["backspace"] = KeyCode.Backspace, ["delete"] = KeyCode.Delete, ["left shift"] = KeyCode.LeftShift, ["right shift"] = KeyCode.RightShift,
            ["left ctrl"] = KeyCode.LeftControl, ["right ctrl"] = KeyCode.RightControl, ["left alt"] = KeyCode.LeftAlt, ["right alt"] = KeyCode.RightAlt,
            ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["caps lock"] = KeyCode.CapsLock,
        };
        static KeyCode Key(string n)
        {
            n = n.ToLowerInvariant();
            if (names.TryGetValue(n, out KeyCode k)) return k;
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("f") && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int m)) return KeyCode.Mouse0 + m;
            throw new ArgumentException("Input Key named: " + n + " is unknown");
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// This stub gives a fixed string, while Unity returns the version from the project's
        /// settings.
        /// </summary>
        public static string version => "1.0";
        public static bool isEditor => false;
        // Play mode; the editor's edit mode (false) is a test's own setting.
        public static bool isPlaying { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// This stub uses GAME_DATA_PATH if it is set, else the nearest folder named data in the
        /// current directory or one of its parents, else data under the current directory; Unity
        /// uses the game's own data folder.
        /// </summary>
        public static string dataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(p)) return Path.GetFullPath(p);
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "data"))) return Path.Combine(d.FullName, "data");
                return Path.GetFullPath("data");
            }
        }
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "persistent" : p);
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Load() => prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>() : new Dictionary<string, object>();
        static Dictionary<string, object> P { get { if (prefs == null) Load(); return prefs; } }
        /// <summary>
        /// This stub rewrites the whole file on every set, while Unity writes preferences only on
        /// PlayerPrefs.Save or on quit.
        /// </summary>
        static void Set(string key, object v) { P[key] = v; File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented)); }
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => P.TryGetValue(key, out object v) && (v is double || v is float || v is long) ? Convert.ToSingle(v) : defaultValue;
        internal static void SetInt(string key, int value) => Set(key, value);
        internal static int GetInt(string key, int defaultValue) => P.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    /// <summary>A 1920x1080 display offering three sizes; the size and mode are kept in PlayerPrefs for the next start, as the engine keeps them.</summary>
    public static class Screen
    {
        const string ModeKey = "Screenmanager Fullscreen mode", WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height";
        static FullScreenMode mode;
        static Screen() => Start();
        internal static void Start() { width = PlayerPrefs.GetInt(WidthKey, 1920); height = PlayerPrefs.GetInt(HeightKey, 1080); mode = (FullScreenMode)PlayerPrefs.GetInt(ModeKey, (int)FullScreenMode.FullScreenWindow); }
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get => mode; set { mode = value; PlayerPrefs.SetInt(ModeKey, (int)value); } }
        /// <summary>
        /// Here the size changes at once, whereas Unity applies a new resolution only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; PlayerPrefs.SetInt(WidthKey, w); PlayerPrefs.SetInt(HeightKey, h); fullScreenMode = mode; }
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 }, currentResolution };
    }
    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public void Activate() { }
    }

    public class TextEditor
    {
        internal static string clipboard = "";
        public string text = "";
        public void SelectAll() { }
        /// <summary>
        /// This stub copies the whole text to its own field, whatever is selected, while Unity
        /// copies the selection to the system clipboard.
        /// </summary>
        public void Copy() => clipboard = text;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.XR
{
    public static class XRSettings { public static bool enabled => false; }
}

namespace UnityEngine.Networking
{
    /// <summary>No network here: a request never connects.</summary>
    public class UnityWebRequest { public string url { get; set; } }
}
