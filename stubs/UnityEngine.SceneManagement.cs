// Stand-in for UnityEngine.SceneManagement: scenes are the builders registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName ?? "";
        public int buildIndex => EngineHost.SceneIndex(sceneName);
        public bool isLoaded => sceneName != null && (sceneName == EngineHost.ActiveScene || sceneName == "DontDestroyOnLoad");
        public bool IsValid() => sceneName != null;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => System.Linq.Enumerable.Count(EngineHost.Scenes);
        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveScene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.RequestLoad(sceneName, mode == LoadSceneMode.Additive);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(EngineHost.SceneName(sceneBuildIndex) ?? "#" + sceneBuildIndex);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(EngineHost.SceneName(sceneBuildIndex) ?? "#" + sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { scene = sceneName, additive = mode == LoadSceneMode.Additive };
            EngineHost.asyncLoads.Add(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(EngineHost.SceneName(sceneBuildIndex) ?? "#" + sceneBuildIndex);
    }
}
