// Stand-in for the Unity engine's SceneManagement: scenes are the builders registered with EngineHost;
// a load happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = EngineHost.ActiveScene };
    }
}
