// Stand-in for UnityEngine (the Unity engine): Time, Debug, Application, PlayerPrefs, Screen, SystemInfo, Resources, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Plain deltaTime here, with no smoothing over frames as in Unity.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int captureFramerate { get; set; }
        static float scale = 1f;
        public static float timeScale { get => scale; set => scale = Mathf.Clamp(value, 0f, 100f); }
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = fixedTime = realtimeSinceStartup = levelLoadTime = 0; frameCount = 0;
            scale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; captureFramerate = 0;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        public static bool isDebugBuild => true;
        static void Write(string line)
        {
            lock (Engine.Log) Engine.Log.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, MetroPlayerX86 = 18, WSAPlayerX86 = 18, WP8Player = 21 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown = 42 }

    public static partial class Application
    {
        static string dataPathValue, persistentPathValue;
        public static string dataPath
        {
            get => dataPathValue ??= AppContext.BaseDirectory.TrimEnd('/', '\\');
            set => dataPathValue = value;
        }
        public static string persistentDataPath
        {
            get
            {
                persistentPathValue ??= Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH") is string env && env.Length > 0 ? env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-standin", "persistent");
                Directory.CreateDirectory(persistentPathValue);
                return persistentPathValue;
            }
            set => persistentPathValue = value;
        }
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath => platform == RuntimePlatform.Android ? "jar:file://" + dataPath + "!/assets" : dataPath;
        /// <summary>
        /// Settable here with Android as the default, whereas Unity reports the platform that is
        /// actually running and is read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get; set; }
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.WP8Player;
        public static bool isLoadingLevel => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier { get; set; } = "com.example.game";
        public static string unityVersion => "4.6.0f3";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName => Engine.LoadedScene;
        public static int loadedLevel => Engine.LoadedScene == null ? -1 : Engine.Scenes.Keys.ToList().IndexOf(Engine.LoadedScene);
        public static int levelCount => Engine.Scenes.Count;
        /// <summary>
        /// Only writes a log line here; no URL is opened.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit(); }
        public static void LoadLevel(string name) => Engine.RequestLoad(name);
        public static void LoadLevel(int index) => Engine.RequestLoad(index >= 0 && index < Engine.Scenes.Count ? Engine.Scenes.Keys.ElementAt(index) : null);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestLoadAsync(name);
        public static AsyncOperation LoadLevelAsync(int index) => Engine.RequestLoadAsync(index >= 0 && index < Engine.Scenes.Count ? Engine.Scenes.Keys.ElementAt(index) : null);
        internal static void Reset()
        {
            platform = RuntimePlatform.Android; isEditor = false; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1; runInBackground = false; systemLanguage = SystemLanguage.English;
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>(); loadedFrom = path;
                if (File.Exists(path))
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(path));
                        foreach (var p in doc.RootElement.EnumerateObject())
                        {
                            if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
                            else if (p.Value.ValueKind == JsonValueKind.Number)
                            {
                                var raw = p.Value.GetRawText();
                                if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) values[p.Name] = (float)p.Value.GetDouble(); else values[p.Name] = p.Value.GetInt32();
                            }
                        }
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        static void Write()
        {
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in values)
                {
                    if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                    else if (kv.Value is float f && !float.IsNaN(f) && !float.IsInfinity(f))
                    {
                        var s = f.ToString("R", CultureInfo.InvariantCulture);
                        // A whole float such as 3f is written as 3.0, so the loader, which treats
                        // a number with no '.', 'e' or 'E' as an int, reads it back as a float and
                        // GetFloat still finds it.
                        if (s.IndexOfAny(new[] { '.', 'E' }) < 0) s += ".0";
                        w.WritePropertyName(kv.Key); w.WriteRawValue(s);
                    }
                    else w.WriteString(kv.Key, kv.Value?.ToString() ?? "");
                }
                w.WriteEndObject();
            }
            // Every change rewrites the whole file at once, whereas Unity keeps prefs in platform
            // storage and writes them on Save or quit.
            File.WriteAllBytes(FilePath, ms.ToArray());
        }
        static void Set(string key, object v) { Values[key] = v; Write(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
        public static void DeleteAll() { Values.Clear(); Write(); }
        public static void Save() { _ = Values; Write(); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public partial struct Resolution { public int width, height, refreshRate; }

    public static partial class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool showCursor { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset()
        {
            width = 1280; height = 720; dpi = 160f; fullScreen = true; orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting;
            autorotateToPortrait = autorotateToPortraitUpsideDown = false; autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static partial class SystemInfo
    {
        static string id;
        /// <summary>
        /// Derived from a SHA-1 hash of the machine and user names, so it stays the same across
        /// runs on one account, unlike the per-device id Unity reports.
        /// </summary>
        public static string deviceUniqueIdentifier => id ??= Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes("device:" + Environment.MachineName + ":" + Environment.UserName))).ToLowerInvariant();
        /// <summary>
        /// Device, OS, memory and GPU values in this class are fixed strings and numbers, not read
        /// from the hardware as in Unity; only processorCount is real.
        /// </summary>
        public static string deviceModel => "Stand-in Device";
        public static string deviceName => "Stand-in";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 4.4.2 / API-19";
        public static int systemMemorySize => 2048;
        public static int graphicsMemorySize => 512;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static int processorCount => Environment.ProcessorCount;
        public static bool supportsAccelerometer => true;
        public static bool supportsVibration => true;
    }

    public static partial class Resources
    {
        public static Object Load(string path)
        {
            if (path == null) return null;
            if (Engine.resourceCache.TryGetValue(path, out var o) && o) return o;
            if (!Engine.Resources.TryGetValue(path, out var build)) return null;
            o = Engine.Asset(build);
            Engine.resourceCache[path] = o;
            return o;
        }
        public static Object Load(string path, Type type) { var o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            var keys = Engine.Resources.Keys.Where(k => path == "" || k == path || k.StartsWith(path.TrimEnd('/') + "/")).OrderBy(k => k, StringComparer.Ordinal).ToList();
            return keys.Select(Load).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        /// <summary>
        /// Completes at once and frees nothing here.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
        /// <summary>
        /// Does nothing here, whereas Unity unloads the asset.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public partial class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public partial class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)] public partial class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public partial class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public partial class MultilineAttribute : Attribute { public MultilineAttribute(int lines = 3) { } }
    [AttributeUsage(AttributeTargets.Field)] public partial class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)] public partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
        public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public partial class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public partial class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public partial class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Method)] public partial class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine
{
    public partial class UnityException : System.Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, System.Exception inner) : base(message, inner) { }
    }
}
