// Stand-in for the Unity engine's platform services: Debug (to stderr), Application, Screen,
// SystemInfo, QualitySettings, PlayerPrefs (a JSON file in GAME_DATA_DIR), Input, GUIUtility
// (clipboard), TouchScreenKeyboard, Caching, and the Android Java bridge (inert here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; Unity reports whether the player is a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[warning] " : type == LogType.Exception ? "[exception] " : "[error] ";
            Console.Error.WriteLine(prefix + text);
            // Unity's log callback also gets a stack trace for ordinary messages when stack traces
            // are enabled; here only an exception passes its own StackTrace, and every other type
            // passes an empty string.
            Application.RaiseLog(text, type == LogType.Exception ? (message as Exception)?.StackTrace ?? "" : "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored in every overload here; Unity uses it to select that
        /// object from the console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>The stand-in reports Android, the platform the game's default paths are for.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        /// <summary>
        /// Fixed strings here; Unity takes these from the build's player settings.
        /// </summary>
        public static string version { get { return "1.0.0"; } }
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static string identifier { get { return "com.portal.game"; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Portal"; } }
        /// <summary>
        /// Always Vietnamese here, whatever the machine's language; Unity reports the device's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Vietnamese; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Settable and never updated here; in Unity it is read-only and tracks the device's actual
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>GAME_DATA_DIR, or &lt;output&gt;/data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(AppContext.BaseDirectory, "data");
                Directory.CreateDirectory(dir);
                return dir.Replace('\\', '/').TrimEnd('/');
            }
        }

        /// <summary>
        /// Same folder as persistentDataPath here; Unity gives a separate cache folder.
        /// </summary>
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static void OpenURL(string url)
        {
            // No browser opens: the URL is only kept on EngineLoop and written to stderr.
            EngineLoop.LastOpenedUrl = url;
            Console.Error.WriteLine("[open url] " + url);
        }

        public static void Quit() { EngineLoop.Quit(); }
        /// <summary>
        /// The exit code is ignored.
        /// </summary>
        public static void Quit(int exitCode) { EngineLoop.Quit(); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void RaiseQuitting() { quitting?.Invoke(); }

        internal static void ResetState()
        {
            runInBackground = false;
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            QualitySettings.SetQualityLevel(2);
        }
    }

    public enum SystemLanguage { English = 10, Vietnamese = 39, Unknown = 42 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        /// <summary>
        /// The size starts at 1280 by 720 and changes only through SetResolution; Unity reports the
        /// real display, and currentResolution here always claims 60 Hz.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
        public static string graphicsDeviceName { get { return "Stand-in"; } }
        public static bool supportsVibration { get { return false; } }

        /// <summary>Stable per machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string seed = Environment.MachineName + "/" + Environment.UserName;
                byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
    }

    /// <summary>Kept in &lt;GAME_DATA_DIR&gt;/playerprefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (s_Values != null && s_File == file) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            JsonElement t = p.Value.GetProperty("t"), v = p.Value.GetProperty("v");
                            switch (t.GetString())
                            {
                                case "i": s_Values[p.Name] = v.GetInt32(); break;
                                case "f": s_Values[p.Name] = v.GetSingle(); break;
                                default: s_Values[p.Name] = v.GetString(); break;
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int i) { w.WriteString("t", "i"); w.WriteNumber("v", i); }
                        else if (kv.Value is float f) { w.WriteString("t", "f"); w.WriteNumber("v", f); }
                        else { w.WriteString("t", "s"); w.WriteString("v", (string)kv.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(s_File, ms.ToArray());
            }
        }

        internal static void ResetState()
        {
            s_Values = null;
            s_File = null;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B = 98, C = 99, D = 100, S = 115, V = 118, W = 119, X = 120, Z = 122,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftControl = 306, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>No input device here: the Player drives the game by calling handlers.</summary>
    public static class Input
    {
        /// <summary>
        /// Settable here; read-only in Unity, where it follows the real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool touchSupported { get { return true; } }
        public static string inputString { get { return ""; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds."); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Held in memory only; the system clipboard is never read or written.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, Social = 9, Search = 10 }

    public class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

        public static bool isSupported { get { return true; } }
        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }

        public string text { get; set; }
        public bool active { get; set; }
        public Status status { get; set; } = Status.Visible;
        public bool wasCanceled { get { return status == Status.Canceled; } }
        public bool done { get { return status == Status.Done; } }

        TouchScreenKeyboard(string text) { this.text = text; active = true; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            // No keyboard appears: text and status stay as given until something sets them, and
            // visible is always false.
            return new TouchScreenKeyboard(text);
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Nothing is cleared; true is returned regardless.
        /// </summary>
        public static bool ClearCache() { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
    }

    /// <summary>The Java bridge does nothing here: calls are written to stderr and return
    /// stand-in objects (strings return the field name).</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_Name;

        public AndroidJavaObject(string className, params object[] args) { m_Name = className; }

        T Result<T>(string member)
        {
            if (typeof(T) == typeof(string)) return (T)(object)member;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(m_Name + "." + member);
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Console.Error.WriteLine("[android] " + m_Name + "." + methodName + "()"); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Console.Error.WriteLine("[android] " + m_Name + "." + methodName + "()"); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(methodName); }
        public T Get<T>(string fieldName) { return Result<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName); }
        public void Set<T>(string fieldName, T val) { }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
