// Stand-in for the Unity engine: Time, Application (its folder lasts from one start to the next) and PlayerPrefs (kept in that folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static double time_, unscaledTime_, realtime_, fixedTime_;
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
            deltaTime_ = Math.Min(dt * timeScale, 1f / 3f); // the engine caps a long frame's time
            smoothDeltaTime_ = frameCount == 1 ? deltaTime_ : smoothDeltaTime_ + (deltaTime_ - smoothDeltaTime_) * 0.2f;
            time_ += deltaTime_;
            unscaledTime_ += dt;
            realtime_ += dt;
        }

        // A fixed step is due while the fixed steps run so far lag the game's time.
        internal static bool FixedStepDue() => fixedTime_ + fixedDeltaTime <= time_ + 1e-6;
        internal static void FixedStepDone() => fixedTime_ += fixedDeltaTime;

        internal static void Reset()
        {
            time_ = unscaledTime_ = realtime_ = fixedTime_ = 0;
            deltaTime_ = unscaledDeltaTime_ = smoothDeltaTime_ = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        // The app's folder, named by company and product as the engine names it: the company of the project's
        // package name (com.cyvetro.slugthree) and the product name its analytics report.
        static string AppFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "cyvetro", "Slugterra: Guardian Force");
        static string persistent = AppFolder;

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

        // Lasts from one start to the next; the host may point it at a folder of its own (tests do), or back at the app's (null).
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set => persistent = value ?? AppFolder;
        }

        public static bool isLoadingLevel => SceneManagement.SceneManager.IsLoading;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static int levelCount => SceneManagement.SceneManager.sceneCountInBuildSettings;
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static void CaptureScreenshot(string filename) { }

        // The app quits: PlayerPrefs are written to its folder, and the next start reads them back.
        internal static void Reset()
        {
            isPlaying = false;
            targetFrameRate = -1;
            PlayerPrefs.Quit();
        }
    }

    // Read from the app's folder at their first use in a start; written there by Save and when the app quits.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> loaded;

        static PlayerPrefs() { AppDomain.CurrentDomain.ProcessExit += (s, e) => Quit(); }

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        static Dictionary<string, int> values
        {
            get
            {
                if (loaded != null) return loaded;
                loaded = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                    foreach (var pref in XElement.Load(FilePath).Elements("pref")) loaded[(string)pref.Attribute("name")] = (int)pref;
                return loaded;
            }
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;

        public static void Save()
        {
            new XElement("prefs", values.Select(p => new XElement("pref", new XAttribute("name", p.Key), p.Value))).Save(FilePath);
        }

        internal static void Quit()
        {
            if (loaded != null) Save();
            loaded = null;
        }
    }
}
