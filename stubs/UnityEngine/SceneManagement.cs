// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are the builders the host registered with EngineHost.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly string m_Name;
        readonly int m_Index;
        internal Scene(string name, int buildIndex) { m_Name = name; m_Index = buildIndex; }

        public string name => m_Name ?? "";
        public int buildIndex => m_Name == null ? -1 : m_Index;
        public int handle => m_Index + 1;
        public bool isLoaded => m_Name != null;
        public bool IsValid() => m_Name != null;
        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return EngineHost.AllGameObjects(true).Where(g => g.transform.parent == null && g.scene == self).ToArray();
        }

        public bool Equals(Scene o) => m_Name == o.m_Name && m_Index == o.m_Index;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Index;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => EngineHost.s_ActiveScene < 0 ? 0 : 1;
        public static int sceneCountInBuildSettings => EngineHost.SceneCount;

        public static Scene GetActiveScene() =>
            EngineHost.s_ActiveScene < 0 ? default : new Scene(EngineHost.SceneName(EngineHost.s_ActiveScene), EngineHost.s_ActiveScene);

        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex, false);
        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(Index(sceneName), false);
        /// <summary>
        /// This and the other overloads taking a LoadSceneMode ignore it, so an Additive load
        /// replaces the active scene as Single does, whereas Unity keeps the loaded scenes and adds
        /// the new one; sceneCount is likewise never above 1.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex, true);
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.RequestLoad(Index(sceneName), true);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);

        static int Index(string name)
        {
            int i = EngineHost.SceneIndex(name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i < 0 ? int.MinValue : i;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            var h = sceneLoaded;
            if (h == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> d in h.GetInvocationList())
                try { d(scene, mode); } catch (Exception e) { EngineHost.LogException(e); }
        }

        internal static void ClearEvents() => sceneLoaded = null;
    }
}
