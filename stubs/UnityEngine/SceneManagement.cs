// Part of the headless stand-in for the Unity engine: SceneManager and Scene over the scenes the host registers.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name => m_Data?.name;
        public int buildIndex => m_Data != null ? m_Data.buildIndex : -1;
        public bool isLoaded => m_Data != null && m_Data.isLoaded;

        public bool IsValid()
        {
            return m_Data != null;
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object other) => other is Scene s && s.m_Data == m_Data;
        public override int GetHashCode() => m_Data != null ? m_Data.GetHashCode() : 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.loadedScenes.Count;
        public static int sceneCountInBuildSettings => Engine.sceneCountInBuild;

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Engine.loadedScenes[index]);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.LoadScene(sceneName, mode == LoadSceneMode.Additive);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.LoadScene(sceneBuildIndex, null, mode == LoadSceneMode.Additive);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Engine.LoadSceneAsync(Engine.SceneIndex(sceneName), sceneName, mode == LoadSceneMode.Additive);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Engine.LoadSceneAsync(sceneBuildIndex, null, mode == LoadSceneMode.Additive);
        }
    }
}
