// Stand-in for UnityEngine.SceneManagement: scenes are registered by the host with the code that builds them.
using UnityStandIn;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
    public int buildIndex { get; internal set; }

    public bool IsValid() => name != null;
}

public static class SceneManager
{
    public static Scene GetActiveScene() => Engine.ActiveScene;

    public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, -1);

    public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(null, sceneBuildIndex);
}
