// Stand-in for the Unity engine: scenes by name (no scene content); loading one destroys what DontDestroyOnLoad did not keep.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public int buildIndex => data == null ? -1 : SceneManager.BuildIndex(data.name);
    }

    public static class SceneManager
    {
        static readonly List<string> buildScenes = new List<string>();
        static readonly List<(AsyncOperation op, int frame, string name, LoadSceneMode mode)> asyncLoads = new List<(AsyncOperation, int, string, LoadSceneMode)>();
        internal static SceneData activeScene = new SceneData("Boot");
        internal static readonly SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static int BuildIndex(string name)
        {
            if (!buildScenes.Contains(name)) buildScenes.Add(name);
            return buildScenes.IndexOf(name);
        }

        internal static bool IsLoading => asyncLoads.Count > 0 || EngineLoop.pendingLoads.Count > 0;
        public static int sceneCountInBuildSettings => buildScenes.Count;
        public static Scene GetActiveScene() => new Scene(activeScene);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(buildScenes[sceneBuildIndex], mode);

        // Inside a frame the load happens at the end of that frame, as in Unity; outside one (the host's own calls) at once.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (EngineLoop.InFrame) EngineLoop.pendingLoads.Add(() => Load(sceneName, mode));
            else Load(sceneName, mode);
        }

        // Completes on the next frame (when allowSceneActivation is true).
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            asyncLoads.Add((op, Time.frameCount, sceneName, mode));
            return op;
        }

        internal static void ProcessAsync()
        {
            while (asyncLoads.Count > 0 && asyncLoads[0].frame < Time.frameCount)
            {
                var (op, _, name, mode) = asyncLoads[0];
                op.progress = 0.9f;
                if (!op.allowSceneActivation) return;
                asyncLoads.RemoveAt(0);
                Load(name, mode);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            BuildIndex(activeScene.name);
            BuildIndex(name);
            var scene = new SceneData(name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var root in EngineLoop.objects.Where(g => g.transform.parentT == null && g.sceneData != dontDestroyScene).ToArray())
                    EngineLoop.DestroyNow(root);
                activeScene = scene;
            }
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        internal static void Reset()
        {
            buildScenes.Clear();
            asyncLoads.Clear();
            activeScene = new SceneData("Boot");
            sceneLoaded = null;
        }
    }
}
