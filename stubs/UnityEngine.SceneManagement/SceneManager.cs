// Stand-in for the Unity engine's UnityEngine.SceneManagement: Unity cannot run on these
// machines. LoadScene asks for the scene; at the end of the frame the engine loop destroys the
// scene's objects but those kept with DontDestroyOnLoad and has the host's loader build the
// named scene (Engine.sceneLoader).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
