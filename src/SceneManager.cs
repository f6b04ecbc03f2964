using UnityEngine;

/// <summary>
/// The game's scene changes, over the engine's scene manager.
/// </summary>
public static class SceneManager {
    public static void freeMemory () {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public static void startMenu () {
        freeMemory();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Start Menu");
    }

    public static void resetCurrentScene () {
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
