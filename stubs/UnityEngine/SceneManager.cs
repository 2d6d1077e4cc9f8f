// Stands in for UnityEngine.SceneManagement.SceneManager: loading a scene destroys the old scene's objects
// (except DontDestroyOnLoad ones) and asks the host (Engine.sceneLoader) to build the new one.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneName, mode == LoadSceneMode.Additive);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new AsyncOperation(() => Engine.DoLoadScene(sceneName, mode == LoadSceneMode.Additive));
        }
    }
}
