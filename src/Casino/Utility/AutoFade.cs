/*
 * Loads a scene by name at once, with no fade.
 */
using UnityEngine.SceneManagement;

namespace Casino.Utility
{
    public static class AutoFade
    {
        public static void LoadLevel(string scene)
        {
            SceneManager.LoadScene(scene);
        }
    }
}
