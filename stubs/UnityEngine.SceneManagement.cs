// Stand-in for UnityEngine.SceneManagement: scenes are the builders registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.RequestLoad(sceneName, mode == LoadSceneMode.Additive);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(EngineHost.SceneName(sceneBuildIndex) ?? "#" + sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { scene = sceneName, additive = mode == LoadSceneMode.Additive };
            // The load is only queued here, and EngineHost.Frame activates the oldest one at a
            // frame's end; Unity loads in the background.
            EngineHost.asyncLoads.Add(op);
            return op;
        }
    }
}
