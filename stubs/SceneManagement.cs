// Stand-in for UnityEngine.SceneManagement. Scenes are registered by the host (EngineHost) with
// builders that create their objects; loading runs as DESIGN.md's host model says.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Inside a frame the load happens at the frame's end, as in Unity.
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);

        internal static void RaiseSceneLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(scene, LoadSceneMode.Single); }
                catch (System.Exception e) { System.Console.Error.WriteLine(e); }
            }
        }

        internal static void ClearListeners() => sceneLoaded = null;
    }
}
