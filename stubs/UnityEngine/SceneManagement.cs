// Stand-in for UnityEngine.SceneManagement: scenes are built by the player's registered builders
// (Engine.Scenes); LoadScene switches at the end of the frame, LoadSceneAsync waits at 0.9 for
// allowSceneActivation.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            string sceneName = Engine.Scenes[sceneBuildIndex].Key;
            var op = new AsyncOperation { onActivate = () => Engine.LoadSceneNow(sceneName) };
            Engine.operations.Add(op);
            return op;
        }

        internal static void SetActive(Scene scene) { active = scene; }

        internal static void RaiseLoaded() { sceneLoaded?.Invoke(active, LoadSceneMode.Single); }
    }
}
