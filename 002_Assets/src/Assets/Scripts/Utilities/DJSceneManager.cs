using UnityEngine.SceneManagement;

namespace Assets.Scripts.Utilities {
    /// <summary>
    /// The game's way of switching scenes (by name or by a SceneField, which converts to its name).
    /// </summary>
    public static class DJSceneManager {
        public static void LoadScene(string sceneName) {
            // Uses single mode, so every currently loaded scene is unloaded.
            SceneManager.LoadScene(sceneName);
        }
    }
}
