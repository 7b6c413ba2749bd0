// Stand-in for the Unity engine API (Time, Application, scenes, PlayerPrefs, Debug, Resources, Screen,
// QualitySettings), written for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - _levelStart; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        private static float _levelStart;

        internal static void Reset() {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = _levelStart = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f;
        }
        internal static void Advance(float dt) {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // This advances only by the dt the host passes for each simulated frame, unlike Unity,
            // where it is wall-clock time since startup.
            realtimeSinceStartup += dt;
        }
        internal static void LevelLoaded() { _levelStart = time; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application {
        public static string persistentDataPath { get; private set; }
        public static string streamingAssetsPath { get; private set; }
        public static string dataPath { get; private set; }
        /// <summary>Set by the host to run a platform's path (the stand-in starts as the Linux player).</summary>
        public static RuntimePlatform platform { get; set; }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; }
        /// <summary>Records of what the game asked: URLs opened, quits and screenshots.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static int QuitCount { get; private set; }

        internal static void Reset(string path) {
            persistentDataPath = path;
            dataPath = Path.Combine(path, "Data");
            streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
            Directory.CreateDirectory(streamingAssetsPath);
            platform = RuntimePlatform.LinuxPlayer;
            targetFrameRate = -1;
            loadedLevelName = "";
            OpenedUrls.Clear();
            QuitCount = 0;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            QualitySettings.vSyncCount = 0;
        }

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
        /// <summary>
        /// The URL is only recorded and logged; nothing is opened, unlike Unity, which hands it to
        /// the system browser.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Only a counter goes up and the game keeps running, unlike Unity, where a player build
        /// exits.
        /// </summary>
        public static void Quit() { QuitCount++; Debug.Log("Application.Quit"); }
        public static void CaptureScreenshot(string filename) {
            // The file holds a newly made texture of screen size, not the rendered frame that
            // Unity would capture.
            var tex = new Texture2D(Screen.width, Screen.height);
            var path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, tex.EncodeToPNG());
        }
    }

    public class AsyncOperation : YieldInstruction {
        internal readonly string Scene;
        internal bool Loaded;
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        private readonly bool _sync;
        internal AsyncOperation(string scene, bool sync) { Scene = scene; _sync = sync; }
        internal AsyncOperation() { isDone = true; progress = 1f; }

        // One step per end of frame: progress rises to 0.9, then waits for activation.
        internal void Tick() {
            progress = Math.Min(0.9f, progress + 0.45f);
            if (_sync || progress >= 0.9f && allowSceneActivation) {
                Engine.PendingLoad = null;
                Engine.DoLoad(Scene);
                progress = 1f;
                isDone = true;
            }
        }
    }

    public static class PlayerPrefs {
        private static Dictionary<string, JsonElement> _values = new Dictionary<string, JsonElement>();
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load() {
            _values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(_values)); }
        /// <summary>
        /// Every set writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        private static void Set(string key, object value) { _values[key] = JsonSerializer.SerializeToElement(value); Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) {
            return _values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f) {
            return _values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "") {
            return _values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static void DeleteAll() { _values.Clear(); Save(); }
    }

    public static class Debug {
        public static void Log(object message) { Engine.Write("Log: " + message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Engine.Write("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Write("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Engine.Write("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
        public static void Assert(bool condition) { }
    }

    public static class Resources {
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        /// <summary>
        /// Always null here, unlike Unity, which loads the asset found at the path under a
        /// Resources folder.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return null; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Screen {
        /// <summary>The host sets the screen size (default 1024 x 768).</summary>
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static float dpi { get; set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class QualitySettings {
        public static int vSyncCount { get; set; }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager {
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) {
            // The mode argument is not used, so Additive acts as Single here, whereas Unity's
            // Additive keeps the scenes already loaded.
            Engine.PendingLoad = new AsyncOperation(name, true);
        }
        public static AsyncOperation LoadSceneAsync(string name) {
            var op = new AsyncOperation(name, false);
            Engine.PendingLoad = op;
            return op;
        }
    }
}
