// Stand-in for EasyTransition (scene transition asset): TransitionManager.Instance().Transition waits the start delay on
// real time, then loads the scene through SceneManager.LoadScene; no transition is drawn.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EasyTransition
{
    /// <summary>
    /// This TransitionSettings has no fields, so any asset of it passes the null check in
    /// Transition alike; EasyTransition's settings carry the transition's look and timing.
    /// </summary>
    public class TransitionSettings : ScriptableObject { }

    public class TransitionManager : MonoBehaviour
    {
        static TransitionManager s_instance;
        bool m_Running;

        void Awake()
        {
            if (s_instance != null && s_instance != this) { Destroy(gameObject); return; }
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public static TransitionManager Instance()
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<TransitionManager>();
                if (s_instance == null)
                {
                    var go = new GameObject("TransitionManager");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<TransitionManager>();
                }
            }
            return s_instance;
        }

        public void Transition(string sceneName, TransitionSettings transition, float startDelay)
        {
            if (transition == null || m_Running) { Debug.LogError("TransitionManager: no transition settings given, or a transition is already running."); return; }
            m_Running = true;
            StartCoroutine(Run(sceneName, startDelay));
        }

        IEnumerator Run(string sceneName, float startDelay)
        {
            yield return new WaitForSecondsRealtime(startDelay);
            m_Running = false;
            SceneManager.LoadScene(sceneName);
        }
    }
}
