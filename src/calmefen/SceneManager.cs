/*
 * Loads scenes for calmefen's callers: passes them on to the engine's scene manager.
 */
using UnityEngine;

namespace calmefen
{
    public static class SceneManager
    {
        public static AsyncOperation loadSceneAsync(string sceneName)
        {
            return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
        }
    }
}
