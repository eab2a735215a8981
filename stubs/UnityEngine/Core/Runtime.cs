// Stand-in for the Unity engine: Time, Application and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static double time_, unscaledTime_, realtime_;
        static float deltaTime_, unscaledDeltaTime_, smoothDeltaTime_;
        internal static bool inFixedStep;

        public static float time => (float)time_;
        public static double timeAsDouble => time_;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : deltaTime_;
        public static float unscaledTime => (float)unscaledTime_;
        public static float unscaledDeltaTime => unscaledDeltaTime_;
        public static float smoothDeltaTime => smoothDeltaTime_;
        public static float realtimeSinceStartup => (float)realtime_;
        public static double realtimeSinceStartupAsDouble => realtime_;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime_ = dt;
            deltaTime_ = dt * timeScale;
            smoothDeltaTime_ = frameCount == 1 ? deltaTime_ : smoothDeltaTime_ + (deltaTime_ - smoothDeltaTime_) * 0.2f;
            time_ += deltaTime_;
            unscaledTime_ += dt;
            realtime_ += dt;
        }

        internal static void Reset()
        {
            time_ = unscaledTime_ = realtime_ = 0;
            deltaTime_ = unscaledDeltaTime_ = smoothDeltaTime_ = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        static string persistent;

        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(object message, LogType type, string stackTrace = "") => logMessageReceived?.Invoke(message?.ToString(), stackTrace, type);

        public static bool isPlaying { get; internal set; }
        public static bool isEditor => false;
        public static bool isWebPlayer => false;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string absoluteURL => "";
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    persistent = Path.Combine(Path.GetTempPath(), "UnityStandIn", Environment.ProcessId.ToString(CultureInfo.InvariantCulture));
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => Reset();
                }
                Directory.CreateDirectory(persistent);
                return persistent;
            }
        }

        public static bool isLoadingLevel => SceneManagement.SceneManager.IsLoading;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static int levelCount => SceneManagement.SceneManager.sceneCountInBuildSettings;
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static void CaptureScreenshot(string filename) { }

        internal static void Reset()
        {
            isPlaying = false;
            targetFrameRate = -1;
            if (persistent != null && Directory.Exists(persistent)) Directory.Delete(persistent, true);
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
        public static void Save() { }
    }
}
